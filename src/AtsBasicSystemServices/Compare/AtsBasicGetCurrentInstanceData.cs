using System;
using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.Compare
{
    /// <summary>
    /// This service gets the Current Instance Data Xml connected to the device
    /// </summary>
    internal class AtsBasicGetCurrentInstanceData : SynchronousService
    {
        /// <summary>
        /// Id of service get instance data.
        /// </summary>
        private const string GetInstanceDataServiceId = "GetCurrentInstanceData";

        /// <summary>
        /// ID of get current instance child data
        /// </summary>
        private const string GetCurrentInstanceChildData = "GetCurrentInstanceChildData";

        /// <summary>
        /// Device brick.
        /// </summary>
        private readonly IDeviceBrick _systemDevice = null;

        /// <summary>
        /// Stores the current instance data
        /// </summary>
        private string instancedata = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicGetCurrentInstanceData"/> class.
        /// </summary>
        /// <param name="serviceOwner">Owner of service.</param>
        public AtsBasicGetCurrentInstanceData(IServiceOwner serviceOwner)
            : base(GetInstanceDataServiceId, serviceOwner)
        {
            this._systemDevice = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Method for service execution.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Object array.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            var returnValue = new object[1];

            try
            {
                // Get instance data from the sub devices and add it to the device structure
                this.instancedata = this.GetCurInstanceChildData();

                XmlDocument xmlDocument = new XmlDocument();
                XmlElement deviceElement = xmlDocument.CreateElement("DTM");
                XmlAttribute idAttribute = xmlDocument.CreateAttribute("id");
                // A null domain id leaves the id attribute empty.
                idAttribute.Value = this._systemDevice?.Kernel?.DomainId;
                deviceElement.Attributes.Append(idAttribute);

                xmlDocument.AppendChild(deviceElement);

                // With no child data the output is only the empty DTM element.
                if (!string.IsNullOrEmpty(this.instancedata))
                {
                    deviceElement.InnerXml = this.instancedata;
                }

                // If the child XML is ill-formed, the catch leaves returnValue[0] null instead of partial XML.
                returnValue[0] = xmlDocument.InnerXml;
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the current instance data child.
        /// </summary>
        /// <returns>Current instance data.</returns>
        private string GetCurInstanceChildData()
        {
            this.instancedata = string.Empty;
            if (this._systemDevice.SubDevices != null)
            {
                foreach (var subDevice in this._systemDevice.SubDevices.Values)
                {
                    string deviceData = null;
                    if (subDevice.SynchronousServiceExists(GetCurrentInstanceChildData))
                    {
                        object[] result = subDevice.ExecuteSynchronousDeviceService(GetCurrentInstanceChildData, null);
                        if (result != null && result.Length > 0)
                        {
                            var resultString = result[0] as string;
                            if (resultString != null)
                            {
                                deviceData = resultString;
                            }
                        }
                    }

                    // Each sub-device's data, with its own C1CT group, follows the previous one's;
                    // a sub-device without the child service adds nothing.
                    this.instancedata += this.AppendC1CtValueToCompareInstanceData(subDevice, deviceData);
                }
            }

            return this.instancedata;
        }

        /// <summary>
        /// Appends the C1CT value to the compare instance data.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="instanceData">The instance data.</param>
        /// <returns>The AtsBasic instance data.</returns>
        private string AppendC1CtValueToCompareInstanceData(IDeviceBrick device, string instanceData)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // GetConfiguration is not null-guarded; a model without "RAM" throws and is caught in
            // DoExecute.
            var curInfoParameter = device?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM").GetParameter("C1CT");
            var deviceType = curInfoParameter?.GetAttribute("Value")?.AsString();
            XmlElement curInfoElement = this.CreateElement(ref xmlDocument, "group");
            XmlAttribute topologyAttribute = this.CreateAttribute(ref xmlDocument, "id");
            topologyAttribute.Value = "Topology";
            this.Append(ref curInfoElement, topologyAttribute);

            XmlElement paramElement = this.CreateElement(ref xmlDocument, "parameter");
            XmlAttribute ampAttribute = this.CreateAttribute(ref xmlDocument, "id");
            XmlAttribute ampValueAttribute = this.CreateAttribute(ref xmlDocument, "value");
            ampAttribute.Value = curInfoParameter?.Id;
            ampValueAttribute.Value = deviceType;
            this.Append(ref paramElement, ampAttribute);
            this.Append(ref paramElement, ampValueAttribute);

            curInfoElement.AppendChild(paramElement);
            xmlDocument.AppendChild(curInfoElement);
            // The group is inserted before every closing device tag, e.g. "<device>..</device>"
            // becomes "<device>..<group id=\"Topology\">..</group></device>". With no such tag the
            // text is unchanged; null stays null.
            instanceData = instanceData?.Replace("</device>", xmlDocument.InnerXml + "</device>");
            return instanceData;
        }

        /// <summary>
        /// Creates the element.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        /// <param name="stringId">The string identifier.</param>
        /// <returns>The created element.</returns>
        private XmlElement CreateElement(ref XmlDocument xmlDocument, string stringId)
        {
            return xmlDocument.CreateElement(stringId);
        }

        /// <summary>
        /// Creates the attribute string id.
        /// </summary>
        /// <param name="xmlDocument">The XML document.</param>
        /// <param name="stringId">The string identifier.</param>
        /// <returns>The created attribute.</returns>
        private XmlAttribute CreateAttribute(ref XmlDocument xmlDocument, string stringId)
        {
            return xmlDocument.CreateAttribute(stringId);
        }

        /// <summary>
        /// Appends the specified XML element.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        /// <param name="attributeValue">The attribute value.</param>
        private void Append(ref XmlElement xmlElement, XmlAttribute attributeValue)
        {
            xmlElement.Attributes.Append(attributeValue);
        }
    }
}
