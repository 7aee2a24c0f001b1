/*
 * Checks and performs the download of the Ethernet option configuration as a three-step transfer
 * service. BeforeExecute looks up the parameter model, the protocols manager and the root system
 * brick, then decides whether the download may go ahead. When the project's Ethernet settings
 * differ from the device's, it asks the user to confirm. DoExecute adds the Ethernet configuration
 * file and its MD5 hash to the caller's dictionary of files. EndExecute reads the signature back
 * from the device and records it in the configuration state counters. The fields set in
 * BeforeExecute are read by the later steps, so BeforeExecute must run first.
 */
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonDtmShared.Ethernet;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ATS48PlusServicesCommon;
using ATS48PlusServicesCommon.Utilities;
using Ats48PlusParameterManager;
using Ats48PlusSystemServices;

namespace Ats48PlusEthernetServices.Download
{
    /// <summary>
    /// This service provides the public services for handling the download ethernet configuration
    /// </summary>
    public class DownloadEthernetService : ConfigurationTransferBaseService
    {
        #region consts

        /// <summary>
        /// Service ID
        /// </summary>
        private const string ServiceId = "DownloadEthernetService";

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DownloadEthernetService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        #endregion

        #region ConfigurationTransferBaseService implementatoin

        /// <summary>
        /// Prepares the required managers and checks if the ethernet configuration can be downloaded.
        /// </summary>
        public override bool BeforeExecute()
        {
            //Check if connected device to an ethernet module
            bool canDownload = false;

            // Any exception while resolving the managers or comparing configurations is caught
            // here, so canDownload stays false and the download is refused.
            try
            {
                // If the parameters manager is of another type, the as-cast gives null and the
                // null-conditional call leaves DeviceParameterModel null.
                Ats48PlusParameterManagerPort = DeviceBrickInstance.ParentDevice.ParametersManager as AtlasParametersManagerPort;
                DeviceParameterModel = ((ParametersManagerPort)Ats48PlusParameterManagerPort)?.GetModel("DeviceParameters");
                ProtocolsManager = DeviceBrickInstance.ProtocolsManager;

                // This is a direct cast, so a root device of another type throws, and the catch
                // turns that into a refused download.
                SystemDeviceBrick = (SystemDeviceBrick)DeviceBrickInstance.GetRootDevice();
                EtherNetInfoHandlerObject = new EthernetInfoHandler(SystemDeviceBrick);

                canDownload = CanDownloadEthernetConfiguration();
            }
            catch (System.Exception)
            {
            }

            return canDownload;
        }

        /// <summary>
        /// Perform download ethernet service
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false unless the configuration content was found and added to the dictionary.
            bool isSuccessful = false;

            try
            {
                if (arguments != null)
                {
                    // arguments[0] is the path-to-content dictionary, which this method fills in
                    // place. arguments[1] is the configuration ID and arguments[2] is the download
                    // action ID. Fewer than three arguments throws, and the catch returns false.
                    SortedDictionary<string, byte[]> filesContentDictionary = arguments[0] as SortedDictionary<string, byte[]>;

                    if (filesContentDictionary != null)
                    {
                        string configurationID = arguments[1].ToString();
                        string downloadFileActionId = arguments[2].ToString();
                        string configEthFilePath = @"/Modules/Conf/A/ADV/IPCL/Config.eth";
                        string signatureFilePath = @"/Modules/Conf/A/ADV/IPCL/Config.sig";

                        // If the caller already supplied Config.eth, nothing is added and the
                        // result stays false, but the option board reference is still updated
                        // below.
                        if (!filesContentDictionary.ContainsKey(configEthFilePath))
                        {
                            byte[] fileContent = DeviceParameterModel.GetFileContent(configurationID, downloadFileActionId, string.Empty);
                            
                            if (fileContent != null)
                            {
                                filesContentDictionary.Add(configEthFilePath, fileContent);
                                // The signature entry is the MD5 hash of exactly the bytes just
                                // added. The indexer replaces any signature entry the caller
                                // already put there.
                                filesContentDictionary[signatureFilePath] = MD5.Create().ComputeHash(fileContent);

                                isSuccessful = true;
                            }
                        }

                        // Runs whenever the dictionary is present, whether or not a file was
                        // added.
                        SetOptionBoardReferenceName();
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // The caller gets a single-element array holding the success flag.
            return new object[1] { isSuccessful };
        }

        /// <summary>
        /// Clean resources and update configuration
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                string optionEthernetSignature = string.Empty;
                UploadFileUtility uploadFileUtility = new UploadFileUtility(ProtocolsManager);
                // Reads the signature file back from the device, so the recorded value reflects
                // what the device actually holds after the download.
                byte[] signatureFileContent = uploadFileUtility.UploadConfPackageFile("Proc:/Mod/Conf/A/ADV/IPCL/Config.sig");
                if (signatureFileContent != null)
                {
                    // BitConverter.ToString gives uppercase hex pairs joined by hyphens, e.g.
                    // bytes 0x0A, 0xFF become "0A-FF". If nothing was read, an empty signature is
                    // recorded.
                    optionEthernetSignature = BitConverter.ToString(signatureFileContent);
                }
                
                DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(GetDeviceConfigStateParam(), optionEthernetSignature, DeviceConfigStateCounterUtility.StateOperation.Increment);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Base cleanup runs even when the upload or the counter update throws.
                base.EndExecute();
            }
        }

        #endregion

        #region SetModuleName

        /// <summary>
        /// Set the default module reference name.
        /// </summary>
        private void SetOptionBoardReferenceName()
        {
            OptionBoardDataHandler optionBoardDataHandler = new OptionBoardDataHandler(DeviceBrickInstance, SystemDeviceBrick);
            optionBoardDataHandler?.UpdateOptionBoardReference();
        }

        #endregion

        #region Checks

        /// <summary>
        /// Determines if the download ethernet configuration.
        /// </summary>
        /// <returns>true if ethernet information has to be downloaded</returns>
        private bool CanDownloadEthernetConfiguration()
        {
            // Starts as true, so the download is allowed when the device is not a
            // control-interface-plus one, when no project Ethernet info exists, when both infos
            // are equal, or when the dialog result is unusable.
            bool canDownload = true;

            //If connected device to drive for ethernet configuration support
            if ((kernel != null) && kernel.IsControlInterfacePlus)
            {
                // Both infos are built from the "RAM" configuration. Either is null if the handler
                // or the model is null.
                EthernetInfo projectEthernetInfo = EtherNetInfoHandlerObject?.GetOptionEthernetInfoFromProject(DeviceParameterModel?.GetConfiguration("RAM"));
                EthernetInfo deviceEthernetInfo = EtherNetInfoHandlerObject?.GetOptionEthernetInfoFromDevice(DeviceBrickInstance, DeviceParameterModel?.GetConfiguration("RAM"));

                //If both configurations are not equal
                if (projectEthernetInfo != null && !projectEthernetInfo.Equals(deviceEthernetInfo))
                {
                    //Ask continue operation to user
                    object[] result = SystemDeviceBrick.FunctionManager.DisplayComplexDialogBox("DownloadEthernetWarningDialog", new object[] { projectEthernetInfo, deviceEthernetInfo });

                    // The download is refused only if the dialog returns at least two elements and
                    // the first is an int. Any other result keeps canDownload true.
                    if (result != null && result.Length > 1)
                    {
                        //if the dialog result is ok
                        if (result[0] is int)
                        {
                            // Only the OK behaviour value allows the download; any other int, such
                            // as a cancel, refuses it.
                            canDownload = ((int)result[0] == (int)DD.EDDL.Enums.DdlMenuItemBehaviour.DIALOG_BEHAVIOR_OK);
                        }
                    }
                }
            }

            return canDownload;
        }

        #endregion
    }
}
