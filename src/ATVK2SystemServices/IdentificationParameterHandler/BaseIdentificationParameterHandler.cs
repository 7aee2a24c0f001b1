/*
 * Base for handlers that write drive identification data into one topology parameter and read
 * replies from the drive. InitializeIdentificationParameters picks that parameter from the TEMP or
 * CURRENT path a subclass supplies. It must run before GetAttribute or UpdateParameter, which do
 * nothing useful while the parameter is null. GetAttribute looks in the parameter first and falls
 * back to the drive's RAM parameter model, while UpdateParameter writes only to the parameter.
 * ExecuteCommunicationService wraps the protocols manager and unpacks a reply of status and
 * results.
 */
using System;
using ATVK2SystemServices.ServiceHelper;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATVK2SystemServices.IdentificationParameterHandler
{
    /// <summary>
    /// This class provides the Read Communication protocol mechanism for Identification Parameters.
    /// </summary>
    public abstract class BaseIdentificationParameterHandler
    {
        private readonly IProtocolsManagerPort protocolsManager;
        private readonly IDeviceBrick deviceBrickInstance;
        /// <summary>
        /// The TEMP or CURRENT identification parameter chosen by
        /// InitializeIdentificationParameters; it is null until then, or when the path does not
        /// resolve to an IParameter.
        /// </summary>
        protected IParameter identificationParamter;
        /// <summary>
        /// Positions of the success flag and the result array in a protocols manager reply, as
        /// ExecuteCommunicationService reads them.
        /// </summary>
        public const ushort StatusIndex = 0;
        public const ushort ResultIndex = 1;
        protected abstract string TempIdentificationParameterPath { get; }
        protected abstract string CurrentIdentificationParameterPath { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceBrick"></param>
        public BaseIdentificationParameterHandler(IDeviceBrick deviceBrick)
        {
            deviceBrickInstance = deviceBrick;
            // Captured once; a null device brick leaves it null, and ExecuteCommunicationService
            // then returns null.
            protocolsManager = deviceBrickInstance?.ProtocolsManager;
        }

        /// <summary>
        /// Initializes Input Parameter Model paths with respective to the type of topology (TEMP/CURRENT).
        /// </summary>
        /// <param name="parameterManager"></param>
        /// <param name="topologyEnum"></param>
        public void InitializeIdentificationParameters(ParametersManager.Architecture.IParametersManagerPort parameterManager, CommonUtilities.TopologyModelEnum topologyEnum)
        {
            try
            {
                // Any other enum value leaves the previously selected parameter in place.
                if (topologyEnum == CommonUtilities.TopologyModelEnum.TEMP)
                {
                    identificationParamter = parameterManager?.GetElement(TempIdentificationParameterPath) as IParameter;
                }
                else if (topologyEnum == CommonUtilities.TopologyModelEnum.CURRENT)
                {
                    identificationParamter = parameterManager?.GetElement(CurrentIdentificationParameterPath) as IParameter;
                }
            }
            catch (Exception) 
            {
                //no-exception
            }
        }

        /// <summary>
        /// This function used to retrieve attribute from both input as well as current parameter model.
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        public IAttribute GetAttribute(string attributeName)
        {
            IAttribute attribute = null;
            try
            {
                // With no identification parameter the fallback is not tried either, so the result
                // is null.
                if (identificationParamter != null)
                {
                    IAttribute foundAttribute = identificationParamter.GetAttribute(attributeName) ;
                    if(foundAttribute is null)
                    {
                        // The fallback treats attributeName as a parameter name in the RAM
                        // configuration and returns that parameter's Value attribute.
                        foundAttribute = GetValueAttributeFromParameterModel(attributeName);
                    }
                    if(foundAttribute !=null)
                    {
                        attribute = foundAttribute;
                    }
                }
            }
            catch (Exception)
            {
                //no-exception
            }
            return attribute;
        }

        /// <summary>
        /// Returns Attribute from the Parameter Model of the specified parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public IAttribute GetValueAttributeFromParameterModel(string parameterName)
        {
            IAttribute attribute = null;
            const string deviceModulePath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
            const string ramConfigModel = "RAM";
            try
            {
                if (deviceBrickInstance?.Kernel?.ElementsProvider != null)
                {
                    var deviceParameterModelPath = deviceBrickInstance.Kernel.DomainId + deviceModulePath;
                    // The lookup continues only when the element provider reports the model
                    // present; any missing link in the chain below yields null.
                    if (deviceBrickInstance.Kernel.ElementsProvider.ContainsElement(deviceParameterModelPath))
                    {
                        var parameter = deviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(deviceParameterModelPath)
                        ?.GetModel("DeviceParameters")?.GetConfiguration(ramConfigModel)?.GetParameter(parameterName)?.GetAttribute("Value");
                        attribute = parameter;
                    }
                }
            }
            catch (Exception)
            {
                //no-exception
            }
            return attribute;
        }


        /// <summary>
        /// Updates the specified attribute value of the Identification Parameter if Identification Parameter is not null.
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="value"></param>
        public void UpdateParameter(string attributeName, object value)
        {
            if (identificationParamter != null)
            {
                var attribute = identificationParamter.GetAttribute(attributeName);
                // ChangeFrom receives this handler as the source; an unknown attribute name is
                // ignored without error.
                attribute?.ChangeFrom(this, value, true);
            }
        }


        /// <summary>
        /// Mechanism to call read commands.
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="objectIds"></param>
        /// <returns></returns>
        protected ReadObjectResult[] ExecuteCommunicationService(string serviceId, object[] objectIds)
        {
            ReadObjectResult[] readResult = null;
            object[] result = protocolsManager?.ExecuteCommunicationService(serviceId, objectIds);
            // The reply must have at least two elements with a true bool first. A false status, a
            // short reply or a second element of another type all yield null, which the subclass
            // reads treat as a failed read.
            if (result != null && result.Length >= 2 && result[0] is bool status && status)
            {
                if (result[1] is ReadObjectResult[] replyObjectsResult)
                {
                    readResult = replyObjectsResult;
                }
            }
            return readResult;
        }
    }
}
