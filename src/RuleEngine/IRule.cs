/*
 * Defines the action a rule performs when its context runs.
 */
namespace RuleEngine
{
    public interface IRule
    {
        void Execute();
    }
}
