using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ATS48PlusDtmModel {
    /// <summary>
    /// This class refers the behavior of an atlas parameter
    /// </summary>
    public class AtlasParameter {
        /// <summary>
        /// Type of an atlas parameter
        /// </summary>
        public enum EnumType {
            /// <summary>
            /// The numeric positions in the trailing comments are the enum's underlying values, so
            /// inserting or reordering members changes what stored or exchanged numbers mean.
            /// </summary>
            Unknown,        //[0] 
            Numerical,      //[1] 
            List,           //[2] 
            Mixed,          //[3] 
            Register,       //[4] 
            MultipleList,   //[5] 
            // The wrapper library's type codes (1..5) under the interpreter's names.
            TypeUndefined = Unknown,
            TypeFloat = Numerical,
            TypeList = List,
            TypeMixed = Mixed,
            TypeMixedText = Register,
            TypeVoid = MultipleList,
            // The parameter manager's names (012): each switch there names every code once.
            Undefined = Unknown,
            Text = Unknown,
            Numeric = Numerical,
            Simple = Numerical,
            Mapping = Numerical,
            NumericMixed = Mixed,
            Bitfield32 = Mixed,
            Enumerate = List,
            EnumerateSigned = List,
            MixedEnum = MultipleList,
            EnumerateUnsigned = MultipleList,
            NumericComStat = Register,
            // Shown as raw integers: the four codes that are neither numerical nor mixed.
            Int16 = Unknown,
            Int32 = List,
            UInt16 = Register,
            UInt32 = MultipleList
        }

        /// <summary>
        /// Value type of an atlas parameter
        /// </summary>
        public enum EnumValueType {
            /// <summary>
            /// Chooses whether a raw 16-bit register value is read as signed or unsigned, e.g.
            /// 0xFFFF is -1 as ShortValue and 65535 as UnsignedShortValue.
            /// </summary>
            ShortValue,         //[0]: signed 16 bits
            UnsignedShortValue, //[1]: unsigned 16 bits
            TypeSigned = ShortValue,
            TypeUnsigned = UnsignedShortValue
        }

        #region Atlas Parameter Properties
        /// <summary>
        /// Mnemonic of atlas parameter
        /// </summary>
        public string Mnemo {
            get;
            set;
        }
        /// <summary>
        /// Type of atlas parameter
        /// </summary>
        public EnumType Type {
            get;
            set;
        }
        /// <summary>
        /// Value type of atlas parameter
        /// </summary>
        public EnumValueType ValueType {
            get;
            set;
        }
        /// <summary>
        /// Maximum value of an atlas parameter for a numerical type
        /// </summary>
        public long MaximumValue {
            get;
            set;
        }
        /// <summary>
        /// Minimum value of an atlas parameter for a numerical type
        /// </summary>
        public long MinimumValue {
            get;
            set;
        }
        /// <summary>
        /// Default value of an atlas parameter
        /// </summary>
        public long DefaultValue {
            get;
            set;
        }
        /// <summary>
        /// Current value of an atlas parameter
        /// </summary>
        public long CurrentValue {
            get;
            set;
        }
        /// <summary>
        /// Unit of an atlas parameter.
        /// For example: A, V, rpm, etc..
        /// </summary>
        public string Unit {
            get;
            set;
        }
        /// <summary>
        /// Number of decimal of an atlas parameter.
        /// For a Nominal Current of 4.8 A --> we have 4.8 in unit and factor is 10.
        /// </summary>
        public uint NbDecimal {
            get;
            set;
        }
        /// <summary>
        /// true: signed atlas parameter
        /// false: unsigned atlas parameter
        /// </summary>
        public bool IsSigned {
            get;
            set;
        }
        /// <summary>
        /// Dictionary that store all possible values of an atlas parameter if
        /// it has a list, multiplelist or mixed type
        /// </summary> 
        private Dictionary<string, int> dicoPossibleValues;
        /// <summary>
        /// Maps each possible value's label to its numeric value; stays null until first assigned.
        /// </summary>
        public Dictionary<string, int> PossibleValues {
            get {
                return dicoPossibleValues;
            }
            // The first assignment is always taken; later ones replace the dictionary only when a
            // key or value differs, so an equal dictionary leaves the existing instance in place.
            // Assigning null once a dictionary is held throws on value.Count.
            set {
                if (dicoPossibleValues == null) {
                    dicoPossibleValues = value;
                } else {
                    bool isSame = false;
                    // Equal count plus every existing key found with the same value means the
                    // contents match, since keys are unique.
                    if (dicoPossibleValues.Count == value.Count) {
                        isSame = true;
                        foreach (var item in dicoPossibleValues) {
                            int valuePt;
                            if (!value.TryGetValue(item.Key, out valuePt) || (valuePt != item.Value)) {
                                isSame = false;
                                break;
                            }
                        }
                    }
                    if (!isSame) {
                        dicoPossibleValues = value;
                    }
                }
            }
        }
        /// <summary>
        /// Name of dictionary in which the possible values of an atlas
        /// parameter are defined if it has a list, multiplelist or mixed type
        /// </summary>
        public string PossibleValuesDicoName {
            get;
            set;
        }
        #endregion
    }
}
