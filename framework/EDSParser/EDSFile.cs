using System.Collections.Generic;
using EDSParser.EDS;

namespace EDSParser
{
    /// <summary>A parsed CANopen electronic data sheet: its object dictionary and its device information.</summary>
    public class EDSFile
    {
        public EDSFile()
        {
            this.ObjectsDictionary = new SortedDictionary<uint, CANIndex>();
            this.ProductReference = new ProductReference();
        }

        public SortedDictionary<uint, CANIndex> ObjectsDictionary { get; private set; }

        public ProductReference ProductReference { get; private set; }

        /// <summary>The object at this index and sub-index; null when the data sheet has none.</summary>
        public CANobject GetCANobject(uint index, uint subIndex)
        {
            CANIndex canIndex;
            return this.ObjectsDictionary.TryGetValue(index, out canIndex) ? canIndex.GetCANobject(subIndex) : null;
        }
    }
}
