/*
 * Declares a plain value struct holding a parameter's code, description and logical address.
 */
namespace Ats48PlusEthernetServices.Print
{
    struct DeviceParam
    {
        public string Code;
        public string Description;
        public string LogicalAddress;
    }

}
