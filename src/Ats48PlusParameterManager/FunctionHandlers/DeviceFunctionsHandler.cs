/*
 * Base class for handlers that switch named device functions on or off as two application states
 * change, both read from the extra-data parameter manager: allow-modification, a boolean, and
 * synchronized, a "YES"/"NO" string. InitializeHandler caches the functions manager brick and
 * subscribes to both attributes. Their change events go to UpdateFunctionsOnAllowModification,
 * which every subclass must implement, and to UpdateFunctionsOnSynchronization, which does nothing
 * unless it is overridden. Subclasses call EnableFunctions/DisableFunctions either with an
 * explicit list or with ListOfFunctions, and ReleaseHandler removes the subscriptions.
 */
using System;
using RENLAVO.FM.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public abstract class DeviceFunctionsHandler : BaseHandler
    {
        /// <summary>
        /// Default function ids for Enable/DisableFunctions called without arguments; when this is
        /// null, those calls do nothing.
        /// </summary>
        protected string[] ListOfFunctions;
        /// <summary>
        /// Subclasses also read both attributes directly, so they can combine the current value of
        /// one state with a change in the other. Either attribute may be null if its path was not
        /// found.
        /// </summary>
        protected IAttribute AllowModificationAttribute;
        protected IAttribute SynchronizationAttribute;
        FunctionsManagerBrick _functionManagerBrick;

        protected DeviceFunctionsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            _functionManagerBrick = GetFunctionsManagerBrick();
            RegisterForAllowModificationAttribute();
            RegisterForSynchronizationAttribute();
        }

        public override void ReleaseHandler()
        {
            if (AllowModificationAttribute != null)
            {
                AllowModificationAttribute.ValueChanged -= new IAttributeValueChangedHandler(AllowModificationValueChanged);
            }

            if (SynchronizationAttribute != null)
            {
                SynchronizationAttribute.ValueChanged -= new IAttributeValueChangedHandler(SynchronizationAttbValueChanged);
            }
            // After release, Enable/DisableFunctions calls without arguments find no list and do
            // nothing.
            ListOfFunctions = null;
            _functionManagerBrick = null;
        }

        /// <summary>
        /// An explicit functionList takes priority over ListOfFunctions. Any exception from the
        /// provider is caught and ignored, including the one raised when the brick is null before
        /// initialization or after release, so the call returns without changing any function.
        /// </summary>
        protected virtual void EnableFunctions(string[] functionList = null)
        {
            try
            {
                if (functionList != null)
                {
                    _functionManagerBrick.functionsProvider.EnableFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick.functionsProvider.EnableFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        protected virtual void UpdateFunctionsOnSynchronization(bool isOnline)
        {
        }

        protected virtual void DisableFunctions(string[] functionList = null)
        {
            try
            {
                if (functionList != null)
                {
                    _functionManagerBrick.functionsProvider.DisableFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick.functionsProvider.DisableFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        protected abstract void UpdateFunctionsOnAllowModification(bool isAllowModification);

        /// <summary>
        /// Returns null when there is no extra-data parameter manager port; otherwise returns
        /// whatever GetAttribute gives for the path.
        /// </summary>
        protected virtual IAttribute GetAttributeFromExtraDataPm(string attributePath)
        {
            IAttribute attribute = null;
            var pm = GetExtraDataParameterManagerPort();
            if (pm != null)
            {
                attribute = pm.GetAttribute(attributePath);
            }

            return attribute;
        }

        void RegisterForAllowModificationAttribute()
        {
            string attbPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AllowModification";

            AllowModificationAttribute = GetAttributeFromExtraDataPm(attbPath);
            if (AllowModificationAttribute != null)
            {
                AllowModificationAttribute.ValueChanged += new IAttributeValueChangedHandler(AllowModificationValueChanged);
            }
        }

        void RegisterForSynchronizationAttribute()
        {
            SynchronizationAttribute = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

            if (SynchronizationAttribute != null)
            {
                SynchronizationAttribute.ValueChanged += new IAttributeValueChangedHandler(SynchronizationAttbValueChanged);
            }
        }

        void SynchronizationAttbValueChanged(object sender, IAttribute attribute)
        {
            // Only the exact strings "YES" and "NO" trigger an update. Null or any other value,
            // such as "yes", is ignored.
            var value = attribute?.AsString();
            if (value != null)
            {
                if (value.Equals("YES"))
                {
                    UpdateFunctionsOnSynchronization(true);
                }
                else if (value.Equals("NO"))
                {
                    UpdateFunctionsOnSynchronization(false);
                }
            }
        }
        void AllowModificationValueChanged(object sender, IAttribute attribute)
        {
            var attbVal = attribute.AsBoolean();
            UpdateFunctionsOnAllowModification(attbVal);
        }
    }    
}
