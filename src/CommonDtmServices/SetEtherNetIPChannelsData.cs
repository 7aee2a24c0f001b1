/*
 * Writes two intervals into the IO scanning configuration. DoExecute expects a two-element string
 * array as its first argument, divides each integer by 1000, and stores the first in Input_RPI and
 * the second in Output_RPI through ChangeFrom. The result is the string "true" when at least one
 * value was written, and "false" otherwise. BeforeExecute lets execution proceed only once
 * Initialize has found the configuration, and DoExecute then looks that configuration up again
 * itself.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;

namespace CommonDtmServices
{
    public class SetEtherNetIPChannelsData:SynchronousService
    {
        #region Fields

        private readonly DeviceBrick deviceBrick;
        private const string ServiceId = "SetEtherNetIPChannelsData";
        private bool initialized;
        private IConfiguration ioScanningConfiguration;

        #endregion
        #region Properties

        /// <summary>
        /// The configuration name can be overridden by derived services. Both Initialize and
        /// DoExecute look it up by this name.
        /// </summary>
        protected virtual string IOScanningConfiguration {
            get
            {
                return "IOScanningConfiguration";
            }
        }
        #endregion
        #region Constructors

        public SetEtherNetIPChannelsData(IServiceOwner serviceOwner): base(ServiceId,serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
        }

        #endregion

        #region Public Methods 

        public override bool BeforeExecute()
        {
            Initialize();
            return initialized && base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is text, not a bool. Exceptions from conversion or lookups are swallowed
            // and leave whatever text was set before them.
            object [] res = {"false"};
            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    int originalTargetValueOriginalTargetValue = 0;
                    int producedTargetValue = 0;
                    string[] dciValues = arguments[0] as string[];
                    // Integer division truncates; for example, "2500" becomes 2. Any other
                    // argument shape leaves both values at 0, and 0 is still written below. A
                    // non-numeric string makes Convert.ToInt32 throw before anything is written,
                    // so the result stays "false".
                    if (dciValues != null && dciValues.Length == 2)
                    {
                        originalTargetValueOriginalTargetValue = Convert.ToInt32(dciValues[0])/1000;
                        producedTargetValue = Convert.ToInt32(dciValues[1])/1000;
                    }

                   
                        // The configuration is fetched again here rather than taken from the one
                        // Initialize cached.
                        IModel parameterModel = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                        if (parameterModel != null)
                        {
                            ioScanningConfiguration = parameterModel.GetConfiguration(IOScanningConfiguration);
                        if (ioScanningConfiguration!=null)
                        {
                            IParameter interfaceId = ioScanningConfiguration.GetParameter("Input_RPI");
                            if (interfaceId != null)
                            {
                                IExtendedAttribute paramValAttribute = interfaceId.GetAttribute("Value") as IExtendedAttribute;
                                if (paramValAttribute != null)
                                {
                                    paramValAttribute.ChangeFrom(this, originalTargetValueOriginalTargetValue.ToString(),
                                        true);
                                    res[0] = "true";
                                }
                            }

                            // Output_RPI is written independently of Input_RPI, so "true" can mean
                            // that only one of the two was set.
                            interfaceId = ioScanningConfiguration.GetParameter("Output_RPI");
                            if (interfaceId != null)
                            {
                                IExtendedAttribute paramValAttribute = interfaceId.GetAttribute("Value") as IExtendedAttribute;
                                if (paramValAttribute != null)
                                {
                                    paramValAttribute.ChangeFrom(this, producedTargetValue.ToString(), true);
                                    res[0] = "true";
                                }
                            }
                            
                        }
                    }

                }
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Sets initialized once the configuration exists and never clears it.
        /// </summary>
        private void Initialize()
        {
            if(deviceBrick!=null && deviceBrick.ParametersManager!=null)
            {
                IModel deviceParameterModel = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if(deviceParameterModel !=null)
                {
                    ioScanningConfiguration = deviceParameterModel.GetConfiguration(IOScanningConfiguration);
                    if(ioScanningConfiguration!=null)
                    {
                        initialized = true;
                    }
                }
            }
        }
        #endregion
    }
}
