using System.Collections.Generic;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;
using System.Linq;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class FirmWareVersionRuleContext : BaseRule
    {
        public FirmWareVersionRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection) : base(currentTopology, firmWareReferenceCollection)
        {
        }

        public override void Execute()
        {
            UpdateFirmwareVersions();
        }

        /// <summary>
        /// Each run takes every version list in reverse order, without changing the shared
        /// collection. The first version after the reversal becomes the current one.
        /// </summary>
        private void UpdateFirmwareVersions()
        {
            List<string> allFirmwareVersions = new List<string>();
            foreach (FirmwareReferenceInfo firmwareReferenceInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
            {
                allFirmwareVersions.AddRange(Enumerable.Reverse(firmwareReferenceInfo.ListOfFirmwareVersions));
            }
            // When no versions exist, the previous list and selection are left unchanged.
            if (allFirmwareVersions.Count >= 1)
            {
                CurrentTopologyData.AvailableFirmwareVersions = allFirmwareVersions;
                CurrentTopologyData.CurrentFirmwareVersion = allFirmwareVersions.FirstOrDefault();
            }
        }
    }
}
