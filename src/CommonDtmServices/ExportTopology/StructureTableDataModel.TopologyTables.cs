/*
 * Data models for exported topology tables. Each table pairs a list of header strings with its
 * rows, and structure rows can be marked as children, which indents their Material text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
namespace CommonDtmServices.ExportTopology
{
    [Serializable]
public partial class StructureTableDataModel
    {
        // Material, Reference, Version, SerialNumber and CheckSum stand in StructureTableDataModel.cs.

        private const int IndentationForChildElement = 4;

        private bool _isChild = false;

        /// <summary>
        /// This property is kept out of JSON output, but the indentation it adds stays visible in
        /// Material.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsChild
        {
            get { return _isChild; }
            set
            {
                if (value)
                {
                    // Four leading spaces are added, so "ABC" becomes "    ABC". Setting true
                    // again pads again, setting false leaves the padding in place, and a null
                    // Material throws here.
                    Material = Material.PadLeft(Material.Length + IndentationForChildElement);
                }
                _isChild = value;
            }
        }
    }

    [Serializable]
    public class TopologyCharacteristicsDataModel
    {
        public string Reference { get; set; }
        public string Voltage { get; set; }
        public string NominalCurrent { get; set; }
        public string DeviceName { get; set; }
        public List<String> Header = new List<string>();
    }

    [Serializable]
    public class TopologyCommunicationTableDataModel
    {
        public List<String> Header = new List<string>();
        public List<CommunicationTableDataModel> CommunicationData = new List<CommunicationTableDataModel>();
    }

    [Serializable]
    public class TopologyStructureTableDataModel
    {
        public List<String> Header = new List<string>();
        public List<StructureTableDataModel> StructureData = new List<StructureTableDataModel>();
    }
}
