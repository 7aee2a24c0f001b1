using System;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using CommonParameterTemplates;
using ATS48PlusServicesCommon.Utilities;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;

namespace Ats48PlusDtmServices.DeviceConfigurationStateService
{
    /// <summary>
    /// Ethernet Settings AsynchronousService
    /// </summary>
    public class EthernetConfigSignatureService : AsynchronousServiceLoop
    {
        #region private consts

        private const string ServiceId = "EthernetConfigSignatureService";

        #endregion

        #region Private Attributes

        private readonly IDeviceBrick _deviceBrick;
        private ParametersManagerBrick _envirParametersManagerBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private DeviceConfigStateParameters _deviceConfigStateParameter;
        private IAttribute _isEthSignatureDifferent;
        private bool _communicationCardExists;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetConfigSignatureService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public EthernetConfigSignatureService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;

            // Without a device brick the protocols manager stays null and signature uploads have
            // no channel.
            if (_deviceBrick != null){ _protocolsManager = _deviceBrick.ProtocolsManager; }

            int WaitTimeMilliSeconds = 12500;
            // set the asynchronous chronogram time
            base.ChangeWaitTime(WaitTimeMilliSeconds);
        }
        #endregion

        #region Interface Implementation
        /// <summary>
        /// Method to be overriden by derived classes in order to handle the actions before the Run loop
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// a boolean flag indicating if the Run loop may be launched
        /// </returns>
        public override bool BeforeRun(params object[] arguments)
        {
            if (_envirParametersManagerBrick == null)
            {
                _envirParametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            }

            IModel deviceParamModel = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters");

            // Each lookup is resolved once and reused across later runs of the loop.
            if (this._deviceConfigStateParameter == null)
            {
                IConfiguration deviceConfigStateConfig = deviceParamModel?.GetConfiguration("DeviceConfigStateManagement");
                this._deviceConfigStateParameter = deviceConfigStateConfig?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            }

            IConfiguration configuration = deviceParamModel?.GetConfiguration("RAM");
            IParameter parameter = configuration?.GetParameter("O1CT");
            IExtendedAttribute attribute = parameter?.GetAttribute("Value");

            if (attribute != null)
            {
                // The card flag is refreshed on every BeforeRun and stays at its previous value
                // when the O1CT attribute cannot be found.
                _communicationCardExists = attribute.AsString() == "ADV";
            }

            if (this._isEthSignatureDifferent == null)
            {
                string isEthSignatureDiffId = "MDL#Environment|CFG#ApplicativeStates|ATB#IsEthSignatureDifferent";
                this._isEthSignatureDifferent = _envirParametersManagerBrick?.GetElement(isEthSignatureDiffId) as IAttribute;
            }

            return true;
        }

        /// <summary>
        /// Method to be overriden by derived classes in order to handle the actions after the Run loop
        /// </summary>
        /// <param name="interupted">if set to <c>true</c> if the method ends because of an external action.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// the result of the asynchronous service execution
        /// </returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { };
        }

        /// <summary>
        /// Method to perform a single step of the current asynchronous
        /// service, to be defined
        /// </summary>
        protected override void DoOneStep()
        {
            //Check configuration signature
            CheckEthernetSignature();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Check ethernet configuration change
        /// </summary>
        private void CheckEthernetSignature()
        {
            if (_communicationCardExists)
            {
                string optionEthSignature = GetOptionEthernetSignature();

                // Assumes the state parameter was found in BeforeRun. An upload that returns
                // nothing gives an empty string, which counts as different from any stored
                // signature.
                bool isSignatureDifferent = !string.Equals(_deviceConfigStateParameter.OptionEthSignature, optionEthSignature, StringComparison.InvariantCultureIgnoreCase);

                _isEthSignatureDifferent?.ChangeFrom(this, isSignatureDifferent);
            }
        }

        private string GetOptionEthernetSignature()
        {
            string result = string.Empty;
            string ethernetConfigPath = "Proc:/Mod/Conf/A/ADV/IPCL/Config.sig";

            UploadFileUtility uploadFileUtility = new UploadFileUtility(this._protocolsManager);
            byte[] ethernetConfigSignature = uploadFileUtility.UploadConfPackageFile(ethernetConfigPath);

            if (ethernetConfigSignature != null)
            {
                // Hyphenated hex text, in the same form the device state service uses for its
                // signature.
                result = BitConverter.ToString(ethernetConfigSignature);
            }

            return result;
        }
        #endregion
    }
}
