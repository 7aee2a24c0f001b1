/*
 * Extends a base device parameter with display-oriented string attributes and three boolean flags,
 * each reachable as a property and by string id through HasAttribute, GetAttributeValue and
 * SetAttributeValue. The displayed value, the displayed user factory value and Hidden each keep a
 * persisted baseline. IsAttributeModified compares current against baseline, ApplyAttributeChanges
 * moves current into the baseline, and CancelAttributeChanges restores current from it. Setters
 * ignore null and unchanged input and report changes through NotifyAttributeChanged, which is
 * gated by NotifyAttributeChanges. Ids the base type also reports are read and written through the
 * base after the local switch.
 */
using System;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Descriptors.Parameters;
using ArchitectureLayer.Architecture;
using System.Xml.Serialization;
using System.Globalization;
using System.Xml.XPath;


namespace CommonParameterTemplates
{
    public class DeviceParameter : BaseDeviceParameter
    {
        #region Attribute identifiers

        /// <summary>
        /// These strings are the ids matched by the switch statements below and passed to
        /// NotifyAttributeChanged, so renaming one changes the id callers must use.
        /// </summary>
        private const string MnemoAtb = "Mnemo";
        private const string DisplayedValueAtb = "DisplayedValue";
        private const string DisplayedMinValueAtb = "DisplayedMinValue";
        private const string DisplayedMaxValueAtb = "DisplayedMaxValue";
        private const string DisplayedFactoryValueAtb = "DisplayedFactoryValue";
        private const string DisplayedUserFactoryValueAtb = "DisplayedUserFactoryValue";
        private const string ModbusAddressAtb = "ModbusAddress";
        private const string ShortLabelAtb = "ShortLabel";
        private const string LongLabelAtb = "LongLabel";
        private const string UnitLabelAtb = "UnitLabel";
        private const string HiddenAtb = "Hidden";
        private const string GatingOffStatusAtb = "GatingOffStatus";
        private const string ReadOnlyAtb = "ReadOnly";
        /// <summary>
        /// UserFactoryValueAtb and ValueAtb are used only by the modification-tracking overrides,
        /// and ValueAtb also by the Value setter. HasAttribute, GetAttributeValue and
        /// SetAttributeValue here do not list them, so those calls pass them to the base type.
        /// </summary>
        private const string UserFactoryValueAtb = "UserFactoryValue";
        private const string ValueAtb = "Value";

        #endregion

        #region Attributes

        // Base attributes (persisted)
        private string _mnemo;

        // Displayed (editable) attributes
        private string _editValue;
        /// <summary>
        /// IsAttributeModified compares _displayedValue with _persistedValue. _editValue above,
        /// behind the Value property, takes no part in that tracking.
        /// </summary>
        private string _displayedValue;
        private string _displayedMinValue;
        private string _displayedMaxValue;
        private string _displayedFactoryValue;
        private string _displayedUserFactoryValue;

        // Device attributes :
        private string _modbusAddress;
        private string _shortLabel;
        private string _longLabel;
        private string _unitLabel;
        /// <summary>
        /// _hidden starts false, and the Hidden setter acts only on a change, so a first assignment
        /// of false leaves _persistedHidden null.
        /// </summary>
        private bool _hidden;
        private bool _gatingOffStatus;
        private bool _readOnly;

        // Hidden attribute :
        private string _persistedValue = null;
        /// <summary>
        /// The string baselines start null. They are filled by the first non-null displayed value,
        /// by SetAttributeValue when persistedValueChanged is true, or by ApplyAttributeChanges.
        /// </summary>
        private string _persistedUserFactoryValue = null;
        /// <summary>
        /// Null means no Hidden baseline yet. The Hidden setter, the Hidden case of
        /// SetAttributeValue and the id-based ApplyAttributeChanges can create one; the
        /// parameterless Apply and both Cancel overloads act only once it exists.
        /// </summary>
        private bool? _persistedHidden = null;

        // Attrribute change notifiers
        private bool _notifyAttributeChanges = true;

        #endregion

        #region Constructors

        public DeviceParameter(IParameterDescriptor parameterDescriptor,
                                IKernel kernel)
            : base(parameterDescriptor, kernel)
        {
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Uses ordinal string inequality, so "10" against "10.0", or a case-only difference,
        /// counts as modified. Any id other than the three tracked ones returns false.
        /// </summary>
        public override bool IsAttributeModified(string attributeId)
        {
            bool modified = false;

            switch (attributeId)
            {
                case ValueAtb:
                    // Example: DisplayedValue first set to "10" also makes the baseline "10", so
                    // this is false. Setting it to "12" afterwards makes it true until
                    // ApplyAttributeChanges or CancelAttributeChanges runs.
                    modified = _displayedValue != _persistedValue;
                    break;
                case UserFactoryValueAtb:
                    modified = _displayedUserFactoryValue != _persistedUserFactoryValue;
                    break;
                case HiddenAtb:
                    // When there is no baseline yet (null), Hidden is not reported as modified.
                    modified = _persistedHidden != null && _hidden != _persistedHidden.Value;
                    break;
            }

            return modified;
        }

        /// <summary>
        /// Writes newValue straight into the baseline without touching the displayed value, so the
        /// attribute reads as modified whenever newValue differs from it. Unknown ids are ignored.
        /// </summary>
        public override void ApplyAttributeChanges(string attributeId, string newValue)
        {
            switch (attributeId)
            {
                case ValueAtb:
                    _persistedValue = newValue;
                    break;
                case UserFactoryValueAtb:
                    _persistedUserFactoryValue = newValue;
                    break;
                case HiddenAtb:
                    bool newHiddenValue;
                    // Unlike the parameterless overload, this creates a Hidden baseline even when
                    // none exists. Text other than "true" or "false" (in any case) leaves the
                    // baseline as it was.
                    if (bool.TryParse(newValue, out newHiddenValue))
                        _persistedHidden = newHiddenValue;
                    break;
            }
        }

        /// <summary>
        /// For Value, UserFactoryValue and Hidden, the displayed values become the baseline; Hidden
        /// only once a baseline exists. None of these
        /// assignments raises a notification.
        /// </summary>
        public override void ApplyAttributeChanges()
        {
            _persistedValue = _displayedValue;
            _persistedUserFactoryValue = _displayedUserFactoryValue;
            if (_persistedHidden != null)
                _persistedHidden = _hidden;
        }

        /// <summary>
        /// Assigns the fields directly rather than through the setters, so no change notification
        /// is raised, and a null baseline can put null back into the displayed value, which the
        /// setters would reject.
        /// </summary>
        public override void CancelAttributeChanges(string attributeName)
        {
            switch (attributeName)
            {
                case ValueAtb:
                        _displayedValue = _persistedValue;
                    break;
                case UserFactoryValueAtb:
                    _displayedUserFactoryValue = _persistedUserFactoryValue;
                    break;
                case HiddenAtb:
                    if (_persistedHidden != null)
                        _hidden = _persistedHidden.Value;
                    break;
            }
        }

        /// <summary>
        /// Performs the same restore as the id-based overload for all three tracked attributes at
        /// once, also without notifications.
        /// </summary>
        public override void CancelAttributeChanges()
        {
            _displayedValue = _persistedValue;
            _displayedUserFactoryValue = _persistedUserFactoryValue;
            if (_persistedHidden != null)
                _hidden = _persistedHidden.Value;
        }

        /// <summary>
        /// Returns true when a displayed value differs from its baseline. Hidden counts only once a
        /// baseline exists.
        /// </summary>
        public override bool HasModifiedAttributes()
        {
            return IsAttributeModified(ValueAtb) || IsAttributeModified(UserFactoryValueAtb) ||
                   IsAttributeModified(HiddenAtb);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When false, every notification from the setters and from SetAttributeValue is dropped;
        /// stored values still change.
        /// </summary>
        public bool NotifyAttributeChanges
        {
            get { return _notifyAttributeChanges; }
            set { _notifyAttributeChanges = value; }
        }

        /// <summary>
        /// Mnemo attribute.
        /// </summary>
        public string Mnemo
        {
            get { return _mnemo; }
            set
            {
                // Null is ignored rather than stored, so once Mnemo is set it cannot be cleared
                // through this property or SetAttributeValue. The same rule holds for every string
                // setter in this class.
                if ( ( value != null ) && ( value != _mnemo ) )
                {
                    _mnemo = value;
                    NotifyAttributeChanged( MnemoAtb );
                }
            }
        }

        /// <summary>
        /// DisplayedValue attribute.
        /// </summary>
        public string DisplayedValue
        {
            get { return _displayedValue; }
            set
            {
                if ( ( value != null ) && ( value != _displayedValue ) )
                {
                    // On a fresh parameter the first non-null value also becomes the baseline, so
                    // loading an initial value does not count as a modification. Later values
                    // leave the baseline alone.
                    if ( ( _displayedValue == null ) && ( _persistedValue == null ) )
                    {
                        _persistedValue = value;
                    }
                    _displayedValue = value;
                    NotifyAttributeChanged( DisplayedValueAtb );
                }
            }
        }

        /// <summary>
        /// Value attribute.
        /// </summary>
        public string Value
        {
            get { return _editValue; }
            set
            {
                // This stores only _editValue. It updates neither DisplayedValue nor the baseline,
                // so it has no effect on IsAttributeModified.
                if ( ( value != null ) && ( value != _editValue ) )
                {
                    _editValue = value;
                    NotifyAttributeChanged( ValueAtb );
                }
            }
        }

        /// <summary>
        /// DisplayedMinValue attribute.
        /// </summary>
        public string DisplayedMinValue
        {
            get { return _displayedMinValue; }
            set
            {
                if ( ( value != null ) && ( value != _displayedMinValue ) )
                {
                    _displayedMinValue = value;
                    NotifyAttributeChanged( DisplayedMinValueAtb );
                }
            }
        }

        /// <summary>
        /// DisplayedMaxValue attribute.
        /// </summary>
        public string DisplayedMaxValue
        {
            get { return _displayedMaxValue; }
            set
            {
                if ( ( value != null ) && ( value != _displayedMaxValue ) )
                {
                    _displayedMaxValue = value;
                    NotifyAttributeChanged( DisplayedMaxValueAtb );
                }
            }
        }

        /// <summary>
        /// DisplayedFactoryValue attribute.
        /// </summary>
        public string DisplayedFactoryValue
        {
            get { return _displayedFactoryValue; }
            set
            {
                if ( ( value != null ) && ( value != _displayedFactoryValue ) )
                {
                    _displayedFactoryValue = value;
                    NotifyAttributeChanged( DisplayedFactoryValueAtb );
                }
            }
        }

        public string DisplayedUserFactoryValue
        {
            get { return _displayedUserFactoryValue; }
            set
            {
                if ((value != null) && (value != _displayedUserFactoryValue))
                {
                    // Follows the same first-value baseline rule as DisplayedValue.
                    if ((_displayedUserFactoryValue == null) && (_persistedUserFactoryValue == null))
                    {
                        _persistedUserFactoryValue = value;
                    }
                    _displayedUserFactoryValue = value;
                    NotifyAttributeChanged(DisplayedUserFactoryValueAtb);
                }
            }
        }
        /// <summary>
        /// ModbusAddress attribute.
        /// </summary>
        public string ModbusAddress
        {
            get { return _modbusAddress; }
            set
            {
                if ( ( value != null ) && ( value != _modbusAddress ) )
                {
                    _modbusAddress = value;
                    NotifyAttributeChanged( ModbusAddressAtb );
                }
            }
        }

        /// <summary>
        /// ShortLabel attribute.
        /// </summary>
        public string ShortLabel
        {
            get { return _shortLabel; }
            set
            {
                if ( ( value != null ) && ( value != _shortLabel ) )
                {
                    _shortLabel = value;
                    NotifyAttributeChanged( ShortLabelAtb );
                }
            }
        }

        /// <summary>
        /// LongLabel attribute.
        /// </summary>
        public string LongLabel
        {
            get { return _longLabel; }
            set
            {
                if ( ( value != null ) && ( value != _longLabel ) )
                {
                    _longLabel = value;
                    NotifyAttributeChanged( LongLabelAtb );
                }
            }
        }

        /// <summary>
        /// UnitLabel attribute.
        /// </summary>
        public virtual string UnitLabel
        {
            get { return _unitLabel; }
            set
            {
                if ( ( value != null ) && ( value != _unitLabel ) )
                {
                    _unitLabel = value;
                    NotifyAttributeChanged( UnitLabelAtb );
                }
            }
        }        

        /// <summary>
        /// Hidden attribute.
        /// </summary>
        public bool Hidden
        {
            get { return _hidden; }
            set
            {
                if ( value != _hidden )
                {
                    // The first change of Hidden creates the baseline from the new value, so that
                    // change is not reported as modified, but the next one is. Example: Hidden =
                    // true on a fresh parameter sets the baseline to true; Hidden = false then
                    // makes IsAttributeModified(HiddenAtb) true.
                    if ( _persistedHidden == null )
                    {
                        _persistedHidden = value;
                    }
                    _hidden = value;
                    NotifyAttributeChanged( HiddenAtb );
                }
            }
        }

        /// <summary>
        /// GatingOffStatus attribute.
        /// </summary>
        public bool GatingOffStatus
        {
            get { return _gatingOffStatus; }
            set
            {
                if ( value != _gatingOffStatus )
                {
                    _gatingOffStatus = value;
                    NotifyAttributeChanged( GatingOffStatusAtb );
                }
            }
        }

        /// <summary>
        /// ReadOnly attribute.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                if ( value != _readOnly )
                {
                    _readOnly = value;
                    NotifyAttributeChanged( ReadOnlyAtb );
                }
            }
        }

        #endregion


        #region AttributesMethods


        /// <summary>
        /// Change the value of an attribute, without calling valid attribute callback.
        /// </summary>
        /// <returns>True if an attribute with the given id exists</returns>
        public override bool SetAttributeValue( string attributeId, string attributeValue )
        {
            return SetAttributeValue( attributeId, attributeValue, true );
        }

        /// <summary>
        /// Change the value of an attribute, without calling valid attribute callback.
        /// </summary>
        /// <returns>True if an attribute with the given id exists</returns>
        public override bool SetAttributeValue( string attributeId, string attributeValue, bool persistedValueChanged )
        {
            // Starts true, so every id handled in the switch reports as existing even when its
            // value is null, unchanged or fails to parse.
            bool attributeExists = true;

            switch ( attributeId )
            {
                // Read-write attribute
                case DisplayedValueAtb:
                    // When persistedValueChanged is true, the baseline is written before the
                    // setter runs, so displayed value and baseline end equal. When it is false,
                    // only the displayed value moves, which shows as a modification unless no
                    // value was set before. A null value still clears the baseline here while the
                    // setter ignores it.
                    if ( persistedValueChanged )
                    {
                        _persistedValue = attributeValue;
                    }
                    DisplayedValue = attributeValue;
                    break;

                case MnemoAtb:
                    Mnemo = attributeValue;
                    break;

                // Device attributes
                case DisplayedMinValueAtb:
                    DisplayedMinValue = attributeValue;
                    break;
                case DisplayedMaxValueAtb:
                    DisplayedMaxValue = attributeValue;
                    break;
                case DisplayedFactoryValueAtb:
                    DisplayedFactoryValue = attributeValue;
                    break;
                case ModbusAddressAtb:
                    ModbusAddress = attributeValue;
                    break;
                case ShortLabelAtb:
                    ShortLabel = attributeValue;
                    break;
                case LongLabelAtb:
                    LongLabel = attributeValue;
                    break;
                case UnitLabelAtb:
                    UnitLabel = attributeValue;
                    break;
                case DisplayedUserFactoryValueAtb:
                    if (persistedValueChanged)
                    {
                        _persistedUserFactoryValue = attributeValue;
                    }
                    DisplayedUserFactoryValue = attributeValue;
                    break;
                case HiddenAtb:
                    bool newHiddenValue;
                    // Text that bool.TryParse rejects is ignored for both the baseline and the
                    // flag, yet the method still returns true.
                    if (bool.TryParse(attributeValue, out newHiddenValue))
                    {
                        if (persistedValueChanged)
                        {
                            _persistedHidden = newHiddenValue;
                        }
                        Hidden = newHiddenValue;
                    }
                    break;
                case GatingOffStatusAtb:
                    bool newGatingOffStatusValue;
                    // GatingOffStatus and ReadOnly have no baseline, so persistedValueChanged has
                    // no effect on them.
                    if (bool.TryParse(attributeValue, out newGatingOffStatusValue))
                        GatingOffStatus = newGatingOffStatusValue;
                    break;

                case ReadOnlyAtb:
                    bool newReadOnlyValue;
                    if (bool.TryParse(attributeValue, out newReadOnlyValue))
                        ReadOnly = newReadOnlyValue;
                    break;

                default:
                    // Ids not listed above go to the base type, and its answer becomes the result.
                    attributeExists = base.SetAttributeValue( attributeId, attributeValue, persistedValueChanged );
                    break;
            }
            #region attributes which exists in BaseParameter

            // [Persistence attribute]
            if (base.HasAttribute(attributeId))
                attributeExists = base.SetAttributeValue(attributeId, attributeValue, persistedValueChanged);
            #endregion
   
            // Whenever base.HasAttribute reports the id, the base's SetAttributeValue has run just
            // above and its answer is returned, even for ids handled in the switch. Otherwise the
            // result is true for local ids and the base's earlier answer for the rest.
            return attributeExists;
        }

        /// <summary>
        /// Tel if an attribute is present in a Parameter 
        /// </summary>
        public override bool HasAttribute( string attributeId )
        {
            // The thirteen local ids are reported as present. Anything else, including Value and
            // UserFactoryValue, is left to the base type.
            switch ( attributeId )
            {
                // Device attributes
                case MnemoAtb:
                case DisplayedValueAtb:
                case DisplayedMinValueAtb:
                case DisplayedMaxValueAtb:
                case DisplayedFactoryValueAtb:
                case DisplayedUserFactoryValueAtb:
                case ModbusAddressAtb:
                case ShortLabelAtb:
                case LongLabelAtb:
                case UnitLabelAtb:
                case HiddenAtb:
                case GatingOffStatusAtb:
                case ReadOnlyAtb:
                    return true;

                default:
                    return base.HasAttribute( attributeId );
            }


        }

        /// <summary>
        /// Strings are returned as stored, so an attribute that was never set reads as null. The
        /// three flags are rendered with the invariant culture as "True" or "False", which
        /// bool.TryParse in SetAttributeValue accepts back.
        /// </summary>
        public override string GetAttributeValue( string attributeId )
        {
            string attributeValue = null;

            switch( attributeId )
            {
                // Device attributes
                case MnemoAtb:
                    attributeValue = Mnemo;
                    break;
                case DisplayedValueAtb:
                    attributeValue = DisplayedValue;
                    break;
                case DisplayedMinValueAtb:
                    attributeValue = DisplayedMinValue;
                    break;
                case DisplayedMaxValueAtb:
                    attributeValue = DisplayedMaxValue;
                    break;
                case DisplayedFactoryValueAtb:
                    attributeValue = DisplayedFactoryValue;
                    break;
                case DisplayedUserFactoryValueAtb:
                    attributeValue = DisplayedUserFactoryValue;
                    break;
                case ModbusAddressAtb:
                    attributeValue = ModbusAddress;
                    break;
                case ShortLabelAtb:
                    attributeValue = ShortLabel;
                    break;
                case LongLabelAtb:
                    attributeValue = LongLabel;
                    break;
                case UnitLabelAtb:
                    attributeValue = UnitLabel;
                    break;
                case HiddenAtb:
                    attributeValue = Hidden.ToString( CultureInfo.InvariantCulture );
                    break;
                case GatingOffStatusAtb:
                    attributeValue = GatingOffStatus.ToString( CultureInfo.InvariantCulture );
                    break;

                case ReadOnlyAtb:
                    attributeValue = ReadOnly.ToString(CultureInfo.InvariantCulture);
                    break;

                default:
                    base.GetAttributeValue( attributeId );
                    break;
            }

            if (base.HasAttribute(attributeId))
                attributeValue = base.GetAttributeValue(attributeId);

            // An id outside the switch gets a value only when base.HasAttribute reports it, and
            // null otherwise. When the base does report an id, its value replaces the local one.
            return attributeValue;
        }



        /// <summary>
        /// Single gate for all change notifications of this class. Ids dropped while the gate is
        /// off are not queued or replayed.
        /// </summary>
        protected override void NotifyAttributeChanged( string attributeId )
        {
            if ( _notifyAttributeChanges )
            {
                base.NotifyAttributeChanged( attributeId );
            }
        }

        #endregion
    }
}
