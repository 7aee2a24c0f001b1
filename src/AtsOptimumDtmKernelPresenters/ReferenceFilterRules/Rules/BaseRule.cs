/*
 * Gives each reference filtering rule access to the shared topology and firmware reference
 * collection. It also supplies the lookup of references allowed for the currently selected
 * firmware version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;
using RuleEngine;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public abstract class BaseRule : IRule
    {
        public abstract void Execute();

        protected BaseRule(AtsOptimumDtmTopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
        {
            CurrentTopologyData = currentTopology;
            FirmwareRefCollObj = firmWareReferenceCollection;
        }

        protected AtsOptimumDtmTopologyModel CurrentTopologyData { get; set; }

        protected FirmwareReferenceInfoCollection FirmwareRefCollObj { get; set; }


        /// <summary>
        /// Scans the collection in order and returns the reference list of the first entry whose
        /// firmware versions include CurrentFirmwareVersion by exact string equality. For example,
        /// with current "1.2", an entry listing "1.1" and "1.2" wins. Returns an empty list when no
        /// version is selected or no entry matches.
        /// </summary>
        protected virtual IEnumerable<ReferenceInfo> GetListOfReferencesForCurrentFirmware()
        {
            IEnumerable<ReferenceInfo> referenceListObj = new List<ReferenceInfo>();
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentFirmwareVersion))
            {
                foreach (FirmwareReferenceInfo firmwRefInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
                {
                    if (firmwRefInfo.ListOfFirmwareVersions.Any(entry => entry.Equals(CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        referenceListObj = firmwRefInfo.ListOfReferences;
                        break;
                    }
                }
            }

            return referenceListObj;
        }
    }
}
