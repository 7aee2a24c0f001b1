/*
 * Rule that narrows the option boards offered for the firmware version held in the shared topology
 * model. It scans the firmware reference entries. For each entry that lists the current version,
 * it rebuilds AvailableOptionCards from the matching option board groups, and it picks the board
 * automatically when only one remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using RuleEngine;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class OptionBoardRuleContext : BaseRule
    {
        public OptionBoardRuleContext(TopologyModel currentTopologyData,
            FirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
            : base(
                currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        /// <summary>
        /// Executes filter rule for option board based on firmware
        /// </summary>
        public override void Execute()
        {
            FilterBasedOnFirmware();
        }

        /// <summary>
        /// Does nothing when no firmware version is set, so the previous list stays in place. If
        /// several entries list the version, each one rebuilds the list and the last one wins.
        /// </summary>
        private void FilterBasedOnFirmware()
        {
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentFirmwareVersion))
            {
                foreach (FirmwareReferenceInfo firmwareInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
                {
                    if (firmwareInfo.ListOfFirmwareVersions.Any(entry => entry.Equals(CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        List<string> availableOptionBoards = new List<string>();
                        CurrentTopologyData.AvailableOptionCards.Clear();
                        foreach (ListOfOptionBoards optionBoardInfo in firmwareInfo.OptionBoardsInfo)
                        {
                            // "Any" and "Default" match ignoring case, while a version must match
                            // exactly. Example: groups Any→[A], 2.1→[B] and 1.0→[C] with firmware
                            // 2.1 give [A, B].
                            if (optionBoardInfo.SupportedFirmware.Equals("Any", StringComparison.InvariantCultureIgnoreCase) ||
                                optionBoardInfo.SupportedFirmware.Equals("Default", StringComparison.InvariantCultureIgnoreCase) ||
                                optionBoardInfo.SupportedFirmware.Equals(CurrentTopologyData.CurrentFirmwareVersion))
                            {
                                availableOptionBoards.AddRange(optionBoardInfo.ListOfSupportedOptionBoards);
                            }
                        }

                        CurrentTopologyData.AvailableOptionCards = availableOptionBoards;
                        // With [A, B] the current option card is left as it was; with only [A] it
                        // becomes A.
                        if (CurrentTopologyData.AvailableOptionCards.Count == 1)
                            CurrentTopologyData.CurrentOptionCard = CurrentTopologyData.AvailableOptionCards.FirstOrDefault();
                    }
                }
            }
        }
    }
}
