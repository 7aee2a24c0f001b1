/*
 * Groups rules under string context names and runs each context's rules on request. AddRule
 * appends to an existing context's list or creates one, and ExecuteRuleContext calls Execute on
 * every rule in that list in insertion order. Exceptions in every public method are caught and
 * discarded, so failures give callers no signal.
 */
using System;
using System.Collections.Generic;


namespace RuleEngine
{
    public class RulesManager
    {
        /// <summary>
        /// Maps each context name to its rules; the default string key comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        private readonly Dictionary<string, List<IRule>> _ruleCollection;

        public RulesManager()
        {
            _ruleCollection = new Dictionary<string, List<IRule>>();
        }


        /// <summary>
        /// Adds a rule to the given rule context, creating the context if it does not exist yet.
        /// </summary>
        /// <param name="ruleContext"></param>
        /// <param name="ruleDefinition"></param>
        public void AddRule(String ruleContext, IRule ruleDefinition)
        {
            try
            {
                List<IRule> rules;
                // A null context makes ContainsKey throw ArgumentNullException, which is caught,
                // so nothing is added.
                if (_ruleCollection.ContainsKey(ruleContext))
                {
                    rules = _ruleCollection[ruleContext];
                    rules.Add(ruleDefinition);
                }
                else
                {
                    rules = new List<IRule>() { ruleDefinition };
                    _ruleCollection.Add(ruleContext, rules);
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }
        }

        public void AddRule(String ruleContext, List<IRule> listOfRules)
        {
            try
            {
                if (_ruleCollection.ContainsKey(ruleContext))
                {
                    foreach (IRule rule in listOfRules)
                    {
                        AddRule(ruleContext, rule);
                    }
                }
                else
                {
                    // Stores the caller's list itself, so later changes to that list alter this
                    // context.
                    _ruleCollection.Add(ruleContext, listOfRules);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function executes all rules attached to a rule context
        /// 
        /// </summary>
        /// <param name="ruleContext"></param>

        public void ExecuteRuleContext(String ruleContext)
        {
            try
            {
                if (_ruleCollection.ContainsKey(ruleContext))
                {
                    // If one rule throws, the later rules in this context are skipped.
                    foreach (IRule rule in _ruleCollection[ruleContext])
                    {
                        rule.Execute();
                    }
                }
            }
            catch (Exception)
            {
            }


        }
    }
}
