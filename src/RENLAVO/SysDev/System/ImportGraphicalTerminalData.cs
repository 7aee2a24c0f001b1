/*
 * Imports graphical terminal data passed as an XML string. The first argument must be XML whose
 * root element is named Data and holds Base64 text. The decoded bytes go to the owning device's
 * SetDataFromImport service, and that service's boolean result is returned as a one-element array.
 */
using System;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;


namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class ImportGraphicalTerminalData : SynchronousService
    {

        public const string _ServiceId = "ImportGraphicalTerminalData";
        private readonly SystemDeviceBrick systemDevice;

        public ImportGraphicalTerminalData(SystemDeviceBrick serviceOwner)
            : base(_ServiceId, serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {

            bool retValue = true;
            Byte[] serializedData = null;
            string data = (string)arguments[0];

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            // LoadXml throws XmlException on malformed input, so such input never reaches the
            // device.
            xmlDocument.LoadXml(data);
            if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.Name == "Data")
            {
                serializedData = Convert.FromBase64String(xmlDocument.DocumentElement.InnerText);              
            }
            // A root element other than Data leaves serializedData null. In that case the device
            // is not called and true is returned.
            if (serializedData != null)
            {
                retValue = (bool)systemDevice.ExecuteSynchronousDeviceService("SetDataFromImport", serializedData)[0];
            }

            return new object[] { retValue };
        }

    }
}
