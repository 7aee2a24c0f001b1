/*
 * Raises an auto-save request for a system device brick. It sets the AutoSave attribute of the
 * brick's extra-data parameters to true, sends an "AutoSaveRequest" event through the kernel
 * services manager, then sets the attribute back to false. When the owner is not a
 * SystemDeviceBrick, nothing happens, yet true is still returned.
 */
using System;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    public class AutoSaveService : SynchronousService
    {
        #region Public methods

        public              AutoSaveService(IServiceOwner serviceOwner) :
            base(AutoSaveService.ServiceId, serviceOwner)
        {
            // The as cast yields null for any other owner type, and DoExecute checks for that null
            // before touching the attribute.
            this._systemDevice = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region IExecutable methods

        protected override  object[] DoExecute(params object[] arguments)
        {
            if (this._systemDevice != null)
            {
                var            launchAutoSaveAtb = this._systemDevice.extraDataParametersManager.GetAttribute(AutoSaveService.AutoSavePath);

                launchAutoSaveAtb?.ChangeFrom(this, true, true);
                this.kernel.ServicesManager.NotifyEvent("AutoSaveRequest", null);
                launchAutoSaveAtb?.ChangeFrom(this, false, true);
            }

            return new object[] {true};
        }

        #endregion

        #region Private attributes

        private const String AutoSavePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#AutoSave|ATB#value";
        private const String ServiceId    = "AutoSaveService";

        private readonly SystemDeviceBrick _systemDevice;

        #endregion
    }
}
