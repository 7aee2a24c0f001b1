/*
 * Uploads the product by running the "UploadDevice" synchronous service on the owner's sub-devices
 * inside an asynchronous system-level service. BeforeRun warns the user, OnRun performs the
 * transfer, and AfterRun closes the device service and reports success. TranferSuceeded and
 * currentDevice carry state from the run into AfterRun. Messages go to a dialog box when the FDT
 * tool name is known and does not contain "Unity", and otherwise to the services manager's error
 * notification. No message is shown when the owner is not a system device or IsPS3FDT reports
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary;
using ParametersManager.Valorizations.Attributes;


namespace AtsBasicSystemServices.Upload
{
    public class AtsBasicUploadProduct : AsynchronousService
	{
        #region Variables
        protected IDeviceBrick DeviceBrickInstance;
        private SystemDeviceBrick systemDeviceBrickInstance;
        /// <summary>
        /// Holds the last sub-device LaunchTransfer visited, not necessarily the one that ran the
        /// service; AfterRun ends the device service on it.
        /// </summary>
        IDeviceBrick currentDevice;
        protected bool TranferSuceeded;
        private const string UploadDriveServiceId = "UploadDevice";
        private const string UploadSystemServiceId = "UploadSystem";
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        #endregion

        #region Constructor
        /// <summary>
        /// The explicit cast to IServiceOwner throws if the device brick does not implement it. A
        /// non-system device leaves systemDeviceBrickInstance null, which turns off all messages.
        /// </summary>
        public AtsBasicUploadProduct(IDeviceBrick serviceOwner) : base(UploadSystemServiceId, (IServiceOwner)serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
            systemDeviceBrickInstance = DeviceBrickInstance as SystemDeviceBrick;

        }
        #endregion

        #region Overriden Methods

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            try
            {
                if (currentDevice != null)
                {
                    currentDevice.EndSynchronousDeviceService(UploadDriveServiceId, null);
                }

                // Success is reported only when the transfer set the flag; the result array
                // carries the flag whether or not a message was shown.
                if (TranferSuceeded && systemDeviceBrickInstance != null && !systemDeviceBrickInstance.IsPS3FDT())
                {
                    IAttribute fdtNameAttribute = systemDeviceBrickInstance.ExtraDataParametersManager?.GetAttribute(FdtToolIdentificationPath);
                    if (fdtNameAttribute != null && !fdtNameAttribute.AsString().Contains("Unity"))
                    {
                        ShowDialogMessage(MsgIco.Information, Properties.Resource.Message_Upload_Successful);
                    }
                    else
                    {
                        kernel?.ServicesManager?.NotifyError(ErrorLevel.Info, Properties.Resource.Message_Upload_Successful);
                    }
                }
            }
            catch(Exception) { }
            return new object[] { TranferSuceeded };

        }

        public override bool BeforeRun(params object[] arguments)
        {
            try
            {
                if (systemDeviceBrickInstance != null && !systemDeviceBrickInstance.IsPS3FDT())
                {
                    IAttribute fdtNameAttribute = systemDeviceBrickInstance.ExtraDataParametersManager?.GetAttribute(FdtToolIdentificationPath);
                    if (fdtNameAttribute != null && !fdtNameAttribute.AsString().Contains("Unity"))
                    {
                        ShowDialogMessage(MsgIco.Warning, Properties.Resource.Message_Upload_Warning);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.Warning, Properties.Resource.Message_Upload_Warning);
                    }
                }
            }
            catch (Exception) { }
            // Returns true even after a caught exception, so the warning never blocks the run.
            return true;
        }
        
        protected override void OnRun(params object[] arguments)
        {
          
            LaunchTransfer();

        }

        #endregion
        #region Private Methods
        void ShowDialogMessage(MsgIco icon, string message)
        {
            MsgConf messageConfiguration = new MsgConf(icon, MsgStyle.OneLineWrap, MsgBt.OK, Properties.Resource.Message_Title_Upload_Status);
            List<string> arguments = new List<string> { message };
            // Called only when systemDeviceBrickInstance is non-null, since both callers check it
            // first.
            systemDeviceBrickInstance.FunctionManager.DisplayMessageDialogBox(messageConfiguration, arguments);


        }
        void LaunchTransfer()
        {
            TranferSuceeded = false;
            // Sub-devices without the service, or whose init fails, are skipped; the first one
            // that initialises decides the outcome.
            if (DeviceBrickInstance != null && DeviceBrickInstance.SubDevices != null && DeviceBrickInstance.SubDevices.Count > 0)
            {

                foreach (IDeviceBrick item in DeviceBrickInstance.SubDevices.Values)
                {
                    currentDevice = item;
                    if (item.SynchronousServiceExists(UploadDriveServiceId))
                    {
                        if (item.InitSynchronousDeviceService(UploadDriveServiceId, null))
                        {
                            object[] results = item.ExecuteSynchronousDeviceService(UploadDriveServiceId, null);
                            // A null, empty or non-boolean result stops the search and leaves the
                            // flag false instead of trying the next sub-device.
                            if (results == null || results.Length == 0)
                                break;

                            object result = results[0];
                            if (!(result is bool))
                                break;

                            bool ok = (bool)result;
                            // Returning here keeps currentDevice pointing at the device whose
                            // service ran, so AfterRun ends the service on that device.
                            TranferSuceeded = ok;
                            return;
                        }
                    }
                }
            }
        }

		#endregion
	}
}
