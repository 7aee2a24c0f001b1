/*
 * Plain data holder describing one drive parameter: its mnemonic and logical address, its type,
 * safety and storage classification, range, default and current values, decimals, unit, list
 * values and visibility flags. The nested enums give numeric codes to the classifications. The
 * safety and storage enums number their members as the wrapper's EnumRsxSafeguardType and
 * EnumRsxStorageType do, adding a zero member each.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Atv71Interpreter
{
    public class Parameter
    {
        public string Mnemo { get; set; } = "";
        public ushort LogicalAddress { get; set; }
        public EnumType Type {get; set;}

        public EnumSafetyType SafetyType {get; set;}

        public EnumStorageType StorageType {get; set;}

        public EnumValueType ValueType {get; set;}

        /// <summary>
        /// Held as int, while get_range reports ushort bounds and is_signed tells how to read them.
        /// </summary>
        public int MaxValue {get; set;}

        public int MinValue {get; set;}

        public int DefaultValue {get; set;}

        /// <summary>
        /// Holds a combination of zone flags, for example GpZoneMaskApp | GpZoneMaskMotor = 17.
        /// </summary>
        public EnumEepromgpZoneType EepromGetZoneValue {get; set;}

        public int CurrentValue {get; set;}

        public uint NbDecimal { get; set; }

        public enum EnumSafetyType : ushort
        {
            UnknownSafetyType = 0,
            MonitoringSafetyType = 1,
            SettingSafetyType = 2,
            ConfigSafetyType = 3,
            CommandSafetyType = 4,
            IdentSafetyType = 5
        }

        public enum EnumStorageType : ushort
        {
            RamStorageType = 0,
            EepcustomerStorageType = 1,
            EeppowerStorageType = 2,
            EepctrlStorageType = 3
        }

        /// <summary>
        /// Signed and Unsigned are aliases sharing the values 0 and 1, so either name compares
        /// equal to its counterpart.
        /// </summary>
        public enum EnumValueType
        {
            ShortValueType=0,
            UnsignedShortValueType=1,
            Signed = ShortValueType,
            Unsigned = UnsignedShortValueType
        }

        /// <summary>
        /// Values 1 to 5 match EnumRsxParamType, which also has C_BIT = 6 with no member here.
        /// </summary>
        public enum EnumType
        {
            UnknownType = 0,
            NumericalType = 1,
            ListType = 2,
            MixedType = 3,
            RegisterType = 4,
            MultipleListType = 5
        }

        /// <summary>
        /// Every member is a distinct power of two, so masks combine with | and are tested with
        /// HasFlag or &amp;.
        /// </summary>
        [Flags]
        public enum EnumEepromgpZoneType : ushort
        {
            GpZoneMaskNone                  = 0,
            GpZoneMaskApp                   = 1,
            GpZoneMaskCommon                = 2,
            GpZoneMaskConfwithrglmotor      = 4,
            GpZoneMaskConfiguration         = 8,
            GpZoneMaskMotor                 = 16,
            GpZoneMaskMotorwithrglconf      = 32,
            GpZoneMaskNet                   = 64,
            GpZoneMaskProductcomm           = 128,
            GpZoneMaskScope                 = 256,
            GpZoneMaskSetting               = 512
        }


        public string UnitName { get; set; } = "";
        /// <summary>
        /// Has no initializer and stays null until set, unlike Mnemo and UnitName, which start as
        /// "".
        /// </summary>
        public Dictionary<int, string> PossibleValues { get; set; }

        public string PossibleValuesDicoName { get; set; }

        public bool IsVisible { get; set; }
        public bool IsProtected { get; set; }
        public bool IsSigned { get; set; }


    }
}
