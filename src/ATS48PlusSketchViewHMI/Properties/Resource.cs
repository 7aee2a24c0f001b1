namespace ATS48PlusSketchViewHMI.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The strings of the ATS48Plus sketch view panels, from Resource.resx.</summary>
    internal static class Resource
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ATS48PlusSketchViewHMI.Properties.Resource", typeof(Resource).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string COMMUNICATION_IN => resourceManager.GetString("COMMUNICATION_IN", Culture);

        internal static string COMMUNICATION_OUT => resourceManager.GetString("COMMUNICATION_OUT", Culture);

        internal static string IOProfileHeader => resourceManager.GetString("IOProfileHeader", Culture);

        internal static string ProtocolAndDeviceProfile => resourceManager.GetString("ProtocolAndDeviceProfile", Culture);

        internal static string SecurityChangePasswordHeader => resourceManager.GetString("SecurityChangePasswordHeader", Culture);
    }
}
