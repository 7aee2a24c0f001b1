using System;
using System.IO;
using System.Reflection;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.System.SecureCommunication;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.Common
{
    /// <summary>
    /// This class task is to save and provide the Certificates from the Current System path
    /// </summary>
    [DefaultService(true)]
    public class K2CertificateManagerService : CertificateManagerService
    {
        /// <summary>
        /// service described excutee state PM
        /// </summary>
        private ParametersManagerBrick _environmentPM;

        /// <summary>
        /// service described excutee state
        /// </summary>
        private IAttribute _serviceAuthenticateState;

        /// <summary>
        /// Initializes a new instance of the <see cref="K2CertificateManagerService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The Owner.</param>
        public K2CertificateManagerService(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        /// Befores the execute factory.
        /// </summary>
        /// <returns>The execution flag</returns>
        public override bool BeforeExecute()
        {
            try
            {
                // this.kernel.DomainId in the argument is evaluated before the null-conditional
                // lookup, so a null kernel throws and is absorbed, leaving both fields null.
                this._environmentPM = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(string.Format("{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel", this.kernel.DomainId));
                this._serviceAuthenticateState = this._environmentPM?.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value") as IAttribute;
            }
            catch (Exception)
            {
            }

            // Base BeforeExecute runs even when the lookup failed.
            return base.BeforeExecute();
        }

        /// <summary>
        /// Executes service logic
        /// </summary>
        /// <param name="arguments">arguments</param>
        /// <returns> object of results</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool serviceState = default;

            try
            {
                // A non-bool attribute value counts as false.
                if (this._serviceAuthenticateState != null && this._serviceAuthenticateState.AsObject() is bool serviceValue)
                {
                    serviceState = serviceValue;
                }

                if (this._serviceAuthenticateState != null && serviceState)
                {
                    // Service authentication uses a fixed identifier and the services key files.
                    this._dtmIdentifier = "C7F232BE-CF81-4268-9F97-7E6F2D500D06";
                    this._privateCertFileName = "services_sigprivkey.bcert";
                    this._publicCertFileName = "services_sigpubkey.bcert";
                }
                else
                {
                    this._dtmIdentifier = string.Concat(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty), "1E884F54-3AEF-4C3A-AAED-7FF00E095353");
                    this._privateCertFileName = "DTM_sigprivkey.bcert";
                    this._publicCertFileName = "DTM_sigpubkey.bcert";
                }
            }
            catch (Exception)
            {
            }

            // Base execution runs with whatever fields were set, including the defaults if an
            // exception occurred.
            return base.DoExecute(arguments);
        }

        /// <summary>
        /// Gets the Certificate file path defined in Configuration.
        /// </summary>
        /// <returns>The path of the Certificates</returns>
        protected override string GetCertificateFilePath()
        {
            string path = string.Empty;
            try
            {
                // Uses AsBoolean here, while DoExecute reads AsObject; both must agree for the key
                // files to be paired with the right folder.
                if (this._serviceAuthenticateState != null && this._serviceAuthenticateState.AsBoolean())
                {
                    // The folder is under CommonApplicationData, with the provider path and a
                    // trailing separator.
                    path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zallanex Electric"), "AltivarProcess\\" + this.ServiceDataProviderPath + "\\");
                }
                else
                {
                    path = base.GetCertificateFilePath();
                }
            }
            catch (Exception)
            {
            }

            // An exception returns an empty path.
            return path;
        }
    }
}
