/*
 * Holds the topology model and firmware reference collection that every rule shares, and supplies
 * the lookup from the model's current firmware version to its reference list. Each derived rule
 * reads and changes the same TopologyModel instance it was given.
 */
using System.Collections.Generic;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;
using RuleEngine;
using System.Linq;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public abstract class BaseRule : IRule
    {
        protected TopologyModel CurrentTopologyData { get; set; }

        protected FirmwareReferenceInfoCollection FirmwareRefCollObj { get; set; }

        protected BaseRule(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
        {
            CurrentTopologyData = currentTopology;
            FirmwareRefCollObj = firmWareReferenceCollection;
        }

        public abstract void Execute();

        /// <summary>
        /// Returns the ListOfReferences of the first collection entry whose version list contains
        /// the current version. With no current version, or no matching entry, it returns an empty
        /// list.
        /// </summary>
        protected virtual IEnumerable<ReferenceInfo> GetListOfReferencesForCurrentFirmware()
        {
            IEnumerable<ReferenceInfo> deviceReferenceInfoList = new List<ReferenceInfo>();
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentFirmwareVersion))
            {
                foreach (FirmwareReferenceInfo firmwareReferenceInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
                {
                    if (firmwareReferenceInfo.ListOfFirmwareVersions.Any(entry =>entry.Equals(CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        deviceReferenceInfoList = firmwareReferenceInfo.ListOfReferences;
                        break;
                    }
                }
            }
            return deviceReferenceInfoList;
        }
    }
}
