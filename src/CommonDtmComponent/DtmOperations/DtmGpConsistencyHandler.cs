namespace CommonDtmComponent.DtmOperations
{
    using System;
    using System.Collections.Generic;
    using CommonDtmInterfaces;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// class that manages GP Consistency for DTM
    /// </summary>
    public class DtmGpConsistencyHandler : IDtmGpConsistencyHandler
    {
        #region Fields
        /// <summary>
        /// flag to check GP consistency
        /// </summary>
        private bool _isGpConsistencyEnable;

        /// <summary>
        /// lock guarding GP consistency disable/enable
        /// </summary>
        private readonly object _accessLock = new object();

        /// <summary>
        /// Interface of Base manager
        /// </summary>
        private IBaseHandlerManager _baseHandlerManager;

        /// <summary>
        /// Interface of DTM parameter Brick
        /// </summary>
        private IDtmParameterManagerBrick _dtmParameterManagerBrick;
        #endregion

        /// <summary>
        /// Initializes a new instance of the DtmGpConsistencyHandler class.
        /// </summary>
        /// <param name="baseHandlerManager">The base handler manager.</param>
        public DtmGpConsistencyHandler(IBaseHandlerManager baseHandlerManager)
        {
            this._baseHandlerManager = baseHandlerManager;
        }

        #region Property Implementation

        /// <summary>
        /// Gets or sets a value indicating whether Consistency is enabled or not
        /// </summary>
        /// <value>
        ///   <c>true</c> if consistency enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsGpConsistencyEnable
        {
            get
            {
                return _isGpConsistencyEnable;
            }

            set
            {
                _isGpConsistencyEnable = value;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Disables the consistency.
        /// </summary>
        /// <returns>returns value true if consistence get disabled.</returns>
        public bool DisableConsistency()
        {
            bool returnValue = true;
            try
            {
                lock (_accessLock)
                {
                    // Nothing is switched while a project or model is still loading; in that case
                    // the interpreter is untouched and the method still reports success.
                    if (!this._dtmParameterManagerBrick.ProjectLoadingInProgress && !this._dtmParameterManagerBrick.ModelLoadingInProgress)
                    {
                        // The interpreter is asked only when consistency is still on, so calling
                        // this twice does not disable it again.
                        if (!this._baseHandlerManager.DtmInterpreter.ConsistencyDisabled)
                        {
                            returnValue &= this._baseHandlerManager.DtmInterpreter.DisableConsistency();
                        }

                        // Range checking is turned off on every call outside loading, even when
                        // the interpreter was already disabled.
                        this._baseHandlerManager.DtmParameterRangeHandler.UpdateRangeCheckedAttribute(false);
                    }
                }
            }
            catch (Exception)
            {
                returnValue = false;
            }

            // An exception inside the lock gives false and the flag stays true; so it does when
            // loading left the interpreter on.
            this._isGpConsistencyEnable = !returnValue || this._baseHandlerManager.DtmInterpreter?.ConsistencyDisabled == false;
            return returnValue;
        }

        /// <summary>
        /// Enables the consistency.
        /// </summary>
        /// <returns>returns value true if consistence get enabled.</returns>
        public bool EnableConsistency()
        {
            try
            {
                // Project loading is tested outside the lock, so during loading the method returns
                // the current flag without changing anything.
                if (!this._dtmParameterManagerBrick.ProjectLoadingInProgress)
                {
                    lock (_accessLock)
                    {
                        if (this._dtmParameterManagerBrick.ModelLoadingInProgress)
                        {
                            // During model loading the method returns true without enabling
                            // anything, unlike DisableConsistency, which does nothing in that
                            // case.
                            return true;
                        }

                        // The parameters are refreshed only when consistency was disabled and the
                        // interpreter reports that it has enabled it again; otherwise the flag is
                        // left as it was.
                        if (this._baseHandlerManager.DtmInterpreter.ConsistencyDisabled && this._baseHandlerManager.DtmInterpreter.EnableConsistency())
                        {
                            this.UpdateParameterOnEnableConsistency();
                        }
                    }
                }
            }
            catch (Exception)
            {
                this._isGpConsistencyEnable = false;
            }

            // This returns the cached flag, which is set to true only by
            // UpdateParameterOnEnableConsistency and to false when this call throws.
            return this._isGpConsistencyEnable;
        }

        #region Handler Methods

        /// <summary>
        /// Initialize Handler
        /// </summary>
        public void InitializeHandler()
        {
            try
            {
                // The brick is looked up once; later calls keep the first one found, and a failed
                // cast leaves it null for the next attempt.
                if (this._dtmParameterManagerBrick == null)
                {
                    var dtmParameterManagerBrick = this._baseHandlerManager?.GetParametersManagerBrick() as IDtmParameterManagerBrick;
                    if (dtmParameterManagerBrick != null)
                    {
                        this._dtmParameterManagerBrick = dtmParameterManagerBrick;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Release Handler
        /// </summary>
        public void ReleaseHandler()
        {
            // After release, DisableConsistency and EnableConsistency hit null references, and
            // both then report false.
            _baseHandlerManager = null;
            _dtmParameterManagerBrick = null;
        }
        #endregion
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Updates the enable parameter.
        /// </summary>
        private void UpdateParameterOnEnableConsistency()
        {
            var paramList = new List<string>(this._baseHandlerManager.DtmInterpreter.GetParametersMnemo());

            // The flag is set before the updates, so handlers called back during UpdateParameters
            // already see consistency as enabled.
            this._isGpConsistencyEnable = true;
            this._baseHandlerManager.DtmParameterHandler.UpdateParameters(this, paramList);

            // The keys are copied into a new list, so changes to the dictionary during the update
            // do not break the enumeration.
            var visibleParam = new List<string>(this._baseHandlerManager.DtmParameterVisibilityHandler.ParameterByParamHmiId.Keys); 
            this._baseHandlerManager.DtmParameterVisibilityHandler.UpdateParametersVisibility(this, visibleParam);
           
            // Range checking is switched back on only after values and visibility have been
            // refreshed.
            this._baseHandlerManager.DtmParameterRangeHandler.UpdateRangeCheckedAttribute(true);
        }
        #endregion Private methods
    }
}
