/*
 * Runs FDR push and restore on the drive and reports the outcome to the panel. InitializePresenter
 * resolves the device brick, the RAM configuration and a firmware attribute; changes to that
 * attribute re-send the push/restore button state. LaunchFDRAction writes a command code, then
 * polls CheckFdrActionCompletion. That method reads a status/error register pair and stores the
 * verdict in _fdrActionResult, which is the value finally returned. Subclasses swap the addresses
 * and the error parameter through the protected virtual getters.
 */
using System;
using System.Collections.Generic;
using CommonDtmShared.PleaseWaitDialogBox;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;
using RENLAVO.FM;
using System.Threading;
using ParametersManager.Valorizations.Configurations;

namespace AtsOptimumSketchViewBusiness.FDR
{
   public class AtsOptimumFdrBusinessPresenter : CommonDtmPresenter.Ethernet.Settings.FDRBusinessPresenter
   {
      /// <summary>
      /// Status and error register addresses, returned by GetParamAddress in this order: status
      /// first, error second.
      /// </summary>
      private const UInt16 FdrStatusParamAdd = 64433;
      private const UInt16 FdrErrorParamAdd = 64432;

      private string _driveFirmware = string.Empty;
      private IAttribute _fwVersionAttribute;
      private IDeviceBrick _deviceBrick = null;
      /// <summary>
      /// RAM configuration of the DeviceParameters model. It holds the error parameter whose value
      /// is set when the drive reports an FDR error.
      /// </summary>
      private IConfiguration _ramConfiguration = null;

      public override bool InitializePresenter(string paramPanelId)
      {
         var result = base.InitializePresenter(paramPanelId);

         var id = kernel.DomainId;
         _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(id + "#DEV#Drive#DeviceModule.DD.Device");
         if (_devicePm != null)
         {
            _ramConfiguration = this._devicePm.GetModel("DeviceParameters").GetConfiguration("RAM");
         }

         if (systemDevice != null)
         {
            _fwVersionAttribute = systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version");
            if (_fwVersionAttribute != null)
            {
               // Subscribed here and removed in ReleasePresenter, so the two must stay paired.
               _fwVersionAttribute.ValueChanged += FwAttribute_ValueChanged;
               _driveFirmware = _fwVersionAttribute.AsString();
            }
         }

         return result;
      }

      public override bool ReleasePresenter()
      {
         if (_fwVersionAttribute != null)
         {
            _fwVersionAttribute.ValueChanged -= FwAttribute_ValueChanged;
         }
         return base.ReleasePresenter();
      }

      public override bool GetPushRestoreButtonState()
      {
         return true;
      }

      protected override bool LaunchFDRAction(string actionId)
      {
         var fdrActionResult = false;
         this._fdrActionResult = false;
         var dialogManager = new PleaseDialogBoxManager(systemDevice);

         try
         {
            // Command code written to the drive: PushConfiguration gives 1, RestoreConfiguration
            // gives 2, and any other id leaves it at 0.
            UInt16 action = 0;
            if (string.Equals(actionId, "PushConfiguration"))
            {
               action = 1;
            }
            else if (string.Equals(actionId, "RestoreConfiguration"))
            {
               action = 2;
            }

            var waitingTimes = 50000;
            var tickStart = Environment.TickCount;
            dialogManager.LaunchWaitDialogBox();

            // If the write fails, no polling is done and false is returned.
            if (WriteParameter(action))
            {
               // Each pass waits about 4 s: 3000 ms inside CheckFdrActionCompletion plus 1000 ms
               // here. Polling stops on completion, when the device goes offline, or once the
               // 50000 ms budget is spent.
               do
               {
                  fdrActionResult = CheckFdrActionCompletion();

                  if (!IsOnline || fdrActionResult)
                  {
                     break;
                  }

                  // Remaining time: for example, 46000 ms elapsed gives 4000 and another pass,
                  // while 52000 ms gives -2000 and the loop ends.
                  waitingTimes = (50000 - (Environment.TickCount - tickStart));
                  Thread.Sleep(1000);
               }
               while (waitingTimes > 0);
            }
         }
         catch (Exception)
         {
            // Do Nothing
         }
         finally
         {
            dialogManager.CloseWaitDialogBox();
         }

         // The field, not the local, is returned; it was cleared above and becomes true only when
         // a status read reports success.
         return this._fdrActionResult;
      }

      protected override bool CheckFdrActionCompletion()
      {
         Thread.Sleep(3000);
         var result = false;

         try
         {
            // The drive is read directly only when the device brick exists and its protocol
            // manager is not in timeout; otherwise the base check decides.
            if (_deviceBrick != null && _deviceBrick.ProtocolsManager.IsInTimeout() == false)
            {
               var op_res = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", GetParamAddress());
               if (op_res != null && op_res.Length >= 2 && (op_res[0] is Boolean res) && res)
               {
                  var read_result = op_res[1] as DriveTransportTypes.ReadParamResult[];
                  if (read_result != null && read_result.Length >= 1)
                  {
                     // Status 2 ends polling with success, 7 ends it with failure, and any other
                     // value keeps polling.
                     var status = read_result[0].value;
                     if (status == 2)
                     {
                        // FDR success
                        this._fdrActionResult = result = true;
                     }
                     else if (status == 7)
                     {
                        // FDR error -> terminate waiting (and retrieve error codes)
                        this._fdrActionResult = false;
                        // Completion is true here even though the action failed, so the caller's
                        // loop stops instead of waiting out the budget.
                        result = true;

                        var error_item = GetFdrErrorParam();
                        var fdrErrorValueParameter = _ramConfiguration.GetParameter(error_item);
                        // The error code is the second read value. It is written into the error
                        // parameter's Value attribute, and that attribute's displayed text becomes
                        // _fdrStatusOrError.
                        if (fdrErrorValueParameter != null && read_result.Length >= 2)
                        {
                           var fdrErrorValue = read_result[1].value;

                           var fdrErrorValueAttribute = fdrErrorValueParameter.GetAttribute("Value");
                           fdrErrorValueAttribute.ChangeFrom(this, (Int64)fdrErrorValue, true);
                           this._fdrStatusOrError = fdrErrorValueAttribute.AsDisplayedValue() as string;
                        }
                     }
                     else
                     {
                        // Processing ongoing 
                        this._fdrActionResult = result = false;
                     }
                  }
               }
            }
            else
            {
               result = base.CheckFdrActionCompletion();
            }
         }
         catch (Exception)
         {
            // Do Nothing
         }

         return result;
      }

      private void FwAttribute_ValueChanged(object sender, IAttribute attribute)
      {
         // Refreshes the cached firmware string and sends a PushRestoreAlwaysEnabled event
         // carrying the current button state to the panel.
         _driveFirmware = _fwVersionAttribute.AsString();
         var enableState = GetPushRestoreButtonState();
         NotifyHMIEventOccured(new UiEventMessage[] { new HMIEventMessage(this.panelId, "PushRestoreAlwaysEnabled", enableState) });
      }
      private bool WriteParameter(UInt16 parameterValue)
      {
         var resultAkv = false;

         var parameters = new Dictionary<UInt16, DriveTransportTypes.WriteParamArgs>();
         var addr = GetFDAParamaterAddress();
         parameters.Add(addr, new DriveTransportTypes.WriteParamArgs() { type = DriveTransportTypes.eType.INT16, value = parameterValue });
         // Nothing is written when the system device or its protocol manager is missing or in
         // timeout, and false is returned.
         if (systemDevice != null && systemDevice.protocolsManager != null && systemDevice.protocolsManager.IsInTimeout() == false)
         {
            var opresult = systemDevice.protocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { parameters });

            if (opresult != null && opresult.Length >= 2)
            {
               var result = false;
               // Success needs a true flag in the first slot and a status array in the second; any
               // other shape returns false.
               if (opresult[0] is Boolean writeParamResult)
               {
                  result = writeParamResult;
                  if (opresult[1] is DriveTransportTypes.eReadWriteParam[])
                  {
                     resultAkv = result;
                  }
               }
            }
         }
         return resultAkv;
      }

      protected virtual ushort GetFDAParamaterAddress()
      {
          return 64434;
      }

      protected virtual string GetFdrErrorParam()
      {
          return "FDR0";
      }

      /// <summary>
      /// Status/error address pair for the poll read. The order matters because index 0 is taken as
      /// status and index 1 as error.
      /// </summary>
      protected virtual object[] GetParamAddress()
      {
          return new object[] { FdrStatusParamAdd, FdrErrorParamAdd };
      }
   }
}
