namespace Hackwork.GameObjects {
    /// <summary>
    /// Enum for the Moduses the path finder can be used in.
    /// </summary>
    public enum PathFinderMode {
        /// <summary>
        /// Default: finds the path between two nodes.
        /// </summary>
        Normal,
        /// <summary>
        /// Used to check the connectivity between nodes.
        /// </summary>
        ConnectivityCheck
    }
}
