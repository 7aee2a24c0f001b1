/*
 * Refreshes the stored Ethernet option configuration after an upload. BeforeExecute resolves the
 * parameter manager, protocols manager, device parameter model and root system device from the
 * owning brick. It then reads the Ethernet configuration signature file from the device and
 * records IP-related info. DoExecute stores the uploaded file content and, when
 * CompareEthSignature returns true, increments the config state counter and checks the IP info.
 * BeforeExecute must run first, because DoExecute uses the signature, model and dictionary it sets
 * up.
 */
using System;
using ATS48PlusServicesCommon;
using ATS48PlusServicesCommon.Utilities;
using UploadFileUtility = ATS48PlusServicesCommon.Utilities.UploadFileUtility;
using Ats48PlusSystemServices;
using CommonDtmShared;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusEthernetServices.Upload
{
    public class UploadRefreshEthernetService : ConfigurationTransferBaseService
    {
        private const string ServiceId = "UploadRefreshEthernetService";
        /// <summary>
        /// Set in BeforeExecute; DoExecute compares the uploaded file against it and stores it, as
        /// hex text, in the state counter.
        /// </summary>
        private byte[] _optEthernetSignatureBeforeUpload;

        public UploadRefreshEthernetService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {

        }

        public override bool BeforeExecute()
        {
            // Stays false if any step throws, so callers get false instead of an exception.
            var result = false;
            try
            {
                Ats48PlusParameterManagerPort = DeviceBrickInstance?.ParentDevice?.ParametersManager as Ats48PlusParameterManager.AtlasParametersManagerPort;
                ProtocolsManager = DeviceBrickInstance?.ProtocolsManager;
                DeviceParameterModel = Ats48PlusParameterManagerPort?.GetModel("DeviceParameters");
                SystemDeviceBrick = DeviceBrickInstance?.GetRootDevice() as SystemDeviceBrick;

                EtherNetInfoHandlerObject = new EthernetInfoHandler(SystemDeviceBrick);

                // Fills DictionaryOfFileNamesAndTheirVersion, which DoExecute checks before
                // writing the file content.
                InitializeDictOfFileNamesAndTheirVersions();
                var uploadFileUtility = new UploadFileUtility(ProtocolsManager);

                _optEthernetSignatureBeforeUpload = uploadFileUtility.UploadConfPackageFile(
                    "Proc:/Mod/Conf/A/ADV/IPCL/Config.sig");

                ReadIpRelatedInfoBeforeUpload();
                result = true;
            }
            catch (Exception)
            {
                // ignored
            }
            return result;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;
            try
            {
                if (arguments != null)
                {
                    // The first argument is expected to hold the uploaded file bytes; any other
                    // type becomes null through the as cast.
                    var fileOptionEthernet = arguments[0] as byte[];
                    string optionEthernetFileName;
                    // The same string serves as both the dictionary key and the stored file name.
                    string optionEthernetKeyName = optionEthernetFileName = "CommOptionCfg";

                    // If the key is absent, no content is stored and no counter is updated, but
                    // the reference name is still set.
                    if (DictionaryOfFileNamesAndTheirVersion.ContainsKey(optionEthernetKeyName))
                    {
                        DeviceParameterModel.SetFileContent(optionEthernetKeyName,
                            DictionaryOfFileNamesAndTheirVersion[optionEthernetKeyName], fileOptionEthernet,
                            optionEthernetFileName, CurrentUcAttribute?.AsString());

                        if (DeviceConfigStateCounterUtility.CompareEthSignature(fileOptionEthernet, _optEthernetSignatureBeforeUpload))
                        {
                            // BitConverter.ToString gives dash-separated hex, for example bytes
                            // 0x1A, 0x2B become "1A-2B".
                            var optEthernetSignature = BitConverter.ToString(_optEthernetSignatureBeforeUpload);
                            var deviceConfigStateParam = GetDeviceConfigStateParam();
                            if (deviceConfigStateParam != null)
                                DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(deviceConfigStateParam,
                                    optEthernetSignature,
                                    DeviceConfigStateCounterUtility.StateOperation.IncrementStateCounter);

                            CheckIpRelatedInfoAfterUpload();
                        }
                    }

                }

                // Runs even when arguments is null or the key was not found.
                SetOptionBoardReferenceName();

                result = true;
            }
            catch
            {
                // ignored
            }

            // The flag is wrapped in a one-element array to match the base signature.
            return new object[] { result };
        }
        private void SetOptionBoardReferenceName()
        {
            var ethDataHandler = new OptionBoardDataHandler(DeviceBrickInstance, SystemDeviceBrick);
            ethDataHandler?.UpdateOptionBoardReference();
        }
    }
}
