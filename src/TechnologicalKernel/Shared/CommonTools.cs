using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using KernelInterfaces.Architecture;
using Tools.Xml;

namespace TechnologicalKernel.Shared
{
    /// <summary>
    /// XML and reflection helpers of the technological kernel: readers over the XML buffers the
    /// kernel exchanges (validated against the kernel's schemas when these are on disk), writers
    /// that build them, and the loading of the architecture layer's assembly.
    /// </summary>
    public static class CommonTools
    {
        public static XmlReader CreateXmlReader(IFilesManager filesManager, string xmlBuffer)
        {
            return CreateXmlReader(filesManager, xmlBuffer, false, false, false);
        }

        public static XmlReader CreateXmlReader(IFilesManager filesManager, string xmlBuffer,
            bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            return CreateXmlReader(filesManager, xmlBuffer, ignoreWhitespace, ignoreComments, ignoreProcessingInstructions, null);
        }

        /// <summary>
        /// Reader over an XML buffer, validated against the schema at schemaPath as the files
        /// manager resolves it; a validation error throws XmlSchemaValidationException while reading.
        /// </summary>
        public static XmlReader CreateXmlReader(IFilesManager filesManager, string xmlBuffer,
            bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions, string schemaPath)
        {
            XmlReaderSettings settings = CreateSettings(ignoreWhitespace, ignoreComments, ignoreProcessingInstructions);
            if (filesManager != null && schemaPath != null)
            {
                settings = filesManager.BuildXmlReaderSettings(schemaPath, settings);
            }
            return XmlReader.Create(new StringReader(xmlBuffer), settings);
        }

        public static XmlReader CreateXmlReader(string xmlBuffer, bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            return XmlReader.Create(new StringReader(xmlBuffer), CreateSettings(ignoreWhitespace, ignoreComments, ignoreProcessingInstructions));
        }

        /// <summary>
        /// Reader over an XML buffer; with validate, it is validated against the schema file at
        /// schemaPath when that file is on disk.
        /// </summary>
        public static XmlReader CreateXmlReader(bool validate, string xmlBuffer, bool ignoreWhitespace,
            bool ignoreComments, bool ignoreProcessingInstructions, string schemaPath)
        {
            XmlReaderSettings settings = CreateSettings(ignoreWhitespace, ignoreComments, ignoreProcessingInstructions);
            if (validate && schemaPath != null && File.Exists(schemaPath))
            {
                settings.Schemas.Add(null, schemaPath);
                settings.ValidationType = ValidationType.Schema;
            }
            return XmlReader.Create(new StringReader(xmlBuffer), settings);
        }

        private static XmlReaderSettings CreateSettings(bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            return new XmlReaderSettings
            {
                IgnoreWhitespace = ignoreWhitespace,
                IgnoreComments = ignoreComments,
                IgnoreProcessingInstructions = ignoreProcessingInstructions
            };
        }

        /// <summary>Writer filling the builder, with or without the XML declaration.</summary>
        public static XmlWriter CreateXmlWriter(bool omitXmlDeclaration, StringBuilder buffer)
        {
            return XmlWriter.Create(buffer, new XmlWriterSettings { OmitXmlDeclaration = omitXmlDeclaration });
        }

        public static void StartBuffer(XmlWriter writer, string rootName, string defaultNamespace, params KeyValuePair<string, string>[] namespaces)
        {
            Writing.StartBuffer(writer, rootName, defaultNamespace, namespaces);
        }

        public static void StartBuffer(XmlWriter writer, string rootName, string defaultNamespace, IDictionary<string, string> namespaces)
        {
            Writing.StartBuffer(writer, rootName, defaultNamespace, namespaces.ToArray());
        }

        public static void CloseBuffer(XmlWriter writer)
        {
            Writing.CloseBuffer(writer);
        }

        public static void CopyAnAttribute(XmlReader reader, XmlWriter writer, string sourceName, string targetName)
        {
            Writing.CopyAnAttribute(reader, writer, sourceName, targetName);
        }

        public static void CopyAnAttributeIfExists(XmlReader reader, XmlWriter writer, string sourceName, string targetName)
        {
            Writing.CopyAnAttributeIfExists(reader, writer, sourceName, targetName);
        }

        /// <summary>Writes a boolean given as text ("1"/"true" or "0"/"false") as an FDT boolean attribute ("true" or "false"); nothing when the text is missing.</summary>
        public static void WriteAsBooleanAttribute(XmlWriter writer, string value, string attributeName)
        {
            if (value != null)
            {
                bool set = value.Trim() == "1" || string.Equals(value.Trim(), "true", StringComparison.OrdinalIgnoreCase);
                writer.WriteAttributeString(attributeName, set ? "true" : "false");
            }
        }

        /// <summary>
        /// Value of an attribute of the first element of this name in the buffer (validated
        /// against schemaPath); throws XmlException when the element is missing.
        /// </summary>
        public static string GetAttributeValueOfFollowing(IFilesManager filesManager, string xmlBuffer, string schemaPath,
            string elementName, string attributeName)
        {
            using (XmlReader reader = CreateXmlReader(filesManager, xmlBuffer, true, true, true, schemaPath))
            {
                Reading.ReadToMandatoryElement(reader, elementName);
                return reader.GetAttribute(attributeName);
            }
        }

        /// <summary>
        /// Loads the assembly at assemblyPath and creates its first public class that implements
        /// interfaceType; throws TypeLoadException when it has none.
        /// </summary>
        public static object InstanciateByReflection(string assemblyPath, Type interfaceType)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type implementation = assembly.GetExportedTypes().FirstOrDefault(
                t => t.IsClass && !t.IsAbstract && interfaceType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            if (implementation == null)
            {
                throw new TypeLoadException("No class implementing '" + interfaceType.FullName + "' in '" + assemblyPath + "'.");
            }
            return Activator.CreateInstance(implementation);
        }
    }
}
