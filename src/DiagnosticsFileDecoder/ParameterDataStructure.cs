/*
 * Describes one field in the data file, as read from the template XML.
 */
using System;
using System.Xml.Serialization;

namespace DiagnosticsFileDecoder
{
    [Serializable]
    public class ParameterDataStructure
    {
        [XmlElement("Code")]
        public string Code;

        [XmlElement("Index")]
        public uint Index;

        [XmlElement("NumberOfBytes")]
        public uint NumberOfBytes;

        [XmlElement("CustomDataType")]
        public DataType CustomDataType;

        /// <summary>
        /// Position of this field's flag among the 16 header bits. 0 excludes the field from
        /// dynamic packing.
        /// </summary>
        [XmlElement("Order")]
        public uint Order;
    }
}
