/*
 * Builds a RulesManager that holds five named rule lists, each keyed by a context name. Every rule
 * is built from the same topology model and firmware reference collection. The constructor
 * registers all of the lists, so GetRulesManager returns an already filled manager. Each list
 * holds the rules tied to a change in that context. A reset lists the reset, firmware, reference
 * and max-current rules. A firmware change lists the reference and max-current rules, and a
 * reference change lists the max-current rule. A max-current change lists the reference-info rule,
 * and a search lists the search and max-current rules.
 */
using System.Collections.Generic;
using AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;
using RuleEngine;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.RuleFactory
{
    public class ReferenceFilteringRulesFactory : IRuleEngineFactory
    {
        private readonly TopologyModel _currentTopologyModel;

        private readonly FirmwareReferenceInfoCollection _firmwareReferenceInfoCollection;

        private readonly RulesManager _rulesManager;

        public ReferenceFilteringRulesFactory(TopologyModel currentTopologyModel, FirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
        {
            // A new manager for each factory, so rules from two factories never share a manager.
            _rulesManager = new RulesManager();
            _firmwareReferenceInfoCollection = firmwareReferenceInfoCollection;
            _currentTopologyModel = currentTopologyModel;
            // Registration runs inside the constructor, so no caller can reach the manager before
            // it is filled.
            InitializeRules();
        }

        public RulesManager GetRulesManager()
        {
            // Returns the same instance on every call; rules added to it later are seen by every
            // holder.
            return _rulesManager;
        }

        private void InitializeRules()
        {
            // Registers the five lists under distinct keys; the call order only sets the order in
            // which the keys are added.
            InitializeResetRuleContext();
            InitializeRulesForFirmwareContext();
            InitializeRulesForReferenceContext();
            InitializeRulesForMaxCurrentContext();
            InitializeRuleForSearchReference();
        }

        private void InitializeRuleForSearchReference()
        {
            var listRules = new List<IRule>
            {
                new SearchReferenceRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };
            // nameof yields the key "SearchReferenceRuleContext"; the search rule is paired with
            // the max-current rule.
            _rulesManager.AddRule(nameof(SearchReferenceRuleContext), listRules);
        }

        private void InitializeResetRuleContext()
        {
            var listRules = new List<IRule>
            {
                new ResetFilterRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new FirmWareVersionRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            // The reset key lists every rule type in turn, from the reset filter through firmware
            // and reference to max current.
            _rulesManager.AddRule("ResetTopologyRuleContext", listRules);
        }

        private void InitializeRulesForFirmwareContext()
        {
            var listRules = new List<IRule>
            {
                new ReferenceInfoRuleContext(_currentTopologyModel,_firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            // A firmware change lists the reference-info and max-current rules, but not the
            // firmware rule itself.
            _rulesManager.AddRule("FirmwareVersionRuleContext", listRules);
        }

        private void InitializeRulesForReferenceContext()
        {
            var listRules = new List<IRule>
            {
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };
            // A reference change lists only the max-current rule.
            _rulesManager.AddRule("ReferenceRuleContext", listRules);
        }

        private void InitializeRulesForMaxCurrentContext()
        {
            var listRules = new List<IRule>
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };
            // The key is "MaxCurrentRuleContext", and its list points back to the reference-info
            // rule.
            _rulesManager.AddRule(nameof(MaxCurrentRuleContext), listRules);
        }
    }
}
