using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

namespace DevicesDomain.Services
{
    /// <summary>
    /// VerifyCurrentInstanceData, which the system device's VerifyInstanceData asks (053): whether
    /// the data of another DTM (its instance data, &lt;DTM&gt;&lt;device id&gt;&lt;group&gt;&lt;parameter id value/&gt;)
    /// would fit this DTM: each value of a parameter a device of this DTM holds must be one that
    /// parameter's Value can take (readable by its data type and inside its range).
    /// </summary>
    [DefaultService(true)]
    public class VerifyCurrentInstanceDataService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public VerifyCurrentInstanceDataService(DeviceServicesBrick serviceOwner)
            : base("VerifyCurrentInstanceData", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            XmlDocument data = new XmlDocument { XmlResolver = null };
            data.LoadXml(arguments != null && arguments.Length > 0 ? arguments[0] as string ?? string.Empty : string.Empty);
            foreach (KeyValuePair<DeviceBrick, IConfiguration> ram in device.DriveRamConfigurations())
            {
                foreach (XmlElement value in data.SelectNodes("//device[@id='" + ram.Key.DeviceId + "']/group/parameter"))
                {
                    IParameter parameter = ram.Value.GetParameters().FirstOrDefault(p => p.Id == value.GetAttribute("id"));
                    if (parameter != null && !Fits(parameter.GetAttribute("Value") as Attribute, value.GetAttribute("value")))
                    {
                        return new object[] { false };
                    }
                }
            }
            return new object[] { true };
        }

        private static bool Fits(Attribute attribute, string value)
        {
            if (attribute == null || attribute.DataType == null)
            {
                return true;
            }
            // The instance data give an enumerated value by its number (AsObject), the data type reads its code.
            if (attribute is IEnumerableAttribute enumerated && enumerated.GetCodeFromValue(value) is string code)
            {
                value = code;
            }
            if (!attribute.DataType.CanParse(value))
            {
                return false;
            }
            return attribute.Range == null || attribute.Range.IsInRange(attribute.DataType.ParseStringValue(value));
        }
    }
}
