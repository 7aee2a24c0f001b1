using AtsBasicParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes.Mixed;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace AtsBasicParameterManager
{
    /// <summary>
    /// Handles consistency checking related operations.
    /// </summary>

    public class GpConsistencyHandler
    {
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Tracks whether consistency is on. It is changed by DisableConsistency, EnableConsistency
        /// and the public setter.
        /// </summary>
        private bool isGpConsistencyEnable;

        /// <summary>
        /// Serializes disable and enable. The project-loading flag is checked before the lock is
        /// taken and is not re-checked inside it.
        /// </summary>
        readonly Object accessLock = new Object();

        /// <summary>
        /// Initializes consistency handler.
        /// </summary>
        /// <param name="gpHandler">GpHandler object</param>
        public GpConsistencyHandler(GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// This method is used to disable the Gp parser consistency checking
        /// </summary>
        /// <returns>true on success and false on failure</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "TBD")]
        public bool DisableConsistency()
        {
            bool result = true;
            try
            {
                // While project or model loading is in progress the call changes nothing and
                // returns true. The flag below then keeps telling the interpreter's state.
                if (!gpHandlerObj.IsProjectLoadingInProgress)
                {
                    lock (accessLock)
                    {
                        if (!gpHandlerObj.IsModelLoadingInProgress)
                        {
                            if (!gpHandlerObj.Ps3Interpreter.ConsistencyDisabled)
                            {
                                // Disables the interpreter only when it is not already disabled,
                                // so repeated calls leave result true.
                                result = result && gpHandlerObj.Ps3Interpreter.DisableConsistency();
                            }

                            // Range checks on every parameter's "Value" attribute are turned off,
                            // even when the interpreter was already disabled.
                            foreach (var value in gpHandlerObj.DicoParamByMnemo.Values)
                            {
                                var attribute = value.GetAttribute("Value");
                                if (attribute?.Range != null)
                                {
                                    attribute.Range.CheckRangeEnabled = false;
                                    AbstractMixedAttribute mixedAttribute = attribute as AbstractMixedAttribute;
                                    if (mixedAttribute != null)
                                    {
                                        mixedAttribute.NumericAttributeCheckRangeChecked = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            // If the interpreter disable fails or throws, result is false and the flag is set to
            // true, meaning consistency is still on; so it is when loading left the interpreter on.
            isGpConsistencyEnable = !result || gpHandlerObj.Ps3Interpreter?.ConsistencyDisabled == false;
            return result;
        }

        /// <summary>
        /// This method is used to enable the Gp parser consistency checking
        /// </summary>
        /// <returns>true on success and false on failure</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "CA1031")]
        public bool EnableConsistency()
        {
            try
            {
                if (!gpHandlerObj.IsProjectLoadingInProgress)
                {
                    lock (accessLock)
                    {
                        if (!gpHandlerObj.IsModelLoadingInProgress)
                        {
                            // An interpreter that is already enabled is left alone and the current
                            // flag is returned, even if that flag is stale.
                            if (gpHandlerObj.Ps3Interpreter.ConsistencyDisabled)
                            {
                                if (gpHandlerObj.Ps3Interpreter.EnableConsistency())
                                {
                                    // A copy of the mnemonic list is taken before the updates
                                    // start.
                                    var parametersId = new System.Collections.Generic.List<string>(gpHandlerObj.Ps3Interpreter.GetParametersMnemo());

                                    // The flag is set before the parameter updates run. If an
                                    // update throws afterwards, the catch sets it back to false.
                                    isGpConsistencyEnable = true;
                                    // Parameters are refreshed first, then visibility is updated,
                                    // then range checks are turned back on. This restores what
                                    // DisableConsistency turned off.
                                    gpHandlerObj.ParamHandler.UpdateParameters(this, parametersId);

                                    var parameterHmiIds = new System.Collections.Generic.List<string>(gpHandlerObj.ParamVisibilityHandler.ParameterByParamHmiId.Keys);

                                    gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(this, parameterHmiIds);

                                    gpHandlerObj.ParamRangeHandler.UpdateRangeCheckedAttribute(true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                isGpConsistencyEnable = false;
            }

            // Returns the flag rather than the outcome of this call. When loading is in progress
            // the value comes from earlier calls; an exception gives false.
            return isGpConsistencyEnable;
        }

        /// <summary>
        /// Flag which tells whether consistency is enabled or not.
        /// </summary>
        public bool IsGpConsistencyEnable
        {
            get { return isGpConsistencyEnable; }
            // The public setter can make this flag disagree with the interpreter's real state.
            set { isGpConsistencyEnable = value; }
        }
    }
}
