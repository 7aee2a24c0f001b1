/*
 * Polls four parameters from the device's "RAM" configuration every two seconds while a trace is
 * running, and sends their values to the HMI as an "UpdateTrace" event. InitializePresenter looks
 * up the parameters and their "mbAddress" attributes and creates the timer disabled. A
 * "StartOrStopTrace" action request switches the timer on or off. Each tick reads the stored
 * addresses in one communication call and converts every raw value through the parameters manager
 * service. The parameter list and the address array are filled in the same order and matched by
 * position on every tick.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using CommonDtmPresenter.Diag;
using K2DtmModel;
using K2DtmModel.DisplayTab;
using KernelInterfaces.Techno;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using DriveTransportServices.DriveTransportTypes;

using Timer = System.Timers.Timer;
#endregion

namespace ATVK2SketchViewBusiness.DisplayTab
{
    public class BoosterControlDisplayBusinessPresenter : DiagCommonPresenter
    {
        #region Private Fields
        /// <summary>
        /// Filled in the order RPC, RPF, MPSN, MPAN. GetParameterValuesFromDevice matches it by
        /// index to the read results, so this order must stay the same as parameterAddresses and
        /// the keys written in OnTimer_Elapsed.
        /// </summary>
        private readonly List<IParameter> traceParameter = new List<IParameter>(4);

        private Timer timer;
        /// <summary>
        /// Passed as-is to "ReadParamsNonCons". It stays null when DeviceModel is null, and holds
        /// four null entries when the "RAM" configuration is missing.
        /// </summary>
        private object[] parameterAddresses;

        private const string Rpc = "RPC";
        private const string Rpf = "RPF";
        private const string Mpan = "MPAN";
        private const string Mpsn = "MPSN";
        #endregion

        #region Override Methods
        /// <summary>
        /// Initialize the Presenter
        /// </summary>
        /// <param name="id">The Panel id which will be processed by the presenter.</param>
        /// <returns>the result succeeded/failed</returns>
        public override bool InitializePresenter(string id)
        {
            bool returnStatus = false;
            // Any exception is swallowed. If it happens after the base call, the base result is
            // still returned.
            try
            {
                returnStatus = base.InitializePresenter(id);

                GerParameterAddressesForTracing();

                // The interval is 2000 ms. The timer starts disabled, so nothing is read until a
                // StartOrStopTrace request with true enables it.
                timer = new Timer(2000) { Enabled = false };
                timer.Elapsed += OnTimer_Elapsed;
            }
            catch (Exception e)
            {
            }

            return returnStatus;
        }


        /// <summary>
        /// Releases the Presenter 
        /// </summary>
        /// <returns>the result succeeded/failed</returns>
        public override bool ReleasePresenter()
        {
            bool returnStatus = false;
            try
            {
                returnStatus = base.ReleasePresenter();

                // After the reference is cleared, StartOrStopTrace does nothing, so tracing cannot
                // restart until the presenter is initialized again.
                if (timer != null)
                {
                    timer.Enabled = false;
                }
                timer = null;
            }
            catch (Exception e)
            {
            }
            return returnStatus;
        }

        /// <summary>
        /// Overrides behavior to handle specific requests
        /// </summary>
        /// <param name="request">The coming request</param>
        /// <returns>The output response</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response;
            try
            {
                var actionToApply = request as PerformActionRqst;
                // Arguments must be a boolean. Any other value makes the cast throw, and the
                // request is then answered with Success = false.
                if (actionToApply != null && "StartOrStopTrace".Equals(actionToApply.ActionId))
                {
                    StartOrStopTrace((bool) actionToApply.Arguments);
                    response = new PerformActionRspExt(panelId) { Success = true };
                }
                else
                {
                    response = base.TreatCurrentRequest(request);
                }
            }
            catch (Exception e)
            {
                response = new PerformActionRspExt(panelId) { Success = false };
            }
            return response;
        }
        #endregion

        #region private methods
        private void GerParameterAddressesForTracing()
        {
            if (DeviceModel != null)
            {
                // The array is allocated before the configuration check, so it exists even when no
                // parameters are found.
                parameterAddresses = new object[4];

                IConfiguration config = DeviceModel.GetConfiguration("RAM");
                if (config != null)
                {
                    traceParameter.Add(config.GetParameter(Rpc));
                    traceParameter.Add(config.GetParameter(Rpf));
                    traceParameter.Add(config.GetParameter(Mpsn));
                    traceParameter.Add(config.GetParameter(Mpan));

                    parameterAddresses[0] = traceParameter[0].GetAttribute("mbAddress").AsObject();
                    parameterAddresses[1] = traceParameter[1].GetAttribute("mbAddress").AsObject();
                    parameterAddresses[2] = traceParameter[2].GetAttribute("mbAddress").AsObject();
                    parameterAddresses[3] = traceParameter[3].GetAttribute("mbAddress").AsObject();
                }
            }
        }

        private void StartOrStopTrace(bool start)
        {
            if (timer != null)
            {
                timer.Enabled = start;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread because no SynchronizingObject
        /// is set.
        /// </summary>
        private void OnTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var paramValues = GetParameterValuesFromDevice();
            // A tick that fails to read (timeout, failed service, wrong result count) is skipped
            // without notifying the HMI.
            if (paramValues != null && paramValues.Length == 4)
            {
                // X holds the sample time, and Y holds one value for each parameter name, in the
                // same positions as the read.
                var tData = new NvsdTraceData { Y = new Dictionary<string, double>(4) };
                tData.X = DateTime.Now;
                tData.Y[Rpc] = paramValues[0];
                tData.Y[Rpf] = paramValues[1];
                tData.Y[Mpsn] = paramValues[2];
                tData.Y[Mpan] = paramValues[3];

                var info = new EventInfo(panelId) { InfoId = "UpdateTrace", Value = tData };
                var eventToNotify = new[] { info };
                NotifyHMIEventOccured(eventToNotify);
            }
        }

        /// <summary>
        /// Returns four converted values, or null if the device cannot be read. Conversion failures
        /// for single parameters do not cause null.
        /// </summary>
        private double[] GetParameterValuesFromDevice()
        {
            double[] values = null;

            // Reading is skipped entirely while the protocols manager reports a timeout.
            if (DeviceBrick != null && DeviceBrick.ProtocolsManager != null && !DeviceBrick.ProtocolsManager.IsInTimeout())
            {
                object[] parameters = DeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", parameterAddresses);

                // The service's answer is expected as a pair: a success flag, then the
                // ReadParamResult array.
                if (parameters != null && parameters.Length == 2 && parameters[0] is bool && (bool)parameters[0])
                {
                    var readResults = (ReadParamResult[])parameters[1];

                    if (readResults != null && readResults.Length == 4)
                    {
                        // Entries that cannot be converted keep the default 0.0. For example, if
                        // only MPSN fails to parse, the tick still sends RPC, RPF and MPAN with
                        // real values and MPSN as 0.
                        values = new double[4];
                        for (int i = 0; i < readResults.Length; i++)
                        {
                            IParameter currentParameter = traceParameter[i];
                            if (currentParameter != null )
                            {
                                IExtendedAttribute value = currentParameter.GetAttribute("Value");

                                // The raw read value is passed as a string with the parameter's
                                // "Value" attribute, so the service can return it as a real-number
                                // string.
                                object[] paramValues = DeviceBrick.Kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", new object[]
                                {
                                    PMServicesType.ConvertAttributeToREALValues, value, readResults[i].value.ToString()
                                });

                                if (paramValues != null)
                                {
                                    string stringValue = paramValues[0] as string;
                                    double result;
                                    if (stringValue != null && Double.TryParse(stringValue, out result))
                                    {
                                        values[i] = result;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return values;
        }
        #endregion
    }
}
