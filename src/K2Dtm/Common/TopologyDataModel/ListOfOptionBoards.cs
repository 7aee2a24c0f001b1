/*
 * Pairs one supported firmware string with the option board names listed for it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace K2Dtm.Common.TopologyDataModel
{
    [Serializable]
    public class ListOfOptionBoards
    {
        public string SupportedFirmware { get; set; }
        public List<string> ListOfSupportedOptionBoards { get; set; }
    }
}
