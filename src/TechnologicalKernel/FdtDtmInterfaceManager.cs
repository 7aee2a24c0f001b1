/*
 * Holds the state that every interface manager shares: the container, system tag, version, files
 * manager, data convertor and internal services provider. It forwards internal service calls to
 * that provider. The provider and the message executor are injected after construction through
 * setters, so SendInternalService can only be used after SetIntServicesProvider has supplied a
 * provider. Subclasses supply the convertor and implement event and external service handling.
 */
using System.Globalization;
using CommonTools.IO;
using Jigfdt.Fdt100;
using KernelInterfaces.Techno;
using KernelInterfaces.Architecture;

namespace TechnologicalKernel
{
    /// <summary>
    /// Contains all the basic stuff all FDT/DTM interface managers must have.
    /// </summary>
    internal abstract class FdtDtmInterfaceManager
    {
        #region Attributes

        protected string systemTag;
        protected FdtDtmDataConvertor fdtDtmDataConvertor;
        protected FilesManager filesManager;
        protected IFdtContainer fdt;

        protected FdtDtmVersion fdtVersion;

        protected CultureInfo defaultCulture;

        public IInternalServicesProvider servicesProvider;
        protected IMessageExecutor akMessenger;

        #endregion

        protected delegate string ExecuteInternalServiceDel(string serviceId, string arguments);

        #region Constructor

        public FdtDtmInterfaceManager(IFdtContainer fdt, string systemTag, FdtDtmVersion fdtVersion, FilesManager filesManagerToUse)
        {
            this.fdt = fdt;
            this.systemTag = systemTag;
            this.filesManager = filesManagerToUse;

            this.fdtVersion = fdtVersion;

            // A fixed en-US culture, independent of the machine's settings.
            this.defaultCulture = new CultureInfo("en-US");
        }

        #endregion

        #region IDtmServicesProvider Members

        public abstract string ExecuteExternalService(string serviceId, string serviceArgs);

        #endregion

        #region IDtmEvents Members

        public abstract void OnEvent(string eventId, string eventArgs);

        #endregion

        #region Service methods

        public void SetIntServicesProvider(IInternalServicesProvider intServicesProvider)
        {
            this.servicesProvider = intServicesProvider;
        }

        public void SetAKMessnger(IMessageExecutor akMessageExecutor)
        {
            this.akMessenger = akMessageExecutor;
        }

        /// <summary>
        /// Throws NullReferenceException if no provider has been set yet.
        /// </summary>
        public string SendInternalService(string serviceId, string arguments)
        {
            return (string)this.servicesProvider.ExecuteInternalService(serviceId, arguments);
        }
        #endregion

    }
}
