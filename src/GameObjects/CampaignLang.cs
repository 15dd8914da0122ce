namespace Hackwork.GameObjects {
    /// <summary>
    /// This enum determines the campaigns language: German or English.
    /// </summary>
    public enum CampaignLang {
        /// <summary>
        /// The language used for the campaign text.
        /// </summary>
        English,
        German
    }
}
