/*
 * Converts raw fault and HMIS status bytes into LftParameterEnumValues by a direct cast, so the
 * base fault context service gets enum values instead of bytes. A byte with no matching member
 * still casts, yielding an unnamed enum value.
 */
using static AtsOptimumServicesCommon.ParameterEnums;
using CommonDtmServices.Fault;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDtmServices.Fault
{
    public class AtsOptimumFaultContextDataService : FaultContextDataService
    { 
        public AtsOptimumFaultContextDataService(IDeviceBrick deviceBrick) : base(deviceBrick) { }

  
        protected override object GetCurrentFaultValue(byte currentFault)
        {
            return (LftParameterEnumValues)(currentFault);
        }

        protected override object GetHMISCode(byte hmisStatus)
        {
            return (LftParameterEnumValues)hmisStatus;
        }
    }
}
