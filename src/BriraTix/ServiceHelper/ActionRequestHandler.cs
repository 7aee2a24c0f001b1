/*
 * Wraps a device brick and forwards device-name updates to a DeviceNameDataHandler built from it.
 * Construction stores the brick, creates the handler, then looks up the parameter-manager brick
 * under the kernel's domain id plus a fixed path. ServicesConstants gathers the action ids, model
 * paths and service-name lists that the handlers share.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.ServiceHelper
{
    public class ActionRequestHandler
    {
        #region Private Members

        private ParametersManager.Architecture.ParametersManagerBrick _pmBrick;
        /// <summary>
        ///  used to send command requests to Drive         
        /// </summary>
        private readonly DeviceNameDataHandler _deviceNameDataHandler;
        private readonly RENLAVO.SysDev.Architecture.DeviceBrick _systemDeviceBrick;

        #endregion Private Members

        #region public methods and fields

        /// <summary>
        /// Any exception during construction is swallowed, so the fields assigned before the
        /// failure keep their values and the rest stay null. Calls made later then find a null
        /// handler and do nothing.
        /// </summary>
        public ActionRequestHandler(RENLAVO.SysDev.Architecture.DeviceBrick systemDeviceBrick)
        {
            try
            {
                _systemDeviceBrick = systemDeviceBrick;
                // The "as" cast yields null for a brick that is not a SystemDeviceBrick; the
                // handler's constructor tolerates a null brick through its null-conditional
                // lookups.
                _deviceNameDataHandler = new DeviceNameDataHandler(_systemDeviceBrick as RENLAVO.SysDev.Architecture.SystemDeviceBrick);
                Initialize();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the Device Name to environment model.
        /// </summary>
        /// <param name="deviceName"></param>
        public void UpdateDeviceNameToEnvModel(string deviceName)
        {
            // The handler treats an empty name as a request to rebuild the name from the PAN
            // parameters. Its bool result is discarded here.
            UpdateDeviceName(deviceName);
        }

        /// <summary>
        /// Gets the string from uint.
        /// </summary>
        /// <param name="nameArray">Name value as ushort array</param>
        /// <returns></returns>
        private string GetUintToString(ushort[] nameArray)
        {
            //Convert the ushort[] array to string. 
            List<byte> tempListByte = new List<byte>();
            // Each ushort contributes its high byte first, then its low byte, and zero bytes are
            // dropped. On a little-endian machine, 0x4142 becomes bytes [0x42, 0x41], which add
            // 'A' then 'B'; 0x4100 adds only 'A'.
            for (int i = 0; i < nameArray.Length; i++)
            {
                byte[] NameText = BitConverter.GetBytes((short)nameArray[i]);
                if (NameText[1] != 0) tempListByte.Add(NameText[1]);
                if (NameText[0] != 0) tempListByte.Add(NameText[0]);
            }

            return Encoding.ASCII.GetString(tempListByte.ToArray());
        }

        #endregion public methods and fields      

        #region Private Methods

        private void Initialize()
        {
            if (_systemDeviceBrick == null)
            {
                return;
            }

            const string partialPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
            // ContainsElement is checked first, so a missing parameter model leaves the field null
            // instead of reaching GetElement.
            _pmBrick = _systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(_systemDeviceBrick.Kernel.DomainId + partialPath) ? _systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + partialPath) : null;
        }

        private void UpdateDeviceName(string name)
        {
            // The null-conditional call makes this a no-op when the handler could not be created.
            _deviceNameDataHandler?.UpdateDeviceNameToEnvModel(name);
        }
        #endregion
    }
	
	/// <summary>
	/// Ids, model paths and service-name lists shared by the service helpers.
	/// </summary>
	public static class ServicesConstants
    {
        //Action request Ids
        internal const string ReadObjectsActionID = "ReadObjects";

        //Generic constants
        internal const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Model and configuration names that DeviceNameDataHandler uses to reach the RAM
        /// configuration that holds the PAN parameters.
        /// </summary>
        internal const string DeviceParameters = "DeviceParameters";
        internal const string RamConfiguration = "RAM";
        /// <summary>
        /// DeviceNameDataHandler reads the attribute at this path to skip reading from the drive
        /// while the current operation is a download.
        /// </summary>
        internal const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";
        internal const string ValueAttribute = "Value";
        /// <summary>
        /// Same text as the literal that DeviceNameDataHandler.UpdateDeviceNameToModel compares the
        /// current operation against.
        /// </summary>
        internal const string DownloadOperation = "Download";

        /// <summary>
        /// List of services which include Start and Stop methods
        /// </summary>
        public static List<string> ServicesToStartAndStop = new List<string>
        {
            "OperateInputOutputMonitoringServiceLauncher"
        };

        /// <summary>
        /// List of services which include Pause and Continue methods
        /// </summary>
        public static readonly string[] ServicesToPauseAndContinue =
            {
                "GetSessionInfoService",
                "EthernetDiagnosticsService", 
                "DeviceConfigurationStateService" ,
                "EthernetConfigSignatureService" ,
                "MonitorParametersService" ,
                "DiagnosticService" ,
                "SketchViewMonitoringService",
                "MasterSlaveArchitectureService"};
    }
}
