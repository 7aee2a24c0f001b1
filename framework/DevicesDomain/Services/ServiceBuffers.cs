using System.Text;
using System.Xml;
using Tools.Xml;

namespace DevicesDomain.Services
{
    /// <summary>The XML buffers the start's services take and answer: one element with attributes.</summary>
    internal static class ServiceBuffers
    {
        /// <summary>The attribute of the arguments' root element; null when absent. Throws XmlException when the root is another element.</summary>
        public static string ReadAttribute(object[] arguments, string rootName, string attributeName)
        {
            XmlDocument buffer = new XmlDocument();
            buffer.LoadXml(arguments != null && arguments.Length > 0 ? arguments[0] as string ?? string.Empty : string.Empty);
            if (buffer.DocumentElement.Name != rootName)
            {
                throw new XmlException("'" + rootName + "' expected, '" + buffer.DocumentElement.Name + "' found.");
            }
            XmlAttribute attribute = buffer.DocumentElement.Attributes[attributeName];
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>The root element with the attributes (name, value, ...) whose value is not null, and the raw content.</summary>
        public static string Write(string rootName, string rawContent, params string[] attributes)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, rootName);
                for (int i = 0; i + 1 < attributes.Length; i += 2)
                {
                    if (attributes[i + 1] != null)
                    {
                        writer.WriteAttributeString(attributes[i], attributes[i + 1]);
                    }
                }
                if (!string.IsNullOrEmpty(rawContent))
                {
                    writer.WriteRaw(rawContent);
                }
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }
    }
}
