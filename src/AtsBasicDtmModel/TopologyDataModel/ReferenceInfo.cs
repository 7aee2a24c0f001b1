/*
 * One serializable reference entry: a reference with its max current, NCD and SCAL values, each
 * stored as a string.
 */
using System;

namespace AtsBasicDtmModel.TopologyDataModel
{
    [Serializable]
    public class ReferenceInfo
    {
        public string Reference { get; set; }

        public string MaxCurrent { get; set; }

        public string NCD { get; set; }

        public string SCAL { get; set; }
    }
}
