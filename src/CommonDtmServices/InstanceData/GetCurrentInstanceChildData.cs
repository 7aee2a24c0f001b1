using System.Xml;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.InstanceData
{
    public class GetCurrentInstanceChildData : SynchronousService
    {
        private const string GET_INSTANCE_DATA_SERVICE_ID = "GetCurrentInstanceChildData";

        /// <summary>
        /// Null when the owner is not an IDeviceBrick; GetInstanceData dereferences it without a
        /// check.
        /// </summary>
        IDeviceBrick _deviceBrick;


        public GetCurrentInstanceChildData(IServiceOwner serviceOwner) : base(GET_INSTANCE_DATA_SERVICE_ID, serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }
        /// <summary>
        /// Arguments are ignored; the result is a one-element array holding the XML string.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var curInstData = GetInstanceData(_deviceBrick);
            return new object[] { curInstData };
        }
        /// <summary>
        /// Same conversion as in GetCompareInstanceData: an exception or an empty result returns
        /// the raw string, and otherwise the first result element is cast to string.
        /// </summary>
        public string GetDisplayModeValueFromRawValue(string comparedValue, IAttribute editAttribute)
        {
            var displayModeValue = comparedValue;
            object[] resValues;
            try
            {
                resValues = _deviceBrick.Kernel.ServicesManager.ExecuteInternalService(
                                            "ParametersManagerServices", PMServicesType.GetDisplayConvertValue, editAttribute, displayModeValue);
            }
            catch
            {
                resValues = null;
            }


            if (resValues != null && resValues.Length != 0)
            {
                displayModeValue = (string)resValues[0];

            }

            return displayModeValue;
        }
        /// <summary>
        /// Assumes the DeviceParameters model and its AllParameters group exist; if either is
        /// missing, the chained calls throw NullReferenceException.
        /// </summary>
        private string GetInstanceData(IDeviceBrick device)
        {
            var xdoc = new XmlDocument();

            var node = xdoc.CreateElement("device");
            var attribute = xdoc.CreateAttribute("id");
            attribute.Value = device.DeviceId;
            node.Attributes.Append(attribute);
            xdoc.AppendChild(node);
            var allParamGroup = device.ParametersManager.GetModel("DeviceParameters").GetGroup("AllParameters");
            var groupNode = xdoc.CreateElement("group");
            attribute = xdoc.CreateAttribute("id");
            attribute.Value = allParamGroup.Id;
            groupNode.Attributes.Append(attribute);
            node.AppendChild(groupNode);

            // Only parameters held directly by AllParameters go into this first group; parameters
            // in subgroups are written by the next loop.
            foreach (var param in allParamGroup.GetParameters())
            {
                var paramNode = xdoc.CreateElement("parameter");
                var paramIdAttribute = xdoc.CreateAttribute("id");
                var paramValueAttribute = xdoc.CreateAttribute("value");
                paramIdAttribute.Value = param.Id;
                var editAttribute = param.GetAttribute("Value");
                string displayModeValue = string.Empty;
                if (editAttribute != null)
                {
                    var rawValue = editAttribute.AsObject().ToString();
                    displayModeValue = GetDisplayModeValueFromRawValue(rawValue, editAttribute);
                }

                // Null or empty display text, including the case of a parameter with no Value
                // attribute, is written as value="" so every element carries both attributes.
                if (!string.IsNullOrEmpty(displayModeValue))
                {
                    paramValueAttribute.Value = displayModeValue;
                }
                else
                {
                    paramValueAttribute.Value = string.Empty;
                }

                paramNode.Attributes.Append(paramIdAttribute);
                paramNode.Attributes.Append(paramValueAttribute);
                groupNode.AppendChild(paramNode);
            }

            // Only one level of subgroups is walked; groups nested deeper are not written.
            foreach (var group in allParamGroup.GetSubgroups())
            {
                var allParamSubGroupNode = xdoc.CreateElement("group");
                attribute = xdoc.CreateAttribute("id");
                attribute.Value = group.Id;
                allParamSubGroupNode.Attributes.Append(attribute);
                // Subgroup elements are appended to the device node rather than nested in
                // AllParameters, which matches the /device/group selection on the compare side.
                node.AppendChild(allParamSubGroupNode);
                foreach (var param in group.GetParameters())
                {
                    var paramNode = xdoc.CreateElement("parameter");
                    var paramIdAttribute = xdoc.CreateAttribute("id");
                    var paramValueAttribute = xdoc.CreateAttribute("value");
                    paramIdAttribute.Value = param.Id;

                    if (param is EthernetParameter)
                    {
                        param.HasAttribute("Value");
                    }
                    var editAttribute = param.GetAttribute("Value");
                    // Without a Value attribute, the value attribute keeps the empty string that
                    // XmlDocument gives a new attribute.
                    if (editAttribute != null)
                    {
                        string displayModeValue = string.Empty;
                        var rawValue = editAttribute.AsObject().ToString();
                        displayModeValue = GetDisplayModeValueFromRawValue(rawValue, editAttribute);
                        if (!string.IsNullOrEmpty(displayModeValue))
                        {
                            paramValueAttribute.Value = displayModeValue;
                        }
                        else
                        {
                            paramValueAttribute.Value = string.Empty;
                        }
                    }


                    paramNode.Attributes.Append(paramIdAttribute);
                    paramNode.Attributes.Append(paramValueAttribute);
                    allParamSubGroupNode.AppendChild(paramNode);
                }
            }
            // The document has no XML declaration, so the string starts directly with <device.
            return xdoc.InnerXml;
        }
    }
}
