/*
 * Presents the drive's current fault, with its context parameters, to the diagnostic base
 * presenter. Initialize finds the device parameter model and builds a catalog of known faults from
 * the TVFault board group. It then reads the fault context into one FaultInfo: the current fault
 * code, plus the context parameters with display values and per-cycle samples. The catalog must be
 * built first because the context read looks up the fault's long label in it. A ValueChanged
 * subscription on the context Value attribute updates the code and label and pushes the same
 * FaultInfo to the HMI; ReleasePresenter removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonParameterTemplates;
using DiagnosticCommon;
using DiagnosticPresenter;
using FortisParameterTemplates;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ValdaDor.Properties;

namespace ValdaDor.Diagnostic
{
    public class CurrentFaultBusinessPresesnter : BaseNotificationBusinessPresenter
    {
        /// <summary>
        /// Public attribute and field names; Code, Value, LongLabel and Cause are the ones read as
        /// attributes in this class.
        /// </summary>
        public const string Code = "Code";
        public const string Value = "Value";
        public const string LongLabel = "LongLabel";
        public const string Cause = "Cause";
        public const string Parameter = "Parameter";
        public const string Context = "Context";
        public const string GroupName = "GroupName";
        public const string Value2ms = "DisplayedVaue2ms";
        public const string Value4ms = "DisplayedVaue4ms";
        public const string Value6ms = "DisplayedVaue6ms";
        public const string Value8ms = "DisplayedVaue8ms";
        public const string Value10ms = "DisplayedVaue10ms";
        public const string Value12ms = "DisplayedVaue12ms";
        public const string Value14ms = "DisplayedVaue14ms";
        public const string Value16ms = "DisplayedVaue16ms";
        public const string Value18ms = "DisplayedVaue18ms";
        public const string Value20ms = "DisplayedVaue20ms";

        /// <summary>
        /// Group ids are full dotted paths, and the board test compares subgroup Ids against the
        /// whole string, so a subgroup must have Id "FaultDataSources.TVFault.Board", not just
        /// "Board".
        /// </summary>
        private const string DeviceParametersManagerBrickPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string FaultDataSourcesGroup = "FaultDataSources";
        private const string FaultBoardGroup = "FaultDataSources.TVFault.Board";
        private const string FaultContextGroup = "FaultDataSources.TVFault.Context";
        private const string FaultContextContextGroup = "FaultDataSources.TVFault.Context.Context";
        private const string FaultContextParameterGroup = "FaultDataSources.TVFault.Context.Parameter";
        private const string FaultGroup = "FaultDataSources.TVFault.Fault";
        private const string DEVICE_PARAMETERS = "DeviceParameters";
        /// <summary>
        /// Fault code for which ReadAndRegisterFaultDataSource keeps the label read from the
        /// context instead of a catalog label.
        /// </summary>
        public const string NOF = "NOF";
        /// <summary>
        /// The single current fault; the instance is handed to the HMI and then changed in place by
        /// the ValueChanged handler.
        /// </summary>
        private FaultInfo m_FaultInfo;
        /// <summary>
        /// Catalog built from the board group and searched by Code for labels and causes; stays
        /// null if the group is missing.
        /// </summary>
        private IList<FaultInfo> knownFaults;
        /// <summary>
        /// Value attributes that received the ValueChanged handler; ReleasePresenter walks this
        /// list to detach it.
        /// </summary>
        private IList<ParametersManager.Valorizations.Attributes.IAttribute> attributeList;
        private IList<ParametersManager.Valorizations.Attributes.IAttribute> parameterAttributeList;
        private FortisParametersManagerBrick _fortisParametersManagerBrick;

        protected IModel DeviceModel { get; set; }

        /// <summary>
        /// Returns true only when the brick is a FortisParametersManagerBrick and its
        /// DeviceParameters model exists. The brick is fetched as DtmParameterManagerBrick and cast
        /// with as, so any other brick type leaves it null.
        /// </summary>
        protected override bool Initialize()
        {
            var result = false;
            if (null == this.kernel)
                return result;

            var domainId = kernel.DomainId;
            _fortisParametersManagerBrick = kernel.ElementsProvider.GetElement<DtmParameterManagerBrick>(domainId + DeviceParametersManagerBrickPath) as FortisParametersManagerBrick;
            if (_fortisParametersManagerBrick != null)
            {
                this.DeviceModel = ((ParametersManagerBrick)_fortisParametersManagerBrick).GetModel(DEVICE_PARAMETERS);
                if (DeviceModel != null)
                {
                    result = true;
                }
            }
            // Both reads run even when result is false, but they check DeviceModel and do nothing
            // without it. The order matters: ReadAndRegisterFaultDataSource calls
            // GetFaultLongLabel, which needs knownFaults.
            GetListofAvailableFaults();
            ReadAndRegisterFaultDataSource();
            return result;
        }

        /// <summary>
        /// Searches the catalog linearly by code; "No LongLabel" is returned for an empty catalog
        /// or no match.
        /// </summary>
        private string GetFaultLongLabel(string id)
        {
            if ((knownFaults == null) || (knownFaults.Count == 0))
            {
                return "No LongLabel";
            }
            foreach (FaultInfo faultInfo in knownFaults)
            {
                if (id.Equals(faultInfo.Code))
                {
                    return faultInfo.LongLabel;
                }
            }
            return "No LongLabel";
        }

        /// <summary>
        /// Rebuilds knownFaults from each parameter of the board subgroup, taking its Code,
        /// LongLabel and Cause attributes. Each parameter must carry all three, because AsString is
        /// called directly on the GetAttribute result.
        /// </summary>
        private void GetListofAvailableFaults()
        {
            if ((this.DeviceModel != null) && (!string.IsNullOrEmpty(CurrentFaultBusinessPresesnter.FaultDataSourcesGroup)))
            {
                var group = DeviceModel.GetGroup(CurrentFaultBusinessPresesnter.FaultDataSourcesGroup);
                if (group != null)
                {
                    knownFaults = new List<FaultInfo>();
                    foreach (var currentGroup in group.GetSubgroups())
                    {
                        if (CurrentFaultBusinessPresesnter.FaultBoardGroup.Equals(currentGroup.Id))
                        {
                            foreach (var parameter in currentGroup.GetParameters())
                            {
                                var faultInfo = new FaultInfo();
                                faultInfo.Code = parameter.GetAttribute(CurrentFaultBusinessPresesnter.Code).AsString();
                                faultInfo.LongLabel = parameter.GetAttribute(CurrentFaultBusinessPresesnter.LongLabel).AsString();
                                faultInfo.ProbableCauseForFault = parameter.GetAttribute(CurrentFaultBusinessPresesnter.Cause).AsString();
                                knownFaults.Add(faultInfo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared m_FaultInfo, or null if the context was never read.
        /// </summary>
        protected override object GetNotification()
        {
            return GetCurrentFault();
        }

        /// <summary>
        /// Looks up the fault's TroubleshootSection by code in the catalog; null for an empty
        /// catalog or no match.
        /// </summary>
        protected override string GetTroubleshootLink(string id)
        {
            if ((knownFaults == null) || (knownFaults.Count == 0))
            {
                return null;
            }
            foreach (FaultInfo faultInfo in knownFaults)
            {
                if (id.Equals(faultInfo.Code))
                {
                    return faultInfo.TroubleshootSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the catalog cause for the code, or the localized not-available text when the
        /// catalog is empty or has no such code.
        /// </summary>
        protected override string GetProbableCause(string id)
        {
            if ((knownFaults == null) || (knownFaults.Count == 0))
            {
                return Resources.PROBABLE_CAUSE_NOT_AVAILABLE;
            }
            foreach (FaultInfo faultInfo in knownFaults)
            {
                if (id.Equals(faultInfo.Code))
                {
                    return faultInfo.ProbableCauseForFault;
                }
            }
            return Resources.PROBABLE_CAUSE_NOT_AVAILABLE;
        }

        /// <summary>
        /// Builds a fresh 13-column table on each call: code, label, current value, then the ten
        /// samples from 2 ms to 20 ms. id and controlId are not used. Rows come from the context
        /// read during Initialize, so the sample values are those captured then.
        /// </summary>
        protected override DataTable GetNotificationParameterList(string id, int controlId)
        {
            var dataTable = new DataTable();

            dataTable.Columns.Add(Resources.CODE, typeof(string));
            dataTable.Columns.Add(Resources.LABEL, typeof(string));
            dataTable.Columns.Add(Resources.VALUE, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_2ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_4ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_6ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_8ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_10ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_12ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_14ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_16ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_18ms, typeof(string));
            dataTable.Columns.Add(Resources.VALUE_20ms, typeof(string));

            // Yields no rows when the context group or its parameters subgroup was missing.
            if (m_FaultInfo != null && m_FaultInfo.currentFaultParametersList != null)
            {
                foreach (var Parameter in m_FaultInfo.currentFaultParametersList)
                {
                    dataTable.Rows.Add(Parameter.Code,
                                       Parameter.Label,
                                       Parameter.Value,
                                       GetColumnValue(Parameter.Value2ms),
                                       GetColumnValue(Parameter.Value4ms),
                                       GetColumnValue(Parameter.Value6ms),
                                       GetColumnValue(Parameter.Value8ms),
                                       GetColumnValue(Parameter.Value10ms),
                                       GetColumnValue(Parameter.Value12ms),
                                       GetColumnValue(Parameter.Value14ms),
                                       GetColumnValue(Parameter.Value16ms),
                                       GetColumnValue(Parameter.Value18ms),
                                       GetColumnValue(Parameter.Value20ms));
                }
            }

            return dataTable;
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            base.NotificationLinkedDataHasChanged(objectId, newValue);
        }

        /// <summary>
        /// Detaches the ValueChanged handler from each attribute registered in
        /// ReadAndRegisterFaultDataSource and always returns true.
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (attributeList != null && attributeList.Count > 0)
            {
                foreach (IAttribute attribute in attributeList)
                {
                    attribute.ValueChanged -= attribute_ValueChanged1;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds m_FaultInfo from the Context subgroup of FaultDataSources. Nothing is created
        /// unless the group and its Context subgroup exist; otherwise m_FaultInfo, attributeList
        /// and parameterAttributeList stay null.
        /// </summary>
        private void ReadAndRegisterFaultDataSource()
        {
            if ((DeviceModel != null) && (!string.IsNullOrEmpty(CurrentFaultBusinessPresesnter.FaultDataSourcesGroup)))
            {
                var group = DeviceModel.GetGroup(CurrentFaultBusinessPresesnter.FaultDataSourcesGroup);
                if (group != null)
                {
                    var faultContextGroup = group.GetSubgroup(CurrentFaultBusinessPresesnter.FaultContextGroup);
                    if (faultContextGroup != null)
                    {    
                        m_FaultInfo = new FaultInfo();
                        attributeList = new List<IAttribute>();
                        parameterAttributeList = new List<IAttribute>();

                        var contextGroup = faultContextGroup.GetSubgroup(CurrentFaultBusinessPresesnter.FaultContextContextGroup);
                        if (contextGroup != null)
                        {
                            var context = contextGroup.GetParameters();
                            if (context != null)
                            {
                                foreach (var contextParameter in context)
                                {
                                    // Each context parameter overwrites LongLabel, Id (from Mnemo)
                                    // and Code. With several parameters the last one sets the
                                    // fields, but every Value attribute gets the handler.
                                    m_FaultInfo.LongLabel = contextParameter.GetAttribute(CurrentFaultBusinessPresesnter.LongLabel).AsString();
                                    m_FaultInfo.Id = contextParameter.GetAttribute("Mnemo").AsString();
                                    IAttribute attribute = contextParameter.GetAttribute(CurrentFaultBusinessPresesnter.Value);
                                    m_FaultInfo.Code = attribute.AsString();
                                    attribute.ValueChanged += attribute_ValueChanged1;
                                    attributeList.Add(attribute);
                                }
                            }
                            // Set whenever the Context.Context subgroup exists, even if it has no
                            // parameters.
                            m_FaultInfo.TimeStamp = "Time";
                        }
                        // Each parameter here becomes one table row, with its Id as code, its
                        // LongLabel attribute as label and its Value converted to display text.
                        var contextParameterGroup = faultContextGroup.GetSubgroup("FaultDataSources.TVFault.Context.Parameters");
                        if (contextParameterGroup != null)
                        {
                            var parameters = contextParameterGroup.GetParameters();
                            if (parameters != null)
                            {
                                List<FaultInfo.CurrentFaultParameters> tmpCurrentFaultParametersList = new List<FaultInfo.CurrentFaultParameters>();
                                FaultInfo.CurrentFaultParameters aCurrentFaulFaultInfo = null;

                                foreach (var faultParameter in parameters)
                                {
                                    aCurrentFaulFaultInfo = new FaultInfo.CurrentFaultParameters();
                                    aCurrentFaulFaultInfo.Code = faultParameter.Id;
                                    aCurrentFaulFaultInfo.Label = faultParameter.GetAttribute(CurrentFaultBusinessPresesnter.LongLabel).AsString();
                                    var attribute = faultParameter.GetAttribute(CurrentFaultBusinessPresesnter.Value);
                                    var valueFromRawValue = GetDisplayModeValueFromRawValue(attribute.AsString() , attribute);
                                    aCurrentFaulFaultInfo.Value = valueFromRawValue;
                                    parameterAttributeList.Add(attribute);

                                    // The check is on the exact runtime type. Anything other than
                                    // DeviceParameter itself, including a subclass, is cast to
                                    // FaultContextParameter to copy the ten samples. A
                                    // DeviceParameter keeps them null, which GetColumnValue shows
                                    // as empty cells.
                                    if (faultParameter.GetType() != typeof(DeviceParameter))
                                    {
                                        // Init of the value for every cycles of the FaultParameter
                                        FaultContextParameter currentFaultParameter = (FaultContextParameter) faultParameter;
                                        aCurrentFaulFaultInfo.Value2ms = currentFaultParameter.DisplayedVaue2ms;
                                        aCurrentFaulFaultInfo.Value4ms = currentFaultParameter.DisplayedVaue4ms;
                                        aCurrentFaulFaultInfo.Value6ms = currentFaultParameter.DisplayedVaue6ms;
                                        aCurrentFaulFaultInfo.Value8ms = currentFaultParameter.DisplayedVaue8ms;
                                        aCurrentFaulFaultInfo.Value10ms = currentFaultParameter.DisplayedVaue10ms;
                                        aCurrentFaulFaultInfo.Value12ms = currentFaultParameter.DisplayedVaue12ms;
                                        aCurrentFaulFaultInfo.Value14ms = currentFaultParameter.DisplayedVaue14ms;
                                        aCurrentFaulFaultInfo.Value16ms = currentFaultParameter.DisplayedVaue16ms;
                                        aCurrentFaulFaultInfo.Value18ms = currentFaultParameter.DisplayedVaue18ms;
                                        aCurrentFaulFaultInfo.Value20ms = currentFaultParameter.DisplayedVaue20ms;
                                    }
                                    tmpCurrentFaultParametersList.Add(aCurrentFaulFaultInfo);


                                }
                                m_FaultInfo.currentFaultParametersList = tmpCurrentFaultParametersList;
                            }
                        }

                        // A real fault code takes its label from the catalog; with code NOF or an
                        // empty code, the label read from the context parameter stays.
                        if (!string.IsNullOrEmpty(m_FaultInfo.Code))
                        {
                            if (!m_FaultInfo.Code.Equals(NOF))
                            {
                                m_FaultInfo.LongLabel = GetFaultLongLabel(m_FaultInfo.Code);
                            }
                        }
                    }
                }
            }
        }

        private FaultInfo GetCurrentFault()
        {
            if (null == m_FaultInfo)
                return null;
            return m_FaultInfo;
        }

        /// <summary>
        /// Maps null to string.Empty so a missing sample gives an empty cell.
        /// </summary>
        private string GetColumnValue(string value)
        {
            if (value == null)
                return string.Empty;

            return value;
        }

        /// <summary>
        /// Asks the ParametersManagerServices internal service to turn a raw value into its
        /// displayed form for the given attribute. On success the first result element is cast to
        /// string and returned. Example: raw "2" with a first result element of "Ready" gives
        /// "Ready"; if the call throws or returns nothing, "2" is returned.
        /// </summary>
        public string GetDisplayModeValueFromRawValue(string comparedValue, IAttribute editAttribute)
        {
            object[] result;
            var valueToDisplay = comparedValue;
            try
            {
                result = kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", PMServicesType.GetDisplayedValueFromRawValue, editAttribute,
                                               comparedValue);
            }
            catch
            {
                result = null;
            }

            if (result != null && result.Length > 0)
            {
                valueToDisplay = (string) result[0];
            }
            return valueToDisplay;
        }

        /// <summary>
        /// Runs when a subscribed context Value changes. It stores the new code, looks up its label
        /// again and sends NewNotification with the same FaultInfo instance. Unlike the initial
        /// read, NOF is looked up too, giving "No LongLabel" unless the catalog has a NOF entry.
        /// </summary>
        private void attribute_ValueChanged1(object sender, IAttribute attribute)
        {
            if (m_FaultInfo != null)
            {
                m_FaultInfo.Code = attribute.AsString();
                m_FaultInfo.LongLabel = GetFaultLongLabel(m_FaultInfo.Code);
                SendInfoToHMI("NewNotification", m_FaultInfo);
            }
        }

    }
}
