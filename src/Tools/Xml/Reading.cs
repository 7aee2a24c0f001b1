namespace Tools.Xml
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Helpers that read the XML buffers exchanged between the bricks.
    /// </summary>
    public static class Reading
    {
        /// <summary>
        /// Creates a reader over an XML string, keeping whitespace, comments and processing
        /// instructions.
        /// </summary>
        public static XmlReader CreateXmlReader(string xmlBuffer)
        {
            return CreateXmlReader(xmlBuffer, false, false, false);
        }

        public static XmlReader CreateXmlReader(string xmlBuffer, bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreWhitespace = ignoreWhitespace,
                IgnoreComments = ignoreComments,
                IgnoreProcessingInstructions = ignoreProcessingInstructions
            };
            return XmlReader.Create(new StringReader(xmlBuffer), settings);
        }

        /// <summary>
        /// Moves the reader to the next element of this name; throws XmlException when there is none.
        /// </summary>
        public static void ReadToMandatoryElement(XmlReader reader, string elementName)
        {
            if (!reader.ReadToFollowing(elementName))
            {
                throw new XmlException("Mandatory element '" + elementName + "' not found.");
            }
        }
    }
}
