namespace ArchitectureLayer.Services
{
    /// <summary>
    /// A service that runs on the caller's thread. A caller may first ask it to get ready
    /// (BeforeExecute, through the manager's Init calls), then execute it any number of times, and
    /// end with EndExecute.
    /// </summary>
    public abstract class SynchronousService : Service
    {
        protected SynchronousService(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        /// <summary>True between a BeforeExecute that accepted and the next EndExecute.</summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Gets the service ready for the following executions; false refuses them. The base
        /// accepts when the owner is attached to a kernel.
        /// </summary>
        public virtual bool BeforeExecute()
        {
            return kernel != null;
        }

        /// <summary>Ends the series of executions opened by BeforeExecute.</summary>
        public virtual void EndExecute()
        {
            Initialized = false;
        }

        /// <summary>Runs the service on the caller's thread.</summary>
        public object[] Execute(params object[] arguments)
        {
            return DoExecute(arguments);
        }

        internal bool Init()
        {
            Initialized = BeforeExecute();
            return Initialized;
        }

        protected abstract object[] DoExecute(params object[] arguments);
    }
}
