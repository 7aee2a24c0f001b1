namespace ArchitectureLayer.Services
{
    /// <summary>
    /// A service the services manager runs on a thread of its own: BeforeRun decides whether the
    /// run starts, OnRun does the work, and AfterRun gives the result handed to the launcher.
    /// </summary>
    public abstract class AsynchronousService : Service
    {
        protected AsynchronousService(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        /// <summary>Called on the launcher's thread; false: the run does not start.</summary>
        public abstract bool BeforeRun(params object[] arguments);

        /// <summary>
        /// Called on the run's thread once OnRun returned; interupted tells whether the run was
        /// stopped from outside or failed.
        /// </summary>
        public abstract object[] AfterRun(bool interupted, params object[] arguments);

        protected abstract void OnRun(params object[] arguments);

        internal void Run(object[] arguments)
        {
            OnRun(arguments);
        }

        /// <summary>The run this service is in, while it runs (set by the services manager).</summary>
        internal ServiceRun CurrentRun { get; set; }
    }
}
