using System;
using System.Collections.Generic;
using System.Linq;

namespace AtsOptimumDtmModel
{
    /// <summary>
    /// Represent the Atlas parameter as seen by the DTM
    /// </summary>
    public class AtlasParameter
    {
        #region enum
        /// <summary>
        /// Enum used to say if an atlas parameter is of list type or not
        /// </summary>
        public enum EnumType
        {
            /// <summary>
            /// Unknown atlas type
            /// </summary>
            Unknown,

            /// <summary>
            /// Atlas parameter is numerical, not enumerative
            /// </summary>
            Numerical,

            /// <summary>
            /// Atlas parameter is list, not numerical, may contain also others control parameters
            /// </summary>
            List,

            /// <summary>
            /// Atlas parameter is mixed, contains numerical and list part
            /// </summary>
            Mixed,

            /// <summary>
            /// Atlas parameter is a register
            /// </summary>
            Register,

            /// <summary>
            /// Atlas parameter is a multiple list
            /// </summary>
            MultipleList,

            Num = Numerical,
            Mix = Mixed,
            Both = Register,
            ListField = MultipleList,
            // The parameter manager's names (055): each switch there names every code once.
            Undefined = Unknown,
            Numeric = Numerical,
            Simple = Numerical,
            Integer = Numerical,
            Dual = List,
            Enum = List,
            String = Mixed,
            Enum32 = Register,
            Double = MultipleList,
            Bool = MultipleList,
            Boolean = MultipleList
        }

        /// <summary>
        /// Internal type of the parameter
        /// </summary>
        public enum EnumValueType { ShortValue, UnsignedShortValue, Signed = ShortValue, Unsigned = UnsignedShortValue }
        #endregion

        #region private properties
        /// <summary>
        /// Stays null until PossibleValues is first assigned, so readers must handle a null list.
        /// </summary>
        private Dictionary<string, int> dicoPossibleValues = null;
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the short name of the parameter in ATLAS.
        /// </summary>
        public string Mnemo { get; set; }

        /// <summary>
        /// Gets or sets the list/numerical status
        /// </summary>
        public AtlasParameter.EnumType Type { get; set; }

        /// <summary>
        /// Gets or sets the internal value type of the parameter
        /// </summary>
        public EnumValueType ValueType { get; set; }

        /// <summary>
        /// Parameter's maximal value
        /// </summary>
        public long MaximumValue { get; set; }

        /// <summary>
        /// Parameter's minimal value
        /// </summary>
        public long MinimumValue { get; set; }

        /// <summary>
        /// Parameter's default value
        /// </summary>
        public long DefaultValue { get; set; }

        /// <summary>
        /// Returns the current value of the parameter, ie the current selection in the factory setting list
        /// </summary>
        public long CurrentValue { get; set; }

        /// <summary>
        /// Parameter's Unit (Ampere, volt..)
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Numer of decimals in the Plc value of the parameter
        /// </summary>
        public uint NbDecimal { get; set; }

        /// <summary>
        /// Gets or sets whether the parameter value is signed
        /// </summary>
        public bool IsSigned { get; set; }

        /// <summary>
        /// The dictionary containing the list of possible values for the parameter
        /// </summary>
        public Dictionary<string, int> PossibleValues
        {
            get
            {
                return this.dicoPossibleValues;
            }
            set
            {
                // The first assignment is taken as is, even when the value is null.
                if (this.dicoPossibleValues == null)
                {
                    this.dicoPossibleValues = value;
                }
                else
                {
                    // Check if Dictionary contains same items as the existing one
                    bool bAreEqual = false;
                    // Two lists count as equal only when they have the same size and every key
                    // maps to the same number; key order does not matter. A null value reaching
                    // this line throws a NullReferenceException.
                    if (this.dicoPossibleValues.Count == value.Count)
                    {
                        bAreEqual = true;
                        foreach (KeyValuePair<string, int> kvPair in this.dicoPossibleValues)
                        {
                            int val;
                            // A key missing from the new list, or mapped to another number, is
                            // enough to call the lists different and stop comparing.
                            if (!value.TryGetValue(kvPair.Key, out val) || val != kvPair.Value)
                            {
                                bAreEqual = false;
                                break;
                            }
                        }
                    }
                    // Only replace the list when its content differs
                    if (bAreEqual == false)
                    {
                        // When the content matches, the existing instance is kept, so callers
                        // holding it go on seeing the same object.
                        this.dicoPossibleValues = value;
                    }
                }
            }
        }

        public string PossibleValuesDicoName { get; set; }
        #endregion
    }
}
