using ArchitectureLayer.Services;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

namespace ParametersManager.Services
{
    public class ParametersManagerServices : SynchronousService
    {
        #region Constantes

        private const String SERVICE_ID = "ParametersManagerServices";
        private const String DIRECT_MODE = "DIRECT_MODE";
        private const String BLOCKED_MODE = "BLOCKED_MODE";
        private const String SAVE_REQUIRED = "<SaveRequest saveNow = \"true\"/>";
        private const String SAVE_NOT_REQUIRED = "<SaveRequest saveNow = \"false\"/>";
        private const String ON_PARAMETER_CHANGED_ROOT = "<OnParameterChanged/>";
        protected string dtmMode;
        private const String WRITE_PARAMS_SERVICE_ID = "WriteSynchronizedParameters";
        private const String WRITE_PARAM_SERVICE_ID = "WriteSynchronizedParameter";

		#endregion

		#region "Variables"

        private bool applyInProgress;
		private bool cancelInProgress;

		private List<IAttribute> listOfModifiedAttributes;
		private List<Group> listOfModifiedGroups;
		private List<ICustomParameter> listOfModifiedParameters;
        protected IAttribute synchroModeAttr;
        private IAttribute dtmModeAttr;
		private IAttribute editingAttr;
		private bool initialized;
        protected bool valueChangedWhenNotificationDelayed;

		#endregion

		#region "Propriétés"

        /// <summary>
        /// Turning the delay off flushes one pending OnParameterChanged event if a persisted value
        /// changed while notifications were delayed. Several changes during the delay produce a
        /// single event.
        /// </summary>
        protected bool DelayNotificationsToContainer
        {
            get { return delayNotificationsToContainer; }
            set
            {
                delayNotificationsToContainer = value;
                // Checked in the setter so every path that re-enables notifications flushes,
                // including the NotifyContainerOnParameterChange case.
                if (!delayNotificationsToContainer && valueChangedWhenNotificationDelayed)
                {
                    NotifyToFDTParameterChanged();
                    valueChangedWhenNotificationDelayed = false;
                }
            }
        }

        private String deviceBrickId;
        protected String DeviceBrickId
        {
            get { return deviceBrickId; }
            set { deviceBrickId = value; }
        }

        private String systemDeviceBrickId;
        protected String SystemDeviceBrickId
        {
            get { return systemDeviceBrickId; }
            set { systemDeviceBrickId = value; }
        }




        private bool delayNotificationsToContainer;


		#endregion

        #region "Constructeurs"

        public ParametersManagerServices(IServiceOwner serviceOwner)
            : base(ParametersManagerServices.SERVICE_ID, serviceOwner)
		{
            listOfModifiedAttributes = new List<IAttribute>();
            listOfModifiedGroups = new List<Group>();
            listOfModifiedParameters = new List<ICustomParameter>();
            // Brick names used to find a domain's device or system device owner when writing
            // values. Subclasses can change them through the properties.
            deviceBrickId = "DeviceModule.DD.Device";
            systemDeviceBrickId = "SystemDeviceModule.DD.SystemDevice";

			// Disable authorization checking
            checkAuthorization = false;
		}
		#endregion

		#region "Redefinition des méthodes"


        /// <summary>
        /// Dispatches on the first argument, which may be a PMServicesType or an int defined in
        /// that enum. Anything else selects None and returns an empty array. Null arguments, or any
        /// exception, give a null result, so callers must handle null.
        /// </summary>
        protected override object[] DoExecute(params Object[] arguments)
        {
            Object[] returnedArguments = null;

            // if no arguments corresponding to PMServicesType are given
            PMServicesType type = PMServicesType.None;

            try
            {
                IAttribute relatedAttribute = null;
                // Called on every invocation. It retries the attribute lookup until it succeeds
                // and reloads the DTM mode each time, so a mode change is picked up on the next
                // call.
                Initialize();
                if (arguments != null)
                {
                    if (arguments.Length != 0)
                    {
                        if (arguments[0] is PMServicesType)
                            type = (PMServicesType)arguments[0];
                        else if (arguments[0] is int && Enum.IsDefined(typeof(PMServicesType), arguments[0]))
                            type = (PMServicesType)arguments[0];
                    }
                    // The second argument is taken as an attribute when it is one. Cases that
                    // expect a custom parameter cast arguments[1] again themselves.
                    if (arguments.Length > 1)
                        relatedAttribute = arguments[1] as IAttribute;
                }
                else
                    return returnedArguments;

                switch (type)
                {
                    case PMServicesType.None:
                        {
                            returnedArguments = new Object[0];
                            break;
                        }

                    case PMServicesType.NotifyToFdtAutoSaveRequest:
                        {
                            NotifyToFdtAutoSaveRequest();
                            returnedArguments = new Object[] { true };
                            break;
                        }
                        // (PMServicesType, CustomParameter, AttributeId)
                    case PMServicesType.GetRawValueOfAttribute:
                        {
                            if (arguments.Length == 3)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null && !"".Equals(attributeId))
                                        returnedArguments = new Object[] { GetRawValueOfAttribute(customParameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetDisplayModeValueOfAttribute: // In relation with an attribute
                        {
                            if (arguments.Length == 2) // (PMServicesType, Attribute)
                                returnedArguments = new Object[] { GetDisplayModeValueOfAttribute(relatedAttribute) };
                            else if (arguments.Length == 3) // (PMServicesType, CustomParameter, AttributeId)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        returnedArguments = new Object[] { GetDisplayModeValueOfAttribute(customParameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetDisplayValueOfCustomAttribute:
                        {
                            // (PMServicesType, CustomParameter, AttributeId) 
                            if (arguments.Length == 3)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        returnedArguments = new Object[] { GetDisplayValueOfCustomAttribute(customParameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetEditModeValueOfAttribute: // In relation with an attribute
                        {
                            if (arguments.Length == 2) // (PMServicesType, Attribute)
                                returnedArguments = new Object[] { GetEditModeValueOfAttribute(relatedAttribute) };
                            else if (arguments.Length == 3) // (PMServicesType, CustomParameter, AttributeId)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        returnedArguments = new Object[] { GetEditModeValueOfAttribute(customParameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetPossibleValuesOfEditionAttribute: // In relation with an attribute
                        {
                            if (arguments.Length == 2) // (PMServicesType, Attribute)
                                returnedArguments = new Object[] { GetPossibleValuesOfEditionAttribute(relatedAttribute) };
                            else if (arguments.Length == 3) // (PMServicesType, CustomParameter, AttributeId)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        returnedArguments = new Object[] { GetPossibleValuesOfEditionAttribute(customParameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetPercentageModeValueOfAttribute: // In relation with an attribute
                        {
                            // Unlike the neighbouring cases, this one chooses the overload by the
                            // type of the second argument rather than by argument count.
                            if (relatedAttribute != null) // (PMServicesType, Attribute, attrName/pmId)
                                returnedArguments = new Object[] { GetPercentageModeValueOfAttribute(relatedAttribute) };
                            else if (arguments.Length == 3) // (PMServicesType, CustomParameter, AttributeId) with attrId = Gain, Removal or DelayTime
                            {
                                ICustomParameter parameter = arguments[1] as ICustomParameter;
                                if (parameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        returnedArguments = new Object[] { GetPercentageModeValueOfAttribute(parameter, attributeId) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetEditModeIncrementedValue:// In relation with an attribute (PMServicesType, Attribute, CurrentEditModeValue)
                        {
                            // These cases index arguments[2] without checking the length. A
                            // shorter array throws and is absorbed by the catch, so the caller
                            // receives null.
                            String currentEditModeValue = arguments[2] as String;
                            returnedArguments = new Object[] { GetEditModeIncrementedValue(relatedAttribute, currentEditModeValue) };
                            break;
                        }
                    case PMServicesType.GetEditModeDecrementedValue: // In relation with an attribute (PMServicesType, Attribute, CurrentEditModeValue)
                        {
                            String currentEditModeValue = arguments[2] as String;
                            returnedArguments = new Object[] { GetEditModeDecrementedValue(relatedAttribute, currentEditModeValue) };
                            break;
                        }
                    case PMServicesType.IsValueInRangeOfAttribute: // In relation with an attribute (PMServicesType, Attribute, EditModeValueToCheck)
                        {
                            String editModeValueToCheck = arguments[2] as String;
                            returnedArguments = new Object[] { IsValueInRangeOfAttribute(relatedAttribute, editModeValueToCheck) };
                            break;
                        }
                    case PMServicesType.WriteEditModeValueToAttribute: // In relation with an attribute (PMServicesType, Attribute, EditModeValueToWrite [, sender])
                        {
                            String editModeValueToWrite = arguments[2] as String;
                            Object sender = null;
                            if (arguments.Length > 3)
                                sender = arguments[3];
                            returnedArguments = new Object[] { WriteEditModeValueToAttribute(sender, relatedAttribute, editModeValueToWrite) };
                            break;
                        }
                    case PMServicesType.OnAttributeValueChanged: // In relation with an attribute (PMServicesType, Attribute, PersistedValueChanged)
                        {
                            // Four or more arguments means the attribute form with sender and
                            // flag. Exactly three means the custom-parameter form, which returns
                            // null because returnedArguments is never set.
                            if (arguments.Length > 3)
                            {
                                Object sender = arguments[2];
                                bool persistedValueChanged;
                                // A flag that does not parse counts as false, which means the
                                // change is treated as a modification state change rather than a
                                // persisted value change.
                                bool.TryParse(arguments[3].ToString(), out persistedValueChanged);
                                OnAttributeValueChanged(sender, relatedAttribute, persistedValueChanged);
                                returnedArguments = new Object[] { true };
                            }
                            else if (arguments.Length == 3) // (PMServicesType, CustomParameter, AttributeId)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                        OnAttributeValueChanged(customParameter, attributeId);
                                }
                            }
                            break;
                        }
                    case PMServicesType.OnGroupMofication:
                        {
                            if (arguments.Length > 2)
                            {
                                Group group = arguments[1] as Group;

                                // Only persistent groups are tracked. A group is added once no
                                // matter how often it is reported, so a single apply or cancel
                                // handles it.
                                if (group != null && group.IsPersistent)
                                {
                                    // FT behaviour : In case the group is modified several times, it must be added only the first time. But
                                    // in order to be compliant with the real PM on all the cases, it must be also compatible to be added one time by parameter,
                                    // therefore when the datas are applied or canceled by the parameters, the group must be also applied and canceled.
                                    if (listOfModifiedGroups != null && !listOfModifiedGroups.Contains(group))
                                    {
                                        listOfModifiedGroups.Add(group);
                                        UpdateDataSetState();
                                    }
                                }
                                returnedArguments = new Object[] { true };
                            }
                            break;
                        }
                    case PMServicesType.GetDisplayModeValueFromRawValue: // In relation with an attribute (PMServicesType, Attribute, RawValue)
                    case PMServicesType.ConvertDataFromDslToDict:
                    case PMServicesType.AttributeValueToStringConversion:
                        {
                            String rawValue = arguments[2] as String;
                            returnedArguments = new Object[] { GetDisplayModeValueFromRawValue(relatedAttribute, rawValue) };
                            break;
                        }
                    case PMServicesType.GetEditModeValueFromRawValue: // In relation with an attribute (PMServicesType, Attribute, RawValue)
                        {
                            String rawValue = arguments[2] as String;
                            returnedArguments = new Object[] { GetEditModeValueFromRawValue(relatedAttribute, rawValue) };
                            break;
                        }
                    case PMServicesType.GetRawValueFromDisplayModeValue:
                        {
                            // In relation with an attribute (PMServicesType, Attribute, DisplayModeValue)
                            if (arguments.Length == 3)
                            {
                                String displayModeValue = arguments[2] as String;
                                returnedArguments = new Object[] { GetRawValueFromDisplayModeValue(relatedAttribute, displayModeValue) };
                            }
                                // (PMServicesType, CustomParameter, AttributeId, displayModeValue) 
                            else if (arguments.Length == 4)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    if (attributeId != null)
                                    {
                                        String displayModeValue = arguments[3] as String;
                                        if(displayModeValue != null)
                                            returnedArguments = new Object[] { GetRawValueFromDisplayModeValue(customParameter, attributeId, displayModeValue) };
                                    }
                                }
                            }
                            break;
                        }
                    case PMServicesType.GetRawValueFromEditModeValue:
                        {
                            // In relation with an attribute (PMServicesType, Attribute, EditModeValue)
                            if (arguments.Length == 3)
                            {
                                String editModeValue = arguments[2] as String;
                                returnedArguments = new Object[] { GetRawValueFromEditModeValue(relatedAttribute, editModeValue) };
                            }
                                // (PMServicesType, CustomParameter, AttributeId, dmEditValue) 
                            else if (arguments.Length == 4)
                            {
                                ICustomParameter customParameter = arguments[1] as ICustomParameter;
                                if (customParameter != null)
                                {
                                    String attributeId = arguments[2] as String;
                                    String editModeValue = arguments[3] as String;

                                    returnedArguments = new Object[] { GetRawValueFromEditModeValue(customParameter, attributeId, editModeValue) };
                                }
                            }
                            break;
                        }
                    case PMServicesType.OnApplyActionRequest:
                        returnedArguments = new Object[] { OnApplyActionRequest() };
                        break;

                    case PMServicesType.OnCancelActionRequest:
                        returnedArguments = new Object[] { OnCancelActionRequest() };
                        break;

                    case PMServicesType.GetListOfModifiedParameters:
                        returnedArguments = new Object[] { GetListOfModifiedParameters() };
                        break;

                    case PMServicesType.GetListOfModifiedParametersInfo:
                        returnedArguments = new Object[] { GetListOfModifiedParametersInfo() };
                        break;
                    case PMServicesType.NotifyContainerOnParameterChange:

                        // The argument arrives as any object and is parsed from its string form. A
                        // value that does not parse counts as false, which means notifications are
                        // delayed.
                        string delay = arguments[1].ToString();
                        bool isContainerDelay = false;
                        bool.TryParse(delay, out isContainerDelay);

                        // A true argument means notifications should no longer be delayed. In
                        // blocked mode the pending event is sent here explicitly before the
                        // property is set.
                        if (isContainerDelay)
                        {
                            if (DelayNotificationsToContainer && valueChangedWhenNotificationDelayed && (dtmMode == BLOCKED_MODE))
                            {
                                NotifyToFDTParameterChanged();
                                valueChangedWhenNotificationDelayed = false;
                            }
                        }
                        // The stored flag is the inverse of the argument: true means send now,
                        // false means delay notifications to the container.
                        DelayNotificationsToContainer = !isContainerDelay;
                        returnedArguments = new Object[] { true };
                        break;
                    case PMServicesType.GetServiceInstance:
                        returnedArguments = new Object[] { this };
                        break;
                    case PMServicesType.ValidateModification:
                        // A second argument of the wrong type returns null rather than false.
                        if (arguments[1] is TypeOfDatasetChange)
                        {
                            TypeOfDatasetChange typeOfDatasetChange = (TypeOfDatasetChange) arguments[1];
                            returnedArguments = new Object[] { ValidateModification(typeOfDatasetChange) };
                        }
                        break;
                    case PMServicesType.ApplyModification:
                        returnedArguments = new Object[] { OnAfterApplyActionRequest() };
                        break;
                    case PMServicesType.WriteScopeParameters:
                        // (PMServicesType, Attribute, EditModeValueToWrite, sender)
                        string editModeValueToSynchronizeWrite = arguments[2] as String;
                        Object senderParam = null;
                        if (arguments.Length > 3)
                            senderParam = arguments[3];

                        // The Synchronized attribute decides whether the value goes to the device
                        // right away ("YES") or is only written to the attribute ("NO"). For any
                        // other value, including null before initialization succeeds, nothing is
                        // written and null is returned.
                        String sync = synchroModeAttr.AsString();
                        if (sync == "YES")
                        {
                            // Parcours des attributs concernés
                            if (WriteEditModeValueToAttribute(senderParam, relatedAttribute, editModeValueToSynchronizeWrite))
                            {
                                IServiceOwner serviceOwner = GetServiceOwner(relatedAttribute);
                                Boolean res = WriteParameterToDevice(serviceOwner, relatedAttribute);
                                returnedArguments = new Object[] { res };
                            }
                        }
                        else if (sync == "NO")
                        {
                            returnedArguments = new Object[] { WriteEditModeValueToAttribute(senderParam, relatedAttribute, editModeValueToSynchronizeWrite) };
                        }
                        break;
                    default:
                        returnedArguments = new Object[0];
                        break;
                }
            }
                // Send nothing if an error occur
            catch (Exception)
            {
            }

            return returnedArguments;
        }

        protected virtual void OnAttributeValueChanged(ICustomParameter customParameter, String attributeId)
        {
            
        }


        /// <summary>
        /// Validates the modification. This is called by the root brick of the sub-tree wich represents the
        /// custom parameter. To have this method called, the custom parameter must call (in its OnbArrive):
        /// 
        ///         InvokeInternalServiceOnServiceOwner("ValidateModification", [xxxneededParameter]);
        /// </summary>
        /// <param name="typeOfDatasetChange">Type of the dataset change.</param>
        /// <returns></returns>
        private bool ValidateModification(TypeOfDatasetChange typeOfDatasetChange)
        {
            bool modificationEnabled = true;

            // The external ValidateModification service is consulted only in blocked mode. In
            // direct mode, or without a kernel, the modification is allowed.
            if (BLOCKED_MODE == dtmMode && kernel != null && kernel.ServicesManager != null)
            {
                Object[] servicesResults = kernel.ServicesManager.ExecuteExternalService("ValidateModification", new object[] {typeOfDatasetChange});

                if (servicesResults != null && servicesResults.Length == 1)
                    bool.TryParse(servicesResults[0].ToString(), out modificationEnabled);
            }

            return modificationEnabled;
        }

        /// <summary>
		/// Initializes this instance.
		/// </summary>
        private void Initialize()
        {
            // The lookup is repeated until all three attributes resolve. Until then,
            // synchroModeAttr may be null, and the apply entry point checks for that.
            if (!initialized)
            {
                String dtmModeAttributeRelativePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmMode";
                String isEditingAttributeRelativePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing";
                String synchroModeAttributeRelativeIdentifier = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
                if (kernel != null && kernel.DomainId != null)
                {
                    var pmBrick = kernel.ElementsProvider.GetElement(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel") as ParametersManagerBrick;

                    if (pmBrick != null)
                    {
                        dtmModeAttr = pmBrick.GetElement(dtmModeAttributeRelativePath) as IAttribute;
                        editingAttr = pmBrick.GetElement(isEditingAttributeRelativePath) as IAttribute;
                        synchroModeAttr = pmBrick.GetElement(synchroModeAttributeRelativeIdentifier) as IAttribute;

                        if (dtmModeAttr != null && editingAttr != null && synchroModeAttr != null)
                            initialized = true;
                    }
                }
            }
            // dtmMode keeps its previous value when the attribute holds anything other than the
            // two known modes. It stays null until a known mode has been read.
            if (dtmModeAttr != null)
            {
                string dtmModeValue = dtmModeAttr.AsString();
                if(dtmModeValue != null)
                {
                    if(dtmModeValue == DIRECT_MODE)
                    {
                        dtmMode = DIRECT_MODE; 
                    }
                    else if (dtmModeValue == BLOCKED_MODE)
                        dtmMode = BLOCKED_MODE; 
                }
            }
        }
        #endregion

        #region "Méthodes gérant chaque cas de la méthode principale"


        protected virtual String GetRawValueOfAttribute(ICustomParameter customParameter, String attributeId)
        {
            return String.Empty;
        }


        /// <summary>
        /// Return the attribute value as it has to be displayed, in a command state, if considering that this
        /// attribute has no linked attribute which value should be displayed. In other words, this is the same as the
        /// attribute.AsDisplayedValue() method.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <returns></returns>
        protected virtual String GetDisplayModeValueOfAttribute(IAttribute relatedAttribute)
        {
            return relatedAttribute.AsDisplayedValue();
        }

        /// <summary>
        /// Return the customParameter's attribute value as it has to be displayed, in a command state, if considering that this
        /// customparameter has no linked attribute which value should be displayed. In other words, this is the same as the
        /// attribute.AsDisplayedValue() method.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <returns></returns>
        protected virtual String GetDisplayValueOfCustomAttribute(ICustomParameter customParameter, String attributeId)
        {
            return String.Empty;
        }

        protected virtual String GetDisplayModeValueOfAttribute(ICustomParameter customParameter, String attributeId)
        {
            return String.Empty;
        }
        
        /// <summary>
        /// Return the attribute value as it has to be displayed, in an edit state, if considering that this
        /// attribute has no linked attribute which value should be edited. In other words, this is the same as the
        /// attribute.AsDisplayedValue() method.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <returns></returns>
        protected virtual String GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            return relatedAttribute.AsDisplayedValue();
        }

        protected virtual String GetEditModeValueOfAttribute(ICustomParameter customParameter, String attributeId)
        {
            return String.Empty;
        }

        /// <summary>
        /// Return a string collection of all the relevant values that can be edited by the user. This corresponds
        /// to the IEnumerableAttribute.GetListOfAllowedValues() method.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <returns></returns>
        protected virtual StringCollection GetPossibleValuesOfEditionAttribute(IAttribute editAttribute)
        {
            // The result is the allowed set values minus the forbidden set values, compared as
            // invariant-culture strings. Only set ranges are used, not interval ranges. A null
            // attribute or range gives an empty collection.
            StringCollection possibleValues = new StringCollection();

            if (editAttribute != null)
            {
                // Possible values minus forbidden values
                if (editAttribute.Range != null)
                {
                    foreach (var allowedRange in editAttribute.Range.AllowedValues)
                    {

                        if (allowedRange is ISetRange)
                        {
                            foreach (var value in ((ISetRange)allowedRange).Values)
                            {
                                // allowed values are that of the code (the x in the Enum.G[x] is the code)
                                String stringValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                                possibleValues.Add(stringValue);
                            }
                        }
                    }
                    foreach (var forbiddenRange in editAttribute.Range.ForbiddenValues)
                    {
                        if (forbiddenRange is ISetRange)
                        {
                            foreach (var value in ((ISetRange) forbiddenRange).Values)
                            {
                                // allowed values are that of the code (the x in the Enum.G[x] is the code)
                                String stringValue = Convert.ToString(value, CultureInfo.InvariantCulture);
                                possibleValues.Remove(stringValue);
                            }
                        }
                    }


                    // For enumerations, the codes are replaced by their displayed strings in the
                    // same order. A code with no displayed string adds whatever
                    // GetDisplayedValueFromCode returns for it.
                    if (editAttribute is IEnumerableAttribute)
                    {
                        IEnumerableAttribute enumerableAttribute = (IEnumerableAttribute) editAttribute;

                        // Update the string collection by associating to each code the relevant string
                        StringCollection tmpValues = possibleValues;
                        possibleValues = new StringCollection();

                        foreach (var code in tmpValues)
                        {
                            possibleValues.Add(enumerableAttribute.GetDisplayedValueFromCode(code));
                        }
                    }
                }
            }

            return possibleValues;
        }

        protected virtual StringCollection GetPossibleValuesOfEditionAttribute(ICustomParameter customParameter, String attributeName)
        {
            StringCollection possibleValues = new StringCollection();

            if (customParameter != null)
            {
                IExtendedAttribute extendedAttribute = customParameter.GetAttribute(attributeName);

                // This throws if the returned attribute is not an IAttribute, and a null attribute
                // yields an empty collection.
                possibleValues = GetPossibleValuesOfEditionAttribute((IAttribute) extendedAttribute);
            }

            return possibleValues;
        }

        /// <summary>
        /// Return the attribute value as it has to be displayed, in relation with the 'Percentage' editing mode, 
        /// if considering that this attribute is at least editable with the given 'Percentage' mode. 
        /// This corresponds to the IPercentageAttribute.GetDisplayedValueWithPercentage() method.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <returns></returns>
        protected virtual String GetPercentageModeValueOfAttribute(IAttribute relatedAttribute)
        {
            return relatedAttribute.AsDisplayedValue();
        }

        protected virtual String GetPercentageModeValueOfAttribute(ICustomParameter parameter, String attributeId)
        {
            return String.Empty;
        }

        /// <summary>
        /// Return the incremented value of the edit mode value. If there is no incremented value, this method
        /// should return null.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="oldEditModeValue">The old edit mode value.</param>
        /// <returns></returns>
        protected virtual String GetEditModeIncrementedValue(IAttribute relatedAttribute, String oldEditModeValue)
        {
            return GetEditModeIncDecrementedValue(relatedAttribute, oldEditModeValue, true);
        }

        /// <summary>
        /// Return the decremented value of the edit mode value. If there is no decremented value, this method
        /// should return null.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="currentEditModeValue">The old edit mode value.</param>
        /// <returns></returns>
        protected virtual String GetEditModeDecrementedValue(IAttribute relatedAttribute, String currentEditModeValue)
        {
            return GetEditModeIncDecrementedValue(relatedAttribute, currentEditModeValue, false);
        }

        /// <summary>
        /// The step is done on a temporary copy so the real attribute is never changed. The result
        /// is null when the attribute is not incrementable, when the edit string does not parse,
        /// when the step fails, or when the result leaves the attribute's range.
        /// </summary>
        private String GetEditModeIncDecrementedValue(IAttribute relatedAttribute, String oldEditModeValue, bool increment)
        {
            String retour = null;

            bool canIncrement = relatedAttribute is IIncrementable;

            Attribute tempInc = null;
            if (canIncrement)
            {
                IDataType dataType = relatedAttribute.DataType;
                tempInc = (Attribute) dataType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                // The temporary copy receives the data type's range, and the attribute's own range
                // is checked below. Both must allow the value.
                tempInc.UpdateRange(dataType.GetRange());

                canIncrement = tempInc.ChangeFromDisplayedString(null, oldEditModeValue);
            }

            if (canIncrement)
            {
                if (increment)
                    canIncrement = ((IIncrementable) tempInc).Increment(null, (Int16) 1);
                else
                    canIncrement = ((IIncrementable) tempInc).Decrement(null, (Int16) 1);
            }

            if (canIncrement)
            {
                // Range check
                if (relatedAttribute.Range != null)
                    canIncrement = relatedAttribute.Range.IsInRange(tempInc.AsObject());
            }

            if (canIncrement)
            {
                retour = tempInc.AsDisplayedValue();
            }

            return retour;
        }

        /// <summary>
        /// Determines whether the value represented by the given string is in range of the given attribute 
        /// in relation with the given edit mode value.
        /// </summary>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="editModeValueToCheck">The edit mode value to check.</param>
        /// <returns>
        /// 	<c>true</c> if [is value in range of attribute] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsValueInRangeOfAttribute(IAttribute relatedAttribute, String editModeValueToCheck)
        {
            // Parsing happens on a temporary copy so that the check does not modify the attribute.
            // Casting to DataType and Attribute throws for other implementations.
            DataType type = (DataType) relatedAttribute.DataType;
            Attribute tempAttr = (Attribute) type.InstantiateAttribute("temp", false, relatedAttribute.AsString());
            tempAttr.UpdateRange(type.GetRange());

            bool retour = tempAttr.ChangeFromDisplayedString(null, editModeValueToCheck);
            if (retour)
            {
                // For enumerations, the range holds codes, so the parsed value is mapped back to
                // its code before the check. A value with no code is out of range.
                if (relatedAttribute is AbstractEnumAttribute)
                {
                    // we change the value indirectly through the edit value, which is stored inside the attribute
                    String rawValue = ((AbstractEnumType) relatedAttribute.DataType).GetCodeFromPossibleValue(tempAttr.AsObject());

                    // edit values linked to the GemReference are not in the code : they are not checkable
                    // EG : 40
                    retour = rawValue != null;
                    if (retour && relatedAttribute.Range != null)
                        retour = relatedAttribute.Range.IsInRange(rawValue);
                }
                else
                {
                    if (relatedAttribute.Range != null)
                        retour = relatedAttribute.Range.IsInRange(tempAttr.AsObject());
                }
            }

            return retour;
        }

        /// <summary>
        /// Writes the value. The given string must be in relation with the edit mode.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// <param name="newEditModeValue">The new edit mode value.</param>
        /// <returns></returns>
        protected virtual bool WriteEditModeValueToAttribute(Object sender, IAttribute relatedAttribute, String newEditModeValue)
        {
            return relatedAttribute.ChangeFromDisplayedString(sender, newEditModeValue);
        }

        /// <summary>
        /// Called when the value of the attribute has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="relatedAttribute">The related attribute.</param>
        /// param name="persistedValueChanged"><c>true</c> if the value represented by this attribute has changed;
        ///  otherwise corresponds to another concept of "changed" (milestone, ranges, or whatever).</param>
        protected virtual void OnAttributeValueChanged(Object sender, IAttribute relatedAttribute, bool persistedValueChanged)
        {
            // Modified values are tracked only in blocked mode. In direct mode nothing is queued
            // and the apply and cancel lists stay empty.
            if (BLOCKED_MODE == dtmMode && relatedAttribute != null)
            {
                IParameter param = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);
                IConfiguration paramOfAttr;
                // For a persisted parameter, the configuration that owns the parameter decides
                // persistence. Otherwise the attribute's own parent is used.
                if (param != null && param.Persisted == true)
                {
                    paramOfAttr = param.Parent as IConfiguration;
                }
                else
                {
                    paramOfAttr = relatedAttribute.Parent as IConfiguration;
                }
                if (IsPersistable(relatedAttribute, paramOfAttr))
                {
                    // A persisted value change only marks the delayed notification as pending. It
                    // does not touch the modified lists.
                    if (persistedValueChanged && DelayNotificationsToContainer)
                    {
                        System.Diagnostics.Trace.WriteLine("DBG::: ParameterManagerService::OnAttributeValueChanged:::persistedValueChanged :" + relatedAttribute.Parent.Id);
                        valueChangedWhenNotificationDelayed = true;
                    }

                    // A modification-state change, such as becoming Modified or being reverted,
                    // updates the pending lists instead.
                    if (!persistedValueChanged)
                        ManageBlockedMode(relatedAttribute);
                }
            }
        }

        /// <summary>
        /// Only attributes of a persistent configuration count. A null attribute list means every
        /// attribute persists, while an empty list means none does.
        /// </summary>
        protected virtual bool IsPersistable(IAttribute relatedAttribute, IConfiguration configuration)
        {
            bool isPersistable = false;
            if (configuration != null && configuration.IsPersistent)
            {
                if (configuration.PersistentParameterAttributes != null)
                {
                    foreach (string attrname in configuration.PersistentParameterAttributes)
                    {
                        // Ids are compared with ordinal, case-sensitive equality.
                        if (attrname.Equals(relatedAttribute.Id))
                        {
                            isPersistable = true;
                            break;
                        }
                    }
                }
                else
                {
                    isPersistable = true;
                }
            }

            return isPersistable;
        }

		/// <summary>
        /// Determines if the related attribute is persistable ie if the 
        /// corresponding attribute is to be kept in a device record
		/// </summary>
		/// <param name="relatedAttribute"></param>
		/// <param name="configuration"></param>
        /// <returns>
        /// 	<c>true</c> if the attribute is persistable; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsPersistable(string relatedAttribute, IConfiguration configuration)
        {
            bool isPersistable = false;
            if (configuration != null && configuration.IsPersistent)
            {
                if (configuration.PersistentParameterAttributes != null)
                {
                    foreach (string attrname in configuration.PersistentParameterAttributes)
                    {
                        if (attrname.Equals(relatedAttribute))
                        {
                            isPersistable = true;
                            break;
                        }
                    }
                }
                else
                {
                    isPersistable = true;
                }
            }

            return isPersistable;
        }

        protected void ManageBlockedMode(ICustomParameter customParameter, String attributeId, bool isModified)
        {
            // Changes reported while an apply or cancel is running are ignored, because those
            // operations rebuild the lists themselves.
            if (!applyInProgress && !cancelInProgress)
            {
                // Only this overload changes IsEditing solely when membership actually changes.
                if (isModified && !listOfModifiedParameters.Contains(customParameter))
                {
                    listOfModifiedParameters.Add(customParameter);

                    UpdateDataSetState();
                }

                else if (!isModified && listOfModifiedParameters.Contains(customParameter))
                {
                    listOfModifiedParameters.Remove(customParameter);

                    UpdateDataSetState();
                }
            }
        }

        protected void ManageBlockedMode(IAttribute relatedAttribute)
        {
            if (relatedAttribute != null)
            {
                // If the method is not in the application or the cancel process
                if (!applyInProgress && !cancelInProgress)
                {
                    // Membership follows the attribute's Modified flag, so each attribute appears
                    // at most once.
                    if (relatedAttribute.Modified && !listOfModifiedAttributes.Contains(relatedAttribute))
                    {
                        listOfModifiedAttributes.Add(relatedAttribute);
                    }
                    else if (!relatedAttribute.Modified && listOfModifiedAttributes.Contains(relatedAttribute))
                    {
                        listOfModifiedAttributes.Remove(relatedAttribute);
                    }
                    // Called even when membership did not change. The IsEditing attribute is then
                    // written again with the same value.
                    UpdateDataSetState();
                }
            }
        }

        private IServiceOwner GetServiceOwner(IAttribute attribute)
        {
            IServiceOwner serviceOwner = null;

            if (attribute != null)
            {
                String parametersManagerId = attribute.PMId;
                serviceOwner = GetServiceOwnerFromPortId(parametersManagerId);
            }

            return serviceOwner;
        }

        private IServiceOwner GetServiceOwner(ICustomParameter customParameter)
        {
            IServiceOwner serviceOwner = null;

            if (customParameter != null)
            {
                String parametersManagerId = customParameter.PMId;
                serviceOwner = GetServiceOwnerFromPortId(parametersManagerId);
            }

            return serviceOwner;
        }

        private IServiceOwner GetServiceOwnerFromPortId(string parametersManagerPortId)
        {
            IServiceOwner serviceOwner = null;

            // The text before the last '#' is the domain. For example, "D1#X#P" gives "D1#X",
            // which is then joined with the device brick id.
            if (parametersManagerPortId != null && !String.IsNullOrEmpty(parametersManagerPortId))
            {
                // Get the device id (the value after the last '#' character
                int indexOfDot = -1;

                // Get the index of the last occurence of the '#' character
                indexOfDot = parametersManagerPortId.LastIndexOf("#", StringComparison.Ordinal);

                if (indexOfDot != -1)
                {
                    string domainId = parametersManagerPortId.Substring(0, indexOfDot);

                    // Obtien the owner of the service : the id of the device can be one of these two :
                    // deviceId : for a device
                    // systemDeviceId : for a systemdevice
                    string serviceOwnerId = domainId + "#" + DeviceBrickId;

                    // Get the service owner : first try to get it 'normaly' for a device ...

                    serviceOwner = kernel.ElementsProvider.GetElement(serviceOwnerId) as IServiceOwner;

                    // A device brick is tried first, then a system device brick. If neither
                    // resolves, the result is null and the item is not written.
                    if (serviceOwner == null)
                    {
                        // then try do get the service for a system device ...
                        serviceOwnerId = domainId + "#" + SystemDeviceBrickId;
                        serviceOwner = kernel.ElementsProvider.GetElement(serviceOwnerId) as IServiceOwner;
                    }
                }
            }

            return serviceOwner;
        }


        /// <summary>
        /// The IsEditing attribute is true while any attribute, group or custom parameter is
        /// pending. Every change to the three lists must be followed by this call to keep it in
        /// sync.
        /// </summary>
        private void UpdateDataSetState()
        {
            if (editingAttr != null)
            {
                // Keep the control of pressed on of the button
                bool newValue = listOfModifiedAttributes.Count > 0
                                || listOfModifiedGroups.Count > 0
                                || listOfModifiedParameters.Count > 0;

                // This service is passed as sender so that listeners can tell this write apart
                // from a user edit.
                editingAttr.ChangeFrom(this, newValue);
            }
        }



        protected virtual TypeOfDatasetChange GetTypeOfDatasetChange()
        {
            return TypeOfDatasetChange.DatasetPartial;
        }

        protected virtual bool OnBeforeApplyActionRequest()
        {
            // Starts false, so apply is refused when there is no kernel or services manager, or
            // when the result is missing or does not parse. This is stricter than
            // ValidateModification, which defaults to allowing.
            bool modificationEnabled = false;

            if (kernel != null && kernel.ServicesManager != null)
            {
                TypeOfDatasetChange typeOfDatasetChange = GetTypeOfDatasetChange();
                Object[] servicesResults = kernel.ServicesManager.ExecuteExternalService("ValidateModification", new object[] { typeOfDatasetChange });
                 
                if (servicesResults != null && servicesResults.Length == 1)
                    bool.TryParse(servicesResults[0].ToString(), out modificationEnabled);
            }

            return modificationEnabled;
        }

        /// <summary>
        /// Applies the changes.
        /// </summary>
        protected virtual bool OnApplyActionRequest()
        {
            bool retour = false;

            if (listOfModifiedAttributes != null && listOfModifiedParameters != null && synchroModeAttr != null)
            {
                // If the ApplyChanges method is not in execution
                if (!applyInProgress && !cancelInProgress)
                {
                    // This flag stops ManageBlockedMode from changing the pending lists while
                    // attributes are being applied. Applying raises change notifications that
                    // would otherwise add or remove entries during the loops below.
                    applyInProgress = true;
                    bool groupChanged = false;

                    if (OnBeforeApplyActionRequest())
                    {

                        // Pending count taken before the apply runs. Comparing it with the count
                        // afterwards shows whether anything was actually applied.
                        int countModif = listOfModifiedAttributes.Count + listOfModifiedParameters.Count;

                        String sync = synchroModeAttr.AsString();
                        if (!String.IsNullOrEmpty(sync))
                        {
                            if (sync == "YES")
                            {
                                retour = ManageApplyActionOnline();
                            }
                            else if (sync == "NO")
                            {
                                retour = ManageApplyActionOffline();
                            }

                            // Command group modifications
                            if (listOfModifiedGroups != null && listOfModifiedGroups.Count > 0)
                            {
                                groupChanged = true;

                                // Parcours des groupes modifies
                                List<Group> appliedGroups = new List<Group>();

                                foreach (Group group in listOfModifiedGroups)
                                {
                                    if (group.ApplyChanges())
                                        appliedGroups.Add(group);
                                }

                                // Applied groups are removed in a second pass because removing
                                // from listOfModifiedGroups while the foreach runs over it would
                                // throw. Groups whose ApplyChanges returned false stay pending.
                                foreach (Group group in appliedGroups)
                                {
                                    listOfModifiedGroups.Remove(group);
                                }
                            }

                            UpdateDataSetState();
                        }

                        // A save request goes out only when the apply shrank the pending lists or
                        // at least one group was applied. For example, with 3 attributes and 2
                        // parameters pending (countModif 5) and 1 attribute left afterwards, 1 is
                        // less than 5, so the container is asked to save now.
                        if (countModif > listOfModifiedAttributes.Count + listOfModifiedParameters.Count
                            || groupChanged)
                        {
                            NotifyToFDTSaveRequest(true);
                        }
                    }
                    else
                    {
                        retour = false;
                    }

                }
            }
            if (retour)
            {
                retour = OnAfterApplyActionRequest();
                retour = true;
            }
            // Cleared on every path, including when nothing was attempted, so a later apply or
            // cancel is never blocked.
            applyInProgress = false;

            return retour;
        }

        protected virtual bool OnAfterApplyActionRequest()
        {
            bool modificationEnabled = false;

            if (kernel != null && kernel.ServicesManager != null)
            {
                TypeOfDatasetChange typeOfDatasetChange = GetTypeOfDatasetChange();
                Object[] servicesResults = kernel.ServicesManager.ExecuteExternalService("ApplyModification", new object[] { typeOfDatasetChange });

                if (servicesResults != null && servicesResults.Length == 1)
                    bool.TryParse(servicesResults[0].ToString(), out modificationEnabled);
            }

            return modificationEnabled;
        }


        /// <summary>
        /// Invokes the service : "WriteSynchronizedParameters"
        /// </summary>
        /// <param name="serviceOwner">Device of service</param>
        /// <param name="modifiedAttributesList">List of Attributes which have to be written</param>
        private List<IAttribute> WriteParametersToDevice(IServiceOwner serviceOwner, List<IAttribute> modifiedAttributesList)
        {
            // Null means no failures were reported.
            List<IAttribute> wrongAttributesList = null;

            // The internal service has to accept the Init call with the same argument before
            // Execute runs. If Init is refused, nothing is written and null is returned.
            if (kernel.ServicesManager.InitInternalService(WRITE_PARAMS_SERVICE_ID, serviceOwner, new object[] { modifiedAttributesList }))
            {
                // Write to device
                Object[] objReturn = kernel.ServicesManager.ExecuteInternalService(WRITE_PARAMS_SERVICE_ID, serviceOwner, new object[] { modifiedAttributesList });

                if (objReturn != null)
                {
                    if (objReturn.Length != 0)
                    {
                        if (objReturn[0] != null)
                        {
                            string strBool = objReturn[0].ToString();

                            bool resultBool = false;

                            if (bool.TryParse(strBool, out resultBool))
                            {
                                // The failure list is read only when the first result parses as
                                // false. A true result, or a result that does not parse, yields
                                // null, which the caller treats as no failures.
                                if (!resultBool && objReturn.Length > 1)
                                    wrongAttributesList = objReturn[1] as List<IAttribute>;
                            }
                        }
                    }
                }
            }

            return wrongAttributesList;
        }

        /// <summary>
        /// Invokes the service : "WriteSynchronizedParameters"
        /// </summary>
        /// <param name="serviceOwner">Device of service</param>
        /// <param name="modifiedParametersList">List of Parameters which have to be written</param>
        private List<ICustomParameter> WriteParametersToDevice(IServiceOwner serviceOwner, List<ICustomParameter> modifiedParametersList)
        {
            List<ICustomParameter> wrongParametersList = null;

            if (kernel.ServicesManager.InitInternalService(WRITE_PARAMS_SERVICE_ID, serviceOwner, new object[] { modifiedParametersList }))
            {
                // Write to device
                Object[] objReturn = kernel.ServicesManager.ExecuteInternalService(WRITE_PARAMS_SERVICE_ID, serviceOwner, new object[] { modifiedParametersList });

                if (objReturn != null)
                {
                    if (objReturn.Length != 0)
                    {
                        if (objReturn[0] != null)
                        {
                            string strBool = objReturn[0].ToString();

                            bool resultBool = false;

                            if (bool.TryParse(strBool, out resultBool))
                            {
                                if (!resultBool && objReturn.Length > 1)
                                    wrongParametersList = objReturn[1] as List<ICustomParameter>;
                            }
                        }
                    }
                }
            }

            return wrongParametersList;
        }

        

        /// <summary>
        /// Invokes the service : "WriteSynchronizedParameter"
        /// </summary>
        /// <param name="serviceOwner">Device of service</param>
        /// <param name="relatedAttribute">Attribute which has to be written</param>
        private bool WriteParameterToDevice(IServiceOwner serviceOwner, IAttribute valueAttr)
        {
            bool retour = true;

            // Unlike the list variant, a refused Init counts as a failure here. A missing or empty
            // result counts as success, because retour starts at true.
            if (kernel.ServicesManager.InitInternalService(WRITE_PARAM_SERVICE_ID, serviceOwner, new object[] { valueAttr }))
            {
                // Write to device
                Object[] objReturn = kernel.ServicesManager.ExecuteInternalService(WRITE_PARAM_SERVICE_ID, serviceOwner, new object[] { valueAttr });

                if (objReturn != null)
                {
                    if (objReturn.Length != 0)
                    {
                        if (objReturn[0] != null)
                        {
                            string strBool = objReturn[0].ToString();

                            bool bRes = false;
                            // A result that does not parse leaves bRes false, which counts as a
                            // failure.
                            bool.TryParse(strBool, out bRes);

                            if (!bRes)
                            {
                                retour = false;
                            }
                        }
                    }
                }
            }
            else
            {
                retour = false;
            }

            return retour;
        }

        private bool ManageApplyActionOnline()
        {
            bool retour = true;

            // Modified items are grouped by owning device brick so that each device receives one
            // WriteSynchronizedParameters call for its attributes and one for its custom
            // parameters. Items whose owner cannot be resolved are left out of the writes.
            Dictionary<IServiceOwner, List<IAttribute>> dicoAttrs = new Dictionary<IServiceOwner, List<IAttribute>>();
            Dictionary<IServiceOwner, List<ICustomParameter>> dicoParams = new Dictionary<IServiceOwner, List<ICustomParameter>>();

            List<IAttribute> wrongAttributesList = new List<IAttribute>();

            bool applyFailed = false;

            // Order the modified attributes setting all the attributes of a given device together
            foreach (IAttribute attribute in listOfModifiedAttributes)
            {
                // find the device corresponding to this attribute
                IServiceOwner serviceOwner = GetServiceOwner(attribute);

                if (serviceOwner != null)
                {
                    if (dicoAttrs.ContainsKey(serviceOwner))
                    {
                        dicoAttrs[serviceOwner].Add(attribute);
                    }
                    else
                    {
                        dicoAttrs.Add(serviceOwner, new List<IAttribute>() {attribute});
                    }
                }
            }

            foreach (ICustomParameter customParameter in listOfModifiedParameters)
            {
                // find the device corresponding to this attribute
                IServiceOwner serviceOwner = GetServiceOwner(customParameter);

                if (serviceOwner != null)
                {
                    if (dicoParams.ContainsKey(serviceOwner))
                    {
                        dicoParams[serviceOwner].Add(customParameter);
                    }
                    else
                    {
                        dicoParams.Add(serviceOwner, new List<ICustomParameter>() {customParameter});
                    }
                }
            }

            // Write to device
            foreach (var kvp in dicoAttrs)
            {
                // A null return means the write either succeeded or could not report details. Only
                // a non-empty list counts as failures.
                List<IAttribute> retourWService = WriteParametersToDevice(kvp.Key, kvp.Value);

                if (retourWService != null && retourWService.Count > 0)
                {
                    wrongAttributesList.AddRange(retourWService);
                }
            }

            List<ICustomParameter> wrongParametersList = new List<ICustomParameter>();
            foreach (var kvp in dicoParams)
            {
                List<ICustomParameter> retourWService = WriteParametersToDevice(kvp.Key, kvp.Value);

                if (retourWService != null && retourWService.Count > 0)
                {
                    wrongParametersList.AddRange(retourWService);
                }
            }

            // Apply the attributes that were written to the device
            foreach (IAttribute attribute in listOfModifiedAttributes)
            {
                if(!wrongAttributesList.Contains(attribute))
                {
                    attribute.ApplyChanges();
                }
            }

            // Apply the parameters that were written to the device
            foreach (ICustomParameter parameter in listOfModifiedParameters)
            {
                IPersist persistantParameter = parameter as IPersist;

                if (persistantParameter != null && !wrongParametersList.Contains(parameter))
                {
                    persistantParameter.ApplyAttributeChanges();
                }
            }
            
            // Refresh the modified attributes list
            List<IAttribute> tempListAttributes = new List<IAttribute>();
            // The count is captured before the list is cleared. The loop keeps only entries still
            // Modified after the apply, so a failure leaves them pending for a later apply or
            // cancel.
            int nbAttributes = listOfModifiedAttributes.Count;
            for (int i = 0; i < nbAttributes; i++)
            {
                if(listOfModifiedAttributes[i].Modified)
                    tempListAttributes.Add(listOfModifiedAttributes[i]);
            }

            listOfModifiedAttributes.Clear();
            if (tempListAttributes.Count > 0)
            {
                // Any attribute still Modified after ApplyChanges marks the online apply as
                // failed, even if the device accepted every write.
                applyFailed = true;
                listOfModifiedAttributes.AddRange(tempListAttributes);
            }

            // Refresh the modified parameters list: a parameter the device refused, or that still
            // has modified attributes, stays pending and fails the apply as well.
            List<ICustomParameter> tempListParameters = new List<ICustomParameter>();
            foreach (ICustomParameter parameter in listOfModifiedParameters)
            {
                IPersist persist = parameter as IPersist;
                if (persist != null && persist.HasModifiedAttributes())
                    tempListParameters.Add(parameter);
            }

            listOfModifiedParameters.Clear();
            if (tempListParameters.Count > 0)
            {
                applyFailed = true;
                listOfModifiedParameters.AddRange(tempListParameters);
            }

            // A device write failure takes precedence over a local apply failure, so only one
            // error message is shown.
            if (wrongAttributesList.Count > 0)
            {
                ShowErrorMessageWhenParametersWritingToTheDeviceFailed(wrongAttributesList);

                retour = false;
            }
            else if(applyFailed)
            {
                ShowErrorMessageWhenApplyChangesOnAttributesFailed();

                retour = false;
            }
             
            return retour;
        }
        protected virtual void ShowErrorMessageWhenParametersWritingToTheDeviceFailed(List<IAttribute> failedAttributes)
        {
           
        }

        protected virtual void ShowErrorMessageWhenApplyChangesOnAttributesFailed()
        {
            
        }

        private bool ManageApplyActionOffline()
        {
            bool retour = true;
            
            // When a list is missing, the apply is reported as failed without changing anything.
            if (listOfModifiedAttributes != null && listOfModifiedParameters != null)
            {
                // Counts are captured before ApplyChanges runs. The refresh loops below index with
                // these counts, so they assume the lists keep their length during the apply, which
                // the applyInProgress guard ensures.
                int nbAttrs = listOfModifiedAttributes.Count;
                int nbParameters = listOfModifiedParameters.Count;

                // First : apply attributes
                foreach (IAttribute attribute in listOfModifiedAttributes)
                {
                    if (attribute != null)
                        attribute.ApplyChanges();
                }

                // Second : apply parameters
                foreach (ICustomParameter parameter in listOfModifiedParameters)
                {
                    IPersist persistantParameter = parameter as IPersist;

                    if (persistantParameter != null)
                    {
                        persistantParameter.ApplyAttributeChanges();
                    }
                }


                // Refresh the modified attributes list
                List<IAttribute> tempListAttributes = new List<IAttribute>();
                for (int i = 0; i < nbAttrs; i++)
                {
                    if(listOfModifiedAttributes[i].Modified)
                        tempListAttributes.Add(listOfModifiedAttributes[i]);
                }

                //Refresh the modified parameters list
                List<ICustomParameter> tempListParameters = new List<ICustomParameter>();                
                for (int i = 0; i < nbParameters; i++)
                {
                    IPersist persist = listOfModifiedParameters[i] as IPersist;
                    // A parameter stays pending only if it implements IPersist and still reports
                    // modified attributes after the apply.
                    if(persist != null && persist.HasModifiedAttributes())
                        tempListParameters.Add(listOfModifiedParameters[i]);
                }

                listOfModifiedAttributes.Clear();
                listOfModifiedParameters.Clear();
                // The lists are refilled only when attributes remain Modified. In that case the
                // remaining parameters are kept too and the apply is reported as failed.
                if(tempListAttributes.Count > 0)
                {
                    listOfModifiedAttributes.AddRange(tempListAttributes);
                    listOfModifiedParameters.AddRange(tempListParameters); 
                     ShowErrorMessageWhenApplyChangesOnAttributesFailed();
                    retour = false; 
                }
            }
            else
            {
                retour = false;
            }
            return retour;
        }

		/// <summary>
        /// Constraints to be tested before canceling
		/// </summary>
		/// <returns></returns>
        protected virtual bool OnBeforeCancelActionRequest()
        {
            return true; 
        }

		/// <summary>
		/// Cancels all the changes done on the datas.
		/// </summary>
        protected virtual bool OnCancelActionRequest()
        {
            if (OnBeforeCancelActionRequest())
            {
                if (!cancelInProgress && !applyInProgress)
                {
                    cancelInProgress = true;

                    if (listOfModifiedGroups != null)
                    {
                        // Parcours des groupes modifies
                        List<Group> canceledGroups = new List<Group>();

                        foreach (Group group in listOfModifiedGroups)
                        {
                            if (group.CancelChanges())
                                canceledGroups.Add(group);
                        }

                        // Removed after the loop for the same reason as on apply. Groups that
                        // refused to cancel stay pending.
                        foreach (Group group in canceledGroups)
                        {
                            listOfModifiedGroups.Remove(group);
                        }
                    }

                    // Annulation des modifications des attributs
                    foreach (IAttribute attr in listOfModifiedAttributes)
                    {
                        attr.CancelChanges();
                    }

                    // Annulation des modifications des parameètres
                    foreach (ICustomParameter customParameter in listOfModifiedParameters)
                    {
                        IPersist persistantParameter = customParameter as IPersist;

                        if (persistantParameter != null)
                            persistantParameter.CancelAttributeChanges();
                    }

                    List<IAttribute> tempListAttributes = new List<IAttribute>();
                    // After CancelChanges, an attribute that is still Modified could not be
                    // reverted and stays pending. The same rule applies to parameters below.
                    int nbVals = listOfModifiedAttributes.Count;
                    for (int i = 0; i < nbVals; i++)
                    {
                        if (listOfModifiedAttributes[i].Modified)
                            tempListAttributes.Add(listOfModifiedAttributes[i]);
                    }

                    // Refresh the modified parameters list
                    List<ICustomParameter> tempListParameters = new List<ICustomParameter>();

                    int nbParams = listOfModifiedParameters.Count;
                    for (int i = 0; i < nbParams; i++)
                    {
                        IPersist persist = listOfModifiedParameters[i] as IPersist;
                        if (persist != null && persist.HasModifiedAttributes())
                            tempListParameters.Add(listOfModifiedParameters[i]);
                    }

                    listOfModifiedAttributes.Clear();
                    listOfModifiedParameters.Clear();
                    if (tempListAttributes.Count > 0 || tempListParameters.Count > 0)
                    {
                        listOfModifiedAttributes.AddRange(tempListAttributes);
                        listOfModifiedParameters.AddRange(tempListParameters); 
                    }

                    UpdateDataSetState();
                }
                // Reset even when this call did not set the flag. A cancel that arrives while an
                // apply runs therefore clears nothing and just falls through to
                // OnAfterCancelActionRequest.
                cancelInProgress = false;
            }
            // Runs even when OnBeforeCancelActionRequest refused or the cancel was skipped, so the
            // returned value reflects only the after-hook.
            return OnAfterCancelActionRequest();
        }


        protected virtual bool OnAfterCancelActionRequest()
        {
            return true;
        }

        /// <summary>
        /// Obtient la liste des valeurs non sauvegardees
        /// </summary>
        /// <returns>une liste des parameters non sauvegardees</returns>
        protected virtual List<IAttribute> GetListOfModifiedParameters()
        {
            // A copy is returned so callers cannot change the pending list.
            List<IAttribute> returnedList = null;

            // If there are listed modified values
            if (listOfModifiedAttributes != null)
            {
                // We make a copy of the list
                returnedList = new List<IAttribute>(listOfModifiedAttributes);
            }

            return returnedList;
        }

        /// <summary>
        /// Obtient la liste des custom parameters non sauvegardees
        /// </summary>
        /// <returns>une liste des parameters non sauvegardees</returns>
        protected virtual List<ICustomParameter> GetListOfModifiedCustomParameters()
        {
            List<ICustomParameter> returnedList = null;

            // If there are listed modified custom parameters
            if (listOfModifiedParameters != null)
            {
                // We make a copy of the list
                returnedList = new List<ICustomParameter>(listOfModifiedParameters);
            }
            return returnedList;
        }

        /// <summary>
        /// Remove parameters for the list of modified custom parameters 
        /// (it is a call back of the aplly action performed by the Service Tool).
        /// </summary>
        /// <param name="values">The values.</param>
        /// 
        protected virtual void RemoveAppliedParametersFromModifiedList(List<ICustomParameter> customParameters)
        {
            // Only parameters that are currently listed are removed. The editing state is
            // refreshed once at the end.
            foreach (ICustomParameter customParameter in customParameters)
            {
                if (listOfModifiedParameters != null && listOfModifiedParameters.Contains(customParameter))
                    listOfModifiedParameters.Remove(customParameter);
            }
            UpdateDataSetState();
        }

        /// <summary>
        /// Clear the list of modified custom parameters 
        /// (it is a call back of the cancel action performed by the Service Tool).
        /// </summary>
        /// 
        protected virtual void ClearListOfModifiedCustomParameters()
        {
            if (listOfModifiedParameters != null)
                listOfModifiedParameters.Clear();
            UpdateDataSetState();
        }

        /// <summary>
        /// Cancels the attribute changes on the given parameters but leaves the list untouched.
        /// Their removal is expected through the parameter change notifications.
        /// </summary>
        protected virtual void CancelCustomParametersModification(List<ICustomParameter> customParameters)
        {
            foreach (ICustomParameter customParameter in customParameters)
            {
                IPersist persistantParameter = customParameter as IPersist;

                if (persistantParameter != null)
                    persistantParameter.CancelAttributeChanges();
            }
            UpdateDataSetState();
        }

        #endregion

        #region "Méthodes de communication avec le FDT"


        /// <summary>
        /// The argument is sent as an XML fragment whose saveNow flag tells the container whether
        /// to save immediately.
        /// </summary>
        private void NotifyToFDTSaveRequest(bool saveNow)
        {
            if (saveNow)
                kernel.ServicesManager.NotifyEvent("SaveRequest", SAVE_REQUIRED);
            else
                kernel.ServicesManager.NotifyEvent("SaveRequest", SAVE_NOT_REQUIRED);
        }


        private void NotifyToFdtAutoSaveRequest()
        {
            kernel.ServicesManager.ExecuteInternalService("AutoSaveService", new object[0]);            
        }


        private void NotifyToFDTParameterChanged()
        {
            kernel.ServicesManager.NotifyEvent("OnParameterChanged", ON_PARAMETER_CHANGED_ROOT);
        }


        #endregion

        #region "Spécifique au PMSP"

        /// <summary>
        /// Provides the attribute value that should be displayed, in relation with the 'Display' mode.
        /// </summary>
        /// <param name="relatedAttribute">the raw attribute related to the displayed value</param>
        /// <param name="rawValue">the attribute's raw value</param>
        /// <returns>the string representing the value of the raw attribute in the display mode</returns>
        protected virtual String GetDisplayModeValueFromRawValue(IAttribute relatedAttribute, String rawValue)
        {
            return rawValue;
        }

        /// <summary>
        /// Provides the attribute value that should be displayed, in relation with the 'Edition' mode.
        /// </summary>
        /// <param name="relatedAttribute">the raw attribute related to the displayed value</param>
        /// <param name="rawValue">the attribute's raw value</param>
        /// <returns>the string representing the value of the raw attribute in the edition mode</returns>
        protected virtual String GetEditModeValueFromRawValue(IAttribute relatedAttribute, String rawValue)
        {
            return rawValue;
        }

        /// <summary>
        /// Returns a raw string corresponding to the new value of the attribute in relation with the 'Display' mode.
        /// </summary>
        /// <param name="relatedAttribute">the raw attribute related to the displayed value</param>
        /// <param name="displayModeValue">the attribute's value in the displayed mode</param>
        /// <returns>the string representing the raw attribute value corresponding to this new value </returns>
        protected virtual String GetRawValueFromDisplayModeValue(IAttribute relatedAttribute, String displayModeValue)
        {
            return displayModeValue;
        }

        /// <summary>
        /// VEM370: Returns a raw string corresponding to the new displayed value of the attribute 
        /// that is modified if the behavior is a casting.
        /// </summary>
        /// <param name="customParameter">the custom parameter related to the displayed value
        /// In case of enum attribute the customParameter will have this attribute updated before this function is called
        /// </param>
        /// <param name="attributeId">the ID of attribute in custom parameter context</param>
        /// <param name="displayModeValue">the attribute's value in the displayed mode</param>
        /// <returns>the string representing the raw attribute value corresponding to this new value </returns>
        protected virtual String GetRawValueFromDisplayModeValue(ICustomParameter customParameter, String attributeId, String displayModeValue)
        {
            return displayModeValue;
        }

        /// <summary>
        /// Returns a raw string corresponding to the new value of the attribute in relation with the 'Edition' mode.
        /// </summary>
        /// <param name="relatedAttribute">the raw attribute related to the edited value</param>
        /// <param name="editModeValue">the attribute's value in the edited mode</param>
        /// <returns>the string representing the attribute value corresponding to this new value </returns>
        protected virtual String GetRawValueFromEditModeValue(IAttribute relatedAttribute, String editModeValue)
        {
            return editModeValue;
        }

        /// <summary>
        /// Returns a raw string corresponding to the new displayed value of the attribute 
        /// that is modified if the behavior is a casting.
        /// </summary>
        /// <param name="customParameter">the custom parameter related to the displayed value
        /// In case of enum attribute the customParameter will have this attribute updated before this function is called
        /// </param>
        /// <param name="attributeId">the ID of attribute in custom parameter context</param>
        /// <param name="editModeValue">the attribute's value in the editedMode</param>
        /// <returns>the string representing the raw attribute value corresponding to this new value </returns>
        protected virtual String GetRawValueFromEditModeValue(ICustomParameter customParameter, String attributeId, String editModeValue)
        {
            return editModeValue;
        }

        public virtual object[] GetListOfModifiedParametersInfo()
        {
            // Default result is false with no data. Subclasses supply the real information.
            return new object[] { false, null };
        }

        #endregion
    }
}
