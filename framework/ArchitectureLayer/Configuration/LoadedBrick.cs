using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;

namespace ArchitectureLayer.Configuration
{
    /// <summary>
    /// A brick the kernel loaded, with its element of the modules configuration, the consumed
    /// ports bound to it and the informations it registered.
    /// </summary>
    internal sealed class LoadedBrick
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal LoadedBrick(Brick brick, XmlElement configuration)
        {
            Brick = brick;
            Configuration = configuration;
            ConsumedPorts = new List<KeyValuePair<MemberInfo, string>>();
            Informations = new List<string>();
        }

        internal Brick Brick { get; private set; }

        internal XmlElement Configuration { get; private set; }

        internal List<KeyValuePair<MemberInfo, string>> ConsumedPorts { get; private set; }

        internal List<string> Informations { get; private set; }

        /// <summary>The BrickDefinition of the brick as a document of its own, or null.</summary>
        internal static XmlDocument DefinitionOf(XmlElement configuration)
        {
            XmlNode definition = configuration.SelectSingleNode("BrickDefinition");
            if (definition == null)
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.ImportNode(definition, true));
            return document;
        }

        /// <summary>The fields of the type and of its bases, private ones included.</summary>
        internal static IEnumerable<FieldInfo> FieldsOf(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        internal static IEnumerable<MemberInfo> MembersOf(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                foreach (MemberInfo member in current.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    yield return member;
                }
                foreach (MemberInfo member in current.GetProperties(InstanceMembers | BindingFlags.DeclaredOnly).Where(p => p.GetIndexParameters().Length == 0))
                {
                    yield return member;
                }
            }
        }

        internal static object GetValue(MemberInfo member, object target)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
        }

        internal static void SetValue(MemberInfo member, object target, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value, null);
            }
        }

        /// <summary>The ports the brick provides now, by the id of their [ProvidedPort].</summary>
        internal IEnumerable<KeyValuePair<string, object>> ProvidedPorts()
        {
            foreach (MemberInfo member in MembersOf(Brick.GetType()))
            {
                ProvidedPortAttribute provided = (ProvidedPortAttribute)Attribute.GetCustomAttribute(member, typeof(ProvidedPortAttribute), true);
                object port = provided != null ? GetValue(member, Brick) : null;
                if (port != null)
                {
                    yield return new KeyValuePair<string, object>(provided.PortId, port);
                }
            }
        }
    }
}
