/*
 * Rule context that keeps the topology's available reference list and its current voltage in step.
 * Execute fills in a missing voltage when an update is requested, refills the reference list first
 * from the firmware-based list and then from the voltage-based list, and finally copies the
 * three-phase voltage of the selected reference into the topology data.
 */
using ATVK2DtmKernelPresenters.Properties;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class VoltageRuleContext : BaseRule
    {
        public VoltageRuleContext(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection)
            : base(currentTopology, firmWareReferenceCollection)
        {
        }

        public override void Execute()
        {
            if (CurrentTopologyData.IsVoltageIPUpdateReq)
            {
                UpdateVoltage();
            }
            // Order matters: the voltage-based refill runs second, so when it yields references
            // and no search text is set, it replaces the firmware-based list.
            FilterBaseOnFirmware();
            FilterReferenceBasedOnVoltage();
            FilterVoltageBasedOnReference();
        }
        private void UpdateVoltage()
        {
            // Only acts when no voltage is set yet.
            if (string.IsNullOrEmpty(CurrentTopologyData.CurrentVoltage))
            {
                // Single throws unless the current reference occurs exactly once in the firmware
                // list; both CurrentVoltage and PreviousVoltage then get its ThreePhase value.
                var singleReference = GetListOfReferencesForCurrentFirmware().ToList().Single(x => x.Reference.Equals(CurrentTopologyData.CurrentReference));

                CurrentTopologyData.CurrentVoltage = CurrentTopologyData.PreviousVoltage = singleReference.ThreePhase;
            }
        }
        private void FilterBaseOnFirmware()
        {
            var modifiedReferenceList = GetListOfReferencesForCurrentFirmware().ToList();
            // An empty firmware list, or any search text, leaves AvailableReferenceList unchanged.
            if (modifiedReferenceList.Any())
            {
                if (string.IsNullOrEmpty(CurrentTopologyData.SearchedText?.ToUpperInvariant()))
                {
                    CurrentTopologyData.AvailableReferenceList.Clear();
                    CurrentTopologyData.AvailableReferenceList.AddRange(modifiedReferenceList.Select(x => x.Reference));
                }
            }
        }
        
        private void FilterVoltageBasedOnReference()
        {
            // Uses the firmware list rather than the voltage list built just before; an empty
            // CurrentReference skips the update entirely.
            var modifiedReferenceList = GetListOfReferencesForCurrentFirmware().ToList();
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentReference))
            {
                // Only 1 element will be singled out, so set the three phase voltage to the View model properties.
                var singleReference = modifiedReferenceList.Single(x => x.Reference == CurrentTopologyData.CurrentReference);
                CurrentTopologyData.CurrentVoltage = singleReference.ThreePhase;
                // Convert to the 3 phase display string here and then update it to the view model.
                CurrentTopologyData.ThreePhaseCurrentVoltage = singleReference.ThreePhase + Resources.ThreePhaseVoltage;
            }
        }
        private void FilterReferenceBasedOnVoltage()
        {
            var modifiedReferenceList = GetListOfReferencesForCurrentVoltage().ToList();
            // Example: if the voltage-based list holds three references and SearchedText is null,
            // AvailableReferenceList ends with exactly those three.
            if (modifiedReferenceList.Any())
            {
                if (string.IsNullOrEmpty(CurrentTopologyData.SearchedText?.ToUpper(CultureInfo.InvariantCulture)))
                {
                    CurrentTopologyData.AvailableReferenceList.Clear();
                    var description = modifiedReferenceList.Select(x => x.Reference);
                    CurrentTopologyData.AvailableReferenceList.AddRange(description);
                }
            }
        }
    }
}
