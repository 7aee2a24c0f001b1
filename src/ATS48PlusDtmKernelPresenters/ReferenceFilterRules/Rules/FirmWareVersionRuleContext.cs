using System.Collections.Generic;
using System.Linq;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    /// This class provides Firmware version information. This version information is
    /// required for Current device wizard to display Version combo box.
    /// </summary>
    public class FirmWareVersionRuleContext : BaseRule
    {
        /// <summary>
        /// Constructor to construct FirmWareVersionRuleContext class
        /// </summary>
        /// <param name="currentTopology">Current Topology object</param>
        /// <param name="firmWareReferenceCollection">Firmware collection</param>
        public FirmWareVersionRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
            : base(currentTopology, firmWareReferenceCollection)
        {
        }

        /// <summary>
        /// Rule to display available firmware versions
        /// </summary>
        public override void Execute()
        {
            this.UpdateFirmwareVersions();
        }

        /// <summary>
        /// This method update the firmware version information in the DtmTopology object.
        /// </summary>
        private void UpdateFirmwareVersions()
        {
            // Versions are appended in collection order and duplicates are kept, so a version
            // listed by two entries appears twice.
            var availableFirmwareCollection = new List<string>();
            foreach (var firmwareInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
            {
                availableFirmwareCollection.AddRange(firmwareInfo.ListOfFirmwareVersions);
            }

            // When no version is known the topology is left untouched, keeping any previous list
            // and selection.
            if (availableFirmwareCollection.Count >= 1)
            {
                CurrentTopologyData.AvailableFirmwareVersions = availableFirmwareCollection;
                // Selecting the first version always replaces the user's current choice; with
                // entries [A, B] and [C], the current version becomes A.
                CurrentTopologyData.CurrentFirmwareVersion = availableFirmwareCollection.FirstOrDefault();
            }
        }
    }
}
