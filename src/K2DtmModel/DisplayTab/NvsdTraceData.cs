/*
 * One trace sample pairing a timestamp X with named double values Y.
 */
namespace K2DtmModel.DisplayTab
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class NvsdTraceData
    {
        public DateTime X { get; set; }

        public Dictionary<string, double> Y { get; set; }
    }
}
