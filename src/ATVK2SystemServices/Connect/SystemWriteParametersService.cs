/*
 * Registers the synchronous service "WriteSynchronizedParameters". It writes nothing and always
 * returns a single true element, whatever arguments it receives.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace ATVK2SystemServices.Connect
{
    [DefaultService(true)]
    public class SystemWriteParametersService : SynchronousService
    {
        public SystemWriteParametersService(IServiceOwner serviceOwner) :
            base("WriteSynchronizedParameters", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { true };
        }
    }
}
