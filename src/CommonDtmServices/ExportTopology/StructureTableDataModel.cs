namespace CommonDtmServices.ExportTopology
{
    /// <summary>
    /// The class which holds the structure data
    /// </summary>
    public partial class StructureTableDataModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the material
        /// </summary>
        public string Material { get; set; }

        /// <summary>
        /// Gets or sets the reference
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets the version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the serial number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the check sum value
        /// </summary>
        public string CheckSum { get; set; }

        /// <summary>
        /// Gets or sets if the material is files/assemblies
        /// </summary>
        public bool IsFileAssembly { get; set; }

        // IsChild, which indents Material, stands in StructureTableDataModel.TopologyTables.cs.
        #endregion

    }
}
