#region Using Directives

using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes.Mixed;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;
using CommonParametersManager;

#endregion

namespace Ats48PlusParameterManager
{
    /// <summary>
    /// Switches consistency checking off and back on for the Ps3 interpreter and the parameter
    /// range checks. Both switches do nothing while a project or model is loading.
    /// </summary>
    public class GpConsistencyHandler
    {

        #region Members

        /// <summary>
        /// Wrapper for related GpHandler object
        /// </summary>
        private readonly Ats48PlusParameterManager.OperationHandlers.GpHandler gpHandlerObj;

        /// <summary>
        /// Boolean value indicating whether GP consistency is currently enabled (true) or not (false).
        /// </summary>
        private bool isGpConsistencyEnable;

        /// <summary> The access lock. </summary>
        private readonly System.Object accessLock = new System.Object();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of GpConsistencyHandler object.
        /// </summary>
        /// <param name="gpHandler">Owned GpHandler object.</param>
        public GpConsistencyHandler(Ats48PlusParameterManager.OperationHandlers.GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new System.NullReferenceException("GpHandler object can not be null.");
        }

        #endregion

        #region Methods

        #region Public methods

        /// <summary>
        /// Disable Ps3 Interpreter Consistency mode.
        /// This function must be called before any ValueRelatedManager methods otherwise Ps3 framework will not allow changing parameters.
        /// </summary>
        /// <returns>bool True if consistency is disable ,false otherwise.</returns>
        public bool DisableConsistency()
        {
            bool returnValue = true;
            // While a project is loading, this reports success without touching the interpreter or
            // the cached flag.
            if (gpHandlerObj.IsProjectLoadingInProgress) {
                return returnValue;
            }
            try
            {
                //Lock the access
                lock (accessLock)
                {
                    // This early return skips the isGpConsistencyEnable update below.
                    if(gpHandlerObj.IsModelLoadingInProgress){
                        return true;
                    }
                    //Disable Ps3 Interpreter Consistency
                    if (!gpHandlerObj.Ps3Interpreter.ConsistencyDisabled)
                    {
                        // If the interpreter is already disabled, returnValue stays true.
                        returnValue &= gpHandlerObj.Ps3Interpreter.DisableConsistency();
                    }

                    //Consider the consitency to check the range of a parameter,
                    //so, gets all mnemos of the parameters from DicoParamByMnemo dictionary to disable the consistency. 
                    foreach (KeyValuePair<string, IParameter> paramByMnemoKeyValue in gpHandlerObj.DicoParamByMnemo)
                    {
                        // Range checks are turned off one parameter at a time so that out-of-range
                        // values can be written while consistency is off.
                        var valueAttribute = paramByMnemoKeyValue.Value.GetAttribute("Value");
                        if (valueAttribute?.Range != null)
                        {
                            valueAttribute.Range.CheckRangeEnabled = false;
                            AbstractMixedAttribute unitAttribute = valueAttribute as AbstractMixedAttribute;
                            if (unitAttribute!=null)
                            {
                                unitAttribute.NumericAttributeCheckRangeChecked = false;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                returnValue = false;
            }
            // A false return means the disable failed or threw, and consistency is treated as
            // still enabled.
            isGpConsistencyEnable = !returnValue;
            return returnValue;
        }

        /// <summary>
        /// Enable Ps3 Interpreter Consistency mode
        /// This function must be to active Ps3 framework consistency mechanisms.
        /// </summary>
        /// <returns>bool True if GP consitency is enabled ,false otherwise.</returns>
        public bool EnableConsistency()
        {
            bool returnValue;

            try
            {
                // While a project is loading, only the cached flag is returned and no state
                // changes.
                if (gpHandlerObj.IsProjectLoadingInProgress)
                {
                    returnValue = isGpConsistencyEnable;
                    return returnValue;
                }
                //Lock the access
                lock (accessLock)
                {
                    if (gpHandlerObj.IsModelLoadingInProgress) {
                        return true;
                    }
                    //Enable the Ps3 Interpreter Consistency mechanism
                    if (gpHandlerObj.Ps3Interpreter.ConsistencyDisabled && gpHandlerObj.Ps3Interpreter.EnableConsistency())
                    {
                        // The mnemo list is copied before UpdateParameters, so that method cannot
                        // change the collection being iterated.
                        List<string> mnemos = new List<string>(gpHandlerObj.Ps3Interpreter.GetParametersMnemo());
                        //Enable the GP Consistency flag
                        isGpConsistencyEnable = true;
                        //Update the parameters status, those will be modified by Ps3 Interpreter when call EnableConsistency
                        gpHandlerObj.ParamHandler.UpdateParameters(this, mnemos);


                        //Update the GSE States for persisted groups here.
                        List<string> groupIds = new List<string>(gpHandlerObj.ParamVisibilityHandler.ParameterByParamHmiId.Keys);

                        //Update the parameters visibility status, those will be modified by Ps3 Interpreter when call StartMenus (with SetNullLevelGSE true)
                        gpHandlerObj.ParamVisibilityHandler.UpdateParametersVisibility(this, groupIds);

                        //Update the range checked attribute status for all those monitoring groups.
                        gpHandlerObj.ParamRangeHandler.UpdateRangeCheckedAttribute(true);
                    }
                }
            }
            catch (Exception)
            {
                isGpConsistencyEnable = false;
            }
            // If the interpreter was already enabled, or the enable call failed, this returns the
            // unchanged cached flag; an exception gives false.
            return isGpConsistencyEnable;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets gp consistency enable status
        /// </summary>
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
        #endregion
    }
}
