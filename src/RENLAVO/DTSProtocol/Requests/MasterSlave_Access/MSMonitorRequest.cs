using ArchitectureLayer.Architecture;
using DriveTransportServices.DriveTransportTypes;

namespace RENLAVO.DTSProtocol.Requests.MasterSlave_Access
{
    /// <summary>
    /// Reads the master/slave monitoring data of the drives linked to this one. Answers { true,
    /// the monitoring bytes }, or { false, null }.
    /// </summary>
    public class MSMonitorRequest : DTSRequest
    {
        public MSMonitorRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("MSMonitor", eDTSService.MasterSlaveMonitor, kernel, ownerProtocol)
        {
        }

        protected override byte[] EncodeData(object[] arguments)
        {
            return new byte[0];
        }

        protected override object[] DecodeData(eResponseCode code, byte[] data)
        {
            return code == eResponseCode.OK ? new object[] { true, data } : new object[] { false, null };
        }
    }
}
