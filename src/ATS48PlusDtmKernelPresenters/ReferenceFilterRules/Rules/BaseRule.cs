using System.Collections.Generic;
using System.Linq;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    using RuleEngine;

    /// <summary>
    /// This abstract class provides abstract methods for rule to be executed
    /// Abstract class provides concrete implementation for DTM topology and FirmWareCollection information.
    /// </summary>
    public abstract class BaseRule : IRule
    {
        /// <summary>
        /// Method to be implemented by specific rule implemented by the user
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Constructor to construct BaseRule class.
        /// </summary>
        /// <param name="currentTopology">Current Topology</param>
        /// <param name="firmWareReferenceCollection">Firmware Collection</param>
        protected BaseRule(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
        {
            this.CurrentTopologyData = currentTopology;
            this.FirmwareRefCollObj = firmWareReferenceCollection;
        }

        /// <summary>
        /// Property to store and retrieve DTM topology object
        /// </summary>
        protected TopologyModel CurrentTopologyData { get; set; }

        /// <summary>
        /// Property to store and retrieve FirmWareCollection object
        /// </summary>
        protected FirmwareReferenceInfoCollection FirmwareRefCollObj { get; set; }

        /// <summary>
        /// Method to get the list of items based on firmware selected
        /// </summary>
        /// <returns>List of items based on firmware</returns>
        protected virtual IEnumerable<ReferenceInfo> GetListOfReferencesForCurrentFirmware()
        {
            // Starts as an empty list so callers can enumerate the result without a null check
            // when no firmware is selected or none matches.
            IEnumerable<ReferenceInfo> returnValue = new List<ReferenceInfo>();
            // With no firmware chosen there is nothing to match, so the empty list is returned and
            // the collection is not scanned.
            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentFirmwareVersion))
            {
                foreach (FirmwareReferenceInfo firmwareRefInfo in this.FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
                {
                    // Exact, case-sensitive string match; the first entry listing the version
                    // wins, so a version listed under two entries only yields the first entry's
                    // references.
                    if (firmwareRefInfo.ListOfFirmwareVersions.Any(entry =>
                        entry.Equals(this.CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        // Returns the entry's own reference list rather than a copy.
                        returnValue = firmwareRefInfo.ListOfReferences;
                        break;
                    }
                }
            }

            return returnValue;
        }
    }
}
