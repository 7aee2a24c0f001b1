/*
 * Answers a synchronous service request with a one-element array holding the DTM type ID that each
 * concrete subclass supplies, ignoring any arguments.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.APMData
{
    public abstract class GetDtmDetailsService : SynchronousService
    {
        /// <summary>
        /// Supplied by subclasses and returned unchanged as the service's only result.
        /// </summary>
        protected abstract string DtmTypeID { get; }

        private const string ServiceId = "GetDtmDetailsService";

        public GetDtmDetailsService(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { DtmTypeID };
        }
    }
}
