namespace ATVK2Dtm.OB.Profinet.Services.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The strings of the Profinet print summary, from Resources.resx.</summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ATVK2Dtm.OB.Profinet.Services.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string IPAddress => resourceManager.GetString("IPAddress", Culture);

        internal static string IPAddressDHCP => resourceManager.GetString("IPAddressDHCP", Culture);

        internal static string IPGate => resourceManager.GetString("IPGate", Culture);

        internal static string IPGateDHCP => resourceManager.GetString("IPGateDHCP", Culture);

        internal static string IPMask => resourceManager.GetString("IPMask", Culture);

        internal static string IPMaskDHCP => resourceManager.GetString("IPMaskDHCP", Culture);

        internal static string IpAssignmentmode => resourceManager.GetString("IpAssignmentmode", Culture);

        internal static string MacAddress => resourceManager.GetString("MacAddress", Culture);

        internal static string PNU => resourceManager.GetString("PNU", Culture);

        internal static string PPOProfile => resourceManager.GetString("PPOProfile", Culture);

        internal static string Profinet => resourceManager.GetString("Profinet", Culture);
    }
}
