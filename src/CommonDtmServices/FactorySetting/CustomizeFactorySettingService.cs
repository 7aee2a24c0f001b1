/*
 * Switches a device's CGTY parameter between the OEM value 10 and 0, first on the connected device
 * and then in the offline parameter model. DoExecute picks the mode from its argument and runs the
 * online sequence. Only when that sequence reports success does it update the offline attribute,
 * apply the matching factory-setting customization and ask the root device's parameter manager
 * service to update its signature flag. The online steps run only while the root device's
 * synchronized attribute reads "YES", and they block the calling thread with fixed sleeps and
 * polling.
 */
using System;
using System.Threading;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonDtmShared.FactorySettings;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.FactorySetting
{
    /// <summary>
    /// Class for Customize factory setting service.
    /// </summary>
    public class CustomizeFactorySettingService : SynchronousService
    {
        private const string CustomizeOemFactorySettingServiceId = "CustomizeOemFactorySettingService";
        private const string SynchronizedValueAttributeId = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string ParameterManagerServiceId = "ParametersManagerServices";
        private const string OnParameterChangedRoot = "<OnParameterChanged/>";
        private const ushort CgtyAddress = 8003;
        private const ushort ZallanexValue = 0;
        private const ushort OemValue = 10;
        private readonly IDeviceBrick m_DeviceBrick;
        private readonly IDeviceBrick m_SystemDeviceBrick;
        private readonly IAttribute m_IsSynchronizedAttribute;
        private readonly DriveFunctionsUtility m_Utility;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomizeFactorySettingService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Device brick</param>
        public CustomizeFactorySettingService(IDeviceBrick serviceOwner) : base(CustomizeOemFactorySettingServiceId,
            (IServiceOwner)serviceOwner)
        {
            m_DeviceBrick = serviceOwner;
            // Walks up to the topmost parent so that the synchronized state and the parameter
            // manager service come from the root device, even when the owner is a child brick.
            m_SystemDeviceBrick = GetRootDevice(m_DeviceBrick);
            // May be null, in which case IsOnline is always false and no online read or write
            // happens.
            m_IsSynchronizedAttribute = m_SystemDeviceBrick.ExtraDataParametersManager.GetAttribute(SynchronizedValueAttributeId);
            m_Utility = new DriveFunctionsUtility();
        }

        /// <summary>
        /// Method to update the parameter value based on given argument.
        /// </summary>
        /// <param name="arguments">Arguments to update the parameter value. In our case, the argument is bool value.
        /// If true: update parameter value as 10 (OEM)
        /// If false: update parameter value as 0 (Zallanex)
        /// </param>
        /// <returns>
        /// An object having online as 1 and 2 if the given parameter was successfully written online & offline respectively, else 0.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Only a bool true as the first argument selects OEM; anything else, including no
            // arguments, selects Zallanex.
            var isOemCustomisation = arguments!=null && arguments.Length!=0 && arguments[0] is bool resultValue && resultValue;
            // When the device is not synchronized or the first read fails, the online helpers
            // return true without writing, so the offline update below still runs; a failed online
            // write or confirmation skips every offline step.
            var result = new FactorySettingCustomizationServiceResult() { SuccessfulOnline = isOemCustomisation? ActiveOemModeOnline() : ActiveZallanexModeOnline() };
            if (result.SuccessfulOnline)
            {
                // False when the CGTY attribute is missing or ChangeFrom rejects the value.
                result.SuccessfulOffline = UpdateCgtyOffline(isOemCustomisation?OemValue: ZallanexValue, isOemCustomisation);
                if (m_SystemDeviceBrick != null && m_SystemDeviceBrick.SynchronousServiceExists(ParameterManagerServiceId))
                {
                    object[] serviceArguments = { PMServicesType.PMS_BRICK_SERVICE, "UpdateSignatureFlag", true };
                    m_SystemDeviceBrick.ExecuteSynchronousDeviceService(ParameterManagerServiceId, serviceArguments);
                }
            }
            return new object[] { result };
        }

        /// <summary>
        /// Writes 0, passing whether the current value was non-zero as the last flag, then blocks
        /// five seconds; it reports only the write result and does not read the value back.
        /// </summary>
        private bool ActiveZallanexModeOnline()
        {
            var resultValue = true;
            if (IsOnline() && m_Utility.ReadParameterOnline(CgtyAddress, m_DeviceBrick, out var cgtyValue))
            {
                var cgtyValueToBe = cgtyValue != 0;
                resultValue = m_Utility.WriteParamOnline(m_DeviceBrick as DeviceBrick, CgtyAddress, 0, cgtyValueToBe);
                Thread.Sleep(5000);
            }
            return resultValue;
        }

        private bool ActiveOemModeOnline()
        {
            var resultValue = true;
            if (IsOnline() && m_Utility.ReadParameterOnline(CgtyAddress, m_DeviceBrick, out var cgtyValue))
            {
                var cgtyValueToBe = cgtyValue != 0;
                resultValue = m_Utility.WriteParamOnline(m_DeviceBrick as DeviceBrick, CgtyAddress, 0, cgtyValueToBe);
                // The value 10 is written only after polling confirms the device reads 0; if the 0
                // step fails, the 10 write is skipped and false is returned.
                resultValue &= ReadCgtyFor(0);

                if (resultValue)
                {
                    resultValue = m_Utility.WriteParamOnline(m_DeviceBrick as DeviceBrick, CgtyAddress, 10, true);
                    resultValue &= ReadCgtyFor(10);
                }
            }
            return resultValue;
        }

        private bool UpdateCgtyOffline(ushort cgtyValue, bool isOemMode)
        {
            var result = false;
            var cgtyValueAttribute = m_DeviceBrick.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#CGTY|ATB#Value");
            // The value is changed offline first; the customization and the OnParameterChanged
            // notification follow only if ChangeFrom accepted it.
            if (cgtyValueAttribute != null && cgtyValueAttribute.ChangeFrom(this, cgtyValue) && m_DeviceBrick != null)
            {
                var parametersManagerPort = m_DeviceBrick.ParametersManager as IDtmParametersManagerPort;
                if (parametersManagerPort != null)
                {
                    if (isOemMode)
                    {
                        parametersManagerPort.CustomizeOemFactorySettings();
                    }
                    else
                    {
                        parametersManagerPort.CustomizeZallanexFactorySettings();
                    }
                }
                kernel?.ServicesManager.NotifyEvent("OnParameterChanged", OnParameterChangedRoot);
                result = true;
            }
            return result;
        }

        private IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            var rootDevice = deviceBrick;
            // Stops at a device with no parent or whose parent is itself, so a self-referencing
            // root does not loop; a null input returns null.
            while (rootDevice?.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
            {
                rootDevice = rootDevice.ParentDevice;
            }

            return rootDevice;
        }

        private bool IsOnline()
        {
            return m_IsSynchronizedAttribute != null && m_IsSynchronizedAttribute.AsString() == "YES";
        }

        /// <summary>
        /// Polls up to 20 times one second apart, about 20 seconds at most, returning true on the
        /// first read equal to the expected value and false on a protocol timeout, when the
        /// attempts run out, or on any exception.
        /// </summary>
        private bool ReadCgtyFor(ushort fcsSettingType)
        {
            var counter = 0;
            var result = false;
            try
            {
                while (counter < 20)
                {
                    if ((m_DeviceBrick as DeviceBrick)?.ProtocolManager.IsInTimeout() == true)
                    {
                        break;
                    }
                    if (m_Utility.ReadParameterOnline(CgtyAddress, m_DeviceBrick, out var readValue) && readValue == fcsSettingType)
                    {
                        result = true;
                        break;
                    }
                    Thread.Sleep(1000);
                    counter++;
                }
            }
            catch(Exception)
            {
            }
            return result;
        }
    }
}
