using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// System service in charge of to write special parameter.
    /// </summary>
    [DefaultService(true)]
    public class SystemWriteParametersService : SynchronousService
    {
        /// <summary>
        /// Service Id.
        /// </summary>
        private const string ServiceId = "WriteSynchronizedParameters";

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemWriteParametersService" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public SystemWriteParametersService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        /// <summary>
        /// DoExecute.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Return object.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Always reports success without writing anything.
            return new object[] { true };
        }
    }
}
