/*
 * Enables the EditTopologyDialog function only while the device is offline and modification is
 * allowed. On each synchronization change, it also copies the online state into the
 * DataVisualization enabled attribute.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// Function handler for MY device function
    /// </summary>
    public class MyDeviceFunctionHandler : DeviceFunctionsHandler
    {
        #region private fields

        private IAttribute _deviceVisualizationStateAtb;

        #endregion private fields

        #region constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pmBrick"></param>
        public MyDeviceFunctionHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
        }

        #endregion constructor

        #region Override methods

        /// <summary>
        /// Intializes the mydevice function.
        /// </summary>
        public override void InitializeHandler()
        {
          try
            {
                base.InitializeHandler();
                // This is the only function the handler manages; the EnableFunctions(null) and
                // DisableFunctions(null) calls below name no function themselves.
                ListOfFunctions = new[] {"EditTopologyDialog"};
                _deviceVisualizationStateAtb = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to update functions on  allow modification value change.
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                if (isAllowModification)
                {
                    // Only the exact text NO counts as offline here. A null attribute or any other
                    // value disables the function; for example, allowed with YES ends disabled.
                    if (SynchronizationAttribute?.AsString() == "NO")
                    {
                        EnableFunctions(null);
                    }
                    else
                    {
                        DisableFunctions(null);
                    }
                }
                else
                {
                    DisableFunctions(null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to update functions on synchronization attribute value change.
        /// </summary>
        /// <param name="isOnline"></param>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                base.UpdateFunctionsOnSynchronization(isOnline);
                // Runs after the base update and before the function is switched, so the
                // DataVisualization enabled attribute always follows isOnline.
                _deviceVisualizationStateAtb?.ChangeFrom(this, isOnline, true);

               // Topology editing is available only offline and when modification is
               // allowed.
               if (isOnline || AllowModificationAttribute?.AsBoolean() == false)
                {
                    DisableFunctions(null);
                }
                else
                {
                    // Also reached when AllowModificationAttribute is null, because null == false
                    // is false. Offline with no such attribute therefore enables the function.
                    EnableFunctions(null);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Override methods
    }
}
