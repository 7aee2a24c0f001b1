using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetDtmTag: the tag the frame gives the DTM (its parameters' fdt:tag), kept in the environment
    /// model's MDL#Environment|CFG#ProjectInformation|ATB#DtmTag, which the device's services read.
    /// </summary>
    [DefaultService(true)]
    public class SetDtmTagService : SynchronousService
    {
        internal const string DtmTagPath = "MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";

        private readonly DeviceServicesBrick device;

        public SetDtmTagService(DeviceServicesBrick serviceOwner)
            : base("SetDtmTag", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool changed = device.environment?.GetAttribute(DtmTagPath)?.ChangeFromString(this, arguments[0] as string ?? string.Empty, true) ?? false;
            return new object[] { changed.ToString() };
        }
    }
}
