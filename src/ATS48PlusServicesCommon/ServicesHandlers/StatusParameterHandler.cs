/*
 * Reads the drive's HMIS state through DeviceStatusHandler, caches it as an enum, and publishes it
 * to three places. They are the environment's DriveStatus attribute, the command-state label
 * attribute and the RAM HMIS Value of the DeviceParameters model. UpdateStatusParameter refreshes
 * the cache and all three targets in one call. GetHmisValue returns only the cache, which holds
 * the enum's default value until the first update.
 */
using System;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ATS48PlusServicesCommon.Utilities;
using Ats48PlusSystemServices;

namespace ATS48PlusServicesCommon.ServicesHandlers
{
    /// <summary>
    /// This class reads and stores the device status fields
    /// </summary>
    public class StatusParameterHandler
    {
        private readonly IDeviceBrick _deviceBrick;
        private ParametersManagerBrick _environmentPm;
        private readonly DeviceStatusHandler _deviceStatusHandler;

        /// <summary>
        /// Cached HMIS value; ControlPanelOpsStatusHandler reads it through GetHmisValue.
        /// </summary>
        private Ats48PlusParameterEnums.HmisParameterEnumValues _hmisParamValue;
        private const string HmisParameterName = "HMIS";

        private ParametersManager.Valorizations.Model.IModel _deviceModel;
        private IParametersManagerPort _devicePm;

        public StatusParameterHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
        {
            _deviceBrick = deviceBrick;
            _deviceStatusHandler = deviceStatusHandler;
            InitializeHandler();
        }

        public void UpdateStatusParameter()
        {
            var val = _deviceStatusHandler.ReadHmisParameter();
            // The raw value is cast straight to the enum.
            _hmisParamValue = (Ats48PlusParameterEnums.HmisParameterEnumValues)val;

            // The environment attributes are written before the RAM parameter. An exception in the
            // first step is rethrown, so the RAM value is left unchanged and the caller sees the
            // failure.
            UpdateDriveHmisStatusAttribute();
            UpdateHmisParameter();
        }

        private void UpdateDriveHmisStatusAttribute()
        {
            try
            {
                var driveStatusAttribute =
                    _environmentPm.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DriveStatus") as
                        IAttribute;

                var currentStatusAttribute =
                    _environmentPm.GetElement(
                        "MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label") as
                        IAttribute;
                // The label attribute receives the enum value itself, the same value as
                // DriveStatus.
                currentStatusAttribute?.ChangeFrom(this, _hmisParamValue, true);

                driveStatusAttribute?.ChangeFrom(this, _hmisParamValue, true);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void UpdateHmisParameter()
        {
            try
            {
                // This is the RAM HMIS Value that ControlPanelOpsStatusHandler.UpdateRunStatus
                // reads back as a string; failures here are discarded.
                var hmisAttribute = _deviceModel.GetConfiguration("RAM")?.GetParameter(HmisParameterName)?.GetAttribute("Value");
                hmisAttribute?.ChangeFrom(this, _hmisParamValue, true);
            }
            catch (Exception ex)
            {
            }
        }

        public Ats48PlusParameterEnums.HmisParameterEnumValues GetHmisValue()
        {
            return _hmisParamValue;
        }

        private void InitializeHandler()
        {
            // Same environment-model key as the other status handlers, built from the kernel
            // DomainId.
            _environmentPm = _deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{_deviceBrick.Kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            _devicePm = _deviceBrick?.ParametersManager;

            if (_devicePm != null)
            {
                // _deviceModel stays null when the device brick has no parameter manager.
                _deviceModel = _devicePm.GetModel("DeviceParameters");
            }
        }
    }
}
