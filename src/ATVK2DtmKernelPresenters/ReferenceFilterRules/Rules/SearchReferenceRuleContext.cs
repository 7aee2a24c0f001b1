/*
 * Replaces AvailableReferenceList with the references whose text starts with the typed search,
 * upper-cased with the invariant culture. When an earlier rule ran, the candidates are first
 * limited to the references that rule left. Matches are then de-duplicated and sorted by
 * ReferenceCompare, which ranks one prefix group ahead of the others before falling back to
 * culture order. A single exact match becomes CurrentReference, while a single partial match or no
 * match clears all chosen values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using K2Dtm.Common.TopologyDataModel;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    /// <summary>
    ///   class which helps to filter the available reference list, by searched data(ignore case)
    /// </summary>
    public class SearchReferenceRuleContext : BaseRule
    {
        public SearchReferenceRuleContext(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmwareReferenceCollection) : base(currentTopology, firmwareReferenceCollection)
        {
        }

        /// <summary>
        ///   Overrided execute method which applies search data
        /// </summary>
        public override void Execute()
        {
            var searchData = CurrentTopologyData.SearchedText?.ToUpper(CultureInfo.InvariantCulture);
            var sortedList = new List<string>();
            // This list is narrowed in place by the next call; refList only collects the records
            // for it.
            var databaseReferenceList = GetListOfReferencesForCurrentFirmware().ToList();
            var refList = new List<ReferenceInfo>();            
            GetReferenceListBasedOnFilterApplied(databaseReferenceList, refList);
            // With no search text, nothing in the topology changes.
            if (!string.IsNullOrEmpty(searchData))
            {
                foreach (var referenceInfo in databaseReferenceList)
                {
                    // The prefix test is case-sensitive against the upper-cased search, so "ath6"
                    // matches only stored references beginning with "ATH6"; Contains drops
                    // references that occur in several records.
                    if (referenceInfo.Reference.StartsWith(searchData) && !sortedList.Contains(referenceInfo.Reference))
                    {
                        sortedList.Add(referenceInfo.Reference);
                    }
                }
                sortedList.Sort(new ReferenceCompare(StringComparer.InvariantCulture));
                // Assigns a new list instance rather than refilling the existing one.
                CurrentTopologyData.AvailableReferenceList = sortedList;
                CheckSearchReferenceText(searchData);
            }

        }

        /// <summary>
        ///   Method to get reference from database which is possible by applying option other than search
        /// </summary>
        private void GetReferenceListBasedOnFilterApplied(List<ReferenceInfo> refList, List<ReferenceInfo> availableRefList)
        {
            // Without a previous rule, every firmware reference stays a candidate.
            if (!string.IsNullOrEmpty(CurrentTopologyData.PreviousRuleContext))
            {
                // The result follows the order of AvailableReferenceList and keeps every record
                // for each reference.
                foreach (var reference in CurrentTopologyData.AvailableReferenceList)
                {
                    var references = refList.Where(x => x.Reference.Equals(reference));
                    availableRefList.AddRange(references);
                }
                refList.Clear();
                refList.AddRange(availableRefList);
            }
        }

       /// <summary>
        ///   Method to apply reference by validating serached rules.
        /// </summary>
        /// <param name="referenceToSearch"> Searched string data </param>
        private void CheckSearchReferenceText(string referenceToSearch)
        {
            if (CurrentTopologyData.AvailableReferenceList.Count == 1)
            {
                // Requires exact equality with the upper-cased search; for example, search "AB"
                // with sole match "ABC" resets instead.
                if (CurrentTopologyData.AvailableReferenceList[0].Equals(referenceToSearch))
                {
                    CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
                }
                else
                {
                    ResetData();
                }
            }

            // Checked after the single-match case; a search that matches nothing also clears the
            // chosen values.
            if (CurrentTopologyData.AvailableReferenceList.Count == 0)
            {
                ResetData();
            }
        }
        /// <summary>
        ///   Method to reset data to default 
        /// </summary>
        private void ResetData()
        {
            // Clears chosen values only; the lists, the unit and the search text stay.
            CurrentTopologyData.CurrentReference = string.Empty;
            CurrentTopologyData.CurrentMaxCurrent = string.Empty;
            CurrentTopologyData.CurrentIpRating = string.Empty;
            CurrentTopologyData.CurrentVoltage = string.Empty;
            CurrentTopologyData.CurrentPowerRating = string.Empty;
        }


        /// <summary>
        /// sorting reference number In AlphaNumerical order
        /// </summary>
        private class ReferenceCompare : IComparer<string>
        {
            /// <summary>
            /// Used both for the prefix comparison and as the fallback comparison of whole strings.
            /// </summary>
            private readonly IComparer<string> _baseComparer;

            public ReferenceCompare(IComparer<string> baseComparer)
            {
                _baseComparer = baseComparer;
            }

            public int Compare(string firstReference, string secondReference)
            {

                var result = 0;
                try
                {
                    // If either argument is null, result stays 0, so the two compare as equal.
                    if (firstReference != null && secondReference != null)
                    {
                        // The match Value is empty when a reference has no such prefix.
                        const string Pattern = "ATH6[a-zA-Z]";
                        var firstPrefixMatch = Regex.Match(firstReference, Pattern);
                        var secondPrefixMatch = Regex.Match(secondReference, Pattern);

                        // When the prefixes differ, a prefix ending in upper-case "H" sorts first,
                        // e.g. "ATH6H…" before "ATH6K…"; if neither ends in "H", result stays 0.
                        if (_baseComparer.Compare(firstPrefixMatch.Value, secondPrefixMatch.Value) != 0)
                        {

                            if (firstPrefixMatch.ToString().EndsWith("H"))
                            {
                                result = -1;
                            }
                            if (secondPrefixMatch.ToString().EndsWith("H"))
                            {
                                result = 1;
                            }

                        }
                        // Equal or unranked prefixes fall back to comparing the whole strings.
                        if (result == 0)
                        {
                            result = _baseComparer.Compare(firstReference, secondReference);
                        }

                    }
                }
                catch (NullReferenceException)
                {

                }
                catch (Exception)
                {

                }
                // Any exception caught above also leaves result at 0.
                return result;
            }
        }
    }
}
