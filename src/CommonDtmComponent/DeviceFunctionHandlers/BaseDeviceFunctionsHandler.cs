namespace CommonDtmComponent.DeviceFunctionHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using CommonDtmInterfaces;
    using RENLAVO.FM.Architecture;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Base Modification handler for device functions
    /// </summary>
    public class BaseDeviceFunctionsHandler : IDeviceFunctionHandler
    {
        /// <summary>
        /// The list of functions
        /// </summary>
        private List<string> _listOfFunctions = new List<string>();

        /// <summary>
        /// The allow modification attribute
        /// </summary>
        private IAttribute _allowModificationAttribute;

        /// <summary>
        /// The synchronization attribute
        /// </summary>
        protected IAttribute _synchronizationAttribute;

        /// <summary>
        /// The function manager brick
        /// </summary>
        private FunctionsManagerBrick _functionManagerBrick;

        /// <summary>
        /// The base function handler manager
        /// </summary>
        private IBaseFunctionHandlerManager _baseFunctionHandlerManager;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDeviceFunctionsHandler" /> class.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">The base function handler manager.</param>
        public BaseDeviceFunctionsHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
        {
            // The manager is kept until ReleaseHandler; the bricks and attributes are looked up in
            // InitializeHandler, not here.
            _baseFunctionHandlerManager = baseFunctionHandlerManager;
        }
        
        /// <summary>
        /// Initializes the handler
        /// </summary>
        public virtual void InitializeHandler()
        {
            try
            {
                // Every failure during initialization is swallowed, so a handler may be left
                // without a brick or attributes; Enable and Disable then fail silently.
                this._functionManagerBrick = this._baseFunctionHandlerManager.GetFunctionsManagerBrick();
                // Both attributes subscribe to ValueChanged, but their current values are not
                // applied here; functions keep their state until the first change.
                InitializeAllowModificationAttribute();
                InitializeSynchronizationAttribute();
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the handler
        /// </summary>
        public virtual void ReleaseHandler()
        {
            try
            {
                // The handlers are removed before the references are cleared; the attribute fields
                // stay set, so a second release only unsubscribes again.
                if (AllowModificationAttribute != null)
                {
                    this.AllowModificationAttribute.ValueChanged -= this.AllowModificationValueChanged;
                }
                if (SynchronizationAttribute != null)
                {
                    this.SynchronizationAttribute.ValueChanged -= SynchronizationAttributeValueChanged;
                }

                this._functionManagerBrick = null;
                this._baseFunctionHandlerManager = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enables the functions
        /// </summary>
        public void EnableFunctions()
        {
            try
            {
                if (_listOfFunctions != null)
                {
                    // The list is passed as an array copy, so the provider never holds the list
                    // itself.
                    this._functionManagerBrick.functionsProvider.EnableFunctions(this._listOfFunctions.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disables the functions
        /// </summary>
        public void DisableFunctions()
        {
            try
            {
                if (_listOfFunctions != null)
                {
                    this._functionManagerBrick.functionsProvider.DisableFunctions(this._listOfFunctions.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the specified attribute from ExtraDataParameterManager if attributePath is proper
        /// </summary>
        /// <param name="attributePath">
        /// The attribute path
        /// </param>
        /// <returns>
        /// Resultant attribute
        /// </returns>
        public IAttribute GetAttributeFromExtraDataPm(string attributePath)
        {
            IAttribute attribute = null;
            try
            {
                // An empty path skips the lookup and returns null.
                if (!string.IsNullOrEmpty(attributePath))
                {
                    IParametersManagerPort extraDataParameterManagerPort = this._baseFunctionHandlerManager.GetExtraDataParameterManagerPort();
                    if (extraDataParameterManagerPort != null)
                    {
                        attribute = extraDataParameterManagerPort.GetAttribute(attributePath);
                    }
                }
            }
            catch (Exception)
            {
            }

            return attribute;
        }

        /// <summary>
        /// Updates the functions (enabled/disabled) when modification flag change on attribute value.
        /// </summary>
        /// <param name="isAllowModification">
        /// Current Modification flag
        /// </param>
        public virtual void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
        }

        /// <summary>
        /// Updates the functions (enabled/disabled) when device synchronizes.
        /// </summary>
        /// <param name="isOnline">
        ///  Online or Offline connection flag
        /// </param>
        public virtual void UpdateFunctionsOnSynchronization(bool isOnline)
        {
        }

        /// <summary>
        /// Sets the function list which are to be updated
        /// </summary>
        /// <param name="functionList">
        /// The function list.
        /// </param>
        public void SetFunctionList(List<string> functionList)
        {
            // Names are appended, not replaced, so duplicates pile up if this is called again; a
            // null functionList throws.
            if (_listOfFunctions != null)
            {
                foreach (var func in functionList)
                {
                    this._listOfFunctions.Add(func);
                }
            }
        }

        /// <summary>
        /// Gets the Allow Modification Attribute
        /// </summary>
        public IAttribute AllowModificationAttribute => this._allowModificationAttribute;

        /// <summary>
        /// Gets the synchronization attribute.
        /// </summary>
        public IAttribute SynchronizationAttribute => this._synchronizationAttribute;

        /// <summary>
        /// Initializes the allow modification attribute.
        /// </summary>
        private void InitializeAllowModificationAttribute()
        {
            // Its boolean value says whether editing is allowed; subclasses read it through
            // AllowModificationAttribute.
            string allowModificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification";
            this._allowModificationAttribute = this.GetAttributeFromExtraDataPm(allowModificationPath);
            if (this._allowModificationAttribute != null)
            {
                this._allowModificationAttribute.ValueChanged += this.AllowModificationValueChanged;
            }
        }

        /// <summary>
        /// Attribute value changed event
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="attribute">
        /// The attribute.
        /// </param>
        private void AllowModificationValueChanged(object sender, IAttribute attribute)
        {
            // Unlike the synchronization handler, this one does not check the attribute for null.
            bool allowModification = attribute.AsBoolean();
            this.UpdateFunctionsOnAllowModification(allowModification);
        }

        /// <summary>
        /// Initializes the synchronization attribute.
        /// </summary>
        private void InitializeSynchronizationAttribute()
        {
            // This value is read as a string, not a boolean; only YES and NO, in any case, trigger
            // an update.
            string synchronizedString = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
            _synchronizationAttribute = GetAttributeFromExtraDataPm(synchronizedString);
            if (_synchronizationAttribute != null)
            {
                this._synchronizationAttribute.ValueChanged += SynchronizationAttributeValueChanged;
            }
        }

        /// <summary>
        /// Synchronization attribute value changed handler
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="attribute">
        /// The attribute.
        /// </param>
        private void SynchronizationAttributeValueChanged(object sender, IAttribute attribute)
        {
            string synchronizedValue = attribute?.AsString();
            if (synchronizedValue != null)
            {
                // The invariant culture is used so the comparison does not depend on locale; for
                // example, upper-casing "yes" under Turkish rules does not give "YES". Any other
                // value is ignored.
                if (synchronizedValue.ToUpper(CultureInfo.InvariantCulture).Equals("YES"))
                {
                    this.UpdateFunctionsOnSynchronization(isOnline: true);
                }
                else if (synchronizedValue.ToUpper(CultureInfo.InvariantCulture).Equals("NO"))
                {
                    this.UpdateFunctionsOnSynchronization(isOnline: false);
                }
            }
        }
    }
}
