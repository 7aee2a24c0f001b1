using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using System;

namespace CommonDtmServices.ExportTopology
{
    /// <summary>
    /// The class which provides the embedded board data for generating the PDF topology report
    /// </summary>
    public abstract class ExportTopologyEmbeddedBoard : ExportTopologyDataService
    {
        #region Consts
        private const string EmbReference = "Drive_Internal Card 6 Info.Reference";
        private const string EmbVersion = "Drive_Internal Card 6 Info.Version";
        private const string EmbSerialNumber = "Drive_Internal Card 6 Info.SerialNumber";
        private const string EmbChecksum = "Drive_Internal Card 6 Info.Checksum";
        private const string EmbFieldbus = "Drive_Embedded Card Fieldbus";
        private const string EmbFieldbusAddress = "Drive_Embedded Card Fieldbus Address";
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportTopologyEmbeddedBoard"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner</param>
        public ExportTopologyEmbeddedBoard(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {

        }

        /// <summary>
        /// Populates the values for the topology communication data 
        /// </summary>
        protected override void PopulateTopologyCommunicationData()
        {
            try
            {
                // The embedded board row is added before the base rows, so it comes first in the
                // communication table.
                if (CommunicationTableData != null)
                {
                    CommunicationTableData.CommunicationData.Add(GetEmbeddedBoardCommunicationData());
                }
                base.PopulateTopologyCommunicationData();
            }
            catch (Exception)
            {
                //ignore    
            }
        }

        /// <summary>
        /// Populates the values for the topology structure data 
        /// </summary>
        protected override void PopulateTopologyStructureData()
        {
            try
            {
                // Unlike the communication table, the base rows are added first, and the embedded
                // board then follows as a child row (IsChild), so it appears after its parent.
                base.PopulateTopologyStructureData();
                if (StructureTableData != null)
                {
                    StructureTableData.StructureData.Add(GetEmbeddedBoardStructureData());
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// Gets the Embedded board communication data
        /// </summary>
        /// <returns>The embedded board communication data</returns>
        protected virtual CommunicationTableDataModel GetEmbeddedBoardCommunicationData()
        {
            var fieldbus = GetDriveAttributeValue(EmbFieldbus);
            var communicationData = new CommunicationTableDataModel()
            {
                Fieldbus = (!string.IsNullOrEmpty(fieldbus)) ? fieldbus : Resources.Print_EmbeddedCommBoardHeader,
                Material = MaterialType,
                Address = GetDriveAttributeValue(EmbFieldbusAddress)
            };

            return communicationData;
        }

        /// <summary>
        /// Gets the Embedded board structure data
        /// </summary>
        /// <returns>The embedded board communication data</returns>
        private StructureTableDataModel GetEmbeddedBoardStructureData()
        {
            var structureData = new StructureTableDataModel()
            {
                Material = Resources.Print_EmbeddedCommBoardHeader,
                Reference = GetDriveAttributeValue(EmbReference),
                Version = GetFirmwareVersionToDisplay(GetDriveAttributeValue(EmbVersion), true),
                SerialNumber = GetDriveAttributeValue(EmbSerialNumber),
                CheckSum = GetChecksumValueToDisplay(GetDriveAttributeValue(EmbChecksum)),
                IsChild = true
            };

            return structureData;
        }

    }
}
