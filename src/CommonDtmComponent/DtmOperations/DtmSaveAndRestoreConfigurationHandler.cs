using CommonDtmInterfaces;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;
using System.Text;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// A class containing handler methods for DTM operations - Copy and restore configurations.
    /// </summary>
    public class DtmSaveAndRestoreConfigurationHandler : IDtmSaveAndRestoreConfigurationHandler
    {
        #region --- attributes ---

        /// <summary>
        /// Instance of the handler manager.
        /// </summary>
        private readonly IBaseHandlerManager _baseHandlerManager;

        /// <summary>
        /// Count of the nameArray.
        /// </summary>
        const int NameArraySize = 8;

        /// <summary>
        /// Name of the value attribute.
        /// </summary>
        private const string ValueAttribute = "Value";

        /// <summary>
        /// Path of the device name attribute in the environment model.
        /// </summary>
        private const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

        /// <summary>
        /// Contains an instance of the parameter Manager brick base class.
        /// </summary>
        private readonly ParametersManagerBrick _pmBrickObj;

        /// <summary>
        /// Instance of the model copier.
        /// </summary>
        private readonly ParametersManager.Tools.ParametersManagerElementCopier
                _modelCopier = new ParametersManager.Tools.ParametersManagerElementCopier();

        #endregion

        #region --- constructor ---

        /// <param name="baseHandlerManager">Instance of the BaseHandlerManager.</param>
        public DtmSaveAndRestoreConfigurationHandler(IBaseHandlerManager baseHandlerManager)
        {
            // The brick is captured once at construction; a brick changed later in the manager is
            // not seen.
            _baseHandlerManager = baseHandlerManager;
            _pmBrickObj = baseHandlerManager.GetParametersManagerBrick();
        }

        #endregion

        #region --- IDtmSaveAndRestoreConfigurationHandler Implementation ---

        /// <summary>
        /// Event handler for copy configurations.
        /// </summary>
        /// <param name="targetConfName"></param>
        public virtual void CopyConfiguration(string targetConfName)
        {
            try
            {
                if (_modelCopier != null)
                {
                    ParametersManager.Valorizations.Model.IModel deviceParametersModel = _pmBrickObj?.GetModel("DeviceParameters");
                    ParametersManager.Valorizations.Configurations.IConfiguration currentConf = _baseHandlerManager?.GetCurrentConfiguration();

                    //To stop data call back while copying the configurations.
                    _baseHandlerManager?.GpConsistencyHandler.DisableConsistency();
                    // Reset the copy data.
                    _modelCopier.Reset();
                    // 'Value' is the right because Attribute source saveRestore must be here in RAM/Flash mode.
                    _modelCopier.AddAttributeToCopy(ValueAttribute, targetConfName);

                    // Paramter to exclude for copy action (attribute + correponding parameter)
                    ParametersManager.Valorizations.Groups.IGroup saveRestoreExcludedParamGroup = deviceParametersModel?.GetGroup("SaveRestoreExcludedParams");
                    if (saveRestoreExcludedParamGroup != null)
                    {
                        _modelCopier.groupToExclude = saveRestoreExcludedParamGroup;
                    }
                    // The source and destination are the same configuration; only the attributes
                    // differ.
                    _modelCopier.CopyConfiguration(currentConf, currentConf, true);

                    // Reset consistency
                    _baseHandlerManager?.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
                _baseHandlerManager?.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }
        /// <summary>
        /// Event handler for initialize configuration mapper.
        /// </summary>
        public void InitializeHandler()
        {
            return;
        }

        /// <summary>
        /// Event handler for release handler.
        /// </summary>
        public void ReleaseHandler()
        {
            return;
        }

        /// <summary>
        /// Event handler for restore configurations.
        /// </summary>
        /// <param name="sourceConfName"></param>
        public virtual void RestoreConfiguration(string sourceConfName)
        {
            try
            {
                if (_modelCopier != null)
                {
                    ParametersManager.Valorizations.Model.IModel deviceParametersModel = _pmBrickObj?.GetModel("DeviceParameters");
                    ParametersManager.Valorizations.Configurations.IConfiguration currentConf = _baseHandlerManager?.GetCurrentConfiguration();

                    //To stop data call back while copying the configurations.
                    _baseHandlerManager?.GpConsistencyHandler.DisableConsistency();

                    // Reset the copy data.
                    _modelCopier.Reset();
                    ParametersManager.Valorizations.Groups.IGroup restoreExcludeGroup = deviceParametersModel?.GetGroup("RestoreExcludeGroup");
                    if (restoreExcludeGroup!=null)
                    {
                        _modelCopier.groupToExclude=restoreExcludeGroup;
                    }
                    // Copies from sourceConfName back into Value, the reverse of
                    // CopyConfiguration.
                    _modelCopier.AddAttributeToCopy(sourceConfName, ValueAttribute);

                    // Copy Predefined + Custom config
                    _modelCopier.CopyConfiguration(currentConf, currentConf, true);

                    //Update Device Name in EnvConf in Baseline
                    UpdateDeviceNameToEnvModel();

                    // Reset consistency
                    _baseHandlerManager?.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
                _baseHandlerManager?.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }

        /// <summary>
        /// Updates the Device Name to the environment Conf.
        /// </summary>
        private void UpdateDeviceNameToEnvModel()
        {
            // Runs when there is no kernel instance, or when the kernel is not a control
            // interface.
            if (_baseHandlerManager.KernelInstance == null || !_baseHandlerManager.KernelInstance.IsControlInterface)
            {

                ParametersManager.Valorizations.Configurations.IConfiguration appConf = _baseHandlerManager.GetCurrentConfiguration();
                // The name is stored in eight 16-bit parameters, PAN0 to PAN7, each holding two
                // characters.
                ushort[] nameArray = new ushort[NameArraySize];

                if (appConf != null)
                {
                    for (int i = 0; i < nameArray.Length; i++)
                    {
                        // A missing PANi parameter leaves its slot at zero.
                        ParametersManager.Valorizations.Attributes.IAttribute valueAttribute = appConf.GetParameter("PAN" + i)?.GetAttribute(ValueAttribute);

                        if (valueAttribute != null)
                        {
                            // The unboxing cast needs the attribute to hold a boxed ushort; any
                            // other boxed type throws.
                            nameArray[i] = (ushort)valueAttribute.AsObject();
                        }
                    }
                }

                string deviceName = GetUintToString(nameArray);

                IParametersManagerPort extraDataPort = _baseHandlerManager.GetExtraDataParameterManagerPort();

                if (extraDataPort != null)
                {
                    ParametersManager.Valorizations.Attributes.IAttribute envConfDeviceNameAtb =
                        extraDataPort.GetAttribute(DeviceNamePath);

                    if (envConfDeviceNameAtb != null)
                    {
                        envConfDeviceNameAtb.ChangeFrom(this, deviceName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Convert name array to string
        /// </summary>
        /// <param name="nameArray"></param>
        /// <returns></returns>
        private string GetUintToString(ushort[] nameArray)
        {
            // Each word carries two characters with the high byte first. Zero bytes are dropped as
            // padding, so 0x4142 gives "AB" and 0x4100 gives "A".
            List<byte> byteList = new List<byte>();

            foreach (ushort value in nameArray)
            {
                // BitConverter gives host byte order; on little-endian hosts index 1 is the high
                // byte.
                byte[] nameArray8Bits = BitConverter.GetBytes((Int16)value);
                if (nameArray8Bits[1] != 0)
                {
                    byteList.Add(nameArray8Bits[1]);
                }
                if (nameArray8Bits[0] != 0)
                {
                    byteList.Add(nameArray8Bits[0]);
                }
            }

            return Encoding.ASCII.GetString(byteList.ToArray());
        }
        #endregion
    }
}
