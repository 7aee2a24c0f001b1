/*
 * One drive reference row; lookups match Reference, NCV and VCAL, and join Power and HP with a
 * slash, so 0.75 and 1 give 0.75/1.
 */
using System;
using System.Xml.Serialization;

namespace K2Dtm.Common.TopologyDataModel
{
    [Serializable]
    public class ReferenceInfo : ICloneable
    {
        /// <summary>
        /// Phase voltages start empty rather than null, unlike the other properties.
        /// </summary>
        private string _singlePhase = String.Empty;
        private string _threePhase = String.Empty;
        public string Reference { get; set; }
        public string IP { get; set; }
        public string HP { get; set; }
        public string Power { get; set; }
        public string Family { get; set; }
        public string Current { get; set; }
        public string FirmwareVersion { get; set; }
        public string Size { get; set; }
        public string NCV { get; set; }
        public string VCAL { get; set; }
        public string CountryStandard { get; set; }

        public string SinglePhase
        {
            get { return _singlePhase; }
            set { _singlePhase = value; }
        }

        public string ThreePhase
        {
            get { return _threePhase; }
            set { _threePhase = value; }
        }

        /// <summary>
        /// Shallow copy; every field is an immutable string, so the copy shares nothing changeable.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
