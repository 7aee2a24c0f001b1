/*
 * Serializable data shapes for an exported topology structure table: header texts plus one row per
 * card, holding reference, serial, fieldbus, address and version strings.
 */
using System;
using System.Collections.Generic;

namespace AtsBasicSystemServices.Topology
{
    [Serializable]
    public class ExportTopologyStructureModel
    {
        /// <summary>
        /// Both lists start empty, so rows can be added without creating them first.
        /// </summary>
        public List<string> Header = new List<string>();
        public List<StructureData> StructureData = new List<StructureData>();
    }
    
    
    [Serializable]
    public class StructureData
    {

        public String Card { get; set; }

        public string Reference { get; set; }

        public string SerialNumber { get; set; }

        public string FieldBus { get; set; }

        public string Address { get; set; }

        public string Version { get; set; }
    }
}
