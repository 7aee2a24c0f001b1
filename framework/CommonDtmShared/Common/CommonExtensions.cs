using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared.Common
{
    /// <summary>Helpers on the device bricks the common services work on.</summary>
    public static class CommonExtensions
    {
        /// <summary>The topmost device above the given one (the device itself when it has no parent).</summary>
        public static IDeviceBrick GetRootDevice(this IDeviceBrick device)
        {
            IDeviceBrick root = device;
            while (root?.ParentDevice != null)
            {
                root = root.ParentDevice;
            }
            return root;
        }
    }
}
