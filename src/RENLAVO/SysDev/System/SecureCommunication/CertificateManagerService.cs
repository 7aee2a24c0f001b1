/*
 * Loads a certificate pair for a device module. Each execution takes the certificate type from the
 * first argument and builds a persistence manager and a certificate info object for that type. It
 * then decrypts two files under a base path into the info's private and public bytes. DoExecute
 * always runs InitializeContainers first, which needs a derived class to have set _dtmIdentifier
 * and the two file names. GetCertificateFilePath is the point where subclasses choose the base
 * folder. The result pair is the success flag and the info object.
 */
using System;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.CertificateManager.PersistenceManagement;
using RENLAVO.SysDev.System.SecureCommunication;

namespace RENLAVO.SysDev.System.SecureCommunication
{
	/// <summary>
	/// Base class for a certificate manager service.
	/// </summary>
	public abstract class CertificateManagerService : SynchronousService
	{
		#region Private members

		/// <summary>
		/// Owner cast to IDeviceBrick; null when the owner does not implement it.
		/// </summary>
		private readonly IDeviceBrick _ownerDeviceBrick;
        private string _baseFilePath = string.Empty;
        private const string _ServiceID = "CertificateManagerService";
        private ICertificateInfo _certificateInfo;
        private ICertificatePersistenceManager _certificateManager;
        /// <summary>
        /// Kept between executions, so when the first argument is missing or not a defined
        /// CertificateTypes value, the type from an earlier call (or the enum default) is used.
        /// </summary>
        private CertificateTypes _certificateType;

		#endregion

        #region Protected members

        /// <summary>
        /// Must be set by a derived class before execution; while it is empty, InitializeContainers
        /// creates nothing and execution reports failure.
        /// </summary>
        protected string _dtmIdentifier = string.Empty;
        protected string _privateCertFileName = string.Empty;
        protected string _publicCertFileName = string.Empty;

        #endregion

        #region "Constructors"

		/// <summary>
		/// Constructor of the <see cref="CertificateManagerService"/> class.
		/// </summary>
		/// <param name="serviceOwner">Reference  to the service owner.</param>
		protected CertificateManagerService(IArchitectureElement serviceOwner)
            : base(_ServiceID, serviceOwner as IServiceOwner)
        {
            // Get the owner module
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        #endregion

        #region Service Execution

        protected override object[] DoExecute(params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0 && Enum.IsDefined(typeof(CertificateTypes), arguments[0]))
            {
                _certificateType = (CertificateTypes) arguments[0];
            }

            var success = InitializeContainers();

            if (success && _certificateManager != null && !string.IsNullOrEmpty(_baseFilePath) && _certificateInfo != null)
            {
                // File names are appended straight to the base path, which ends with its separator.
                var decrytedPvtKey = _certificateManager.DecryptCertificateFile(_baseFilePath + _privateCertFileName, true);
                // The flag passed to DecryptCertificateFile is true for the private file and false
                // for the public one.
                _certificateInfo.PrivateCertificateBytes = decrytedPvtKey;

                var decrytedPubKey = _certificateManager.DecryptCertificateFile(_baseFilePath + _publicCertFileName, false);
                _certificateInfo.PublicCertificateBytes = decrytedPubKey;
            }
            else
            {
                success = false;
            }

            // The info field is not cleared on failure, so a failed call can still return the info
            // object built by an earlier execution.
            return new object[] { success, _certificateInfo };
        }

        #endregion

        #region Service helper functions

        private bool InitializeContainers()
        {
            bool status = false;

            if (!string.IsNullOrEmpty(_dtmIdentifier))
            {
                _baseFilePath = GetCertificateFilePath();
                _certificateManager = new CertificatePersistenceManager();

                // Initialize CertificateInfo through CertificateInfoFactory
                var ciFactory = new CertificateInfoFactory(_certificateType);
                _certificateInfo = ciFactory.GetCertificateInfo();

                //Construct base path and call certificate manager Initialize()
                status = Convert.ToBoolean(_certificateManager.Initialize(_dtmIdentifier, _baseFilePath));
            }

            return status;
        }

        #endregion

		protected virtual string ServiceDataProviderPath
		{
			get
			{
				return "ServiceCertificates";
			}
		}

        protected virtual string GetCertificateFilePath()
        {
            string binPath = string.Empty;
            try
            {
                // With no kernel the null-conditional yields null, the concatenation gives just
                // "\", and the next line trims that to an empty string.
                string path = kernel?.GetFullAbsoluteBinPath("") + @"\";
                // For example "C:\bin\" becomes "C:\bin\\" and then "C:\bin\" again; any failure
                // here is swallowed and leaves the path empty.
                binPath = path.Substring(0, path.Length - 1);
            }
            catch (Exception)
            {}
            return binPath;
        }
	}
}
