using System.Drawing;
using System.Resources;

namespace LordeVel.Properties
{
    /// <summary>The images of the maintenance report and switch controls (Properties/Resources.resx).</summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("LordeVel.Properties.Resources", typeof(Resources).Assembly));

        internal static Bitmap Pencil => (Bitmap)ResourceManager.GetObject("Pencil");

        internal static Bitmap SensorActive => (Bitmap)ResourceManager.GetObject("SensorActive");

        internal static Bitmap SensorInactive => (Bitmap)ResourceManager.GetObject("SensorInactive");
    }
}
