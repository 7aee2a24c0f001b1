/*
 * Builds the set of reference filtering rules for one topology model and firmware reference
 * collection. The constructor first resets the topology's available lists and current selections
 * to defaults. It then creates five rule contexts and adds each to a single rules manager under a
 * string name. Every rule gets the same topology and collection objects, so the rules share state
 * by reading and writing the topology's available and current values. Callers obtain the populated
 * manager through GetRulesManager.
 */
using System.Collections.Generic;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;
using RuleEngine;
using Rules = AtsOptimumDtmKernelPresenters.ReferenceFilterRules.Rules;

namespace AtsOptimumDtmKernelPresenters.ReferenceFilterRules.RuleFactory
{
    public class ReferenceFilteringRulesFactory : IRuleEngineFactory
    {
        /// <summary>
        /// Created once per factory; every registration adds to this instance, and GetRulesManager
        /// hands out this same object.
        /// </summary>
        private readonly RulesManager _rulesManagerObj;
        private readonly AtsOptimumDtmTopologyModel _currentTopology;
        private readonly FirmwareReferenceInfoCollection _firmWareReferenceCollection;


        public ReferenceFilteringRulesFactory(AtsOptimumDtmTopologyModel currentTopology, FirmwareReferenceInfoCollection firmWareReferenceCollection)
        {
            _currentTopology = currentTopology;
            _firmWareReferenceCollection = firmWareReferenceCollection;
            _rulesManagerObj = new RulesManager();

            // Runs during construction, so creating a factory wipes any selections already held in
            // the passed topology before the rules are added.
            RegisterReferenceFilteringRulesFactory();
        }

        public RulesManager GetRulesManager()
        {
            return _rulesManagerObj;
        }

        /// <summary>
        /// Register all the rule engine factory here for all the scenario.
        /// </summary>
        private void RegisterReferenceFilteringRulesFactory()
        {
            RegisterResetTopologyRulesFactory();
            RegisterFirmWareVersionRuleContext();
            RegisterInternalReferenceRuleContext();
            RegisterMaxCurrentRuleContext();
            RegisterSearchReferenceRuleContext();
            RegisterOptionBoardRuleContext();
        }

        /// <summary>
        /// Registers no rule. It clears the topology's five available lists and sets every current
        /// value to empty, except the option card, which starts as "None".
        /// </summary>
        private void RegisterResetTopologyRulesFactory()
        {
            // First reset all the contents.
            _currentTopology.AvailableFirmwareVersions.Clear();
            _currentTopology.AvailableReferenceDisplayName.Clear();
            _currentTopology.AvailableReferenceList.Clear();
            _currentTopology.AvailableMaxCurrent.Clear();
            _currentTopology.AvailableOptionCards.Clear();

            // Initialize it with Default values.
            _currentTopology.AvailableOptionCards = new List<string> { "None" };
            _currentTopology.CurrentFirmwareVersion = string.Empty;
            _currentTopology.CurrentReference = string.Empty;
            _currentTopology.CurrentMaxCurrent = string.Empty;
            _currentTopology.CurrentOptionCard = "None";
            _currentTopology.SearchedText = string.Empty;
            _currentTopology.DisplayedReference = string.Empty;
            _currentTopology.DeviceName = string.Empty;
        }


        private void RegisterFirmWareVersionRuleContext()
        {
            var firmWareVersionRuleContext = new Rules.FirmWareVersionRuleContext(_currentTopology, _firmWareReferenceCollection);
            

            // The key is spelled "FirmwareVersionRuleContext" with a lowercase w, while the class
            // is FirmWareVersionRuleContext.
            _rulesManagerObj.AddRule("FirmwareVersionRuleContext", firmWareVersionRuleContext);
        }

        private void RegisterInternalReferenceRuleContext()
        {
            var internalReferenceRuleContext = new Rules.ReferenceRuleContext(_currentTopology, _firmWareReferenceCollection);
            
            _rulesManagerObj.AddRule("ReferenceRuleContext", internalReferenceRuleContext);
        }


        private void RegisterMaxCurrentRuleContext()
        {
            var maxCurrentRuleContext = new Rules.MaxCurrentRuleContext(_currentTopology, _firmWareReferenceCollection);

            _rulesManagerObj.AddRule("MaxCurrentRuleContext", maxCurrentRuleContext);
        }

        private void RegisterSearchReferenceRuleContext()
        {

            var searchReferenceRuleContext = new Rules.SearchReferenceRuleContext(_currentTopology, _firmWareReferenceCollection);

            _rulesManagerObj.AddRule("SearchReferenceRuleContext", searchReferenceRuleContext);
        }
        
        private void RegisterOptionBoardRuleContext()
        {
            var optionBoardRuleContext = new Rules.OptionBoardRuleContext(_currentTopology, _firmWareReferenceCollection);

            _rulesManagerObj.AddRule("OptionBoardRuleContext", optionBoardRuleContext);
        }
    }
}
