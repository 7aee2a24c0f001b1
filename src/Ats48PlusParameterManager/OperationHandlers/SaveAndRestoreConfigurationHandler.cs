/*
 * Copies parameter values between the "Value" attribute and a named attribute within the current
 * configuration, using one shared element copier. Saving copies from Value to the target name and
 * skips the "SaveRestoreExcludedParams" group. Restoring passes the names in the opposite order,
 * skips "RestoreExcludeGroup", and then rebuilds the device name from PAN0 to PAN7 into the
 * environment model. Consistency is disabled for each bulk copy. It is enabled again on success
 * and also in the catch before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Tools;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public class SaveAndRestoreConfigurationHandler
    {
        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Eight PAN parameters, each holding up to two characters of the device name.
        /// </summary>
        private const int NameArraySize = 8;

        private readonly ParametersManagerBrick _pmBrickObj;
        
        /// <summary>
        /// One copier serves both operations, so its settings are reset before each use.
        /// </summary>
        private readonly ParametersManagerElementCopier _modelCopier = new ParametersManagerElementCopier();
        
        /// <summary>
        ///  Constructor for SaveAndRestoreConfigurationHandler
        /// </summary>
        /// <param name="gpHandler"></param>
        public SaveAndRestoreConfigurationHandler(GpHandler gpHandler)
        {
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            _pmBrickObj = _gpHandlerObj.GetParametersManagerBrick();
        }

        /// <summary>   
        /// Copy all parameter values of current configuration to other named configuration. 
        /// </summary>
        /// <param name="targetConfName"></param>
        public void CopyConfiguration(string targetConfName)
        {
            try
            {
                if (_modelCopier == null)
                {
                    return;
                }

                IModel modelObj = _pmBrickObj?.GetModel("DeviceParameters");
                IConfiguration confObj = _gpHandlerObj?.GetCurrentConfiguration();
                // Consistency is disabled for the bulk copy and enabled again afterwards; if the
                // copy throws, the catch below enables it again and rethrows.
                _gpHandlerObj?.GpConsistencyHandler.DisableConsistency();

                // Reset runs before the attribute and exclusion settings are added, so nothing is
                // carried over from an earlier save or restore.
                _modelCopier.Reset();
                _modelCopier.AddAttributeToCopy("Value", targetConfName);
                IGroup groupToExcludeObj = modelObj?.GetGroup("SaveRestoreExcludedParams");
                // If the model has no such group, no exclusion is set here.
                if (groupToExcludeObj != null)
                {
                    _modelCopier.groupToExclude = groupToExcludeObj;
                }

                // The same configuration is both source and target; only the attribute pair set
                // above decides the direction.
                _modelCopier.CopyConfiguration(confObj, confObj, true);
                _gpHandlerObj?.GpConsistencyHandler.EnableConsistency();
            }
            catch (Exception exception)
            {
                _gpHandlerObj?.GpConsistencyHandler.EnableConsistency();
                throw;
                
            }
        }

        /// <summary>
        /// Replace all parameter values of current configuration from other named configuration.
        /// </summary>
        /// <param name="sourceConfName"></param>
        public void RestoreConfiguration(string sourceConfName)
        {
            try
            {
                if (_modelCopier == null)
                {
                    return;
                }

                IModel modelObj = _pmBrickObj?.GetModel("DeviceParameters");
                IConfiguration confObj = _gpHandlerObj?.GetCurrentConfiguration();
                _gpHandlerObj?.GpConsistencyHandler.DisableConsistency();

                _modelCopier.Reset();
                IGroup groupToExcludeObj = modelObj?.GetGroup("RestoreExcludeGroup");
                if (groupToExcludeObj != null)
                {
                    _modelCopier.groupToExclude = groupToExcludeObj;
                }
                
                // Attribute names are passed in the reverse order of CopyConfiguration.
                _modelCopier.AddAttributeToCopy(sourceConfName, "Value");
                _modelCopier.CopyConfiguration(confObj, confObj, true);
                // The name is rebuilt while consistency is still disabled, from PAN values that
                // were just restored.
                UpdateDeviceNameToEnvModel();
                _gpHandlerObj?.GpConsistencyHandler.EnableConsistency();
            }
            catch (Exception exception)
            {
                _gpHandlerObj?.GpConsistencyHandler.EnableConsistency();
                throw;
                
            }
        }

        private void UpdateDeviceNameToEnvModel()
        {
            // Runs when there is no kernel or the kernel is not a control interface; otherwise the
            // environment name is left unchanged.
            if (_gpHandlerObj.Kernel == null || !_gpHandlerObj.Kernel.IsControlInterface)
            {
                IConfiguration confObj = _gpHandlerObj.GetCurrentConfiguration();
                ushort[] nameAsArray = new ushort[NameArraySize];
                if (confObj != null)
                {
                    for (int i = 0; i < nameAsArray.Length; i++)
                    {
                        // A missing PAN parameter leaves its slot at zero.
                        IAttribute nameParamIAtt = confObj.GetParameter($"PAN{i}")?.GetAttribute("Value");
                        if (nameParamIAtt != null)
                        {
                            // The value is unboxed as ushort, so a stored value of another type
                            // throws. RestoreConfiguration then enables consistency again and
                            // rethrows.
                            nameAsArray[i] = (ushort)nameParamIAtt.AsObject();
                        }
                    }
                }

                string nameAsString = GetUintToString(nameAsArray);
                IParametersManagerPort extraDataParamIPort =
                    ((IDeviceBrick)_gpHandlerObj.GetSystemDevice())?.ExtraDataParametersManager;
                extraDataParamIPort?
                    .GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName")?
                    .ChangeFrom(this, nameAsString, true);
            }
        }
        /// <summary>
        /// Each ushort is split with BitConverter after a cast to Int16. On a little-endian machine
        /// index 1 is the high byte, so it is added first; zero bytes are skipped wherever they
        /// occur. Example: 0x4142 gives "AB", and 0x0041 gives only "A". Bytes above 0x7F become
        /// '?' in ASCII.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            List<byte> nameArrayBytes = new List<byte>();
            foreach (ushort nameUShortNum in nameArray)
            {
                byte[] nameUShortBytes = BitConverter.GetBytes((Int16)nameUShortNum);
                if (nameUShortBytes[1] != 0)
                {
                    nameArrayBytes.Add(nameUShortBytes[1]);
                }

                if (nameUShortBytes[0] != 0)
                {
                    nameArrayBytes.Add(nameUShortBytes[0]);
                }
            }
            return Encoding.ASCII.GetString(nameArrayBytes.ToArray());
        }
    }
}
