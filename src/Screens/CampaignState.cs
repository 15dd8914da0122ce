namespace Hackwork.Screens {
    /// <summary>
    /// Describes the three states of a Campaign Level.
    /// </summary>
    enum CampaignState {
        /// <summary>
        /// Default state in the level: Intro disables gui.
        /// </summary>
        Intro, 
        /// <summary>
        /// Level is being played.
        /// </summary>
        Playing, 
        /// <summary>
        /// Outro is being played.
        /// </summary>
        Outro
    }
}
