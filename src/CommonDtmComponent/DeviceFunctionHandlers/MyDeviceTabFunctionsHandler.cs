using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;

// ReSharper disable CheckNamespace

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    /// This handler manages  the visibility of the functions declared on the {MyDevice} tab
    /// as function of the application states: DtmSynchronized and AllowModification
    /// </summary>
    public class MyDeviceTabFunctionsHandler : BaseDeviceFunctionsHandler
    {
        private IAttribute _deviceVisualizationStateAtb;

        /// <summary>
        /// The DataVisualization Description Tab Functions constructor.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public MyDeviceTabFunctionsHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // This attribute is looked up once here; if the lookup returns null, later
            // synchronization changes skip it.
            _deviceVisualizationStateAtb = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled");
            SetFunctionList(new System.Collections.Generic.List<string> { "EditTopologyDialog" });
        }

        /// <summary>
        /// Update the display of the functions as function of the synchronization mode.
        /// </summary>
        /// <param name="isOnline"><b>true</b> if device is connected and synchronization mode is ON else <b>false</b>.</param>
        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                base.UpdateFunctionsOnSynchronization(isOnline);
                // The data-visualization enabled state is set to the online flag before the menu
                // is updated, so it is true exactly when topology editing is disabled.
                _deviceVisualizationStateAtb?.ChangeFrom(this, isOnline, true);
                if (isOnline)
                {
                    DisableFunctions();
                }
                else
                {   
                     // Offline enables topology editing only when modification is allowed.
                     if (AllowModificationAttribute == null || AllowModificationAttribute.AsBoolean())
                     {
                         EnableFunctions();
                     }
                     else
                     {
                         DisableFunctions();
                     }
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("Topology topologyFunction.UpdateFunctionsOnSynchronization exception error");
            }
        }
        
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                if (isAllowModification)
                {
                    // The test is for the exact value "NO", so a null attribute or any other value
                    // disables the functions.
                    if (SynchronizationAttribute?.AsString() == "NO")
                    {
                        EnableFunctions();
                    }
                    else
                    {
                        DisableFunctions();
                    }
                }
                else
                {
                    DisableFunctions();
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("Topology topologyFunction.UpdateFunctionsOnAllowModification exception error");
            }
        }
    }
}
