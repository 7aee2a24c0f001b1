/*
 * Serializable description of a drive's topology, whose equality is decided by IsExactMatch
 * comparing seven of its properties.
 */
using System;

namespace BriraTix.Identification
{
    [Serializable]
    public class TopologyInfo
    {
        public string Reference { get; set; }

        public string FirmwareVersion { get; set; }

        public string SlotA { get; set; }

        public string SlotAReference { get; set; }

        public string SlotB { get; set; }

        public string SlotBReference { get; set; }

        public string SlotC { get; set; }

        public string SlotCReference { get; set; }

        public ushort ProfinetDetectedBoard { get; set; }

        public string FWToUpdate { get; set; }

        public string SlotAName { get; set; }

        public string SlotBName { get; set; }

        public string SlotCName { get; set; }

        public string Family { get; set; }

        public bool? IsStandardMode { get; set; }

        public string SinglePhase { get; set; }

        public string ThreePhase { get; set; }

        public bool IsExactMatch(TopologyInfo referenceTopologyInfo)
        {
            // Compares Reference, FirmwareVersion, the three slot names, Family and
            // IsStandardMode. Slot values, slot references, ProfinetDetectedBoard, FWToUpdate and
            // the phase fields are ignored.
            bool result = true;

            // A null on this side fails even when the other side is also null, so two instances
            // with a null Reference are not equal. String Equals here is ordinal and
            // case-sensitive. A null argument throws once Reference is non-null.
            if ((Reference == null) || (!Reference.Equals(referenceTopologyInfo.Reference)))
            {
                result = false;
            }
            else if ((FirmwareVersion == null) || (!FirmwareVersion.Equals(referenceTopologyInfo.FirmwareVersion)))
            {
                result = false;
            }
            else if ((SlotAName == null) || (!SlotAName.Equals(referenceTopologyInfo.SlotAName)))
            {
                result = false;
            }
            else if ((SlotBName == null) || (!SlotBName.Equals(referenceTopologyInfo.SlotBName)))
            {
                result = false;
            }
            else if ((SlotCName == null) || (!SlotCName.Equals(referenceTopologyInfo.SlotCName)))
            {
                result = false;
            }
            else if (((Family == null) || (!Family.Equals(referenceTopologyInfo.Family))))
            {
                result = false;
            }
            else if (IsStandardMode != referenceTopologyInfo.IsStandardMode)
            {
                // Two null nullable bools compare equal here, unlike the strings above.
                result = false;
            }

            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Needed for an instance to equal itself when any compared string is null.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same type, so a subclass instance never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return IsExactMatch((TopologyInfo)obj);
        }
    }
}
