namespace Tidiness.Classes.Rules {
    /// <summary>
    /// Rule action
    /// </summary>
    public enum Action {
        /// <summary>
        /// The named rule move the file into selected directory.
        /// </summary>
        Move,
        /// <summary>
        /// The named rule copy the file into selected directory.
        /// </summary>
        Copy,
        /// <summary>
        /// The named rule rename the file.
        /// </summary>
        Rename
    }
}
