/*
 * Provides the shared base for device function handlers. On initialization it caches the functions
 * manager brick and subscribes to the AllowModification and Synchronized attributes of the
 * environment model. Changes to those attributes are forwarded to
 * UpdateFunctionsOnAllowModification and UpdateFunctionsOnSynchronization, which subclasses
 * override. The Enable, Disable, Show and Hide helpers pass either an explicit function name list
 * or the subclass's ListOfFunctions to the functions provider. ReleaseHandler unsubscribes and
 * clears the cached brick and list.
 */
using System;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public abstract class DeviceFunctionsHandler : BaseHandler
    {
        private FunctionsManagerBrick _functionManagerBrick;
        protected abstract void UpdateFunctionsOnAllowModification(bool isAllowModification);
        /// <summary>
        /// Default function names used when a helper is called without a list; subclasses fill it
        /// in their InitializeHandler.
        /// </summary>
        protected string[] ListOfFunctions;
        protected IAttribute AllowModificationAttribute;
        protected IAttribute SynchronizationAttribute;

        protected DeviceFunctionsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        /// <summary>
        /// The handlers act only on later value changes; the attributes' current values are not
        /// applied at initialization.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                _functionManagerBrick = GetFunctionsManagerBrick();
                RegisterForAllowModificationAttribute();
                RegisterForSynchronizationAttribute();
            }
            catch (Exception)
            {
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                if (AllowModificationAttribute != null)
                {
                    AllowModificationAttribute.ValueChanged -= AllowModificationValueChanged;
                }

                if (SynchronizationAttribute != null)
                {
                    SynchronizationAttribute.ValueChanged -= SynchronizationAttbValueChanged;
                }

                // After release, the argument-less helpers find no list and the explicit-list
                // helpers find no brick, so every call becomes a no-op.
                ListOfFunctions = null;
                _functionManagerBrick = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An explicit list takes precedence over ListOfFunctions. If both are null, or the brick
        /// is not set, nothing happens; provider exceptions are swallowed. The other three helpers
        /// follow the same rule.
        /// </summary>
        protected virtual void EnableFunctions(string[] functionList = null)
        {
            try
            {
                if (functionList != null)
                {
                    _functionManagerBrick?.functionsProvider.EnableFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick?.functionsProvider.EnableFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void HideFunctions(string[] functionList = null)
        {
            try
            {
                if (functionList != null)
                {
                    _functionManagerBrick?.functionsProvider.HideFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick?.functionsProvider.HideFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void ShowFunctions(string[] functionList = null)
        {
            try
            {
                if (functionList != null)
                {
                    _functionManagerBrick?.functionsProvider.ShowFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick?.functionsProvider.ShowFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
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
                    _functionManagerBrick?.functionsProvider.DisableFunctions(functionList);
                }
                else if (ListOfFunctions != null)
                {
                    _functionManagerBrick?.functionsProvider.DisableFunctions(ListOfFunctions);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when no extra-data parameter manager port is available. Virtual, so a
        /// subclass can resolve attributes from another source.
        /// </summary>
        protected virtual IAttribute GetAttributeFromExtraDataPm(string attributePath)
        {
            IAttribute attribute = null;
            IParametersManagerPort extraDataParameterManagerPort = GetExtraDataParameterManagerPort();
            if (extraDataParameterManagerPort != null)
            {
                attribute = extraDataParameterManagerPort.GetAttribute(attributePath);
            }

            return attribute;
        }

        private void RegisterForAllowModificationAttribute()
        {
            // Registration is skipped when the attribute cannot be resolved, and the handler then
            // never receives allow-modification changes.
            string attributePath = "MDL#Environment" + "|CFG#States" + "|CFG#ApplicativeStates" + "|ATB#AllowModification";

            AllowModificationAttribute = GetAttributeFromExtraDataPm(attributePath);

            if (AllowModificationAttribute != null)
            {
                AllowModificationAttribute.ValueChanged += AllowModificationValueChanged;
            }
        }

        private void RegisterForSynchronizationAttribute()
        {
            SynchronizationAttribute = GetAttributeFromExtraDataPm
                ("MDL#Environment" +
                 "|CFG#States" +
                 "|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

            if (SynchronizationAttribute != null)
            {
                SynchronizationAttribute.ValueChanged += SynchronizationAttbValueChanged;
            }
        }
        /// <summary>
        /// Only exact "YES" and "NO" values are forwarded; null or other strings are ignored.
        /// </summary>
        private void SynchronizationAttbValueChanged(object sender, IAttribute attribute)
        {
            string value = attribute?.AsString();
            if (value != null)
            {
                if (value.Equals("YES"))
                {
                    UpdateFunctionsOnSynchronization(true);
                    return;
                }

                if (value.Equals("NO"))
                {
                    UpdateFunctionsOnSynchronization(false);
                }
            }
        }

        private void AllowModificationValueChanged(object sender, IAttribute attribute)
        {
            // The attribute is converted with AsBoolean and the result is passed on to the
            // subclass unchanged.
            bool value = attribute.AsBoolean();
            UpdateFunctionsOnAllowModification(value);
        }
    }
}
