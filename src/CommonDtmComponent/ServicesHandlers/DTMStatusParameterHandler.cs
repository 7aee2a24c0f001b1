/*
 * Copies an HMIS value supplied by a subclass to three attributes: the DriveStatus applicative
 * state, the current-status label in ATVCommandState, and the Value attribute of the HMIS
 * parameter in the RAM configuration of the DeviceParameters model. The constructor resolves the
 * environment parameter manager and that model once. UpdateStatusParameter then reads the value
 * and writes it in that order. The RAM HMIS attribute is the one DTMControlPanelOpsStatusHandler
 * compares to derive run-allowed.
 */
using System;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmComponent.ServicesHandlers
{
    public class DTMStatusParameterHandler
    {
        private readonly IDeviceBrick _deviceBrick;
        private ParametersManagerBrick _environmentPm;
        protected readonly DeviceStatusHandler _deviceStatusHandler;
        /// <summary>
        /// Holds the latest reading so that all three writers use the same value.
        /// </summary>
        private object _hmisParamValue;

        private const string HmisParameterName = "HMIS";
        private IModel _deviceModel;
        private IParametersManagerPort _devicePm;
        private const string DeviceParameters = "DeviceParameters";
        private const string ExtraDataPmPath = "{0}#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";

        public DTMStatusParameterHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
        {
            _deviceBrick = deviceBrick;
            _deviceStatusHandler = deviceStatusHandler;
            InitializeHandler();
        }

        /// <summary>
        /// Does nothing without a status handler, even though the base GetHmisValue does not use
        /// it.
        /// </summary>
        public void UpdateStatusParameter()
        {
            try
            {
                if (_deviceStatusHandler != null)
                {
                    _hmisParamValue = GetHmisValue();
                    UpdateDriveHmisStatusAttribute();
                    UpdateHmisParameter();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The base returns null, and that null is written to all three attributes.
        /// </summary>
        public virtual object GetHmisValue()
        {
            return null;
        }

        private void UpdateDriveHmisStatusAttribute()
        {
            try
            {
                var attribute =
                    _environmentPm.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DriveStatus") as IAttribute;
                var CodesDriveAttribute =
                    _environmentPm.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_CurrentStatusLabel|ATB#command.label") as IAttribute;

                // The label is written before the DriveStatus check, so it updates even when
                // DriveStatus is missing.
                CodesDriveAttribute?.ChangeFrom(this, _hmisParamValue);
                if (attribute == null)
                {
                    return;
                }

                attribute.ChangeFrom(this, _hmisParamValue);
            }
            catch (Exception)
            {
                // Rethrowing lets the catch in UpdateStatusParameter absorb the exception, which
                // also skips the RAM write for that call.
                throw;
            }
        }

        private void UpdateHmisParameter()
        {
            try
            {
                // A null _deviceModel throws here, and the catch leaves the attribute unchanged.
                var attribute = _deviceModel.GetConfiguration("RAM")?.GetParameter(HmisParameterName)
                    ?.GetAttribute("Value") as IAttribute;

                if (attribute == null)
                {
                    return;
                }

                attribute.ChangeFrom(this, _hmisParamValue);
            }
            catch (Exception)
            {
            }
        }

        private void InitializeHandler()
        {
            // The lookups are unguarded, so a kernel failure throws out of the constructor.
            _environmentPm =
                _deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel
                        .DomainId +
                    "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

            _devicePm = _deviceBrick?.ParametersManager;
            _deviceModel = _devicePm?.GetModel(DeviceParameters);
        }
    }
}
