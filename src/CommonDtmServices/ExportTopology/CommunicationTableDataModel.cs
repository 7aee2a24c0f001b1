using System;

namespace CommonDtmServices.ExportTopology
{
    /// <summary>
    /// The class which holds the communication data
    /// </summary>
    [Serializable]
    public class CommunicationTableDataModel
    {
        /// <summary>
        /// Gets or sets the fieldbus
        /// </summary>
        public string Fieldbus { get; set; }

        /// <summary>
        /// Gets or sets the material
        /// </summary>
        public string Material { get; set; }

        /// <summary>
        /// Gets or sets the address
        /// </summary>
        public string Address { get; set; }
    }
}
