/*
 * Sets the kernel's IsControlInterface flag from one boolean wrapped in a nested object array. A
 * one-element array reports whether the flag was set.
 */
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Architecture.Attributes;


namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    internal class SetFrameCallbackService : SynchronousService
    {
        public SetFrameCallbackService(IServiceOwner serviceOwner)
            : base("SetFrameCallback", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;
            // Expects a shape like new object[] { new object[] { true } }. Any other shape leaves
            // the flag unchanged and returns false.
            if (arguments != null && arguments.Length == 1 && arguments[0] is object[])
            {
                object[] parms = arguments[0] as object[];
                if (parms.Length == 1 && parms[0] is bool)
                {
                    bool supported = (bool)parms[0];
                    kernel.IsControlInterface = supported;
                    result = true;
                }
            }
            return new object[] { result };
        }
    }
}
