/*
 * Periodically checks whether the drive's Ethernet configuration signatures still match the ones
 * stored in the project, and publishes the answer as the boolean IsEthSignatureDifferent
 * attribute. BeforeRun lazily resolves the environment model, the DeviceConfigStatePrm parameter
 * and that attribute, and records whether the option slot holds an ADV card. After skipping its
 * first call, DoOneStep runs only when the firmware attribute equals one fixed string. It then
 * uploads the embedded signature file, and the option file when the card is present, and compares
 * each with its stored copy. AfterRun re-arms the skip.
 */
using System;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonParameterTemplates;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace ValriZo.DeviceConfigurationStateService
{
    public class EthernetConfigSignatureService : AsynchronousServiceLoop
    {
        private const string SERVICE_ID = "EthernetConfigSignatureService";
        /// <summary>
        /// Signature file of the embedded port, uploaded on every check.
        /// </summary>
        private const string SIGNATURE_FILE_PATH = "Proc:/Mod/Conf/1/ADV/IPCL/Config.sig";
        private const string DeviceStateManagementConfiguration = "DeviceConfigStateManagement";
        private const string EXTRADATA_PARAMETERMODEL_PATH = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Wait between steps, passed to ChangeWaitTime in the constructor.
        /// </summary>
        private const int TIME = 12500;
        private const string ETHSIG_DIFF_PATH = "MDL#Environment|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
        private const string DriveFirmware = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        /// <summary>
        /// Signature file of the option card, uploaded only when BeforeRun found "ADV" in the O1CT
        /// parameter.
        /// </summary>
        private const string DPAC_SIGNATURE_FILE_PATH = "Proc:/Mod/Conf/A/ADV/UAP0/Config.sig";

        /// <summary>
        /// False at the start of each run; the first DoOneStep only sets it, so the first
        /// comparison happens one wait period later.
        /// </summary>
        private bool allowedToRead;

        private IDeviceBrick deviceBrick;
        private ParametersManagerBrick envirParametersManagerBrick;
        private readonly IProtocolsManagerPort protocolsManager;
        private DeviceConfigStateParameters deviceConfigStateParameter;
        private IAttribute isEthSignatureDifferent;
        private IAttribute driveFirmwareAttribute;

        private IDeviceBrick parentDeviceBrick; 
        private bool communicationCardExists;
        // The drive's embedded Ethernet port (module 1), whose signature the upload and the
        // refresh store on every drive.
        private bool embeddedEthernetExists = true;

        public EthernetConfigSignatureService(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            // An owner that is not an IDeviceBrick leaves the brick, protocols manager, parent and
            // firmware attribute null, and DoOneStep then never compares, because the firmware
            // attribute is null.
            deviceBrick = serviceOwner as IDeviceBrick;

            if (deviceBrick != null)
            {
                protocolsManager = deviceBrick.ProtocolsManager;
                parentDeviceBrick = deviceBrick.ParentDevice;
                // Read from the parent brick's parameters manager, once, at construction.
                driveFirmwareAttribute = parentDeviceBrick.ParametersManager.GetAttribute(DriveFirmware);
            }            
            ChangeWaitTime(TIME);
        }


        public override bool BeforeRun(params object[] arguments)
        {
            try
            {
                // Each lookup runs only while its field is still null, so a later run retries what
                // failed before and keeps what was already found.
                if (envirParametersManagerBrick == null)
                    envirParametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATA_PARAMETERMODEL_PATH);

                if (deviceConfigStateParameter == null && deviceBrick != null && deviceBrick.ParametersManager != null)
                {
                    IConfiguration deviceStateConfiguration = deviceBrick.ParametersManager.GetModel("DeviceParameters").
                        GetConfiguration(DeviceStateManagementConfiguration);
                    deviceConfigStateParameter = deviceStateConfiguration.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                }

                if (isEthSignatureDifferent == null && envirParametersManagerBrick != null)
                {
                    isEthSignatureDifferent = envirParametersManagerBrick.GetElement(ETHSIG_DIFF_PATH) as IAttribute;
                }

                // Re-read on every run: communicationCardExists becomes true only when O1CT's
                // Value is exactly "ADV" (case-sensitive), and it keeps its previous value when
                // the configuration, parameter or value is missing.
                IConfiguration conf = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM");
                if (conf != null)
                {
                    var O1CT = conf.GetParameter("O1CT");
                    if (O1CT != null)
                    {
                        string option1ModuleType = O1CT.GetAttribute("Value").AsString();
                        if (option1ModuleType != null)
                        {
                            communicationCardExists = option1ModuleType.Equals("ADV");
                        }
                    }
                }

            }
            catch (Exception)
            {
                //ignore
            }
            // An exception in any lookup is swallowed and the run still starts; fields not yet
            // resolved stay null.
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Re-arms the one-step delay for the next time the loop is started.
            allowedToRead = false;
            return new object[] { };
        }

        protected override void DoOneStep()
        {
            //first wait for DeviceStateService to check the firmware version and cached its value in DeviceConfigState Parameter 
            if (!allowedToRead)
            {
                allowedToRead = true;
                return;
            }

            // Ordinal, case-sensitive comparison of the firmware attribute with this exact string;
            // any other firmware leaves IsEthSignatureDifferent untouched.
            if (driveFirmwareAttribute != null && "V1.1IEXX".Equals(driveFirmwareAttribute.AsString()))
            {
                CheckEthernetSignature();
            }
        }

        /// <summary>
        /// Check the Ethernet signature values against the stored ones
        /// </summary>
        private void CheckEthernetSignature()
        {
            // Starts false and is only ever OR-ed with later results, so a mismatch on either
            // checked signature is enough to report a difference.
            bool isSigDifferent = false;
            if (embeddedEthernetExists)
            {
                string ethSignature = GetEmbeddedEthernetSignature();
                // Case is ignored, so "AB-01" and "ab-01" match. A failed upload gives an empty
                // string, which differs from any non-empty stored signature and also from a null
                // one.
                isSigDifferent = !string.Equals(deviceConfigStateParameter.EmbeddedEthSignature, ethSignature,
                    StringComparison.InvariantCultureIgnoreCase);
            }
            if (communicationCardExists)
            {
                string ethSig = GetOptionEthernetSignature();
                isSigDifferent |= !string.Equals(deviceConfigStateParameter.OptionEthSignature, ethSig, StringComparison.InvariantCultureIgnoreCase);
            }
            
            // Written on every check, so the flag returns to false once the signatures match
            // again.
            if(isEthSignatureDifferent != null)
            {
                isEthSignatureDifferent.ChangeFrom(this, isSigDifferent, true);
            }            
        }

        /// <summary>
        /// Returns the uploaded file as hyphenated uppercase hex from BitConverter.ToString, e.g.
        /// "0A-FF", or an empty string when the upload returns null.
        /// </summary>
        private string GetEthernetSignature(string filePath)
        {
            string ethSignature = string.Empty;
            var uploadEthSigFile = new UploadFileUtility(protocolsManager).UploadConfPackageFile(filePath);
            if (uploadEthSigFile != null)
            {
                ethSignature = (BitConverter.ToString(uploadEthSigFile));
            }
            return ethSignature;
        }

        /// <summary>
        /// Both wrappers share GetEthernetSignature and differ only in the file path they pass.
        /// </summary>
        private string GetOptionEthernetSignature()
        {
           return GetEthernetSignature(DPAC_SIGNATURE_FILE_PATH);            
        }

        private string GetEmbeddedEthernetSignature()
        {
           return GetEthernetSignature(SIGNATURE_FILE_PATH);            
        }

        private string GetEthernetSignature()
        {
            string ethSignature = string.Empty;
            var uploadEthSigFile = UploadConfPackageFile(SIGNATURE_FILE_PATH);
            if (uploadEthSigFile != null)
            {
                ethSignature = (BitConverter.ToString(uploadEthSigFile));
            }
            return ethSignature;
        }
        private byte[] UploadConfPackageFile(string filePath)
        {
            byte[] configPackageData = null;
            bool operation_success = false;
            string response = null;

            //upload the digital signature file and verify its sanity
            object[] returnedValues = null;
            var arguments = new FileTransferArgs
            {
                FileOpenMode = "r",
                FilePath = filePath,
                OperationAborted = false
            };

            if (!protocolsManager.IsInTimeout())
            {
                returnedValues = protocolsManager.ExecuteCommunicationService("UploadFile", new object[]
                    {
                        arguments
                    });
            }

            if (returnedValues != null && returnedValues.Length > 2)
            {
                bool.TryParse(returnedValues[0].ToString(), out operation_success);
                if (operation_success)
                {
                    configPackageData = returnedValues[1] as byte[];
                }
                else
                {
                    response = returnedValues[2] as string;
                }
            }

            return configPackageData;
        }

       


       
    }
}
