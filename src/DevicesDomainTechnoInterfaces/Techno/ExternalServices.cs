/*
 * Declares four public string constants, and each value is spelled exactly as its constant name,
 * including Embbedded with two b's.
 */
using System;

namespace DevicesDomainTechnoInterfaces.Techno
{
   public class ExternalServices
    {
        public const String OpenScreenInEmbbeddedWindow = "OpenScreenInEmbbeddedWindow";
        public const String OpenScreenInModalWindow = "OpenScreenInModalWindow";
        public const String OpenScreenMessageInModalWindow = "OpenScreenMessageInModalWindow";
		public const string ComRequest = "ComRequest";
	}
}
