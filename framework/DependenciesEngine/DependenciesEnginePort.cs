using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM.Architecture;

namespace DependenciesEngine
{
    /// <summary>
    /// Keeps function states in step with attribute values. A dependencies file reads:
    /// <code>
    /// &lt;Dependencies&gt;
    ///   &lt;Dependency attribute="full attribute path" value="Admin"&gt;
    ///     &lt;FunctionState model="SystemFunctions" function="Connect" state="Status.enabled"/&gt;
    ///   &lt;/Dependency&gt;
    /// &lt;/Dependencies&gt;
    /// </code>
    /// Each function state is "true" while the attribute holds the value and "false" otherwise.
    /// The attribute is looked up in the registered attribute providers, and followed as it changes.
    /// </summary>
    public class DependenciesEnginePort : FunctionalPort, IDependenciesEngine
    {
        private sealed class Dependency
        {
            public string AttributePath;
            public string Value;
            public List<XmlElement> FunctionStates;
            public IAttribute Attribute;
        }

        private readonly object sync = new object();
        private readonly List<IParametersManagerPort> providers = new List<IParametersManagerPort>();
        private readonly List<Dependency> dependencies = new List<Dependency>();

        public DependenciesEnginePort(IArchitectureElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The functions whose states the dependencies set; none while null.
        /// </summary>
        public IFunctionsProvider FunctionsProvider { get; set; }

        public void RegisterAttributeProvider(IParametersManagerPort attributeProvider)
        {
            lock (sync)
            {
                if (attributeProvider != null && !providers.Contains(attributeProvider))
                {
                    providers.Add(attributeProvider);
                }
            }
            ResolveAll();
        }

        /// <summary>
        /// Stops following the attributes of the provider.
        /// </summary>
        public void UnregisterAttributeProvider(IParametersManagerPort attributeProvider)
        {
            lock (sync)
            {
                providers.Remove(attributeProvider);
                foreach (Dependency dependency in dependencies.Where(d => d.Attribute != null && attributeProvider.GetAttribute(d.AttributePath) == d.Attribute))
                {
                    dependency.Attribute.ValueChanged -= OnValueChanged;
                    dependency.Attribute = null;
                }
            }
        }

        /// <summary>
        /// Reads the dependencies of the file; with registerConsumerDependencies they are followed
        /// and applied at once.
        /// </summary>
        public void LoadDependenciesFile(string filePath, bool registerConsumerDependencies)
        {
            XmlDocument file = new XmlDocument();
            file.Load(filePath);
            if (!registerConsumerDependencies)
            {
                return;
            }
            lock (sync)
            {
                foreach (XmlElement element in file.DocumentElement.SelectNodes("Dependency"))
                {
                    dependencies.Add(new Dependency
                    {
                        AttributePath = element.GetAttribute("attribute"),
                        Value = element.GetAttribute("value"),
                        FunctionStates = element.SelectNodes("FunctionState").Cast<XmlElement>().ToList()
                    });
                }
            }
            ResolveAll();
        }

        /// <summary>
        /// Finds the attribute of each dependency not yet followed, follows it and applies it.
        /// </summary>
        private void ResolveAll()
        {
            List<Dependency> resolved = new List<Dependency>();
            lock (sync)
            {
                foreach (Dependency dependency in dependencies.Where(d => d.Attribute == null))
                {
                    dependency.Attribute = providers.Select(p => p.GetAttribute(dependency.AttributePath)).FirstOrDefault(a => a != null);
                    if (dependency.Attribute != null)
                    {
                        dependency.Attribute.ValueChanged += OnValueChanged;
                        resolved.Add(dependency);
                    }
                }
            }
            resolved.ForEach(Apply);
        }

        private void OnValueChanged(object sender, IAttribute attribute)
        {
            List<Dependency> changed;
            lock (sync)
            {
                changed = dependencies.Where(d => d.Attribute == attribute).ToList();
            }
            changed.ForEach(Apply);
        }

        private void Apply(Dependency dependency)
        {
            IFunctionsProvider functions = FunctionsProvider;
            if (functions == null)
            {
                return;
            }
            string state = XmlConvert.ToString(dependency.Attribute.AsString() == dependency.Value);
            foreach (XmlElement functionState in dependency.FunctionStates)
            {
                functions.ChangeFunctionState(functionState.GetAttribute("model"), functionState.GetAttribute("function"), functionState.GetAttribute("state"), state);
            }
        }

        protected override void DoRelease()
        {
            lock (sync)
            {
                foreach (Dependency dependency in dependencies.Where(d => d.Attribute != null))
                {
                    dependency.Attribute.ValueChanged -= OnValueChanged;
                }
                dependencies.Clear();
                providers.Clear();
            }
        }
    }
}
