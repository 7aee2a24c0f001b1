namespace Tools.Xml
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Helpers that write the XML buffers exchanged between the bricks.
    /// </summary>
    public static class Writing
    {
        /// <summary>
        /// Creates a writer filling the given builder.
        /// </summary>
        public static XmlWriter CreateXmlWriter(bool omitXmlDeclaration, bool indent, StringBuilder buffer)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = omitXmlDeclaration,
                Indent = indent
            };
            return XmlWriter.Create(buffer, settings);
        }

        /// <summary>
        /// Starts the document and its root element, in the given default namespace when there is
        /// one, and declares each (prefix, uri) pair on the root.
        /// </summary>
        public static void StartBuffer(XmlWriter writer, string rootName, string defaultNamespace = null, params KeyValuePair<string, string>[] namespaces)
        {
            writer.WriteStartDocument();
            if (string.IsNullOrEmpty(defaultNamespace))
            {
                writer.WriteStartElement(rootName);
            }
            else
            {
                writer.WriteStartElement(rootName, defaultNamespace);
            }
            if (namespaces != null)
            {
                foreach (KeyValuePair<string, string> ns in namespaces)
                {
                    writer.WriteAttributeString("xmlns", ns.Key, null, ns.Value);
                }
            }
        }

        /// <summary>
        /// Closes every open element and the document, and flushes the writer.
        /// </summary>
        public static void CloseBuffer(XmlWriter writer)
        {
            writer.WriteEndDocument();
            writer.Flush();
        }

        /// <summary>
        /// Writes the reader's attribute under a new name; throws XmlException when it is missing.
        /// </summary>
        public static void CopyAnAttribute(XmlReader reader, XmlWriter writer, string sourceName, string targetName)
        {
            string value = reader.GetAttribute(sourceName);
            if (value == null)
            {
                throw new XmlException("Mandatory attribute '" + sourceName + "' not found.");
            }
            writer.WriteAttributeString(targetName, value);
        }

        /// <summary>
        /// Writes the reader's attribute under a new name when the reader has it.
        /// </summary>
        public static void CopyAnAttributeIfExists(XmlReader reader, XmlWriter writer, string sourceName, string targetName)
        {
            string value = reader.GetAttribute(sourceName);
            if (value != null)
            {
                writer.WriteAttributeString(targetName, value);
            }
        }
    }
}
