/*
 * Thermal variant of pump monitoring. It tracks parameters of both ThermalPumpProtection, through
 * GroupName, and ThermalPumpProtectionExtended, so visibility handling covers both groups.
 */
using System;
using System.Collections.Generic;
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
    public class PumpMonitoringThermalBusinessPresenter : PumpMonitoringCommonBusinessPresenter
    {
        #region Protected property
		/// <summary>
		/// The group loaded by the base Initialize.
		/// </summary>
		protected override String GroupName
        {
            get { return "ThermalPumpProtection"; }
        }

        #endregion Protected Property

		#region Base Class
		
		public override bool Initialize(Dictionary<string, SketchviewControlInfo> controlsInfo)
        {
            bool initialized = base.Initialize(controlsInfo);
            
                // Runs after the base has created the list and added ThermalPumpProtection. It
                // sits outside any try, so a missing extended group throws to the caller.
                AddParametersAndSubscribeEvents("ThermalPumpProtectionExtended");
            
            return initialized;
        }

		#endregion Base Class
    }
}
