/*
 * XmlSerializer target for a template: a FileStructure root with a File element holding the name,
 * mapping switch, start offset and ParametersCollection.
 */
using System.Xml.Serialization;

namespace CommonDiagnosticsFileDecoder
{
    [System.Serializable]
    public class FileStructure
    {
        /// <summary>
        /// The constructors create the nested objects, so XML that omits them still gives an empty
        /// File and list rather than null.
        /// </summary>
        public FileStructure()
        {
            file = new File();
        }

        [System.Xml.Serialization.XmlElement("File")]
        public File file { get; set; }
    }

    [System.Serializable]
    public class File
    {
        public File()
        {
            ParametersCollection = new System.Collections.Generic.List<ParameterDataStructure>();
        }

        public System.Collections.Generic.List<ParameterDataStructure> ParametersCollection { get; set; }

        [System.Xml.Serialization.XmlElement("FileName")]
        public string FileName { get; set; }

        [System.Xml.Serialization.XmlElement("DynamicMapping")]
        public uint DynamicMapping { get; set; }

        [System.Xml.Serialization.XmlElement("DataStartIndex")]
        public uint DataStartIndex { get; set; }
    }
}
