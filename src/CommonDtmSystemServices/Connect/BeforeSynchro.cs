/*
 * Runs the BeforeConnectedMode service on a sub-device and reduces its results to one boolean, so
 * callers always get a one-element array.
 */
using ArchitectureLayer.Services;

namespace CommonDtmSystemServices.Connect
{
    public class BeforeSynchro : SynchronousConnectService
    {
        private const string BeforeConnectedModeService = "BeforeConnectedMode";
        public BeforeSynchro(IServiceOwner serviceOwner) : base(BeforeConnectedModeService, serviceOwner, BeforeConnectedModeService) { }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false when no sub-device ran the service, the results are empty, or the first
            // item is not a bool; results {"x"} yield {false}.
            bool value = false;
            var results = DoExecuteOnDevice(arguments);
            if (results != null && results.Length > 0)
            {
                var returnValue = results[0];
                if (returnValue is bool)
                {
                    var returnBool = (bool) returnValue;
                    value = returnBool;
                }
            }
            return new object[] { value }; 
        }
    }
}
