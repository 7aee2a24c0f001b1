/*
 * Checks the owning device's type, reference and firmware through a CompatibilityDataHandler built
 * on each call, and returns the combined result as a single boolean in an object array.
 */
using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.Identification
{
    [DefaultService(true)]
    class CheckPhysicalReference : SynchronousService
    {
        #region Constants

        private const string ServiceId = "CheckPhysicalReference";

        #endregion

        #region Attributes

        private readonly IDeviceBrick _deviceBrick;

        private readonly SystemDeviceBrick _systemDeviceBrick;

        #endregion

        #region Constructors

        public CheckPhysicalReference(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // Null when the owner is not a SystemDeviceBrick; both references go to the handler as
            // they are.
            _systemDeviceBrick = _deviceBrick as SystemDeviceBrick;
        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            bool referenceValidationResult = true;

            try
            {
                // A new handler per call means no validation state carries over from one execution
                // to the next.
                CompatibilityDataHandler compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrick, _systemDeviceBrick);

                referenceValidationResult = compatibilityDataHandler.ValidateDeviceType();
                // The && chain stops at the first failing check, so later validations run only
                // while every earlier one passed.
                referenceValidationResult = referenceValidationResult && compatibilityDataHandler.ValidateDeviceReference();
                referenceValidationResult = referenceValidationResult && compatibilityDataHandler.ValidateDeviceFirmware();
            }
            catch (Exception)
            {
                referenceValidationResult = false;
            }

            // An exception reports false, since the device could not be fully validated.
            return new object[] { referenceValidationResult };
        }

        #endregion
    }
}
