/*
 * Extends CustomParameter with ten string attributes (four CusConf values, four OemConf values, a
 * displayed value and a parameter type), each reachable as a property and through the string-keyed
 * attribute methods. SetAttributeValue routes an attribute id to the matching property setter.
 * That setter drops null or unchanged input, stores the value and raises NotifyAttributeChanged.
 * Ids this class does not handle fall through to the base class. GetAttributeValue reads the same
 * values but lets the base class answer whenever it also claims the id. BytesToString and
 * ValueInBytes convert between text and raw bytes according to the data type of the base "Value"
 * attribute.
 */
namespace CommonParameterTemplates
{
    using ArchitectureLayer.Architecture;

    using ParametersManager.Descriptors.Parameters;
    using ParametersManager.Valorizations.Parameters;

    public class BaseDeviceParameter : CustomParameter
    {
        /// <summary>
        /// Backing fields start null, so the getters return null until a non-null value is
        /// assigned, and no setter can put null back.
        /// </summary>
        private string _cusConf1Value;
        private string _cusConf2Value;
        private string _cusConf3Value;
        private string _oemConf0Value;
        private string _oemConf1Value;
        private string _oemConf2Value;
        private string _oemConf3Value;
        private string _displayedConf0Value;
        private string _cusConf0Value;

        /// <summary>
        /// Attribute ids matched in the switch statements and passed to NotifyAttributeChanged;
        /// changing one changes the key that callers of the attribute methods must use.
        /// </summary>
        private const string CusConf0ValueAtb = "CusConf0Value";
        private const string CusConf1ValueAtb = "CusConf1Value";
        private const string CusConf2ValueAtb = "CusConf2Value";
        private const string CusConf3ValueAtb = "CusConf3Value";
        private const string OemConf0ValueAtb = "OemConf0Value";
        private const string OemConf1ValueAtb = "OemConf1Value";
        private const string OemConf2ValueAtb = "OemConf2Value";
        private const string OemConf3ValueAtb = "OemConf3Value";
        private const string DisplayConf0ValueAtb = "DisplayedConf0Value";

        /// <summary>
        /// Starts as "NotClassified" rather than null, so reading ParamType before any assignment
        /// returns that text.
        /// </summary>
        private string _paramType = "NotClassified";
        private const string ParamTypeAtb = "ParamType";

        public BaseDeviceParameter(IParameterDescriptor parameterDescriptor, IKernel kernel)
            : base(parameterDescriptor, kernel)
        {
        }

        public string DisplayedConf0Value
        {
            get => _displayedConf0Value;
            set
            {
                // A null assignment is ignored instead of clearing the value, and an equal string
                // raises no notification. Unlike the CusConf1 to CusConf3 and OemConf setters,
                // this one leaves IsModifiedFromDefault untouched.
                if (value == null || value == _displayedConf0Value) return;
                _displayedConf0Value = value;
                NotifyAttributeChanged(DisplayConf0ValueAtb);
            }
        }

        public string CusConf0Value
        {
            get => _cusConf0Value;
            set
            {
                // Same guard as above; CusConf0Value also leaves IsModifiedFromDefault alone, so
                // changing only this value does not mark the parameter as modified.
                if (value == null || value == _cusConf0Value) return;
                _cusConf0Value = value;
                NotifyAttributeChanged(CusConf0ValueAtb);
            }
        }

        public string ParamType
        {
            get => _paramType;
            set
            {
                // ParamType likewise changes without setting IsModifiedFromDefault.
                if (value == null || value == _paramType) return;
                _paramType = value;
                NotifyAttributeChanged(ParamTypeAtb);
            }
        }

        public string CusConf1Value
        {
            get => _cusConf1Value;
            set
            {
                if (value == null || value == _cusConf1Value) return;
                // This setter both marks the parameter as modified and raises a notification.
                // CusConf2Value to OemConf3Value do the same.
                IsModifiedFromDefault = true;
                _cusConf1Value = value;
                NotifyAttributeChanged(CusConf1ValueAtb);
            }
        }

        public string CusConf2Value
        {
            get => _cusConf2Value;
            set
            {
                if (value == null || value == _cusConf2Value) return;
                IsModifiedFromDefault = true;
                _cusConf2Value = value;
                NotifyAttributeChanged(CusConf2ValueAtb);
            }
        }

        public string CusConf3Value
        {
            get => _cusConf3Value;
            set
            {
                if (value == null || value == _cusConf3Value) return;
                _cusConf3Value = value;
                // Both the field and the flag are updated before the notification, so a listener
                // that reads the parameter sees the new value and the modified state together.
                IsModifiedFromDefault = true;
                NotifyAttributeChanged(CusConf3ValueAtb);
            }
        }

        public string OemConf0Value
        {
            get => _oemConf0Value;
            set
            {
                if (value == null || value == _oemConf0Value) return;
                _oemConf0Value = value;
                IsModifiedFromDefault = true;
                NotifyAttributeChanged(OemConf0ValueAtb);
            }
        }

        public string OemConf1Value
        {
            get => _oemConf1Value;
            set
            {
                if (value == null || value == _oemConf1Value) return;
                _oemConf1Value = value;
                IsModifiedFromDefault = true;
                NotifyAttributeChanged(OemConf1ValueAtb);
            }
        }

        public string OemConf2Value
        {
            get => _oemConf2Value;
            set
            {
                if (value == null || value == _oemConf2Value) return;
                _oemConf2Value = value;
                IsModifiedFromDefault = true;
                NotifyAttributeChanged(OemConf2ValueAtb);
            }
        }

        public string OemConf3Value
        {
            get => _oemConf3Value;
            set
            {
                if (value == null || value == _oemConf3Value) return;
                _oemConf3Value = value;
                IsModifiedFromDefault = true;
                NotifyAttributeChanged(OemConf3ValueAtb);
            }
        }

        public override string GetAttributeValue(string attributeId)
        {
            // Starts null, so an id that is neither handled in the switch nor claimed by the base
            // class returns null.
            string result = null;
            switch (attributeId)
            {
                case CusConf0ValueAtb:
                    result = CusConf0Value;
                    break;
                case CusConf1ValueAtb:
                    result = CusConf1Value;
                    break;
                case CusConf2ValueAtb:
                    result = CusConf2Value;
                    break;
                case CusConf3ValueAtb:
                    result = CusConf3Value;
                    break;
                case OemConf0ValueAtb:
                    result = OemConf0Value;
                    break;
                case OemConf1ValueAtb:
                    result = OemConf1Value;
                    break;
                case OemConf2ValueAtb:
                    result = OemConf2Value;
                    break;
                case OemConf3ValueAtb:
                    result = OemConf3Value;
                    break;
                case DisplayConf0ValueAtb:
                    result = _displayedConf0Value;
                    break;
                case ParamTypeAtb:
                    result = ParamType;
                    break;
            }

            // Runs after the switch, so for any id the base class also has, the base value
            // replaces the one read here; if the base reported "ParamType", its value would be
            // returned instead of _paramType.
            if (base.HasAttribute(attributeId))
                result = base.GetAttributeValue(attributeId);

            return result;
        }

        public override bool HasAttribute(string attributeId)
        {
            bool result;
            switch (attributeId)
            {
                case CusConf0ValueAtb:
                case CusConf1ValueAtb:
                case CusConf2ValueAtb:
                case CusConf3ValueAtb:
                case OemConf0ValueAtb:
                case OemConf1ValueAtb:
                case OemConf2ValueAtb:
                case OemConf3ValueAtb:
                // Ids listed here report true without consulting the base class; any other id,
                // DisplayConf0ValueAtb included, is answered by base.HasAttribute.
                case ParamTypeAtb:
                    result = true;
                    break;
                default:
                    result = base.HasAttribute(attributeId);
                    break;
            }

            return result;
        }


        public override bool SetAttributeValue(string attributeId, string attributeValue)
        {
            // Passes persistedValueChanged as true. That flag only reaches the base class, because
            // the ids handled in this class ignore it.
            return SetAttributeValue(attributeId, attributeValue, true);
        }

        public override bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged)
        {
            // Stays true for every id handled here, even when the setter ignored a null or
            // unchanged value, so true does not prove that anything changed; only the default
            // branch can return false, when the base does.
            bool res = true;

            switch (attributeId)
            {
                
                case CusConf0ValueAtb:
                    CusConf0Value = attributeValue;
                    break;                    
                case CusConf1ValueAtb:
                    CusConf1Value = attributeValue;
                    break;
                case CusConf2ValueAtb:
                    CusConf2Value = attributeValue;
                    break;
                case CusConf3ValueAtb:
                    CusConf3Value = attributeValue;
                    break;
                case OemConf0ValueAtb:
                    OemConf0Value = attributeValue;
                    break;
                case OemConf1ValueAtb:
                    OemConf1Value = attributeValue;
                    break;
                case OemConf2ValueAtb:
                    OemConf2Value = attributeValue;
                    break;
                case OemConf3ValueAtb:
                    OemConf3Value = attributeValue;
                    break;
                case DisplayConf0ValueAtb:
                    DisplayedConf0Value = attributeValue;
                    break;
                case ParamTypeAtb:
                    ParamType = attributeValue;
                    break;
                default:
                    res = base.SetAttributeValue(attributeId, attributeValue, persistedValueChanged);
                    break;
            }

            return res;
        }

        /// <returns>the string equivalent of the value, according to the value's type.</returns>
        public virtual string BytesToString(object value)
        {
            var parameter = GetAttribute("Value");
            // Fallback text when the "Value" attribute is missing or its type is not one of the
            // mapped enums; a null value throws NullReferenceException here.
            var res = value.ToString();
            if (parameter != null)
            {
                var dataType = parameter.DataType;
                // Only enums stored as ushort or short are mapped: the text of value is passed to
                // GetCodeFromPossibleValue, and that result replaces the plain ToString text.
                if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>)
                {
                    var d = parameter.DataType as ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>;
                    res = d.GetCodeFromPossibleValue(value.ToString());
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<short>)
                {
                    var d = parameter.DataType as ParametersManager.Descriptors.DataTypes.Enums.EnumType<short>;
                    res = d.GetCodeFromPossibleValue(value.ToString());
                    return res;
                }
            }

            return res;
        }

        public virtual byte[] ValueInBytes(string val)
        {
            // The conversion is chosen by the data type of the base "Value" attribute. If that
            // attribute is missing, or its type matches none of the branches, the method returns
            // null, so callers must handle a null array.
            var parameter = GetAttribute("Value");
            if (parameter != null)
            {
                var dataType = parameter.DataType;
                // Integer branches call TryParse but ignore its result, so unparsable or
                // out-of-range text yields zero: "70000" for a UInt16 type fails and produces
                // {0x00, 0x00}. BitConverter follows the machine byte order, so "258" becomes
                // {0x02, 0x01} on a little-endian host.
                if (dataType is ParametersManager.Descriptors.DataTypes.UInt16Type)
                {
                    ushort retval;
                    ushort.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<ushort>)
                {
                    ushort retval;
                    ushort.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Int16Type)
                {
                    short retval;
                    short.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<short>)
                {
                    short retval;
                    short.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                // "4294967295" parses as uint and gives four 0xFF bytes; "4294967296" overflows,
                // fails to parse and gives four zero bytes.
                if (dataType is ParametersManager.Descriptors.DataTypes.UInt32Type)
                {
                    uint retval;
                    uint.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<uint>)
                {
                    uint retval;
                    uint.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Int32Type)
                {
                    int retval;
                    int.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.RegisterDataTypeTemplate<int>)
                {
                    int retval;
                    int.TryParse(val, out retval);
                    return System.BitConverter.GetBytes(retval);
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<short>)
                {
                    if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<short> enumVal)
                    {
                        short.TryParse(enumVal.GetValueByCode(val).AsString(), out short intVal);
                        return System.BitConverter.GetBytes(intVal);
                    }
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort>)
                {
                    if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<ushort> enumVal)
                    {
                        ushort.TryParse(enumVal.GetValueByCode(val).AsString(), out ushort intVal);
                        return System.BitConverter.GetBytes(intVal);
                    }
                }
                else if(dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<ushort>)
                {
                    // Mixed types accept either form. Numeric text is encoded directly, so "5"
                    // becomes 5 with no enum lookup. Only when the text fails to parse is it
                    // looked up as a code in EnumDataType.
                    if(ushort.TryParse(val, out ushort intVal))
                    {
                        return System.BitConverter.GetBytes(intVal);
                    }
                    else if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<ushort> mixedVal)
                    {
                        ushort.TryParse(mixedVal.EnumDataType.GetValueByCode(val).AsString(), out intVal);
                        return System.BitConverter.GetBytes(intVal);
                    }
                }
                else if(dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<short>)
                {
                    if(short.TryParse(val, out short intVal))
                    {
                        return System.BitConverter.GetBytes(intVal);
                    }
                    else if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<short> mixedVal)
                    {
                        short.TryParse(mixedVal.EnumDataType.GetValueByCode(val).AsString(), out intVal);
                        return System.BitConverter.GetBytes(intVal);
                    }
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<int>)
                {
                    // The int and uint enum branches give four-byte results, while the short and
                    // ushort enum branches above give two.
                    if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<int> enumVal)
                    {
                        int.TryParse(enumVal.GetValueByCode(val).AsString(), out int intVal);
                        return System.BitConverter.GetBytes(intVal);
                    }
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<uint>)
                {
                    if (parameter.DataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<uint> enumVal)
                    {
                        uint.TryParse(enumVal.GetValueByCode(val).AsString(), out uint uintVal);
                        return System.BitConverter.GetBytes(uintVal);
                    }
                }
                else if (dataType is ParametersManager.Descriptors.DataTypes.StringType)
                {
                    // Text is encoded as UTF-8 with no length prefix or terminator, so the array
                    // length equals the encoded byte count; a null val makes GetBytes throw
                    // ArgumentNullException.
                    return System.Text.Encoding.UTF8.GetBytes(val);
                }
            }

            return null;
        }
    }
}
