namespace Hackwork.GameObjects {
	/// <summary>
	/// Operating system types enumeration
	/// </summary>
    [System.Serializable]
    public enum OsType {
		/// <summary>
		/// Operating systems a node can run.
		/// </summary>
		Apple,
		Linux,
		Windows
	}
}
