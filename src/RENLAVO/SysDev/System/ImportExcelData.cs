/*
 * Imports spreadsheet data passed as an XML string. The first argument must be XML whose root
 * element is named Data and contains Base64 text. The decoded bytes go to the owning device's
 * SetDataFromImportExcel service, and that service's boolean result is returned as a one-element
 * array.
 */
using System;
using System.Xml;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;


namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    public class ImportExcelData : SynchronousService
    {

        public const string _ServiceId = "ExcelData";
        private readonly SystemDeviceBrick systemDevice;

        public ImportExcelData(SystemDeviceBrick serviceOwner)
            : base(_ServiceId, serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {

            // Stays true when nothing is imported, for example when the root is not Data or the
            // device has no matching service.
            bool retValue = true;
            Byte[] serializedData = null;
            string data = (string)arguments[0];

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities referenced by
            // the input.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(data);
            if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.Name == "Data")
            {
                // FromBase64String throws FormatException when the root text is not valid Base64.
                serializedData = Convert.FromBase64String(xmlDocument.DocumentElement.InnerText);
            }
            if (serializedData != null && systemDevice != null && systemDevice.SynchronousServiceExists("SetDataFromImportExcel"))
            {
                retValue = (bool)systemDevice.ExecuteSynchronousDeviceService("SetDataFromImportExcel", serializedData)[0];
            }

            return new object[] { retValue };
        }

    }
}
