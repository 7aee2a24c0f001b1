/*
 * XmlSerializer model of an HVAC configuration document with root element HvacConfiguration; it
 * holds block and wiring diagram lists whose Diagram elements carry status and image attributes,
 * plus group ids.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace K2Dtm.Common.ParameterLayout.HvacModel
{
    [XmlRoot("HvacConfiguration")]
    public class HvacConfiguration
    {
        public BlockDiagram BlockDiagram { get; set; }
        
        public WiringDiagram WiringDiagram { get; set; }
        
        public HvacGroup HvacGroup { get; set; }
        public HvacDisplayGroup HvacDisplayGroup { get; set; }
    }

    public class BlockDiagram
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// XmlElement on a list writes each Diagram directly under its parent, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("Diagram")]
        public List<Diagram> BlockDiagrams { get; set; }
    }


    public class WiringDiagram
    {
        [XmlElement("Diagram")]
        public List<Diagram> WiringDiagrams { get; set; }
    }

    public class Diagram
    {
        /// <summary>
        /// Serialized as the enum member name, Yes or No.
        /// </summary>
        [XmlAttribute("status")]
        public DiagramStatus Status { get; set; }

        [XmlAttribute("image")]
        public string Image { get; set; }
    }


    public class HvacGroup
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
    }


    public class HvacDisplayGroup
    {
        [XmlAttribute("id")]
        public string Id { get; set; }
    }

}
