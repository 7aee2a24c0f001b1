/*
 * Compares the drive's compatibility data with the configured topology and returns one
 * CheckTopologyResponse holding supported, matched and update-required flags. DoExecute reads the
 * drive data once through the handler created in the constructor. It then checks firmware forward
 * compatibility, or, for a device with subdevices, forward compatibility plus device/DTM
 * compatibility and VGP in ValidateSubDevices. For an initialized topology that fails, it either
 * asks the handler whether a dynamic update applies or shows the mismatch lists, where the user
 * may accept a C1CT difference. Flags pass between the helpers by ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.System;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using AtsBasicDtmModel.Architecture;
using System.Globalization;
using AtsBasicSystemServices.Properties;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;

namespace AtsBasicSystemServices.Identification
{
    [DefaultService(true)]
    class CheckPhysicalTopology : SynchronousService
    {
    #region Attributes

        #endregion

        #region Constants

        private const string ServiceId = "CheckPhysicalTopology";

        #endregion

        #region Attributes

        private readonly SystemDeviceBrick _systemDeviceBrick;

        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Shared by DoExecute and both helpers, so they all work on the same compatibility data
        /// source.
        /// </summary>
        private readonly CompatibilityDataHandler _compatibilityDataHandler;

        #endregion

        #region Constructors

        public CheckPhysicalTopology(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;

            _deviceBrick = serviceOwner;

            _compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);
        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            CheckTopologyResponse checkTopologyResponse = new CheckTopologyResponse();
            object[] result = null;
            bool isDynamicTopologyUpdateRequired = false;

            #region Read compatibility data from drive

            // With no handler, or when the read yields null, the early exit below returns an
            // all-false response.
            ushort[] driveCompatibilityData = _compatibilityDataHandler?.ReadCompatibilityDataFromDrive();

            if (driveCompatibilityData == null)
            {
                // When kernel is null no error is reported, but the failed response is still
                // returned.
                kernel?.ServicesManager.NotifyError(ErrorLevel.Error, Resource.ErrorReadingDeviceCompData);
                checkTopologyResponse.DynamicTopologyUpdateRequired = false;
                checkTopologyResponse.TopologyMatch = false;
                checkTopologyResponse.TopologySupported = false;
                result = new object[] { checkTopologyResponse };

                return result;
            }

            #endregion

            bool forwardCompatibilityAllowed = true;

            bool isTopologyMatched = false;

            bool isTopologySupported = true;

            // Starts true so that devices without subdevices keep it true; only ValidateSubDevices
            // can clear it.
            bool isOfflineInconsistent = true;

            bool isOfflineUpdateRequired = false;

            #region Carry out validations for subdevices

            FirmwareVersionDataHandler firmwareVersionHandler = new FirmwareVersionDataHandler(_deviceBrick, _systemDeviceBrick);

            if (_deviceBrick.SubDevices.Count > 0)
            {
                forwardCompatibilityAllowed = ValidateSubDevices(firmwareVersionHandler,
                                                           driveCompatibilityData,
                                                           ref isOfflineInconsistent,
                                                           ref isTopologySupported,
                                                           ref isTopologyMatched);
            }
            else
            {
                // Without subdevices, the firmware check alone decides both compatibility and
                // support.
                forwardCompatibilityAllowed = firmwareVersionHandler.CheckForwardCompatibility(driveCompatibilityData);
                isTopologySupported = forwardCompatibilityAllowed;
            }

            #endregion

            #region Get TopologyUpdate and C1CTUpdate flags from drive compatibility data.

            // Reached only for an initialized topology that is not compatible.
            if (_systemDeviceBrick.IsTopologyInitialized && (!forwardCompatibilityAllowed && isOfflineInconsistent))
            {
                if (_systemDeviceBrick != null && (isTopologySupported || isOfflineInconsistent))
                {
                    // A supported topology may still be accepted through a dynamic update; an
                    // unsupported one goes to the user dialog path.
                    if (isTopologySupported)
                    {
                        isDynamicTopologyUpdateRequired = _compatibilityDataHandler.IsDynamicTopologyRequired(isTopologyMatched);

                        // Support now hinges on the handler reporting that a dynamic update is
                        // required.
                        isTopologySupported = isDynamicTopologyUpdateRequired;
                    }
                    else
                    {
                        GetTopologyInCompatibilityData(ref isTopologySupported, ref isOfflineUpdateRequired);
                    }
                }
            }
            else
            {
                // Example: no subdevices and firmware compatible, so forwardCompatibilityAllowed
                // is true and this branch runs; isOfflineInconsistent is still true, so a
                // non-PS3FDT device reports a matched topology.
                if (!_systemDeviceBrick.IsPS3FDT())
                {
                    isTopologyMatched = isOfflineInconsistent;
                }
            }

            #endregion

            checkTopologyResponse.TopologySupported = isTopologySupported;

            checkTopologyResponse.TopologyMatch = isTopologyMatched;

            // Set when either the dynamic check or an accepted C1CT mismatch calls for an update.
            checkTopologyResponse.DynamicTopologyUpdateRequired = isDynamicTopologyUpdateRequired || isOfflineUpdateRequired;

            result = new object[] { checkTopologyResponse };

            return result;
        }

        /// <summary>
        /// The caller passes isOfflineInconsistent as forwardCompatibilityAllowed; it changes only
        /// when the ForwardCompatibility parameter is on.
        /// </summary>
        private bool ValidateSubDevices(FirmwareVersionDataHandler firmwareVersionHandler,
                                        ushort[] driveCompatibilityData,
                                        ref bool forwardCompatibilityAllowed,
                                        ref bool isTopologySupported,
                                        ref bool isTopologyMatched)
        {
            bool offlineCompatibility = true;

            #region Check if forward compatibility is enabled..

            // Any null along this chain, including kernel, leaves element null, which skips the
            // forward compatibility check.
            IElement element = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                                                       ?.GetElement("MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value");

            IAttribute forwardCompatibility = element as ParametersManager.Valorizations.Attributes.IAttribute;

            if (forwardCompatibility != null && forwardCompatibility.AsBoolean())
            {
                // A null handler counts as not forward compatible.
                forwardCompatibilityAllowed = (firmwareVersionHandler?.CheckForwardCompatibility(driveCompatibilityData)) ?? false;

                offlineCompatibility = forwardCompatibilityAllowed;
            }

            #endregion

            // Short-circuit: the DTM check runs only if the forward step passed; it may set both
            // ref flags itself.
            offlineCompatibility = offlineCompatibility && _compatibilityDataHandler.ValidateDeviceAndDtmCompatibility(ref isTopologySupported, ref isTopologyMatched);

            offlineCompatibility = offlineCompatibility && _compatibilityDataHandler.ValidateDeviceAndDtmVgp();

            // Overwrites whatever the DTM check wrote to isTopologyMatched with the combined
            // result.
            isTopologyMatched = offlineCompatibility;

            return offlineCompatibility;
        }

        /// <summary>
        /// Both lists must hold at least one row, since the first row of each is read
        /// unconditionally and an empty list throws.
        /// </summary>
        private void GetTopologyInCompatibilityData(ref bool isTopologySupported, ref bool isC1CtUpdateRequired)
        {
            List<string[]> inCompatibilityDataDTM = new List<string[]>();

            List<string[]> inCompatibilityData = new List<string[]>();

            _compatibilityDataHandler.GetInCompatibilityData(ref inCompatibilityDataDTM, ref inCompatibilityData);

            // Each row holds the name at index 0 and the device value at index 2.
            int valueInDeviceIndex = 2;

            int nameIndex = 0;

            string[] inCompatibilityDataDTM1 = inCompatibilityDataDTM[0];

            string[] inCompatibilityData1 = inCompatibilityData[0];

            // The special case needs exactly one DTM mismatch, named C1CT, whose device value
            // differs from the first row of the other list.
            if (inCompatibilityDataDTM.Count == 1 && inCompatibilityDataDTM1[nameIndex] == "C1CT" && inCompatibilityDataDTM1[valueInDeviceIndex] != inCompatibilityData1[valueInDeviceIndex])
            {
                // The hex literal is parsed in base 16 and compared by its decimal string form.
                if (inCompatibilityData1[valueInDeviceIndex] == Convert.ToInt32("6942", 16).ToString())
                {
                    // Setting Resource.Culture first makes the dialog strings follow the UI
                    // culture; a null culture leaves it unchanged.
                    CultureInfo resourceCulture = kernel.ServicesManager.GetUICulture();

                    if (resourceCulture != null)
                        Resource.Culture = resourceCulture;
                    var userResponse = _systemDeviceBrick?.functionManager?.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgIcoWarning, MsgStyle.MsgStyleWarning | MsgStyle.MsgStyleError, MsgBt.MsgBtYesNo, Resource.WarningLbl), new List<string> { Resource.C1CTParamMismatch });
                    // Only Yes accepts the mismatch and skips the topology dialog; No or a missing
                    // dialog falls through.
                    if (userResponse == MsgBt.MsgBtYes)
                    {
                        isTopologySupported = true;
                        isC1CtUpdateRequired = true;
                        return;
                    }
                }
            }

            // Shown for every case that is not an accepted C1CT mismatch, listing both mismatch
            // sets, and it leaves both ref flags unchanged.
            _systemDeviceBrick?.functionManager?.DisplayComplexDialogBox(FunctionNames.InconsistentTopology, new object[] { inCompatibilityDataDTM, inCompatibilityData });
        }

        #endregion
    }
}
