using CommonDtmInterfaces;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;
using System.Text;
using CommonDtmInterfaces.ErrorHandling;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using PluginsKernel.Logger;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Groups;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// Handler class to reset parameters to factory settings 
    /// </summary>
    public abstract class DtmFactorySettingHandler : IDtmFactorySettingHandler
    {
        private IBaseHandlerManager _baseHandlerManager;
        private ParametersManager.Tools.ParametersManagerElementCopier modelCopier = new ParametersManager.Tools.ParametersManagerElementCopier();
        private const string FactoryValue= "FactoryValue";
        private const string Value= "Value";
        private const string ModifiedFs = "ModifiedFS";
        private const string ModifiedCv = "ModifiedCV";
        private const string ModifiedEx = "ModifiedEx";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseHandlerManager"></param>
        protected DtmFactorySettingHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }

        public abstract void ExecuteAdvancedEthernetFCS();
        public abstract int NameArraySize { get;}

        public virtual string CustomProfile
        {
            get;
        }
        public virtual string AssemblyProfile
        {
            get;
        }
        /// <summary>
        /// Resets the oem factory settings
        /// </summary>
        public virtual void ExecuteOemFactorySettings()
        {
            try
            {
                IConfiguration currentConfiguration = _baseHandlerManager.GetCurrentConfiguration();
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy("OemConf0Value", Value);
                modelCopier.CopyConfiguration(currentConfiguration, currentConfiguration, true);
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
          
        }

        /// <summary>
        /// Initializes the handler
        /// </summary>
        public void InitializeHandler()
        {
            
        }

        /// <summary>
        /// Releases the handler
        /// </summary>
        public void ReleaseHandler()
        {
            _baseHandlerManager = null;
            modelCopier = null;
        }

        /// <summary>
        /// Executes the factory settings
        /// </summary>
        public virtual void ResetToFactorySettings()
        {
            _baseHandlerManager.GpConsistencyHandler.DisableConsistency();
            try
            {
                _baseHandlerManager.DtmInterpreter.ResetToFactorySettings();
            }
            finally
            {
                _baseHandlerManager.GpConsistencyHandler.EnableConsistency();
            }
        }

        /// <summary>
        /// Update device name to environment model
        /// </summary>
        public void UpdateDeviceNameToEnvModel()
        {
            try
            {
                if (_baseHandlerManager.KernelInstance == null || !(_baseHandlerManager.KernelInstance.IsControlInterface))
                {
                    IConfiguration mainConfiguration = _baseHandlerManager.GetCurrentConfiguration();
                    ushort[] nameArray = new ushort[NameArraySize];

                    if (mainConfiguration != null)
                    {
                        for (int nameIndex = 0; nameIndex < nameArray.Length; nameIndex++)
                        {
                            IAttribute panAttribute = mainConfiguration.GetParameter("PAN" + nameIndex).GetAttribute(Value);
                            if (panAttribute != null)
                            {
                                nameArray[nameIndex] = (ushort)panAttribute.AsObject();
                            }
                        }
                    }

                    string name = GetUintToString(nameArray);
                    IParametersManagerPort parametersManagerPort = ((IDeviceBrick)_baseHandlerManager.GetSystemDevice())?.ExtraDataParametersManager;
                    parametersManagerPort?.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName")?.ChangeFrom(this, name);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// Clear My Menu Group
        /// </summary>
        public void ClearMyMenuGroup()
        {
            try
            {
                IModel parametersModel = _baseHandlerManager.GetParametersManagerBrick().GetModel("DeviceParameters");

                if (parametersModel != null)
                {
                    IGroup group = parametersModel.GetGroup("MyMenu");
                    group?.Clear();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// initializing ethernet factory settings
        /// </summary>
        /// <param name="groupName">Factory settings group name</param>
        protected void ExecuteEthernetFactorySettings(string groupName)
        {
            try
            {
                IModel parametersModel = _baseHandlerManager.GetParametersManagerBrick().GetModel("DeviceParameters");
                if (!string.IsNullOrEmpty(groupName) && parametersModel != null)
                {
                    IGroup group = parametersModel.GetGroup(groupName);
                    if (group != null)
                    {
                        foreach (IParameter item in group.GetParameters())
                        {
                            if (item.GetAttribute(FactoryValue) != null)
                            {
                                if (item.GetAttribute(Value) != null)
                                {
                                    ParameterCopier(FactoryValue, Value, item);
                                }
                                if (item.GetAttribute(CustomProfile) != null)
                                {
                                    ParameterCopier(FactoryValue, CustomProfile, item);
                                }
                                if (item.GetAttribute(AssemblyProfile) != null)
                                {
                                    ParameterCopier(FactoryValue, AssemblyProfile, item);
                                }
                                UpdateEthernetParameterValueProperty(item);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
            
        }

        /// <summary>
        /// u lement copier method
        /// </summary>
        /// <param name="sourceAttributeId">source attribute Id</param>
        /// <param name="targetAttributeId">target attribute Id</param>
        /// <param name="item">Eth arameter</param>
        private void ParameterCopier(string sourceAttributeId, string targetAttributeId,IParameter item)
        {
            if (modelCopier != null)
            {
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy(sourceAttributeId, targetAttributeId);
                modelCopier.CopyParameter(item, item, true);
            }
        }

        /// <summary>
        /// Updates the ethernet parameter value properties.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void UpdateEthernetParameterValueProperty(IParameter parameter)
        {
            IAttribute modifiedFsAttribute = null, modifiedCvAttribute = null, modifiedExAttribute = null;
            Boolean isDifferent = false;
            IAttribute valueAttribute = parameter.GetAttribute(Value);
            if (valueAttribute != null)
            {
                string valueString = valueAttribute.AsDisplayedValue();
                if (valueAttribute is IExtendedAttribute extendedAttribute)
                {
                    modifiedFsAttribute = extendedAttribute.GetProperty(ModifiedFs);
                    modifiedCvAttribute = extendedAttribute.GetProperty(ModifiedCv);
                    modifiedExAttribute = extendedAttribute.GetProperty(ModifiedEx);
                }

                IAttribute factoryValueAttribute = parameter.GetAttribute(FactoryValue);
                if (factoryValueAttribute != null)
                {
                    isDifferent = IsDifferentFromFactoryValue(factoryValueAttribute, valueString);
                }
                if (modifiedFsAttribute != null)
                {
                    modifiedFsAttribute.ChangeFrom(this, isDifferent);
                }
                if (modifiedCvAttribute != null)
                {
                    modifiedCvAttribute.ChangeFrom(this, valueAttribute.Modified);
                }
                if (modifiedExAttribute != null)
                {
                    modifiedExAttribute.ChangeFrom(this, (valueAttribute.Modified | isDifferent));
                }
            }
        }
        private Boolean IsDifferentFromFactoryValue(IAttribute attribute, string value)
        {
            Boolean isDifferent = false;
            if (attribute!=null && !string.IsNullOrEmpty(value))
            {
                isDifferent = attribute.AsDisplayedValue() != value;
            }
            return isDifferent;
        }
        /// <summary>
        /// convert uint list to string
        /// </summary>
        /// <param name="nameArray">PAN0~PAN15 tag address list</param>
        /// <returns>return the converted string</returns>
        private string GetUintToString(ushort[] nameArray)
        {
            List<byte> data = new List<byte>();

            foreach (ushort number in nameArray)
            {
                byte[] lsb_msb = BitConverter.GetBytes((short)number);
                // MSB
                if (lsb_msb[1] != 0x0)
                {
                    data.Add(lsb_msb[1]);
                }
                // LSB
                if (lsb_msb[0] != 0x0)
                {
                    data.Add(lsb_msb[0]);
                }
            }

            return ASCIIEncoding.ASCII.GetString(data.ToArray());
        }
    }
}
