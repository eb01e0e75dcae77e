namespace CI.QuickSave {
    /// <summary>
    /// Supported compression modes.
    /// </summary>
    public enum CompressionMode {
        /// <summary>
        /// No compression.
        /// </summary>
        None,

        /// <summary>
        /// Gzip compression.
        /// </summary>
        Gzip
    }
}
