/*
 * Stores EtherNet/IP requested packet intervals, given in microseconds, as the Input_RPI and
 * Output_RPI values of the IOScanningConfiguration in the DeviceParameters model. BeforeExecute
 * runs Initialize, which allows execution only when that configuration exists. DoExecute looks up
 * the model and configuration again, converts both intervals to milliseconds and writes them as
 * strings. It returns "true" or "false" as text in a one-element array.
 */
namespace ATS48PlusServicesCommon
{
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Parameters;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Model;
    using System;

    /// <summary>
    /// <para>Title: SetEtherNetIPChannelsData.cs</para>
    /// <para>Description : This service handle the scenario to set the EIP channels data.</para>
    /// </summary>
    public class SetEtherNetIPChannelsData : SynchronousService
    {
        #region Fields
        private const string ServiceId = "SetEtherNetIPChannelsData";
        private readonly DeviceBrick deviceBrick;
        /// <summary>
        /// Set only by Initialize and never reset to false.
        /// </summary>
        private bool initialized = false;
        private IConfiguration ioScanningConfiguration;
        #endregion

        #region ctor

        /// <summary>
        /// Creates an instance of SetEtherNetIPChannelsData. 
        /// </summary>
        /// <param name="serviceOwner">The service owner</param>
        public SetEtherNetIPChannelsData(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// To initialize the relevant parameters model element  depending upon the service to run
        /// </summary>
        /// <returns>boolen</returns>
        public override bool BeforeExecute()
        {
            Initialize();
            return initialized && base.BeforeExecute();
        }

        /// <summary>
        /// Extracts the given input and output RPI parameters from the previously stored ESDdata then sets it in the parameter model
        /// </summary>
        /// <param name="arguments">Takes extracted input and output RPI parameters as arguments.</param>
        /// <returns>Retruns "true" if parameters set successfully</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is text rather than a bool; it stays "false" when no argument is given or
            // when neither parameter can be written.
            object[] result = new object[1] { "false" };            
            if (arguments != null && arguments.Length > 0)
            {
                // Need to convert the time from microseconds to milliseconds
                int inputRPI = 0;
                int outputRPI = 0;
                // Expects arguments[0] to be a string array of exactly two entries, with the input
                // interval first; any other shape leaves both values at zero, and those zeros are
                // still written.
                string[] rpiData = arguments[0] as string[];
                
                if (rpiData != null && rpiData.Length == 2)
                {
                    // Integer division truncates, so "2500" becomes 2 and any value under 1000
                    // becomes 0; a non-numeric entry makes Convert.ToInt32 throw a
                    // FormatException, which is not caught here.
                    inputRPI = Convert.ToInt32(rpiData[0]) / 1000;
                    outputRPI = Convert.ToInt32(rpiData[1]) / 1000;
                }

                // The model and configuration are looked up again here instead of being taken from
                // Initialize, and the field is overwritten.
                IModel model = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (model != null)
                {
                    ioScanningConfiguration = model.GetConfiguration("IOScanningConfiguration");
                    if (ioScanningConfiguration != null)
                    {
                        IParameter ioconnectionParameter = ioScanningConfiguration.GetParameter("Input_RPI");
                        if (ioconnectionParameter != null)
                        {
                            IExtendedAttribute valueAttribute = ioconnectionParameter.GetAttribute("Value");
                            
                            if (valueAttribute != null)
                            {
                                valueAttribute.ChangeFrom(this, inputRPI.ToString(), true);
                                // A write to either parameter is enough to return "true"; the
                                // return value of ChangeFrom is not consulted.
                                result[0] = "true";
                            }
                        }

                        ioconnectionParameter = ioScanningConfiguration.GetParameter("Output_RPI");
                        if (ioconnectionParameter != null)
                        {
                            IExtendedAttribute valueAttribute = ioconnectionParameter.GetAttribute("Value");
                            
                            if (valueAttribute != null)
                            {
                                valueAttribute.ChangeFrom(this, outputRPI.ToString(), true);
                                result[0] = "true";
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only checks that the configuration exists; DoExecute fetches it again before writing.
        /// </summary>
        private void Initialize()
        {
            if (deviceBrick != null && deviceBrick.ParametersManager != null)
            {
                IModel parametersModel = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                if (parametersModel != null)
                {
                    ioScanningConfiguration = parametersModel.GetConfiguration("IOScanningConfiguration");
                    if (ioScanningConfiguration != null)
                    {
                         initialized = true;
                    }
                }
            }
        }

        #endregion
    }
}
