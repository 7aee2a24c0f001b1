/*
 * Base presenter for pump-monitoring sketch views. It collects the parameters of a device group
 * named by the overridable GroupName and subscribes to each parameter's Hidden attribute. It
 * answers GetVisibilityStatus actions and pushes UpdateParameterVisibility events when a bound
 * parameter's Hidden value changes. A parameter counts as visible when Hidden is false; while
 * gating off is active, its MutableValue must also be Always. Initialize fills the list and
 * subscribes, and Unload detaches every collected parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonDtmPresenter;
using CommonDtmPresenter.Common;
using CommonDtmShared.Common;
using CommonParameterTemplates;
using CommonParametersManager;
using GUIDeviceLibrary;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting.PumpMonitoring
{
    public class PumpMonitoringCommonBusinessPresenter : SketchViewCommonBusinessPresenter
    {
        #region Private Field

        /// <summary>
        /// Every parameter that AddParametersAndSubscribeEvents visits is kept here so that Unload
        /// can detach it; subclasses append further groups to the same list.
        /// </summary>
        private IList<DeviceParameter> _parameters;

        #endregion Private Field

        #region Protected Virtual Properties

		/// <summary>
		/// Subclasses override this to pick their group; Initialize reads it through the virtual
		/// call.
		/// </summary>
		protected virtual String GroupName
		{
			get { return "CyclicStartProtect"; }
		}
		
		#endregion

        /// <summary>
        /// True only when the whole chain resolves and the Value attribute is true; a missing
        /// model, configuration or parameter gives false.
        /// </summary>
        private bool GatingOffStatus => _devicePm?.GetModel("DeviceParameters")
                                                  ?.GetConfiguration("UIManagement")?.GetParameter("GatingOffActivated")
                                                  ?.GetAttribute("Value")
                                                  .AsBoolean() ?? false;

        #region Base Class

        /// <summary>
        /// A non-PerformActionRspExt base result makes the cast throw. That exception is caught, so
        /// the initial response with Success false is returned.
        /// </summary>
        public override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(panelId) { Success = false };
            try
            {
                if (actionId == @"GetVisibilityStatus")
                {
                    if (arguments != null)
                    {
                        // Result is set only for a string argument; any other argument leaves
                        // Success false and Result unset.
                        string parameterMnemo = arguments as string;
                        if (parameterMnemo != null)
                            response.Result = GetVisibilityStatus(parameterMnemo);
                    }                    
                }
                else
                {
                    response = (PerformActionRspExt)base.PerformAction(actionId, arguments);
                }
            }
            catch (Exception)
            {               
            }
            return response;
        }

        /// <summary>
        /// The base result is replaced by true once the group is loaded. If loading throws, the
        /// base result is returned as it is.
        /// </summary>
        public override bool Initialize(Dictionary<string, SketchviewControlInfo> controlsInfo)
        {
            bool initialized = base.Initialize(controlsInfo);
            try
            {
                _parameters = new List<DeviceParameter>();
                AddParametersAndSubscribeEvents(GroupName);
                initialized = true;
            }
            catch (Exception)
            {             
            }
            return initialized;
        }

        /// <summary>
        /// Adds each parameter of the group to the list and hooks its Hidden attribute. A missing
        /// model or group throws, which the caller must handle.
        /// </summary>
        protected virtual void AddParametersAndSubscribeEvents(String GroupName)
        {
           
            foreach (var parameter in DeviceModel?.GetGroup(GroupName).GetParameters().Cast<DeviceParameter>())
            {
                _parameters.Add(parameter);
                IExtendedAttribute hiddenAttribute = parameter.GetAttribute("Hidden");
                if (hiddenAttribute != null)
                    hiddenAttribute.ValueChanged += HiddenAttribute_ValueChanged;
            }
        }

        /// <summary>
        /// The base unload runs before the Hidden subscriptions are detached.
        /// </summary>
        public override void Unload()
        {
            try
            {
                base.Unload();

                UnsubscribeFromHiddenAttributeValueChange();                
            }
            catch (Exception)
            { 
            }
        }

        #endregion Base Class

        #region Private Methods

        private void UnsubscribeFromHiddenAttributeValueChange()
        {
            if (_parameters != null && _parameters.Count > 0)
            {
                foreach (var parameter in _parameters)
                {
                    IExtendedAttribute hiddenAttribute = parameter.GetAttribute("Hidden");
                    if (hiddenAttribute != null)
                        hiddenAttribute.ValueChanged -= HiddenAttribute_ValueChanged;
                }
            }
        }

        /// <summary>
        /// Only parameters bound to a control on this sketch view are reported. The argument pairs
        /// the mnemonic with its freshly computed visibility.
        /// </summary>
        private void HiddenAttribute_ValueChanged(object sender, IAttribute attribute)
        {   
            DeviceParameter parameter = sender as DeviceParameter;
            if (parameter != null && SketchviewControlsInfo.Values.Any(x => x.ParameterCode == parameter.Mnemo))
            {
                object[] args = { parameter.Mnemo, GetVisibilityStatus(parameter.Mnemo) };
                SendInfoToHmi("UpdateParameterVisibility",args);
            }
            
        }
       
        /// <summary>
        /// Mnemonics are matched ignoring case. Unknown mnemonics and missing Hidden attributes
        /// give false. Example: Hidden false and gating off active with MutableValue Always gives
        /// true; with any other MutableValue it gives false.
        /// </summary>
        private bool GetVisibilityStatus(string parameterMnemo)
        {
            bool isParameterVisible = false;
            if(!string.IsNullOrEmpty(parameterMnemo))
            {
                IParameter parameter = _parameters.FirstOrDefault(param => string.Equals(param.Mnemo, parameterMnemo, StringComparison.InvariantCultureIgnoreCase));
                isParameterVisible = parameter?.GetAttribute("Hidden")?.AsBoolean() == false;
                if (GatingOffStatus && isParameterVisible)
                {
                    IAttribute mutableValueAttribute = parameter.GetAttribute("MutableValue");
                    isParameterVisible = (mutableValueAttribute != null && mutableValueAttribute.AsString().Equals("Always"));
                }
            }
            return isParameterVisible;
        }

        #endregion Private Methods

    }
}
