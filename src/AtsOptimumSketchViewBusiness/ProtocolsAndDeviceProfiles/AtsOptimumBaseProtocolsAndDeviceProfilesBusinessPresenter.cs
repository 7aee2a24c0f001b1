/*
 * Shared request handling for the protocol and device-profile panels. TreatCurrentRequest answers
 * min/max info queries for the hold-up time and handles profile actions. Default and Custom
 * succeed at once. Any other action asks the user to confirm in an OK/Cancel dialog and, on OK,
 * has the subclass apply presets through UpdatePresetParameters. GetProfileName turns an action id
 * into the label the preset handlers look up; subclasses supply the labels and the hold-up
 * parameter id.
 */
using System;
using System.Collections.Generic;
using AtsOptimumParameterManager;
using CommonDtmPresenter.Ethernet.Settings;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;
using AtsOptimumSketchViewBusiness.Properties;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public abstract class AtsOptimumBaseProtocolsAndDeviceProfilesBusinessPresenter : ProtocolsDriveProfilesBasePresenter
   {
      private const string ats490SolutionDfb = "ATS490DFB";
      private const string Default = "Default";
      private const string Custom = "Custom";
      private const string DisplayedMinValue = "DisplayedMinValue";
      private const string DisplayedMaxValue = "DisplayedMaxValue";

      protected abstract void UpdatePresetParameters(string selectedProfileId);
      /// <summary>
      /// Hold-up time parameter in the RAM configuration; the advanced subclass replaces it with
      /// TOUT.
      /// </summary>
      protected virtual string HoldUpTimeParameterId => "TTOB";
      protected virtual string ATS490DFB100101Profile => "100/101 ATS490 DFB Emb";
      protected virtual string ATS490DFBProfile => "ATS490 DFB Emb";

      public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
      {
         UiResponseMessage response = null;
         try
         {
            var getInfoRqst = request as GetInfoRqst;
            if (getInfoRqst != null)
            {
               response = GetInfoIdValue(getInfoRqst.InfoId);
            }

            var performActionRqst = request as PerformActionRqst;
            if (performActionRqst != null)
            {
               if (Default.Equals(performActionRqst.ActionId) || Custom.Equals(performActionRqst.ActionId))
               {
                  response = new PerformActionRspExt(panelId) { Result = true };
               }
               else
               {
                  var msgConfig = new RENLAVO.FM.MsgConf
                                  {
                                     buttonsList = RENLAVO.FM.MsgStyle.OkCancelButtons,
                                     iconType = RENLAVO.FM.MsgIco.InformationIcon,
                                     title = "ATS490"
                                  };
                  // Resource strings follow the kernel's UI culture when one is returned;
                  // otherwise the previous culture setting stays.
                  var currentCulture = kernel.ServicesManager.GetUICulture();
                  if (currentCulture != null)
                  {
                     AtsOptimumSketchViewBusiness.Properties.Resources.Culture = currentCulture;
                  }

                  var message = AtsOptimumSketchViewBusiness.Properties.Resources.Message_AssemblyProfile;
                  // The DFB solution action gets its own prompt; every other action id shows the
                  // assembly profile message.
                  if (ats490SolutionDfb.Equals(performActionRqst.ActionId))
                  {
                     message = AtsOptimumSketchViewBusiness.Properties.Resources.Message_SelectDfbProfile;
                  }
                  var messageLines = new List<string>()
                  {
                     message
                  };

                  var responseActionButton = ((DeviceBrick)SystemDevice).FunctionManager.DisplayMessageDialogBox(msgConfig, messageLines);
                  // On Cancel no response is built, so the request falls through to the base
                  // handler below.
                  if (responseActionButton == RENLAVO.FM.MsgBt.OK)
                  {
                     UpdatePresetParameters(performActionRqst.ActionId);
                     response = new PerformActionRspExt(panelId) { Result = true };
                  }
               }
            }

            // Reached for empty info ids, requests of other types and a cancelled dialog.
            if (response == null)
            {
               response = base.TreatCurrentRequest(request);
            }
         }
         catch (Exception)
         {
            // Do Nothing
         }

         // An exception or a still-missing response is reported as UIErrorsResponseMessages rather
         // than null.
         return response ?? new UIErrorsResponseMessages();
      }

      protected override UiResponseMessage GetInfoIdValue(string infoId)
      {
         GetInfoRsp response = null;

         // An empty or null id yields null, which leaves TreatCurrentRequest to ask the base
         // presenter.
         if (!string.IsNullOrEmpty(infoId))
         {
            response = new GetInfoRsp(panelId) { InfoId = infoId };

            switch (infoId)
            {
               case TOutMinValue:
                  response.Value = GetHoldUpTimeMinMaxValue(DisplayedMinValue);
                  break;
               case TOutMaxValue:
                  response.Value = GetHoldUpTimeMinMaxValue(DisplayedMaxValue);
                  break;
               default:
                  // Other ids go to the base; a base result that is not a GetInfoRsp becomes null.
                  response = base.GetInfoIdValue(infoId) as GetInfoRsp;
                  break;
            }
         }

         return response;
      }

      protected string GetProfileName(string profile)
      {
         var profileName = string.Empty;
         // For example, "100" and "101" share the 100/101 label, while Default, Custom and the DFB
         // solution id share the plain DFB label. Any other id yields an empty string.
         switch (profile)
         {
            case "100":
            case "101":
               profileName = ATS490DFB100101Profile;
               break;
            case Default:
            case Custom:
            case ats490SolutionDfb:
               profileName = ATS490DFBProfile;
               break;
         }

         return profileName;
      }

      private object GetHoldUpTimeMinMaxValue(string attributeId)
      {
         object response = null;
         // Finds the hold-up parameter in the RAM configuration of the DeviceParameters model. Any
         // missing link, a non-custom parameter, or a parameter manager port of another type gives
         // null.
         var currentConfiguration = DevicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
         if (currentConfiguration?.GetParameter(HoldUpTimeParameterId) is ICustomParameter customParameter)
         {
            if (DevicePm?.parameterManagerPort is AtlasParametersManagerPort pmb)
            {
               var rawValue = pmb.GetRawValueOfAttribute(customParameter, attributeId);
               var numberOfDecimal = pmb.GetParameterNumberOfDecimal(HoldUpTimeParameterId);
               if (decimal.TryParse(rawValue, out var result))
               {
                  // The raw attribute text is scaled by its decimal count: for example, raw "1500"
                  // with 1 decimal gives 150. Text that does not parse gives null.
                  response = result / (decimal)Math.Pow(10, numberOfDecimal);
               }
            }
         }
         return response;
      }

   }
}
