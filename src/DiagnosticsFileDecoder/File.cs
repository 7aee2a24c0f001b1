/*
 * Maps the File element of the template XML: the parameter list, a file name and the
 * DynamicMapping switch.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DiagnosticsFileDecoder
{
    [Serializable]
    public class File
    {
        public File()
        {
            // Starts with an empty list, so a File built by code has a non-null collection.
            ParametersCollection = new List<ParameterDataStructure>();
        }

        public List<ParameterDataStructure> ParametersCollection { get; set; }

        [XmlElement("FileName")]
        public string FileName { get; set; }

        /// <summary>
        /// A value of 1 makes FileDecoder recompute parameter offsets from header flag bits before
        /// decoding. Any other value keeps the offsets from the XML.
        /// </summary>
        [XmlElement("DynamicMapping")]
        public uint DynamicMapping { get; set; }
    }
}
