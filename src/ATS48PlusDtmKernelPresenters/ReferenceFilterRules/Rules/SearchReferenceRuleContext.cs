using System;
using System.Collections.Generic;
using System.Globalization;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents the rule associated with the reference search action
    /// </summary>
    public class SearchReferenceRuleContext : BaseRule
    {
        /// <summary>
        /// Initializes a new instance of the SearchReferenceRuleContext class
        /// </summary>
        /// <param name="currentTopology">The current topolgy object</param>
        /// <param name="firmwareReferenceCollection">The firmware collection</param>
        public SearchReferenceRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmwareReferenceCollection)
            : base(currentTopology, firmwareReferenceCollection)
        {
        }

        /// <summary>
        /// Rule to filter the search value
        /// </summary>
        public override void Execute()
        {
            // Upper-cases the typed text with the invariant culture so the match does not depend
            // on the user's locale; stored references are compared as they are, so only upper-case
            // references can match.
            string searchData = this.CurrentTopologyData.SearchedText.ToUpper(CultureInfo.InvariantCulture);
            List<string> filteredReference = new List<string>();

            var referenceInfoCollection = this.GetListOfReferencesForCurrentFirmware();

            // Empty search text leaves the current list and selections untouched.
            if (!string.IsNullOrEmpty(searchData))
            {
                foreach (ReferenceInfo referenceInfo in referenceInfoCollection)
                {
                    // StartsWith without a comparison argument is culture-sensitive; Contains
                    // drops references listed more than once. Example: typing "ats480d" becomes
                    // "ATS480D" and keeps every reference with that prefix.
                    if (referenceInfo.Reference.StartsWith(searchData) && !filteredReference.Contains(referenceInfo.Reference))
                    {
                        filteredReference.Add(referenceInfo.Reference);
                    }
                }

                filteredReference.Sort(new ReferenceCompare(StringComparer.InvariantCulture));
                // Replaces the list object instead of filling the old one, so anything holding the
                // earlier list no longer sees updates.
                this.CurrentTopologyData.AvailableReferenceList = filteredReference;

                if (this.CurrentTopologyData.AvailableReferenceList.Count == 1)
                {
                    // A single match is selected only when it equals the full typed text; a
                    // partial prefix clears the selection instead.
                    if (this.CurrentTopologyData.AvailableReferenceList[0].Equals(searchData))
                    {
                        this.CurrentTopologyData.CurrentReference = this.CurrentTopologyData.AvailableReferenceList[0];
                    }
                    else
                    {
                        this.CurrentTopologyData.CurrentReference = string.Empty;
                    }
                }

                // if search value is not maching the drives
                if (this.CurrentTopologyData.AvailableReferenceList.Count < 1)
                {
                    // No match clears both the reference and the rating so no stale selection
                    // remains.
                    this.CurrentTopologyData.CurrentReference = string.Empty;
                    this.CurrentTopologyData.CurrentMaxCurrent = string.Empty;
                }           
            }
        }

        /// <summary>
        /// This class serves as a helper for comparing reference numbers and returning 
        /// -1 if second reference is a Drive which has reactor and 1 if first reference is
        /// a drive which has reactor. This comparator is  being used in the 
        /// SearchReferenceRuleContext where in user gives search value and the corresponding
        /// references are returned with Drives with reactor in the end.
        /// </summary>
        private class ReferenceCompare : IComparer<string>
        {
            private readonly IComparer<string> _baseComparer;

            /// <summary>
            /// Initializes a new instance of the ReferenceCompare class
            /// </summary>
            /// <param name="baseComparer">The baseComparer</param>
            public ReferenceCompare(IComparer<string> baseComparer)
            {
                this._baseComparer = baseComparer;
            }

            /// <summary>
            /// Method to compare 2 string in the order wherein 
            /// drive with reactor is sorted in the end while being added
            /// to combobox.
            /// </summary>
            /// <param name="firstReference">First string</param>
            /// <param name="secondReference">Second string</param>
            /// <returns>int value</returns>
            public int Compare(string firstReference, string secondReference)
            {
                try
                {
                    if (firstReference != null && secondReference != null)
                    {
                        // Takes "ATS480" plus one letter as a group key; when there is no match
                        // the value is the empty string.
                        Match firstPrefixMatch = Regex.Match(firstReference, @"ATS480[a-zA-Z]");
                        Match secondPrefixMatch = Regex.Match(secondReference, @"ATS480[a-zA-Z]");
                        // Only references from different groups get the special ordering; within a
                        // group plain invariant-culture order applies.
                        if (this._baseComparer.Compare(firstPrefixMatch.Value, secondPrefixMatch.Value) != 0)
                        {
                            // The group ending in "D" is placed before the other one.
                            if (firstPrefixMatch.ToString().EndsWith("D"))
                            {
                                return -1;
                            }

                            if (secondPrefixMatch.ToString().EndsWith("D"))
                            {
                                return 1;
                            }
                        }

                        // Also the tiebreak for equal groups, so the order stays consistent for
                        // Sort.
                        return this._baseComparer.Compare(firstReference, secondReference);
                    }
                }
                catch (NullReferenceException)
                {
                }
                catch (Exception)
                {
                }

                // incase of comparison error (say one of the reference is null) return 0
                return 0;
            }
        }
    }
}
