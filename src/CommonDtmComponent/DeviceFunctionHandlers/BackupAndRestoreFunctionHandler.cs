/*
 * Enables the backup and restore functions only while modification is allowed and the device is
 * synchronized. The state is re-evaluated whenever either attribute watched by the base class
 * changes. Both overrides reach the same rule from opposite sides: each takes its own flag from
 * the event and reads the other state from the stored attribute.
 */
namespace CommonDtmComponent.DeviceFunctionHandlers
{
    using System;
    using System.Collections.Generic;
    using CommonDtmInterfaces;

    /// <summary>
    /// Class for backup and restore related functions.
    /// </summary>
    public class BackupAndRestoreFunctionHandler : BaseDeviceFunctionsHandler
    {
        public BackupAndRestoreFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            this.SetFunctionList(new List<string>() { "SaveBackupFileService", "RestoreBackupFileService", "DtmBackupRestore" });
        }

        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // Compared case-sensitively with "YES", while the base event handler upper-cases
                // the value first. A missing attribute counts as not synchronized and disables.
                if (isAllowModification && SynchronizationAttribute?.AsString() == "YES")
                {
                    this.EnableFunctions();
                }
                else
                {
                    this.DisableFunctions();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                base.UpdateFunctionsOnSynchronization(isOnline);
                if (isOnline && AllowModificationAttribute?.AsBoolean() == true)
                {
                    this.EnableFunctions();
                }
                else
                {
                    this.DisableFunctions();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
