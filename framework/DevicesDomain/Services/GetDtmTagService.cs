using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>GetDtmTag: the tag SetDtmTag kept, empty before the frame gave one.</summary>
    [DefaultService(true)]
    public class GetDtmTagService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public GetDtmTagService(DeviceServicesBrick serviceOwner)
            : base("GetDtmTag", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { device.environment?.GetAttribute(SetDtmTagService.DtmTagPath)?.AsString() ?? string.Empty };
        }
    }
}
