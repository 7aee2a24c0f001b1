/*
 * Runs as an asynchronous service loop that uploads Ethernet configuration signature files from
 * the device and compares them with the expected signatures held in DeviceConfigStateParameters.
 * The comparison result is written to an environment attribute. BeforeRun looks up and caches the
 * environment parameters brick, the expected-signature parameter and the flag attribute, and
 * refreshes the communication card flag. DoOneStep then performs one comparison, and any exception
 * it raises is caught so the loop continues.
 */
using System;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonDtmShared;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmServices.BaseTransferService.Ethernet
{
    /// <summary>
    /// Service that periodically computes the ethernet config signatures and compares with expected values.
    /// </summary>
    public class EthernetConfigSignatureService : AsynchronousServiceLoop
    {
        private readonly IDeviceBrick _deviceBrick;
        private ParametersManagerBrick _envirParametersManagerBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private DeviceConfigStateParameters _deviceConfigStateParameter;
        private IAttribute _isEthSignatureDifferent;
        /// <summary>
        /// Set in BeforeRun; when true, the option board signature is also compared.
        /// </summary>
        private bool _communicationCardExists;

        private const string EthernetConfigSignatureServiceServiceId = "EthernetConfigSignatureService";
        private const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string DeviceParameters = "DeviceParameters";
        private const string DeviceConfigStateManagement = "DeviceConfigStateManagement";
        private const string DeviceConfigStatePrm = "DeviceConfigStatePrm";
        private const string IsEthSignatureDifferentPath = "MDL#Environment|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";

        /// <summary>
        /// Read only when a communication card was detected in BeforeRun.
        /// </summary>
        protected virtual string OptionBoardSignatureFilePath { get { return "Proc:/Mod/Conf/A/ADV/IPCL/Config.sig"; }}
        protected virtual string EmbeddedSignatureFilePath { get { return "Proc:/Mod/Conf/1/BAS/IPCL/Config.sig"; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public EthernetConfigSignatureService(IServiceOwner serviceOwner)
            : base(EthernetConfigSignatureServiceServiceId, serviceOwner)
        {
            // If the owner is not an IDeviceBrick, _protocolsManager stays null.
            _deviceBrick = serviceOwner as IDeviceBrick;
            if (_deviceBrick != null)
            {
                _protocolsManager = _deviceBrick.ProtocolsManager;
            }

            const int waitTime = 12500;
            // Passes a wait time of 12500 to the base loop.
            ChangeWaitTime(waitTime);
        }


        public override bool BeforeRun(params object[] arguments)
        {
            // Cached lookups are tried again on each BeforeRun only while they are still null.
            if (_envirParametersManagerBrick == null && kernel != null)
            {
                _envirParametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ExtraDataPmPath);
            }
            
            var model = _deviceBrick?.ParametersManager?.GetModel(DeviceParameters);
            if (_deviceConfigStateParameter == null)
            {
                _deviceConfigStateParameter = model?.GetConfiguration(DeviceConfigStateManagement)?.GetParameter(DeviceConfigStatePrm) as DeviceConfigStateParameters;
            }

            var ramConfiguration =  model?.GetConfiguration("RAM");
            // Recomputed on every BeforeRun; if the parameter is missing, the previous flag value
            // is kept.
            var optionBoardType = ramConfiguration?.GetParameter("O1CT")?.GetAttribute("Value");
            if (optionBoardType != null)
            {
                // An ordinal, case-sensitive comparison against "ADV".
                _communicationCardExists = optionBoardType.AsString() == "ADV";
            }

            if (_isEthSignatureDifferent == null)
            {
                _isEthSignatureDifferent = _envirParametersManagerBrick?.GetElement(IsEthSignatureDifferentPath) as IAttribute;
            }
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void DoOneStep()
        {
            try
            {
                CheckEthernetSignature();
            }
            catch (Exception ex)
            {
            }
        }

        private void CheckEthernetSignature()
        {
            var ethernetSignature = GetEthernetSignature();
            // If _deviceConfigStateParameter was never found, this throws, and the flag attribute
            // is left unchanged for that step.
            var isEthSignatureDifferent = !string.Equals(_deviceConfigStateParameter.EmbeddedEthSignature, ethernetSignature, StringComparison.InvariantCultureIgnoreCase);

            if (_communicationCardExists)
            {
                var optionBoardSignature = GetOptionEthernetSignature();
                // The results are OR-ed, so a mismatch on either file sets the flag to true.
                isEthSignatureDifferent |= !string.Equals(_deviceConfigStateParameter.OptionEthSignature, optionBoardSignature, StringComparison.InvariantCultureIgnoreCase);
            }

            if (_isEthSignatureDifferent != null)
            {
                _isEthSignatureDifferent.ChangeFrom(this, isEthSignatureDifferent, true);
            }
        }

        private string GetOptionEthernetSignature()
        {
            var optionEthSignature = string.Empty;
            var fileContent = new UploadFileUtility(_protocolsManager).UploadConfPackageFile(OptionBoardSignatureFilePath);
            if (fileContent != null)
            {
                // BitConverter.ToString gives uppercase hyphenated hex, such as bytes {0x1A,0x2B}
                // becoming "1A-2B"; the ignore-case comparison also accepts lowercase expected
                // values.
                optionEthSignature = BitConverter.ToString(fileContent);
            }

            return optionEthSignature;
        }

        private string GetEthernetSignature()
        {
            var embeddedEthSignature = string.Empty;
            // A failed upload leaves an empty string, which matches only an empty expected
            // signature.
            var fileContent = new UploadFileUtility(_protocolsManager).UploadConfPackageFile(EmbeddedSignatureFilePath);
            if (fileContent != null)
            {
                embeddedEthSignature = BitConverter.ToString(fileContent);
            }

            return embeddedEthSignature;
        }
    }
}
