using System;
using System.Collections.Generic;
using System.Globalization;

namespace EDSParser.EDS
{
    /// <summary>
    /// One object (an index and sub-index) of a CANopen electronic data sheet, with its entries
    /// (ParameterName, DataType, AccessType, DefaultValue, PDOMapping ...).
    /// </summary>
    public class CANobject
    {
        private const string NODE_ID = "$NODEID";
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> linkedProcessChannels = new List<string>();

        public CANobject(uint index, uint subIndex)
        {
            this.Index = index;
            this.SubIndex = subIndex;
        }

        public uint Index { get; private set; }

        public uint SubIndex { get; private set; }

        internal void SetAttribute(string name, string value)
        {
            this.attributes[name] = value;
        }

        internal void LinkProcessChannel(string channelId)
        {
            if (!this.linkedProcessChannels.Contains(channelId))
            {
                this.linkedProcessChannels.Add(channelId);
            }
        }

        /// <summary>The process channels generated for this object.</summary>
        public List<string> GetLinkedProcessChannels()
        {
            return this.linkedProcessChannels;
        }

        public string GetAttribute(string name, uint nodeId)
        {
            return this.GetAttribute(name, nodeId, out _);
        }

        /// <summary>
        /// The entry's value, null when the object has none. A numeric value ("0x180", "384",
        /// "$NODEID+0x180") is evaluated for this node id and given in decimal.
        /// </summary>
        public string GetAttribute(string name, uint nodeId, out bool dependsOnNodeId)
        {
            string value;
            dependsOnNodeId = false;
            if (!this.attributes.TryGetValue(name, out value) || string.IsNullOrEmpty(value))
            {
                return value;
            }
            string expression = value.Replace(" ", string.Empty);
            dependsOnNodeId = expression.IndexOf(NODE_ID, StringComparison.OrdinalIgnoreCase) >= 0;
            ulong total = 0;
            foreach (string term in expression.Split('+'))
            {
                ulong termValue;
                if (string.Equals(term, NODE_ID, StringComparison.OrdinalIgnoreCase))
                {
                    termValue = nodeId;
                }
                else if (!TryParseNumber(term, out termValue))
                {
                    return value;
                }
                total += termValue;
            }
            return total.ToString(CultureInfo.InvariantCulture);
        }

        internal static bool TryParseNumber(string text, out ulong number)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return ulong.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number);
            }
            return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}
