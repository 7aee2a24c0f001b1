/*
 * Holds a parameter's code, description and logical address as plain fields.
 */
namespace ZenbeLio.OB.Profinet.CAL.V2.ServicesV1.Print
{
    internal struct DeviceParam
    {
        public string Code;
        public string Description;
        public string LogicalAddress;
    }
}
