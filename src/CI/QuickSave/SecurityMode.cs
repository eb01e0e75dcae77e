namespace CI.QuickSave {
    /// <summary>
    /// Supported security modes.
    /// </summary>
    public enum SecurityMode {
        /// <summary>
        /// No security.
        /// </summary>
        None,

        /// <summary>
        /// AES security based on a password.
        /// </summary>
        Aes,

        /// <summary>
        /// Base 64 encoding, which is only useful for basic file obfuscation.
        /// </summary>
        Base64
    }
}
