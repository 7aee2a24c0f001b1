using System;
using System.Globalization;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetCurrentLanguage: the frame's language (SetCurrentLanguageArgs languageId, a Windows
    /// language id such as 1033) becomes the culture of the user interface; SetCurrentLanguageRet
    /// accepted is false for an id no culture has.
    /// </summary>
    [DefaultService(true)]
    public class SetCurrentLanguageService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public SetCurrentLanguageService(DeviceServicesBrick serviceOwner)
            : base("SetCurrentLanguage", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool accepted = false;
            int languageId;
            if (int.TryParse(ServiceBuffers.ReadAttribute(arguments, "SetCurrentLanguageArgs", "languageId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out languageId))
            {
                try
                {
                    device.Language = CultureInfo.GetCultureInfo(languageId);
                    ServicesManager services = kernel.ServicesManager as ServicesManager;
                    if (services != null)
                    {
                        services.UICulture = device.Language;
                    }
                    accepted = true;
                }
                catch (ArgumentException)
                {
                    // CultureNotFoundException: no culture has this id.
                }
            }
            return new object[] { ServiceBuffers.Write("SetCurrentLanguageRet", null, "accepted", accepted ? "true" : "false") };
        }
    }
}
