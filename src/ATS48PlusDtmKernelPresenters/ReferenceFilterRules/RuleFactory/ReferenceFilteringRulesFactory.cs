/*
 * Builds the rule engine that filters drive references. One topology model and one firmware
 * reference collection are handed to every rule, and the rules are grouped under string context
 * names in a single RulesManager. A caller gets that manager through GetRulesManager and runs a
 * context by name. All rules in a context read and change the same model instance, so a value
 * written by one rule is visible to the next. Each context gets its own new rule instances, and
 * its list fixes which rules run after a given kind of selection changes.
 */
using ATS48PlusDtmKernelPresenters.ReferenceFilterRules.Rules;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using RuleEngine;
using System.Collections.Generic;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.ReferenceFilterRules.RuleFactory
{
    public class ReferenceFilteringRulesFactory : IRuleEngineFactory
    {
        private readonly TopologyModel _currentTopologyModel;
        private readonly FirmwareReferenceInfoCollection _firmwareReferenceInfoCollection;
        private readonly RulesManager _rulesManager;

        public ReferenceFilteringRulesFactory(TopologyModel currentTopologyModel,
            FirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
        {
            // The manager is created before InitializeRules runs, because every Initialize method
            // below registers its list into it.
            _rulesManager = new RulesManager();
            _firmwareReferenceInfoCollection = firmwareReferenceInfoCollection;
            _currentTopologyModel = currentTopologyModel;
            // Runs last so that the model and collection fields passed to every rule constructor
            // are already assigned.
            InitializeRules();
        }

        public RulesManager GetRulesManager()
        {
            return _rulesManager;
        }

        /// <summary>
        /// Registers six contexts. The call order here only decides the order of the AddRule calls;
        /// which rules a context runs is set by its own list.
        /// </summary>
        private void InitializeRules()
        {
            InitializeResetRuleContext();
            InitializeRulesForFirmwareContext();
            InitializeRulesForReferenceContext();
            InitializeRulesForMaxCurrentContext();
            InitializeRuleForSearchReference();
            InitializeRuleForOptionBoard();
        }

        #region Option board configuration

        private void InitializeRuleForOptionBoard()
        {
            List<IRule> optionBoardRuleList = new List<IRule>()
            {
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };
            _rulesManager.AddRule("OptionBoardRuleContext", optionBoardRuleList);
        }
        #endregion

        #region Search Reference Rule Configuration
        /// <summary>
        /// After a search text change, the search rule is followed by the max current rule, in that
        /// list order.
        /// </summary>
        private void InitializeRuleForSearchReference()
        {
            List<IRule> searchReferenceRuleList = new List<IRule>()
            {
                new SearchReferenceRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };
            _rulesManager.AddRule("SearchReferenceRuleContext", searchReferenceRuleList);
        }
        #endregion

        #region Reset Rule Configuration

        /// <summary>
        /// The widest list, with five rules: the reset rule first, then the firmware, reference,
        /// max current and option board rules. One run of this context therefore touches every
        /// filtered selection.
        /// </summary>
        private void InitializeResetRuleContext()
        {
            List<IRule> resetRuleList = new List<IRule>()
            {
                new ResetFilterRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new FirmWareVersionRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };
            _rulesManager.AddRule("ResetTopologyRuleContext", resetRuleList);
        }

        #endregion
        #region Firmware Version Rule configuration

        /// <summary>
        /// A firmware change re-runs the reference, max current and option board rules, and
        /// FirmWareVersionRuleContext is not among them. When the presenter runs this context, it
        /// has already stored the new version in the model.
        /// </summary>
        private void InitializeRulesForFirmwareContext()
        {
            List<IRule> firmwareVersionRuleList = new List<IRule>()
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };
            _rulesManager.AddRule("FirmwareVersionRuleContext", firmwareVersionRuleList);
        }
        #endregion

        #region Reference Rule Configuration

        /// <summary>
        /// A reference change re-runs only the max current rule.
        /// </summary>
        private void InitializeRulesForReferenceContext()
        {
            List<IRule> referenceRuleList = new List<IRule>
            {
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };
            _rulesManager.AddRule("ReferenceRuleContext", referenceRuleList);
        }
        #endregion

        #region Max Current Rule Configuration

        /// <summary>
        /// A max current change runs the reference rule in turn.
        /// </summary>
        private void InitializeRulesForMaxCurrentContext()
        {
            List<IRule> maxCurrentRuleList = new List<IRule>()
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection)
            };

            _rulesManager.AddRule("MaxCurrentRuleContext", maxCurrentRuleList);
        }
        #endregion
    }
}
