using System.Collections;
using System.Collections.Generic;

namespace EDSParser.EDS
{
    /// <summary>An index of a CANopen object dictionary: the index's own entries and its sub-indexes.</summary>
    public class CANIndex : IEnumerable<KeyValuePair<uint, CANobject>>
    {
        private readonly SortedDictionary<uint, CANobject> subIndexes = new SortedDictionary<uint, CANobject>();

        public CANIndex(uint index)
        {
            this.Index = index;
            this.Description = new CANobject(index, 0);
        }

        public uint Index { get; private set; }

        /// <summary>The entries of the index's own section (ParameterName, ObjectType, SubNumber).</summary>
        internal CANobject Description { get; private set; }

        /// <summary>The index's entry, read from its own section.</summary>
        public string GetAttribute(string name, uint nodeId)
        {
            return this.Description.GetAttribute(name, nodeId);
        }

        /// <summary>The sub-index; a variable without sub-indexes is its own sub-index 0. Null when missing.</summary>
        public CANobject GetCANobject(uint subIndex)
        {
            CANobject canObject;
            if (this.subIndexes.TryGetValue(subIndex, out canObject))
            {
                return canObject;
            }
            return (subIndex == 0 && this.subIndexes.Count == 0) ? this.Description : null;
        }

        internal CANobject GetOrAddSubIndex(uint subIndex)
        {
            CANobject canObject;
            if (!this.subIndexes.TryGetValue(subIndex, out canObject))
            {
                canObject = new CANobject(this.Index, subIndex);
                this.subIndexes.Add(subIndex, canObject);
            }
            return canObject;
        }

        public IEnumerator<KeyValuePair<uint, CANobject>> GetEnumerator()
        {
            if (this.subIndexes.Count == 0)
            {
                yield return new KeyValuePair<uint, CANobject>(0, this.Description);
                yield break;
            }
            foreach (KeyValuePair<uint, CANobject> subIndex in this.subIndexes)
            {
                yield return subIndex;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
