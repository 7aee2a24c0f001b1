using System;
using System.IO;
using System.Reflection;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.System.SecureCommunication;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices.Common
{
    /// <summary>
    /// Service in charge of the identification with certificates.
    /// </summary>
    [DefaultService(true)]
    public class AtsBasicCertificateManagerService : CertificateManagerService
    {
        /// <summary>
        /// Environment parameter model
        /// </summary>
        private ParametersManagerBrick _environmentPM = null;

        /// <summary>
        /// The extradata parameter model
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// The service authenticate state path
        /// </summary>
        private const string SERVICE_AUTHENTICATE_STATE = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";

        /// <summary>
        /// The service authenticate state attribute
        /// </summary>
        private IAttribute _serviceAuthenticateState = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicCertificateManagerService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public AtsBasicCertificateManagerService(IArchitectureElement serviceOwner)
           : base(serviceOwner)
        {
        }

        /// <summary>
        /// Shoulds the call before execute service.
        /// </summary>
        /// <returns>Return value.</returns>
        public override bool BeforeExecute()
        {
            // The model path is built per domain, e.g. domain "X" gives
            // "X#SystemDeviceModule#...".
            this._environmentPM = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(
                    string.Format(EXTRADATA_PARAMETERMODEL_PATH, this.kernel.DomainId));

            // Null when the model or attribute is missing, which makes DoExecute take the default
            // identity.
            this._serviceAuthenticateState = this._environmentPM?.GetElement(SERVICE_AUTHENTICATE_STATE) as IAttribute;

            // Fields are set before the base runs so DoExecute and the file path see this call's
            // state.
            return base.BeforeExecute();
        }

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="arguments">The arguments</param>
        /// <returns>The object created during execution</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Only a boolean true selects the service identity; null or non-bool values fall back
            // to the module identity.
            if (this._serviceAuthenticateState != null && this._serviceAuthenticateState.AsObject() is bool authenticateState
                && authenticateState)
            {
                this._dtmIdentifier = "C7F232BE-CF81-4268-9F97-7E6F2D500D06";
                this._privateCertFileName = "services_sigprivkey.bcert";
                this._publicCertFileName = "services_sigpubkey.bcert";
            }
            else
            {
                this._dtmIdentifier = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty) +
                                 "9536E1BE-216A-4BF9-96B2-730A4DBE29F5";
                this._privateCertFileName = "DTM_sigprivkey.bcert";
                this._publicCertFileName = "DTM_sigpubkey.bcert";
            }

            return base.DoExecute(arguments);
        }

        /// <summary>
        /// Gets the certificate file path.
        /// </summary>
        /// <returns>The file path.</returns>
        protected override string GetCertificateFilePath()
        {
            string dataProviderFolderPath = string.Empty;

            try
            {
                // AsBoolean is used here, while DoExecute tests AsObject; both must agree for a
                // consistent identity and path.
                if (this._serviceAuthenticateState != null && this._serviceAuthenticateState.AsBoolean())
                {
                    dataProviderFolderPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zallanex Electric"), @"AltivarProcess\" + this.ServiceDataProviderPath + @"\");
                }
                else
                {
                    dataProviderFolderPath = base.GetCertificateFilePath();
                }
            }
            catch (Exception)
            {
            }

            // An empty string is returned if building the path throws.
            return dataProviderFolderPath;
        }
    }
}
