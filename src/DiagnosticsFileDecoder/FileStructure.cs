/*
 * Root object of the template XML. Its single File element carries the parameter layout.
 */
using System;
using System.Xml.Serialization;

namespace DiagnosticsFileDecoder
{
    [Serializable]
    public class FileStructure
    {
        public FileStructure()
        {
            file = new File();
        }

        [XmlElement("File")]
        public File file { get; set; }

        
    }
}
