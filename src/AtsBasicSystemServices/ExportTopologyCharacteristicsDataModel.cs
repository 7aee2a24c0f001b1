/*
 * Serializable holder for a device's topology characteristics: reference, voltage, nominal current
 * and device name as strings, plus a header list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// Data contract for topology characteristics
    /// </summary>
    [Serializable]
    public class ExportTopologyCharacteristicsDataModel
    {
        public string Reference { get; set; }

        public string Voltage { get; set; }

        public string NominalCurrent { get; set; }

        public string DeviceName { get; set; }

        public List<string> Header = new List<string>();
    }
}
