using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    /// Lists the references of the current firmware with their rated currents; a chosen reference
    /// among them gives the current rated current.
    /// </summary>
    public class ReferenceRuleContext : BaseRule
    {
        public ReferenceRuleContext(AtsOptimumDtmTopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            List<ReferenceInfo> supportedReferences = GetListOfReferencesForCurrentFirmware().ToList();
            CurrentTopologyData.AvailableReferenceList = supportedReferences.Select(reference => reference.Reference).ToList();
            CurrentTopologyData.AvailableMaxCurrent = supportedReferences.Select(reference => reference.MaxCurrent).Distinct().ToList();
            ReferenceInfo chosenReference = supportedReferences.FirstOrDefault(reference => reference.Reference == CurrentTopologyData.CurrentReference);
            if (chosenReference != null)
            {
                CurrentTopologyData.CurrentMaxCurrent = chosenReference.MaxCurrent;
            }
        }
    }
}
