using System;

namespace Operate.Common
{
    /// <summary>
    /// Attribute key and prefix strings that must match the keys used in parameter data.
    /// </summary>
    public static class OperateConstants
    {
        /// <summary>
        /// Setting prefix constant.
        /// </summary>
        public const String Setting = "Setting_";

        /// <summary>
        /// Monitoring prefix constant setting for ML code.
        /// </summary>
        public const String Monitoring = "Monitoring_";

        /// <summary>
        /// Input output terminal prefix constant setting for IL code.
        /// </summary>
        public const String IoTerminal = "InputOutputTerminal_";

        /// <summary>
        /// Value constant setting for XMLns.
        /// </summary>
        public const String Value = "Value";

        /// <summary>
        /// The casing differs between keys, such as "editing" and "readonly" against "Value", and
        /// each must stay exactly as it is to match.
        /// </summary>
        public const String Editing = "editing";

        public const String LongLabel = "LongLabel";

        public const String MaxValue = "MaxValue";

        public const String MinValue = "MinValue";

        public const String MutableValue = "MutableValue";

        public const String Mnemo = "Mnemo";

        public const String RegisterBit = "RegisterBit";

        public const String RangeChanged = "RangeChanged";

        public const String DisplayedValue = "DisplayedValue";

        public const String DisplayedMaxValue = "DisplayedMaxValue";

        public const String DisplayedMinValue = "DisplayedMinValue";

        public const String DisplayedFactoryValue = "DisplayedFactoryValue";

        /// <summary>
        /// The constant name and its string differ: DecimalNumber maps to "DecimalNb".
        /// </summary>
        public const String DecimalNumber = "DecimalNb";

        public const String ReadOnly = "readonly";

        public const String FactoryValue = "FactoryValue";

        /// <summary>
        /// Assigned value setting for ML code.
        /// </summary>
        public const String AssignedValue = "AssignedValues";

        /// <summary>
        /// Activated  constant setting for IL  Bit code.
        /// </summary>
        public const String Activated = "Activated";

        /// <summary>
        /// Analog value setting for IL Analog code.
        /// </summary>
        public const String AnalogValue = "AnalogValue";

        /// <summary>
        ///  Hidden parameter 
        /// </summary>
        public const String HiddenAttribute = "Hidden";
    }
}
