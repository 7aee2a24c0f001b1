/*
 * Builds a fault history for the drive panel from the device parameter model and pushes it to the
 * HMI. Initialize loads the model and reads the board fault descriptions into a lookup by
 * mnemonic. It then reads every other fault data source into FaultInfo entries keyed by slot,
 * hooking ValueChanged on each value attribute it reads. Those handlers keep _faultList and the
 * sorted _faultOccuredList current. The sorted list is what GetNotification returns and what goes
 * to the HMI on synchronization or on a "DP0" change, and ReleasePresenter unhooks the same
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Ats48PlusParameterManager;
using DiagnosticCommon;
using DiagnosticPresenter;
using GUIDeviceLibrary;
using GUIManager;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using DomainModel = ParametersManager.Valorizations.Model;

namespace ATS48PlusDrivePanelPresenters.Diagnostics
{
    public class FaultHistoryBusinessPresenter : BaseNotificationBusinessPresenter
    {
        #region Fields


        /// <summary>
        /// Root group of the fault data in the device model; the two constants below are full ids
        /// of subgroups under it and are compared by exact match.
        /// </summary>
        private const string FaultDataSourcesGroup = "FaultDataSources";
        private const string FaultBoardGroup = FaultDataSourcesGroup + ".TVFault.Board";
        private const string FaultContextContextGroup = FaultDataSourcesGroup + ".TVFault.Context.Context";

        /// <summary>
        /// Maps a slot number to the fault entry for every non-board data source;
        /// GetNotificationParameterList and both change handlers index it from 0 to Count-1, so
        /// they rely on every slot in that range being present.
        /// </summary>
        private Dictionary<int, FaultInfo> _faultList;

        /// <summary>
        /// Board fault descriptions keyed by mnemonic, filled by GetListOfAvailableFaults; stays
        /// null when the model or root group is missing, which both lookups tolerate through the
        /// null-conditional checks.
        /// </summary>
        private Dictionary<string, FaultInfo> _knownFaults;

        /// <summary>
        /// Every attribute hooked by the read methods, kept so ReleasePresenter can unhook exactly
        /// those.
        /// </summary>
        private IList<IAttribute>                    _faultGroupAttributeList;
        private IList<IAttribute>                    _contextGroupAttributeList;
        private AtlasParameterManagerBrick           _ats48ParametersManagerBrick;
        /// <summary>
        /// Faults to report, keyed and ordered by slot; a "NOF" entry is kept only for slot 0.
        /// </summary>
        private SortedDictionary<int, FaultInfo> _faultOccuredList;

        private IAttribute        _shouldShowFaultUploadProgressAttribute;
        private ParametersManagerBrick _environmentPm;
        private const string ExtraDataParameterModelPath = "ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        #endregion Fields

        #region Properties

        DomainModel.IModel DeviceModel { get; set; }
        private const string NOF       = "NOF";
        private const string FaultTime = "FaultTime";

        #endregion Properties


        #region Methods

        protected override bool Initialize()
        {
            bool init = false;
            _faultList                   = new Dictionary<int, FaultInfo>();
            _faultOccuredList            = new SortedDictionary<int, FaultInfo>();
            // The brick is looked up by a path built from the kernel's domain id; if it or the
            // model is missing, Initialize returns false, yet the reads below still run and simply
            // find nothing.
            _ats48ParametersManagerBrick = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>( kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel" ) as AtlasParameterManagerBrick;
            DeviceModel                  = ((ParametersManagerBrick)_ats48ParametersManagerBrick)?.GetModel( "DeviceParameters" );
            if( DeviceModel!=null )
                init = true;


            // Order matters: both reads need DeviceModel already set, and
            // ReadAndRegisterFaultDataSource replaces the _faultList created above.
            GetListOfAvailableFaults();
            ReadAndRegisterFaultDataSource();
            _environmentPm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(ExtraDataParameterModelPath);
            // The progress flag is optional; when the environment model or the attribute is
            // absent, no progress image message is ever sent.
            _shouldShowFaultUploadProgressAttribute = _environmentPm?.GetElement("MDL#Environment|CFG#ShowFaultUploadProgress|ATB#ShouldShowFaultUploadProgress") as IAttribute;
            if (_shouldShowFaultUploadProgressAttribute != null)
                _shouldShowFaultUploadProgressAttribute.ValueChanged += ShowProgressImage;
            return init;
        }

        protected override object GetNotification()
        {
            return _faultOccuredList;
        }

        public override bool ReleasePresenter()
        {
            // Unhooks the handlers added in ReadFaultGroupParameters and
            // ReadContextGroupParameters, so the attributes stop calling into a released
            // presenter.
            if ((_faultGroupAttributeList?.Count ?? 0) > 0)
                foreach (IAttribute attribute in _faultGroupAttributeList)
                     attribute.ValueChanged -= faultGroupAttribute_ValueChanged;

            if ((_contextGroupAttributeList?.Count ?? 0) > 0)
                foreach (IAttribute attribute in _contextGroupAttributeList)
                     attribute.ValueChanged -= contextGroupAttribute_ValueChanged;

            if (_shouldShowFaultUploadProgressAttribute != null)
                _shouldShowFaultUploadProgressAttribute.ValueChanged -= ShowProgressImage;

            return base.ReleasePresenter();
        }

        protected override string GetTroubleshootLink( string id )
        {
            string troubleshootLink = null;
            // Yields the troubleshoot section of the board fault with this mnemonic, or null when
            // the id is unknown or the lookup was never built.
            if (_knownFaults?.ContainsKey(id)??false)
            {
                FaultInfo knownFaults = _knownFaults[id];
                if (knownFaults != null)
                    troubleshootLink = knownFaults.TroubleshootSection;
            }

            return troubleshootLink;
        }

        protected override string GetProbableCause(string id)
        {
            // Falls back to a resource text when the mnemonic is not among the board faults.
            string probableCauseForfault = Ats48PlusDrivePanelPresenters.Properties.Resource.FaultCause_No_Cause;
            if (_knownFaults?.ContainsKey(id)??false)
            {
                FaultInfo knownFaults = _knownFaults[id];
                if (knownFaults != null)
                    probableCauseForfault = knownFaults.ProbableCauseForFault;
            }
            return probableCauseForfault;
        }


        protected override DataTable GetNotificationParameterList( string id, int controlId)
        {

            // The "LongLabel" column is filled from each parameter's Label, which holds the
            // context parameter's long label.
            DataTable table = new DataTable();
            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("LongLabel", typeof(string));
            table.Columns.Add("Value", typeof(string));

            if (_faultList?.Count>0)
            {
                // Lists the context parameters of the one slot whose index equals controlId and
                // whose code equals id.
                for (int i = 0; i < _faultList.Count; i++)
                {
                    FaultInfo faultInfo = _faultList[i];

                    if ( id.Equals(faultInfo.Code) && controlId.Equals(i))
                    {
                        foreach (FaultInfo.FaultParameters faultParameter in faultInfo.ParameterList)
                        {
                            table.Rows.Add( faultParameter.Code, faultParameter.Label , faultParameter.Value);
                        }
                    }
                }
            }
            return table;
        }

        protected override  void OnSynchronizationChanged(object sender, IAttribute attribute)
        {
            base.OnSynchronizationChanged(sender, attribute);
            // Only a "YES" synchronization state resends the whole occurred list, and only when it
            // has entries.
            if (attribute.AsString() == "YES")
            {
                if( _faultOccuredList?.Count>0 )
                    SendInfoToHMI( "UpdateFaultHistory", _faultOccuredList );
            }
        }

        private void ShowProgressImage(object sender, IAttribute attribute)
        {

            // Sends the flag's boolean value to the HMI as the visibility of the upload progress
            // image.
            SendInfoToHMI("ShowFaultUploadProgressImage", attribute.AsBoolean());
        }

        private void GetListOfAvailableFaults()
        {
            if(DeviceModel!=null && !string.IsNullOrEmpty(FaultDataSourcesGroup))
            {
                IGroup gp = DeviceModel.GetGroup(FaultDataSourcesGroup);
                if (gp != null)
                {
                    _knownFaults = new Dictionary<string, FaultInfo>();
                    foreach (IGroup subGroup in gp.GetSubgroups())
                    {
                        // Only the board subgroup holds the catalog of possible faults; each of
                        // its parameters supplies a mnemonic, a long label and a cause.
                        if (FaultBoardGroup.Equals(subGroup.Id))
                        {
                            foreach (IParameter parameter in subGroup.GetParameters())
                            {
                                FaultInfo faultInformation = new FaultInfo()
                                {
                                    Code = parameter.GetAttribute("Mnemo").AsString(),
                                    LongLabel = parameter.GetAttribute("LongLabel").AsString(),
                                    ProbableCauseForFault = parameter.GetAttribute("Cause").AsString()
                                };
                                // Add throws ArgumentException if two board parameters share a
                                // mnemonic.
                                _knownFaults.Add(faultInformation.Code, faultInformation);
                            }
                        }
                    }
                }   
            }
        }

        private bool IsGroupFaultParameter(IGroup group)
        {
            bool result = false;
            var groupId = group.Id;
            // True for ids ending in "Context" or in "Fault-" plus two digits, such as
            // "…Fault-07"; both patterns are anchored only at the end, so any prefix is accepted.
            var regex1 = new Regex("Context$");
            var match1 = regex1.Match(groupId);
            var regex2 = new Regex("Fault-[0-9][0-9]$");
            var match2 = regex2.Match(groupId);
            if (match1.Success || match2.Success)
            {
                result = true;
            }
            return result;
        }

        private static bool IsGroupContextParameters(IGroup group)
        {
            bool result = false;
            var groupId = group.Id;
            // Context parameter groups are recognised only by the id ending in "Parameters".
            var regex = new Regex("Parameters$");
            var match = regex.Match(groupId);
            if (match.Success)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Each non-board subgroup gives one FaultInfo. Its slot comes from its fault group, and
        /// the attribute lists gather every subgroup's attributes, so all are unhooked on release.
        /// </summary>
        private void ReadAndRegisterFaultDataSource()
        {
            // Creating the list of fault information present in the device model
            _faultList = new Dictionary<int, FaultInfo>();
            _faultGroupAttributeList = new List<IAttribute>();
            _contextGroupAttributeList = new List<IAttribute>();

            if (DeviceModel != null && !string.IsNullOrEmpty(FaultDataSourcesGroup))
            {
                IGroup dataSourcesGroup = DeviceModel.GetGroup(FaultDataSourcesGroup);
                if (dataSourcesGroup != null)
                {
                    foreach (IGroup subGroup in dataSourcesGroup.GetSubgroups())
                    {
                        if (!FaultBoardGroup.Equals(subGroup.Id))
                        {
                            // The slot stays 1 when no subgroup is a fault group; otherwise the
                            // last fault group read sets it. One FaultInfo collects data from all
                            // subgroups of this source.
                            int faultId = 1;
                            FaultInfo faultInfo = new FaultInfo();
                            foreach (IGroup subSubGroup in subGroup.GetSubgroups())
                            {
                                // A fresh list per subgroup; only a context subgroup fills it and
                                // assigns it as the fault's ParameterList.
                                IList<FaultInfo.FaultParameters> faultParameters = new List<FaultInfo.FaultParameters>();
                                if (IsGroupFaultParameter(subSubGroup))
                                {
                                    faultId = ReadFaultGroupParameters(subSubGroup, faultInfo);
                                }
                                if (IsGroupContextParameters(subSubGroup))
                                {
                                    ReadContextGroupParameters(faultInfo, subSubGroup, faultParameters);
                                }
                            }

                            if (!string.IsNullOrEmpty(faultInfo.Code))
                            {
                                // A "NOF" code is recorded only in slot 0, and any other non-empty
                                // code is recorded in its own slot; Add throws if that slot is
                                // already in the occurred list.
                                if (faultInfo.Code.Equals(NOF) && faultId == 0)
                                    _faultOccuredList.Add(faultId, faultInfo);
                                else if (!faultInfo.Code.Equals(NOF))
                                                _faultOccuredList.Add(faultId, faultInfo);
                            }
                            // The first data source mapped to a slot keeps it; a later one with
                            // the same slot is not stored, although its attributes remain hooked.
                            if (!_faultList.ContainsKey(faultId))
                                _faultList.Add(faultId, faultInfo);
                            
                        }
                    }
                }
            }
        }

        private void ReadContextGroupParameters(FaultInfo faultInfo, IGroup subSubGroup, IList<FaultInfo.FaultParameters> faultParameters)
        {
            IList<IParameter> devicePrmOfSubGrp = subSubGroup.GetParameters();
            if (devicePrmOfSubGrp != null)
            {
                foreach (IParameter parameter in devicePrmOfSubGrp)
                {
                    FaultInfo.FaultParameters faultParam = new FaultInfo.FaultParameters
                    {
                        Code = parameter.Id,
                        Label = parameter.GetAttribute("LongLabel")?.AsString()
                    };

                    // Time parameters are left out of the displayed list, but they are still
                    // hooked below and supply the timestamp.
                    if (!parameter.Id.Contains(FaultTime))
                    {
                        faultParameters.Add(faultParam);
                    }

                    // Attaching event
                    IAttribute attribute = parameter.GetAttribute("Value");
                    if (attribute != null)
                    {
                        // The stored value is the display-mode conversion of the raw string, or
                        // the raw string itself when the service returns nothing.
                        var data = GetDisplayModeValueFromRawValue( attribute.AsString(), attribute );
                        faultParam.Value = data;
                        attribute.ValueChanged += contextGroupAttribute_ValueChanged;
                        _contextGroupAttributeList.Add(attribute);

                        if (parameter.Id.Contains(FaultTime))
                            faultInfo.TimeStamp = attribute.AsString();
                    }
                }
                // The caller passes a List, so this cast keeps the same collection.
                faultInfo.ParameterList = faultParameters as List<FaultInfo.FaultParameters>;

                // ModuleId defaults to the main-module resource text when it is not already set.
                if (string.IsNullOrEmpty(faultInfo.ModuleId))
                    faultInfo.ModuleId = Ats48PlusDrivePanelPresenters.Properties.Resource.MainModule;
            }
        }

        private int ReadFaultGroupParameters(IGroup subSubGroup, FaultInfo faultInfo)
        {
            int faultId;
            // The slot comes from the last two characters of the id, so "…Fault-07" gives 7; the
            // name checks ensure the id is long enough. A non-numeric tail makes TryParse leave 0,
            // and the context group is set to 0 explicitly.
            int.TryParse(subSubGroup.Id.Substring(subSubGroup.Id.Length - 2), out faultId);

            if (FaultContextContextGroup.Equals(subSubGroup.Id))
            {
                faultId = 0;
            }
            IList<IParameter> devicePrmOfSubGrp = subSubGroup.GetParameters();
            if (devicePrmOfSubGrp != null)
            {
                // Each parameter overwrites Id (when it has a Mnemo), TimeStamp, Code and
                // LongLabel, so the last parameter's values remain; the parameter id is used only
                // while Id is still empty.
                foreach (IParameter parameter in devicePrmOfSubGrp)
                {
                    // Recovery of fault mnemonics
                    var mnemoAttribute = parameter.GetAttribute("Mnemo");
                    if (mnemoAttribute != null)
                        faultInfo.Id = mnemoAttribute.AsString();

                    // If not recovered, recovery of the parameter identifier
                    if (string.IsNullOrEmpty(faultInfo.Id))
                        faultInfo.Id = parameter.Id;

                    // Recovery of time stamp
                    var timeStampAttribute = parameter.GetAttribute("TimeStamp");
                    if (timeStampAttribute != null)
                        faultInfo.TimeStamp = timeStampAttribute.AsString();

                    // Recovery of value
                    IAttribute temp = parameter.GetAttribute("Value");
                    // Each parameter here must carry a "Value" attribute; its raw string becomes
                    // the fault code and its displayed text becomes the label.
                    faultInfo.Code = temp.AsString();

                    // Recovery of information string associated to value
                    faultInfo.LongLabel = temp.AsDisplayedValue();

                    temp.ValueChanged += faultGroupAttribute_ValueChanged;
                    _faultGroupAttributeList.Add(temp);
                }
            }
            return faultId;
        }

        private void contextGroupAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (_faultList?.Count>0)
            {
                // faultId advances alongside index, so it always equals the slot being visited.
                int faultId = 0;
                for (int index = 0; index < _faultList.Count; index++)
                {
                    FaultInfo info = _faultList[index];
                    if (attribute.Parent.Id.Contains(FaultTime))
                    {
                        string[] split;
                        int parameterId;
                        // For a time parameter, the text after "FaultTime" is parsed as hex; a
                        // suffix "0A" gives 10, so only slot 10 takes the new timestamp, and ids
                        // that split into other than two parts change nothing.
                        split = attribute.Parent.Id.Split(new string[] { FaultTime }, StringSplitOptions.None);
                        if (split.Length == 2
                            && int.TryParse(split[1], System.Globalization.NumberStyles.HexNumber, null, out parameterId)
                            && parameterId == faultId)
                            info.TimeStamp = attribute.AsString();

                    }
                    else
                    {
                        // Any other context parameter updates, in every slot, the parameter with
                        // the same id, using the value converted for display.
                        foreach (FaultInfo.FaultParameters contextParameter in info.ParameterList)
                        {
                            if (contextParameter.Code.Equals(attribute.Parent.Id))
                            {
                                var data = GetDisplayModeValueFromRawValue( attribute.AsString(), attribute);
                                contextParameter.Value = data;
                            }
                        }
                    }
                    _faultList[index] = info;
                    faultId++;
                }
            }
        }

        private void faultGroupAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (_faultList?.Count>0)
            {
                for (int index = 0; index < _faultList.Count; index++)
                {
                    FaultInfo fault = _faultList[index];
                    // Matches the slot whose fault Id equals the changed parameter's id; that
                    // slot's occurred-list entry is replaced even when the new code is "NOF".
                    if (fault.Id.Equals(attribute.Parent.Id))
                    {
                        fault.Code = attribute.AsString();
                        fault.LongLabel = attribute.AsDisplayedValue();
                        if (_faultOccuredList.ContainsKey(index))
                            _faultOccuredList.Remove(index);
                        _faultOccuredList.Add(index, fault);
                    }
                    _faultList[index] = fault;
                }
                // The HMI receives the history only when the changed parameter's id is "DP0";
                // other changes are sent with a later "DP0" change or on synchronization.
                if (attribute.Parent.Id == "DP0")
                {
                    SendInfoToHMI("UpdateFaultHistory", _faultOccuredList);
                }
            }
        }
        private string GetDisplayModeValueFromRawValue( string comparedValue, IAttribute editAttribute )
        {
            string value = comparedValue;
            object[] retValues = null;

            try
            {

                // Asks the ParametersManagerServices internal service to convert the raw value for
                // this attribute; any exception is swallowed and the raw value is kept.
                retValues = kernel?.ServicesManager?.ExecuteInternalService("ParametersManagerServices", 
                                                new object[]{ParametersManager.Services.PMServicesType.CONVERT_PARAMETER_VALUE_TO_DISPLAY_MODE, 
                                                editAttribute,
                                                comparedValue});
            }
            catch (Exception)
            {
            }
            // The first returned element is used as the display string.
            if( retValues != null && retValues.Length > 0)
                value = (string)retValues[0];

            return value;
        }
        #endregion Methods
    }
}
