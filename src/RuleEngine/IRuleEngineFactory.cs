/*
 * Defines a source from which callers obtain a RulesManager instance.
 */
namespace RuleEngine
{
    public interface IRuleEngineFactory
    {
        RulesManager GetRulesManager();
    }
}
