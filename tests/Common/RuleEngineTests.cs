using System;
using System.Collections.Generic;
using RuleEngine;
using Xunit;

namespace Dtm.Tests.Common
{
    public class RuleEngineTests
    {
        private sealed class Rule : IRule
        {
            private readonly Action _action;
            public Rule(Action action) { _action = action; }
            public void Execute() { _action(); }
        }

        [Fact]
        public void RulesOfAContextRunInTheOrderAdded()
        {
            var ran = new List<string>();
            var manager = new RulesManager();
            manager.AddRule("Ctx", new Rule(() => ran.Add("a")));
            manager.AddRule("Ctx", new List<IRule> { new Rule(() => ran.Add("b")), new Rule(() => ran.Add("c")) });
            manager.AddRule("Other", new Rule(() => ran.Add("x")));

            manager.ExecuteRuleContext("Ctx");

            Assert.Equal(new[] { "a", "b", "c" }, ran);
        }

        [Fact]
        public void AThrowingRuleStopsTheRestWithoutReachingTheCaller()
        {
            var ran = new List<string>();
            var manager = new RulesManager();
            manager.AddRule("Ctx", new Rule(() => ran.Add("a")));
            manager.AddRule("Ctx", new Rule(() => throw new InvalidOperationException()));
            manager.AddRule("Ctx", new Rule(() => ran.Add("c")));

            manager.ExecuteRuleContext("Ctx");

            Assert.Equal(new[] { "a" }, ran);
        }

        [Fact]
        public void UnknownOrNullContextRunsNothing()
        {
            var ran = new List<string>();
            var manager = new RulesManager();
            manager.AddRule(null, new Rule(() => ran.Add("null")));
            manager.AddRule("Ctx", new Rule(() => ran.Add("a")));

            manager.ExecuteRuleContext("Unknown");
            manager.ExecuteRuleContext(null);

            Assert.Empty(ran);
        }
    }
}
