namespace Hackwork.GameObjects {
    /// <summary>
    /// Maps Ai Levels. 
    /// The lower the number, the better the AI is
    /// </summary>
    public enum AiLevel {
        /// <summary>
        /// Values rise as the AI gets weaker. Comparisons depend on this order.
        /// </summary>
        AiHard = 1,
        AiMedium = 2,
        AiEasy = 3,
        AiStupid = 4
    }
}
