/*
 * Turns consistency checking of a GpHandler's Ps3Interpreter off and on, together with range
 * checking on each parameter whose Value attribute has a range. Disabling turns the interpreter's
 * consistency off if it is on, and clears those range checks. Enabling turns the interpreter back
 * on, then refreshes parameter values, visibility and range checking through the GpHandler's
 * sub-handlers. Both calls skip their work while the GpHandler reports project loading, and inside
 * the shared lock they also skip it while model loading is in progress. isGpConsistencyEnable
 * caches the resulting state for callers.
 */
using System;
using System.Collections.Generic;
using AtsOptimumParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumParameterManager
{
    public class GpConsistencyHandler
    {
        #region Variable Declaration

        /// <summary>
        /// Required: the constructor throws NullReferenceException for null.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Written by both toggle methods and by the public setter; EnableConsistency returns it
        /// directly.
        /// </summary>
        private bool isGpConsistencyEnable;
        /// <summary>
        /// Serializes the two toggles, so a disable and an enable on one instance do not
        /// interleave.
        /// </summary>
        private readonly object accessLock = new object();
        #endregion

        #region Constroctor

        public GpConsistencyHandler(GpHandler gpHandler)
		{
			gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
		}

		#endregion

        #region Property

        public bool IsGpConsistencyEnable
        {
            get
            {
                return isGpConsistencyEnable;
            }
            set
            {
                isGpConsistencyEnable = value;
            }
        }

        #endregion

        #region Method

        public bool DisableConsistency()
        {
            // The result starts as true. For example, with the interpreter already disabled and no
            // exception, true is returned and isGpConsistencyEnable becomes false, since !true is
            // false and ConsistencyDisabled == false is false.
            bool disableConsistency = true;
            try
            {
                // During project loading, or model loading inside the lock, nothing is changed,
                // yet the call still returns true; isGpConsistencyEnable keeps the interpreter's state.
                if (!gpHandlerObj.IsProjectLoadingInProgress)
                {
                    lock (accessLock)
                    {
                        if (!gpHandlerObj.IsModelLoadingInProgress)
                        {
                            if (!gpHandlerObj.Ps3Interpreter.ConsistencyDisabled)
                            {
                                // The &= keeps the result true only if the interpreter reports
                                // success. When the interpreter is already disabled, the call is
                                // skipped and the result stays true.
                                disableConsistency &= gpHandlerObj.Ps3Interpreter.DisableConsistency();
                            }
                            foreach (KeyValuePair<string, IParameter> parameterObj in gpHandlerObj.DicoParamByMnemo)
                            {
                                var value = parameterObj.Value.GetAttribute("Value");
                                var numericAttribute = value as AbstractMixedAttribute;
                                // Only Value attributes with a range are touched. A mixed numeric
                                // attribute also has its own range-check flag cleared.
                                if (value?.Range != null)
                                {
                                    value.Range.CheckRangeEnabled = false;
                                    if (numericAttribute != null)
                                        numericAttribute.NumericAttributeCheckRangeChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                disableConsistency = false;
            }
            // An exception gives false, so the flag then says consistency is still on, as it does
            // when loading left the interpreter on.
            isGpConsistencyEnable = !disableConsistency || gpHandlerObj.Ps3Interpreter?.ConsistencyDisabled == false;
            return disableConsistency;
        }

        public bool EnableConsistency()
        {
            try
            {
                if (!gpHandlerObj.IsProjectLoadingInProgress)
                {
                    lock (accessLock)
                    {
                        // All three conditions must hold. Because && stops early, the
                        // interpreter's EnableConsistency is invoked only when no model is loading
                        // and consistency is currently disabled.
                        if (!gpHandlerObj.IsModelLoadingInProgress && gpHandlerObj.Ps3Interpreter.ConsistencyDisabled
                       && gpHandlerObj.Ps3Interpreter.EnableConsistency())
                        {
                            isGpConsistencyEnable = true;
                            // The mnemonics and the visibility keys are copied into new lists, so
                            // the updates work on snapshots.
                            List<string> parameterMnemoList = new List<string>(gpHandlerObj.Ps3Interpreter.GetParametersMnemo());

                           
                            // Values are refreshed first, then visibility, and then range checking
                            // is turned back on; this handler is passed as the caller.
                            gpHandlerObj.ParamHandler.UpdateParameters(this, parameterMnemoList);
                            List<string> parameterParamHmiIdList = new List<string>(gpHandlerObj.ParamVisibilityHandler.ParameterByParamHmiId.Keys);
                            gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(this, parameterParamHmiIdList);
                            gpHandlerObj.ParamRangeHandler.UpdateRangeCheckedAttribute(true);
                        }
                    }
                }
            }
            catch (Exception)
            {
                isGpConsistencyEnable = false;
            }
            // This is the cached flag, not the outcome of this call, so a skipped call returns
            // whatever the previous state was; an exception gives false.
            return isGpConsistencyEnable;
        }

        #endregion
    }
}
