namespace Tidiness.Variables {
    /// <summary>
    /// Verze programu
    /// </summary>
    public enum VersionType {
        /// <summary>
        /// Alfa verze; první nedokončená verze aplikace, takže jsou možné chyby
        /// </summary>
        Alfa,
        /// <summary>
        /// Beta verze; jsme blízko letěnce (Release)
        /// </summary>
        Beta,
        /// <summary>
        /// Poslední verze; finální verze
        /// </summary>
        Release
    }
}
