namespace ParametersManager.Valorizations.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Descriptors.DataTypes.Mixed;
    using ParametersManager.Descriptors.Parameters;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Parameters;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Reads model files and model data. A model file looks like:
    /// <code>
    /// &lt;Model id="Environment"&gt;
    ///   &lt;DataType id="Mode" type="Enum" base="UInt16" defaultValue="Auto"&gt;&lt;Item id="Auto" value="0" label="Automatic"/&gt;&lt;/DataType&gt;
    ///   &lt;Configuration id="States" persistent="true" persistentAttributes="value"&gt;
    ///     &lt;Attribute id="DtmMode" type="String" value="DIRECT_MODE"/&gt;
    ///     &lt;Parameter id="Speed" template="device parameter" class="Ns.Class" persisted="true"&gt;
    ///       &lt;Attribute id="value" type="Int16" value="5" range="+[0;100]"&gt;&lt;Property id="unit" type="String" value="Hz"/&gt;&lt;/Attribute&gt;
    ///       &lt;AttributeLink id="max" path="CFG#Limits|PRM#Speed|ATB#value"/&gt;
    ///     &lt;/Parameter&gt;
    ///   &lt;/Configuration&gt;
    ///   &lt;Group id="All" persistent="true"&gt;&lt;ParameterRef path="CFG#States|PRM#Speed"/&gt;&lt;/Group&gt;
    /// &lt;/Model&gt;
    /// </code>
    /// Model data holds the saved values (also of the attributes a parameter's template holds in code, set back through the parameter): &lt;ModelData modelId="..."&gt;&lt;Attribute path="CFG#..|ATB#.." value=".."/&gt;
    /// &lt;Group path="GRP#.."&gt;&lt;ParameterRef path=".."/&gt;&lt;/Group&gt;&lt;/ModelData&gt;.
    /// </summary>
    public sealed class ModelReader
    {
        /// <summary>What stands between a parameter's path and the id of one of its attributes.</summary>
        private const string HeldAttributeKey = "|ATB#";

        private readonly IDictionary<string, IDataType> dataTypes;
        private readonly Func<ParameterDescriptor, string, Parameter> parameterFactory;
        private readonly Dictionary<string, DataTypeFactory> factories = new Dictionary<string, DataTypeFactory>();
        private readonly List<Tuple<Parameter, string, string>> pendingLinks = new List<Tuple<Parameter, string, string>>();

        /// <param name="knownDataTypes">Data types by id; the types a model declares are added to it.</param>
        /// <param name="customParameterFactory">Builds a parameter of the class a Parameter element names; null when it names none.</param>
        public ModelReader(IDictionary<string, IDataType> knownDataTypes, Func<ParameterDescriptor, string, Parameter> customParameterFactory)
        {
            this.dataTypes = knownDataTypes;
            this.parameterFactory = customParameterFactory;
            foreach (DataTypeFactory factory in new DataTypeFactory[]
            {
                new StringTypeFactory(), new Int16TypeFactory(), new UInt16TypeFactory(), new Int32TypeFactory(),
                new UInt32TypeFactory(), new EnumTypeFactory(), new MixedTypeFactory(), new RegisterTypeFactory(),
            })
            {
                this.factories[factory.Name] = factory;
            }
        }

        /// <summary>The built-in data types every model can use.</summary>
        public static IDictionary<string, IDataType> BuiltInDataTypes()
        {
            return new Dictionary<string, IDataType>
            {
                { StringTypeConstants._Name, StringTypeFactory._StringType },
                { "Boolean", BooleanType._BooleanType },
                { "Int16", Int16TypeFactory._Int16Type },
                { "UInt16", UInt16TypeFactory._UInt16Type },
                { "Int32", Int32TypeFactory._Int32Type },
                { "UInt32", UInt32TypeFactory._UInt32Type },
                { "ListOfStrings", ListOfStringsType._ListOfStringsType },
            };
        }

        public static XmlDocument Parse(string xml)
        {
            XmlDocument document = new XmlDocument { XmlResolver = null };
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Prohibit };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                document.Load(reader);
            }
            return document;
        }

        /// <summary>Reads the first Model element of the text.</summary>
        public Model Read(string modelXml, string source)
        {
            XmlElement modelElement = Parse(modelXml).GetElementsByTagName("Model").OfType<XmlElement>().FirstOrDefault();
            if (modelElement == null)
            {
                throw new FormatException("No Model element in " + source);
            }
            Model model = new Model(Required(modelElement, "id"), source);
            List<KeyValuePair<Group, string>> references = new List<KeyValuePair<Group, string>>();
            foreach (XmlElement child in modelElement.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "DataTypes":
                        foreach (XmlElement typeElement in child.ChildNodes.OfType<XmlElement>())
                        {
                            this.ReadDataType(model, typeElement);
                        }
                        break;
                    case "DataType":
                        this.ReadDataType(model, child);
                        break;
                    case "Configuration":
                        model.Add(this.ReadConfiguration(child));
                        break;
                    case "Group":
                        model.Add(this.ReadGroup(child, references));
                        break;
                    case "File":
                        model.AddFile(child);
                        break;
                }
            }
            foreach (Tuple<Parameter, string, string> link in this.pendingLinks)
            {
                if (model.Find(link.Item3) is IExtendedAttribute linked)
                {
                    link.Item1.AddLinkedAttribute(link.Item2, linked);
                }
            }
            this.pendingLinks.Clear();
            foreach (KeyValuePair<Group, string> reference in references)
            {
                if (model.Find(reference.Value) is IParameter parameter)
                {
                    reference.Key.AddParameter(parameter);
                }
            }
            foreach (KeyValuePair<Group, string> reference in references)
            {
                reference.Key.MarkLoaded();
            }
            return model;
        }

        private void ReadDataType(Model model, XmlElement typeElement)
        {
            string id = Required(typeElement, "id");
            string kind = Required(typeElement, "type");
            DataTypeFactory factory;
            if (!this.factories.TryGetValue(kind, out factory))
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unknown kind ({0}) of data type {1}.", kind, id));
            }
            string baseType = typeElement.GetAttribute("base");
            IDataType dataType;
            if (factory is EnumTypeFactory enumFactory && baseType.Length > 0)
            {
                dataType = enumFactory.InstantiateDataType(id, baseType);
            }
            else if (factory is MixedTypeFactory mixedFactory)
            {
                dataType = mixedFactory.InstantiateDataType(id, baseType);
            }
            else if (factory is RegisterTypeFactory registerFactory && baseType.Length > 0)
            {
                dataType = registerFactory.InstantiateDataType(id, baseType);
            }
            else
            {
                dataType = factory.InstantiateDataType(id);
            }
            // A shared type (the free-text one) is only given another name.
            if (!this.dataTypes.Values.Contains(dataType))
            {
                (dataType as DataType)?.Initialize(typeElement);
            }
            this.dataTypes[id] = dataType;
            model.DataTypeIds.Add(id);
        }

        private Configuration ReadConfiguration(XmlElement element)
        {
            string attributes = element.GetAttribute("persistentAttributes");
            IList<string> persistentAttributes = element.HasAttribute("persistentAttributes")
                ? attributes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToList()
                : null;
            Configuration configuration = new Configuration(Required(element, "id"), Flag(element, "persistent"), persistentAttributes);
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "Configuration":
                        configuration.Add(this.ReadConfiguration(child));
                        break;
                    case "Parameter":
                        configuration.Add(this.ReadParameter(child));
                        break;
                    case "Attribute":
                        configuration.Add(this.ReadAttribute(child, false));
                        break;
                }
            }
            return configuration;
        }

        private Parameter ReadParameter(XmlElement element)
        {
            ParameterDescriptor descriptor = new ParameterDescriptor(Required(element, "id"), element.GetAttribute("template"), Flag(element, "persisted"));
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Attribute"))
            {
                descriptor.Attributes.Add(this.ReadAttribute(child, false));
            }
            string className = element.GetAttribute("class");
            Parameter parameter = className.Length > 0 ? this.parameterFactory?.Invoke(descriptor, className) : null;
            if (parameter == null)
            {
                parameter = new Parameter(descriptor.Id, descriptor.TemplateId, descriptor.Persisted);
                foreach (Attribute attribute in descriptor.Attributes)
                {
                    parameter.AddAttribute(attribute);
                }
            }
            foreach (XmlElement link in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "AttributeLink"))
            {
                this.pendingLinks.Add(Tuple.Create(parameter, Required(link, "id"), Required(link, "path")));
            }
            return parameter;
        }

        private Group ReadGroup(XmlElement element, List<KeyValuePair<Group, string>> references)
        {
            Group group = new Group(Required(element, "id"), Flag(element, "persistent"));
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "Group":
                        group.AddSubGroup(this.ReadGroup(child, references));
                        break;
                    case "ParameterRef":
                        references.Add(new KeyValuePair<Group, string>(group, Required(child, "path")));
                        break;
                    case "Attribute":
                        group.AddAttribute(this.ReadAttribute(child, false));
                        break;
                }
            }
            group.MarkLoaded();
            return group;
        }

        private Attribute ReadAttribute(XmlElement element, bool isProperty)
        {
            string id = Required(element, "id");
            string typeId = element.HasAttribute("type") ? element.GetAttribute("type") : StringTypeConstants._Name;
            Attribute attribute = this.BuildAttribute(id, typeId, element.HasAttribute("value") ? element.GetAttribute("value") : null, Flag(element, "constant"));
            if (attribute == null)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Value '{0}' of attribute {1} is not a {2}.", element.GetAttribute("value"), id, typeId));
            }
            attribute.IsProperty = isProperty;
            if (element.HasAttribute("range"))
            {
                attribute.UpdateRange(element.GetAttribute("range"));
            }
            if (element.GetAttribute("checkRange") == "false")
            {
                attribute.RangeCheckRequired = false;
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Property"))
            {
                attribute.AddProperty(this.ReadAttribute(child, true));
            }
            return attribute;
        }

        /// <summary>An attribute of a known data type; null for a value the type can't hold.</summary>
        public Attribute BuildAttribute(string id, string typeId, string value, bool asConstant)
        {
            IDataType dataType;
            if (!this.dataTypes.TryGetValue(typeId, out dataType))
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unknown data type {0} for attribute {1}.", typeId, id));
            }
            if (value != null && !dataType.CanParse(value))
            {
                return null;
            }
            return dataType.InstantiateAttribute(id, asConstant, value ?? (dataType as DataType)?.GetDefaultValue());
        }

        /// <summary>Sets the saved values and group contents of a model data text onto the model.</summary>
        public static void ApplyData(Model model, string modelDataXml)
        {
            XmlElement data = Parse(modelDataXml).GetElementsByTagName("ModelData").OfType<XmlElement>().FirstOrDefault();
            if (data == null)
            {
                return;
            }
            foreach (XmlElement child in data.ChildNodes.OfType<XmlElement>())
            {
                string path = child.GetAttribute("path");
                IElement target = model.Find(path);
                int held = path.LastIndexOf(HeldAttributeKey, StringComparison.Ordinal);
                if (child.Name == "Attribute" && target is IAttribute attribute)
                {
                    attribute.ChangeFromString(model, child.GetAttribute("value"), true);
                }
                else if (child.Name == "Attribute" && target == null && held > 0 && model.Find(path.Substring(0, held)) is IParameter holder)
                {
                    holder.SetAttributeValue(path.Substring(held + HeldAttributeKey.Length), child.GetAttribute("value"), true);
                }
                else if (child.Name == "Group" && target is Group group)
                {
                    group.Clear();
                    foreach (XmlElement reference in child.ChildNodes.OfType<XmlElement>())
                    {
                        if (model.Find(reference.GetAttribute("path")) is IParameter parameter)
                        {
                            group.AddParameter(parameter);
                        }
                    }
                    group.MarkLoaded();
                }
            }
        }

        /// <summary>
        /// The values of the persistent configurations (only the listed parameter attributes when
        /// a configuration lists some, those its template holds among them), those of the parameters marked persisted, and the content of the persistent groups.
        /// </summary>
        public static string SaveData(Model model)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("ModelData");
            root.SetAttribute("modelId", model.Id);
            document.AppendChild(root);
            foreach (Configuration configuration in model.GetConfigurations().OfType<Configuration>())
            {
                SaveConfiguration(model, configuration, root);
            }
            Queue<IGroup> groups = new Queue<IGroup>(model.GetGroups());
            while (groups.Count > 0)
            {
                IGroup group = groups.Dequeue();
                if (group.IsPersistent)
                {
                    XmlElement groupElement = AddPathElement(root, "Group", model, group);
                    foreach (IParameter parameter in group.GetParameters())
                    {
                        AddPathElement(groupElement, "ParameterRef", model, parameter);
                    }
                }
                foreach (IGroup subGroup in group.GetSubgroups())
                {
                    groups.Enqueue(subGroup);
                }
            }
            return document.OuterXml;
        }

        private static void SaveConfiguration(Model model, Configuration configuration, XmlElement root)
        {
            if (configuration.IsPersistent)
            {
                foreach (IExtendedAttribute attribute in configuration.GetAttributes())
                {
                    AddPathElement(root, "Attribute", model, attribute).SetAttribute("value", attribute.AsString());
                }
                foreach (IParameter parameter in configuration.GetParameters())
                {
                    foreach (IExtendedAttribute attribute in parameter.GetAttributes().Values)
                    {
                        if (configuration.PersistentParameterAttributes == null || configuration.PersistentParameterAttributes.Contains(attribute.Id))
                        {
                            AddPathElement(root, "Attribute", model, attribute).SetAttribute("value", attribute.AsString());
                        }
                    }
                    // A listed attribute that the parameter's template holds in code (a customer configuration) is saved by its id.
                    foreach (string id in configuration.PersistentParameterAttributes ?? new string[0])
                    {
                        string value = parameter.GetAttribute(id) == null && parameter.HasAttribute(id) ? parameter.GetAttributeValue(id) : null;
                        if (value != null)
                        {
                            XmlElement held = AddPathElement(root, "Attribute", model, parameter);
                            held.SetAttribute("path", held.GetAttribute("path") + HeldAttributeKey + id);
                            held.SetAttribute("value", value);
                        }
                    }
                }
            }
            // A parameter marked persisted keeps its values in a configuration that is not persistent (a device state a save sets).
            foreach (IExtendedAttribute attribute in configuration.GetParameters().Where(parameter => parameter.Persisted && !configuration.IsPersistent).SelectMany(parameter => parameter.GetAttributes().Values))
            {
                AddPathElement(root, "Attribute", model, attribute).SetAttribute("value", attribute.AsString());
            }
            foreach (Configuration subConfiguration in configuration.GetSubConfigurations().OfType<Configuration>())
            {
                SaveConfiguration(model, subConfiguration, root);
            }
        }

        private static XmlElement AddPathElement(XmlElement parent, string name, Model model, IElement element)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.SetAttribute("path", element.Path.Substring(model.Path.Length + 1));
            parent.AppendChild(child);
            return child;
        }

        private static string Required(XmlElement element, string attributeName)
        {
            if (!element.HasAttribute(attributeName))
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "{0} element without {1}.", element.Name, attributeName));
            }
            return element.GetAttribute(attributeName);
        }

        private static bool Flag(XmlElement element, string attributeName)
        {
            return string.Equals(element.GetAttribute(attributeName), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
