/*
 * Describes one parameter: its value limits, default and current values, unit, signedness and the
 * kind of parameter it is. For list parameters it also holds a name-to-code table of allowed
 * values. The PossibleValues setter keeps the table it already has when it is given one with the
 * same contents.
 */
using System.Collections.Generic;

namespace AtsBasicDtmModel
{
    public class AtlasParameter
    {
        private Dictionary<string, int> dicoPossibleValues;
        public string Mnemo { get; set; }

        public EnumType Type { get; set; }

        public EnumValueType ValueType { get; set; }

        public long MaximumValue { get; set; }

        public long MinimumValue { get; set; }

        public long DefaultValue { get; set; }

        public long CurrentValue { get; set; }
        
        public string Unit { get; set; }

        public uint NbDecimal { get; set; }

        public bool IsSigned { get; set; }

        /// <summary>
        /// The first table assigned is always stored. After that, a new table replaces the stored
        /// one only if the two differ. Two tables count as equal when they have the same number of
        /// entries and every key maps to the same code. For example, {"A":0,"B":1} followed by
        /// {"B":1,"A":0} keeps the first instance, while {"A":0,"B":2} replaces it.
        /// </summary>
        public Dictionary<string, int> PossibleValues
        {
            get
            { 
                return dicoPossibleValues; 
            }
            set
            {
                if (dicoPossibleValues == null)
                {
                    dicoPossibleValues = value; 
                }
                else
                {
                    bool isListEqual = false;
                    // Because the counts match, checking every existing key against the new table
                    // is enough to prove the two tables hold the same pairs.
                    if (dicoPossibleValues.Count == value.Count)
                    {
                        isListEqual = true;
                        foreach (KeyValuePair<string, int> kvp in dicoPossibleValues)
                        {
                            if (value.TryGetValue(kvp.Key, out int newValue))
                            {
                                if (newValue != kvp.Value)
                                {
                                    isListEqual = false;
                                    break;
                                }
                            }
                            else
                            {
                                isListEqual = false;
                                break;
                            }
                        }
                    }

                    if (!isListEqual)
                    {
                        dicoPossibleValues = value;
                    }
                }
            }
        }

        public string PossibleValuesDicoName { get; set; }

        /// <summary>
        /// There are six distinct codes, Unknown = 0 through MultipleList = 5, and every other
        /// member is an alias for one of them. For example, ENUM, INDEXED and Typeint8 all equal
        /// List (2), so comparisons treat them as the same value, and turning a value back into a
        /// name cannot tell which alias was meant.
        /// </summary>
        public enum EnumType
        {
            Unknown,
            Numerical,
            List,
            Mixed,
            Register,
            MultipleList,
            Numeric = Numerical,
            MappedList = List,
            MixedList = Mixed,
            SpecificList = MultipleList,
            // The names the parameters manager gives the same codes.
            NONE = Unknown,
            SIMPLE = Numerical,
            ENUM = List,
            INDEXED = List,
            MIXED = Mixed,
            ATTCHECK = Mixed,
            REGISTER = Register,
            MANAGED = Register,
            ENUM_MIXED = MultipleList,
            BOOLEAN = MultipleList,
            Typefloat = Numerical,
            Typeint8 = List,
            Typeint16 = Mixed,
            Typebool = Register,
            Typeint32 = MultipleList
        }

        /// <summary>
        /// There are only two codes, 0 and 1. SignedValue and UnsignedValue are aliases that
        /// compare equal to ShortValue and UnsignedShortValue.
        /// </summary>
        public enum EnumValueType
        {
            ShortValue,
            UnsignedShortValue,
            SignedValue = ShortValue,
            UnsignedValue = UnsignedShortValue
        }
    }
}
