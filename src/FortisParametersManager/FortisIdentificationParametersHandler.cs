/*
 * Copies identification values read from the drive into matching parameters of the current
 * configuration, one parameter id at a time. UpdateIdentificationParameters runs a fixed list: the
 * private overload handles SIZE, OCCT, WCAL and PWVU, and then the public method handles the
 * remaining ids. For each id, the configured Value attribute is looked up, option-board type ids
 * are checked against the drive reading to set obSlotChanged, and the attribute is then
 * overwritten with the drive value. Every method catches all exceptions, so a failing id does not
 * stop the others from being processed.
 */
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces.ParameterManagerInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using System;
using CommonDtmInterfaces;

namespace FortisParametersManager
{
    /// <summary>
    /// Copies the drive's identification values into the configuration parameters and records when
    /// an option-board type changes.
    /// </summary>
    internal class FortisIdentificationParametersHandler : DtmIdentificationParameterHandler
    {
        /// <summary>
        /// Supplies the current configuration, the value handler and the identification handler
        /// that every per-id update reads from.
        /// </summary>
        private readonly IBaseHandlerManager _baseHandlerManager;
        private IModel deviceModel;
        private const string FortisdeviceBrickId = "NERA#DEV#Drive#DeviceModule.DD.Device";
        SystemDeviceBrick _systemDevice;
        FortisParametersManagerBrick _fortisPmBrick;
        /// <summary>
        /// Becomes true when any O1CT, O2CT or O3CT comparison finds a difference; no method in
        /// this class resets it, so it stays true for the life of this handler.
        /// </summary>
        bool obSlotChanged = false;

        public FortisIdentificationParametersHandler(IBaseHandlerManager baseHandlerManager):base(baseHandlerManager)
        {
             _baseHandlerManager = baseHandlerManager;
             deviceModel = _baseHandlerManager.GetParametersManagerBrick()?.GetModel("DeviceParameters");
             // Null when the brick is not a FortisParametersManagerBrick, because the as-cast does
             // not throw.
             _fortisPmBrick = _baseHandlerManager.GetParametersManagerBrick() as FortisParametersManagerBrick;
            // A direct cast, so a system device of any other type throws InvalidCastException
            // during construction, while a null device is stored as null.
            _systemDevice = (SystemDeviceBrick)_baseHandlerManager.GetSystemDevice();
        }

        public override void UpdateIdentificationParameters(bool onlyReferenceChanged = false)
        {
            try
            {
                // Core parameters first, then option boards 1 to 3; PWVU is therefore refreshed
                // twice.
                UpdateIdentificationParameter(onlyReferenceChanged);
                UpdateIdentificationParameter("NCV", onlyReferenceChanged);
                UpdateIdentificationParameter("VCAL", onlyReferenceChanged);
                UpdateIdentificationParameter("O1CT", onlyReferenceChanged);
                UpdateIdentificationParameter("O1CG", onlyReferenceChanged);
                UpdateIdentificationParameter("O2CT", onlyReferenceChanged);
                UpdateIdentificationParameter("O2CG", onlyReferenceChanged);
                UpdateIdentificationParameter("O3CT", onlyReferenceChanged);
                UpdateIdentificationParameter("O3CG", onlyReferenceChanged);
                UpdateIdentificationParameter("PWVU", onlyReferenceChanged);
                UpdateIdentificationParameter("VGP", onlyReferenceChanged);
            }
            catch (Exception ex)
            {                
            }            
        }

        private void UpdateIdentificationParameter(bool onlyReferenceChanged)
        {
            try
            {
                UpdateIdentificationParameter("SIZE", onlyReferenceChanged);
                UpdateIdentificationParameter("OCCT", onlyReferenceChanged);
                UpdateIdentificationParameter("WCAL", onlyReferenceChanged);
                UpdateIdentificationParameter("PWVU", onlyReferenceChanged);
            }
            catch (Exception ex)
            {                
            }
        }

        public void UpdateIdentificationParameter(string parameterId, bool updateOnlyForReferenceChanged)
        {
            // Because the catch sits inside each per-id call, a failed read or write for one id
            // still lets the caller go on to the next id.
            try
            {
                // Null when there is no current configuration, no parameter with this id, or no
                // Value attribute; every later step then does nothing for this id.
                var parameterAttribute = _baseHandlerManager.GetCurrentConfiguration()?.GetParameter(parameterId)?.GetAttribute("Value");
               
                if (parameterAttribute != null)
                {
                    // Option-board type readings differ from the configured value when the board
                    // in that slot has been replaced.
                    if (parameterId == "O1CT" || parameterId == "O2CT" || parameterId == "O3CT")
                    {
                        // The drive value is cast through ulong to long so that unsigned values
                        // compare bit for bit.
                        if (_baseHandlerManager.DtmParameterValueHandler.GetCurrentValue(parameterId) != (long)(ulong)_baseHandlerManager.DtmIdentificationParameterHandler.GetValue("Drive_" + parameterId))
                        {
                            // For example, a current value of 5 for O2CT and a drive reading of 7
                            // set the flag, and it stays set even if a later reading matches
                            // again.
                            obSlotChanged = true;
                        }
                    }
                 }
                if (parameterAttribute != null)
                {
                    // The drive value is read from the parameter id prefixed with "Drive_", such
                    // as "Drive_O1CT".
                    parameterAttribute.ChangeFrom(this, _baseHandlerManager.DtmIdentificationParameterHandler.GetValue("Drive_" + parameterId), true);
                }
                // Runs after the drive value has been written, so a forced 0 replaces the value
                // just copied; the check reads the O1CT current value, not this attribute.
                if (parameterId == "EFW1" && parameterAttribute != null)
                {
                    // EFW1 is forced to 0 unless the O1CT current value is 135.
                    if (!_baseHandlerManager.DtmParameterValueHandler.GetCurrentValue("O1CT").ToString().Equals("135"))
                    {
                        parameterAttribute.ChangeFrom(this, 0, true);
                    }
                }
                // Frame size follows the O1CT value and is set only when a system device is
                // present.
                if (parameterId == "O1CT" && parameterAttribute != null && _baseHandlerManager.GetSystemDevice() != null)
                {
                    if (parameterAttribute.AsString() == "PNT")
                    {
                        _baseHandlerManager.DtmIdentificationParameterHandler.SetCommunicationFrameSize(parameterAttribute);
                    }
                    else
                    {
                        _baseHandlerManager.DtmIdentificationParameterHandler.SetCommunicationFrameSize(parameterAttribute);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
