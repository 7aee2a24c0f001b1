using System;
using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Parameters;

namespace ATVK2SystemServices.Compare
{
    /// <summary>
    /// Provides the information of the current instance.
    /// </summary>
    internal class ATVK2GetCurrentInstanceData : SynchronousService
    {
        /// <summary>
        /// System device service id.
        /// </summary>
        private const string GetInstanceDataServiceId = "GetCurrentInstanceData";

        /// <summary>
        /// Get compare data
        /// Particular as all subservices are execute
        /// </summary>
        private const string GetCurrentInstanceChildData = "GetCurrentInstanceChildData";

        /// <summary>
        /// The system device.
        /// </summary>
        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// xml string
        /// </summary>
        private string instancedata = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ATVK2GetCurrentInstanceData"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner </param>
        public ATVK2GetCurrentInstanceData(IServiceOwner serviceOwner)
            : base(GetInstanceDataServiceId, serviceOwner)
        {
            // Null when the owner is not an IDeviceBrick; the sub-device loop then throws and the
            // service returns a null entry.
            this._systemDevice = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Called when an instance data is requested.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        /// <returns>Current instance data xml</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // If anything throws before the document is stored, the single entry stays null.
            object[] returnObj = new object[1];
            try
            {
                // Reset on each call through GetCurInstanceChildData, so data from an earlier
                // call is never reused.
                this.instancedata = GetCurInstanceChildData();
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("DTM");
                XmlAttribute domainId = doc.CreateAttribute("id");
                // A missing kernel gives a null value; the compare service then sees a null domain
                // id and does no comparison.
                domainId.Value = this._systemDevice?.Kernel?.DomainId;
                root.Attributes.Append(domainId);
                doc.AppendChild(root);
                if (!string.IsNullOrEmpty(this.instancedata))
                {
                    // Invalid child XML throws and drops the whole result, including the DTM root.
                    root.InnerXml = this.instancedata;
                }

                // Example shape: <DTM id="..."><device id="...">...</device>...</DTM>, which the
                // compare service queries by "DTM/device[@id]".
                returnObj[0] = doc.InnerXml;
            }
            catch (Exception)
            {
            }

            return returnObj;
        }

        /// <summary>
        /// Gets the current instance xml.
        /// </summary>
        /// <returns>Return xml document</returns>
        private string GetCurInstanceChildData()
        {
            // The field is cleared first, so no sub-devices returns an empty string.
            this.instancedata = string.Empty;
            if (this._systemDevice.SubDevices != null)
            {
                foreach (IDeviceBrick subDevice in this._systemDevice.SubDevices.Values)
                {
                    string deviceData = null;
                    if (subDevice.SynchronousServiceExists(GetCurrentInstanceChildData))
                    {
                        object[] result = subDevice.ExecuteSynchronousDeviceService(GetCurrentInstanceChildData, null);
                        if (result != null && result.Length != 0)
                        {
                            if (result[0] is string instancedata)
                            {
                                deviceData = instancedata;
                            }
                        }
                    }

                    // Each sub-device's XML, with its own Topology group, follows the previous
                    // one's; a sub-device without the service adds nothing.
                    this.instancedata += this.AppendC1CtValueToCompareInstanceData(subDevice, deviceData);
                }
            }

            return this.instancedata;
        }

        /// <summary>
        /// c1ct value is appended to instance data xml.
        /// </summary>
        /// <param name="device">IDeviceBrick</param>
        /// <param name="instanceData">driveInstanceData</param>
        /// <returns>return string</returns>
        private string AppendC1CtValueToCompareInstanceData(IDeviceBrick device, string instanceData)
        {
            XmlDocument doc = new XmlDocument();
            // GetConfiguration is not null-guarded, so a missing model throws here.
            IParameter topologyParameter = device?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM").GetParameter("C1CT");
            string valueString = topologyParameter?.GetAttribute("Value")?.AsString();
            XmlElement groupElement = CreateElement(ref doc, "group");
            XmlAttribute groupIdAttribute = CreateAttribute(ref doc, "id");
            groupIdAttribute.Value = "Topology";
            Append(ref groupElement, groupIdAttribute);
            XmlElement parameterElement = CreateElement(ref doc, "parameter");
            XmlAttribute parameterIdAttribute = CreateAttribute(ref doc, "id");
            XmlAttribute parameterValueAttribute = CreateAttribute(ref doc, "value");
            // A missing C1CT parameter gives a null id and value; the group is still added.
            parameterIdAttribute.Value = topologyParameter?.Id;
            parameterValueAttribute.Value = valueString;
            Append(ref parameterElement, parameterIdAttribute);
            Append(ref parameterElement, parameterValueAttribute);
            _ = groupElement.AppendChild(parameterElement);
            _ = doc.AppendChild(groupElement);
            // Inserted before every "</device>" closing tag, not only the last one; null data
            // stays null.
            instanceData = instanceData?.Replace("</device>", doc.InnerXml + "</device>");
            return instanceData;
        }

        /// <summary>
        /// create xml element.
        /// </summary>
        /// <param name="xmlDocument">xmldocument.</param>
        /// <param name="stringId">xmlstring id</param>
        /// <returns>return xml element</returns>
        private XmlElement CreateElement(ref XmlDocument xmlDocument, string stringId)
        {
            return xmlDocument.CreateElement(stringId);
        }

        /// <summary>
        /// create xml attribute.
        /// </summary>
        /// <param name="xmlDocument">xmlDocument</param>
        /// <param name="stringId">stringId</param>
        /// <returns>xmlAttribute</returns>
        private XmlAttribute CreateAttribute(ref XmlDocument xmlDocument, string stringId)
        {
            return xmlDocument.CreateAttribute(stringId);
        }

        /// <summary>
        /// append attribute to xml element.
        /// </summary>
        /// <param name="xmlElement">xmlelement</param>
        /// <param name="attributeValue">attributeValue</param>
        private void Append(ref XmlElement xmlElement, XmlAttribute attributeValue)
        {
            xmlElement.Attributes.Append(attributeValue);
        }
    }
}
