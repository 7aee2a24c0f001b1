/*
 * One XML-mapped template entry: the result key, the byte offset and length in the file, the
 * decoding type and a flag position for dynamic mapping.
 */
using System.Xml.Serialization;

namespace CommonDiagnosticsFileDecoder
{
    [System.Serializable]
    public class ParameterDataStructure
    {
        [System.Xml.Serialization.XmlElement("Code")]
        public string Code;

        /// <summary>
        /// Rewritten in place by FileDecoder.DynamicMapping.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Index")]
        public uint Index;

        [System.Xml.Serialization.XmlElement("NumberOfBytes")]
        public uint NumberOfBytes;

        [System.Xml.Serialization.XmlElement("CustomDataType")]
        public DataType CustomDataType;

        // Value from 1 through 31 corresponding to Bit0 through Bit30 
        // 0 if DynamicMapping is false
        [System.Xml.Serialization.XmlElement("Order")]
        public uint Order;
    }
}
