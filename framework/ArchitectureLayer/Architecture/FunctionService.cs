using ArchitectureLayer.Services;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The service behind a function of a functions model: started like any asynchronous service
    /// (the functions manager starts it when the function is asked for), it runs ExecuteFunction,
    /// and AfterRun reports whether the function ran. DoExecute runs the same steps on the
    /// caller's thread.
    /// </summary>
    public abstract class FunctionService : AsynchronousService
    {
        /// <summary>The owner, as the device brick the function works on.</summary>
        protected readonly IServiceOwner deviceBrick;

        private bool functionResult;

        protected FunctionService(string functionModelId, string serviceId, IArchitectureElement serviceOwner)
            : base(serviceId, serviceOwner as IServiceOwner)
        {
            this.functionModelId = functionModelId;
            deviceBrick = serviceOwner as IServiceOwner;
        }

        /// <summary>Id of the function in its functions model; a derived service may set it (112).</summary>
        protected string functionModelId;

        /// <summary>Id of the function in its functions model.</summary>
        public string FunctionModelId => functionModelId;

        /// <summary>The base accepts the run when the owner is attached to a kernel.</summary>
        public override bool BeforeRun(params object[] arguments)
        {
            return kernel != null;
        }

        /// <summary>The base reports what ExecuteFunction returned, or false when interrupted.</summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { !interupted && functionResult };
        }

        protected override void OnRun(params object[] arguments)
        {
            functionResult = false;
            functionResult = ExecuteFunction();
        }

        /// <summary>Runs the function on the caller's thread: BeforeRun, ExecuteFunction, AfterRun.</summary>
        public object[] Execute(params object[] arguments)
        {
            return DoExecute(arguments);
        }

        protected virtual object[] DoExecute(params object[] arguments)
        {
            if (!BeforeRun(arguments))
            {
                return new object[] { false };
            }
            OnRun(arguments);
            return AfterRun(false, arguments);
        }

        /// <summary>Does the function's work; true when it ran through.</summary>
        protected abstract bool ExecuteFunction();
    }
}
