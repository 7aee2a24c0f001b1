using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace BriraTix.Connect
{
    /// <summary>
    /// Burst parameters write service
    /// </summary>
    [DefaultService(true)]
    public class FortisSystemWriteParametersService : SynchronousService
    {
        private const string SERVICE_ID = "WriteSynchronizedParameters";

        /// <summary>
        /// Burst parameter write service constructor
        /// </summary>
        /// <param name="serviceOwner">Service owner</param>
        public FortisSystemWriteParametersService(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {

        }

        /// <summary>
        /// Executes the burst process
        /// </summary>
        /// <param name="arguments">No argument</param>
        /// <returns>Execution result</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Always reports success. No parameters are written here.
            return new object[] { true };
        }
    }
}
