/*
 * Builds a rules manager holding twelve named lists of reference-filtering rule contexts, each
 * context created over the same topology model and firmware reference collection passed to the
 * constructor. The constructor stores those two inputs, creates the manager and fills it at once,
 * so GetRulesManager hands back a complete registry. Every list gets its own new rule instances,
 * so no rule object is shared between lists. Several lists leave out the context whose name
 * matches their key, while the reset and search lists hold nearly the whole set.
 */
using System.Collections.Generic;
using K2Dtm.Common.TopologyDataModel;
using RuleEngine;
using ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.RuleFactory
{
    /// <summary>
    /// Apart from the constructor, its only public member is GetRulesManager.
    /// </summary>
    public class ReferenceFilteringRulesFactory:IRuleEngineFactory
    {
        private readonly TopologyModel _currentTopologyModel;
        private readonly FamilyFirmwareReferenceInfoCollection _firmwareReferenceInfoCollection;
        private readonly RulesManager _rulesManager;

        public ReferenceFilteringRulesFactory(TopologyModel currentTopologyModel, FamilyFirmwareReferenceInfoCollection firmwareReferenceInfoCollection)
        {
            // Both inputs are stored before InitializeRules runs; the rule constructors read these
            // readonly fields, and calling it earlier would pass them null.
            _rulesManager = new RulesManager();
            _firmwareReferenceInfoCollection = firmwareReferenceInfoCollection;
            _currentTopologyModel = currentTopologyModel;
            InitializeRules();
        }

        /// <summary>
        /// Returns the one manager built in the constructor, already holding all twelve keys; each
        /// call gives the same instance.
        /// </summary>
        public RulesManager GetRulesManager()
        {
            return _rulesManager;
        }
        /// <summary>
        /// Registers each key once, and the twelve keys are all distinct. Each list is built in the
        /// order written, so that is the order its rules sit in under their key.
        /// </summary>
        private void InitializeRules()
        {
            InitializeResetRuleContext();
            InitializeFirmwareRuleContext();
            InitializeReferenceRuleContext();
            InitializeCurrentRuleContext();
            InitializeIpRuleContext();
            InitializeVoltageRuleContext();
            InitializeSearchRuleContext();
            InitializePowerRuleContextOnChangeOfUnits();
            InitializePowerRule();
            InitializeRuleForOptionBoard();
            InitializeGetPreviousPowerUnitTypeRule();
            IntializeVoltageIPRuleContext();
        }

        /// <summary>
        /// Key "IpRuleContext" takes no IpRatingRuleContext; it holds the reference, power and
        /// max-current contexts.
        /// </summary>
        private void InitializeIpRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                 new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("IpRuleContext", rules);
        }
        /// <summary>
        /// Registered as "MaxCurrentRuleContext", a name not taken from this method, and holds no
        /// MaxCurrentRuleContext of its own; callers must use that key string.
        /// </summary>
        private void InitializeCurrentRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                   new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("MaxCurrentRuleContext", rules);
        }

        /// <summary>
        /// The broadest list: ResetFilterRuleContext comes first, followed by one of each other
        /// context except the search one, eight in all.
        /// </summary>
        private void InitializeResetRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new ResetFilterRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new FirmWareVersionRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new VoltageRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                
            };

            _rulesManager.AddRule("ResetTopologyRuleContext", rules);
        }

        /// <summary>
        /// Omits FirmWareVersionRuleContext but, unlike the voltage and reference lists, ends with
        /// OptionBoardRuleContext.
        /// </summary>
        private void InitializeFirmwareRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                   new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                
            };

            _rulesManager.AddRule("FirmwareVersionRuleContext", rules);
        }
        /// <summary>
        /// Starts with VoltageRuleContext and omits ReferenceInfoRuleContext.
        /// </summary>
        private void InitializeReferenceRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new VoltageRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("ReferenceRuleContext", rules);
        }

        /// <summary>
        /// Key "VoltageIPRule" differs from the method name and holds only the voltage and IP
        /// rating contexts, voltage first.
        /// </summary>
        private void IntializeVoltageIPRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new VoltageRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
              
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("VoltageIPRule", rules);
        }
        /// <summary>
        /// Holds the firmware, reference, IP rating, power and max-current contexts but not
        /// VoltageRuleContext.
        /// </summary>
        private void InitializeVoltageRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new FirmWareVersionRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("VoltageRuleContext", rules);
        }
      
        /// <summary>
        /// The only list containing SearchReferenceRuleContext; it sits after the firmware and
        /// reference contexts and before voltage, IP rating, power and max current.
        /// </summary>
        private void InitializeSearchRuleContext()
        {
            List<IRule> rules = new List<IRule>
            {
                new FirmWareVersionRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new SearchReferenceRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new VoltageRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("SearchReferenceRuleContext", rules);
        }

        /// <summary>
        /// Registered as "PowerRuleContext" and, unlike the units-change list, contains no
        /// PowerRuleContext.
        /// </summary>
        private void InitializePowerRule()
        {
            List<IRule> rules = new List<IRule>
            {
                new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                 new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("PowerRuleContext", rules);
        }
        /// <summary>
        /// Same contexts as the "PowerRuleContext" key plus PowerRuleContext itself, placed first.
        /// </summary>
        private void InitializePowerRuleContextOnChangeOfUnits()
        {
            List<IRule> rules = new List<IRule>
            {
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
               new ReferenceInfoRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                new IpRatingRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
                 new MaxCurrentRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("PowerRuleContextOnChangeOfUnits", rules);
        }
        /// <summary>
        /// A single-context list: only OptionBoardRuleContext.
        /// </summary>
        private void InitializeRuleForOptionBoard()
        {
            List<IRule> rules = new List<IRule>
            {
                new OptionBoardRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),
            };

            _rulesManager.AddRule("OptionBoardRuleContext", rules);
        }

        /// <summary>
        /// Holds only a PowerRuleContext, under a key that names no rule class.
        /// </summary>
        private void InitializeGetPreviousPowerUnitTypeRule()
        {
            List<IRule> rules = new List<IRule>
            {
                new PowerRuleContext(_currentTopologyModel, _firmwareReferenceInfoCollection),

            };

            _rulesManager.AddRule("GetPreviousPowerUnitTypeRule", rules);
        }
    }
}
