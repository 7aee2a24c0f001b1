/*
 * Adds nominal power and hardware type strings to the exported topology characteristics model.
 */
using System;
using CommonDtmServices.ExportTopology;


namespace K2Dtm.Common.TopologyDataModel
{
    [Serializable]
    public class K2TopologyCharacteristicsDataModel : TopologyCharacteristicsDataModel
    {
        public string NominalPower { get; set; }
        public string HardwareType { get; set; }
    }
}
