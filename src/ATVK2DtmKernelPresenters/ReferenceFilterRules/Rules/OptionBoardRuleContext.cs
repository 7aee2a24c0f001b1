/*
 * Rebuilds the option card choices in the topology model for the current firmware version. When
 * some catalogue entry lists that version, cards are taken from every option board group whose
 * SupportedFirmware is "Any" or "Default", ignoring case, or exactly equals the version. The cards
 * are sorted case-insensitively, with any "None" moved to the end once. A sole remaining card is
 * selected automatically, and Execute swallows any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class OptionBoardRuleContext : BaseRule
    {
        public OptionBoardRuleContext(TopologyModel currentTopologyData, FamilyFirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
            : base(currentTopologyData, firmwareReferenceInfoCollection)
        {
        }

        public override void Execute()
        {
            try
            {
                this.FilterBaseOnFirmware();
            }
            catch (Exception)
            {
            }
        }

        private void FilterBaseOnFirmware()
        {
            if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentFirmwareVersion))
            {
                var firmwareReferenceInfos = this.FamilyFirmwareReferenceInfoCollection.FirmwareReferenceInfoCollection.ToList();
                foreach (var firmWareReferenceInfo in firmwareReferenceInfos)
                {
                    // The card list does not depend on which entry matched, so several matching
                    // entries rebuild the same result. With no match, the previous cards stay.
                    if (firmWareReferenceInfo.FirmWareVersionInfo.Any(entry => entry.Equals(this.CurrentTopologyData.CurrentFirmwareVersion)))
                    {
                        List<string> availableCards = new List<string>();
                        // The list is cleared before the groups are read, so an exception during
                        // the loop leaves it empty.
                        this.CurrentTopologyData.AvailableOptionCards.Clear();

                        foreach (ListOfOptionBoards listOfOptionBoards in this.FamilyFirmwareReferenceInfoCollection.OptionBoardsInfo)
                        {
                            if (listOfOptionBoards.SupportedFirmware.Equals("Any", StringComparison.InvariantCultureIgnoreCase) ||
                                listOfOptionBoards.SupportedFirmware.Equals("Default", StringComparison.InvariantCultureIgnoreCase) ||
                                listOfOptionBoards.SupportedFirmware.Equals(this.CurrentTopologyData.CurrentFirmwareVersion))
                            {
                                availableCards.AddRange(listOfOptionBoards.ListOfSupportedOptionBoards);
                            }
                        }

                        // Duplicate cards across groups are kept; only "None" variants are dropped
                        // here, and one is added back below.
                        var nonNoneCards = availableCards
                            .Where(card => !string.Equals(card, "None", StringComparison.InvariantCultureIgnoreCase))
                            .OrderBy(card => card, StringComparer.InvariantCultureIgnoreCase)
                            .ToList();

                        if (availableCards.Any(card => string.Equals(card, "None", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            nonNoneCards.Add("None");
                        }

                        this.CurrentTopologyData.AvailableOptionCards = nonNoneCards;

                        // With zero or several cards, CurrentOptionCard is left as it was.
                        if (this.CurrentTopologyData.AvailableOptionCards.Count == 1)
                        {
                            this.CurrentTopologyData.CurrentOptionCard = this.CurrentTopologyData.AvailableOptionCards.FirstOrDefault();
                        }
                    }
                }
            }
        }
    }
}
