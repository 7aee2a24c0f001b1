/*
 * Enables or disables the backup/restore function group together with its save-backup and
 * restore-backup services, so that they are usable only while the device is online and
 * modification is allowed. Each override reacts to a change in one of the two conditions and reads
 * the other from its current attribute, so either event alone can switch the three functions on or
 * off. Any exception raised while switching is caught and ignored.
 */
using System;
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    /// <summary>
    /// Handles Functions of Backup and Restore only.
    /// </summary>
    public class BackUpAndRestoreFunctionHandler : DeviceFunctionsHandler
    {
        private string _saveBackUpFileService = "SaveBackupFileService";
        private string _restoreBackUpFileService = "RestoreBackupFileService";
        private string _backupRestoreFunctionGroup = "ATS480BackupRestore";
        public BackUpAndRestoreFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                // Enabling needs both the new online state and a true AllowModification attribute;
                // a missing attribute counts as false, so the functions are disabled.
                if (isOnline && (AllowModificationAttribute?.AsBoolean() ?? false))
                {
                    EnableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
                else
                {
                    DisableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
            }
            catch (Exception exception)
            {
                
            }
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // Synchronization must read exactly "YES"; a missing attribute or any other
                // string, such as "NO", disables the three functions even when modification is
                // allowed.
                if (isAllowModification && (SynchronizationAttribute?.AsString() == "YES"))
                {
                    EnableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
                else
                {
                   DisableFunctions(new[] { _backupRestoreFunctionGroup, _saveBackUpFileService, _restoreBackUpFileService });
                }
            }
            catch (Exception exception)
            {
                
            }
        }
    }
}
