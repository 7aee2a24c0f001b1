/*
 * Limits the option boards the topology offers to those allowed for the selected firmware version.
 * For each collection entry listing that version, boards are gathered from every option board
 * group whose supported firmware text accepts the version. They are then sorted, with "None" moved
 * to the end. When exactly one board remains, it becomes the current choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class OptionBoardRuleContext : BaseRule
    {
        public OptionBoardRuleContext(AtsOptimumDtmTopologyModel currentTopologyData, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection) : base(currentTopologyData, firmwareReferenceInfoCollection)
        {

        }
        public override void Execute()
        {
            try
            {
                FilterBaseOnFirmware();
            }
            catch (Exception)
            {
            }
        }

        private void FilterBaseOnFirmware()
        {
            // Without a selected firmware the method does nothing, leaving the available option
            // cards as they were.
            if (!string.IsNullOrEmpty(CurrentTopologyData.CurrentFirmwareVersion))
            {
                // The loop does not stop at a match, so if several entries list the same version,
                // the last one's boards are what remain.
                foreach (FirmwareReferenceInfo firmwRefInfo in FirmwareRefCollObj.FirmwareReferenceInfoCollObj)
                {
                    if (firmwRefInfo.ListOfFirmwareVersions.Any(entry => entry.Equals(CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        var listOfOptionCards = new List<string>();
                        CurrentTopologyData.AvailableOptionCards.Clear();
                        foreach (ListOfOptionBoards entry in firmwRefInfo.OptionBoardsInfo)
                        {
                            if (IsSupportedFirmware(entry.SupportedFirmware, CurrentTopologyData.CurrentFirmwareVersion))
                            {
                                listOfOptionCards.AddRange(entry.ListOfSupportedOptionBoards);
                            }
                        }

                        // Boards other than "None" are sorted ordinally ignoring case, and
                        // duplicates are kept. "None" in any casing is added back once, at the
                        // end. Example: ["b","none","A"] gives ["A","b","None"].
                        List<string> boards = listOfOptionCards
                            .Where(card => !string.Equals(card, "None", StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(card => card, StringComparer.OrdinalIgnoreCase)
                            .ToList();

                        if (listOfOptionCards.Any(card => string.Equals(card, "None", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            boards.Add("None");
                        }

                        CurrentTopologyData.AvailableOptionCards = boards;
                        if (CurrentTopologyData.AvailableOptionCards.Count == 1)
                        {
                            CurrentTopologyData.CurrentOptionCard = CurrentTopologyData.AvailableOptionCards.FirstOrDefault();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Accepts a group when its text is "Any" or "Default", or when one comma-separated item,
        /// trimmed, equals the current version ignoring case; for example, "1.0, 1.2" accepts
        /// "1.2". Null or empty text accepts nothing.
        /// </summary>
        private bool IsSupportedFirmware(string supportedFirmware, string currentFirmware)
        {
            return !string.IsNullOrEmpty(supportedFirmware) && (
                   string.Equals(supportedFirmware, "Any", StringComparison.InvariantCultureIgnoreCase) ||
                   string.Equals(supportedFirmware, "Default", StringComparison.InvariantCultureIgnoreCase) ||
                   supportedFirmware.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                   .Any(fw => string.Equals(fw.Trim(), currentFirmware, StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}
