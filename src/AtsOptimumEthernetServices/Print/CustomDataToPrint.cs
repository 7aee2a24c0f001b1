/*
 * Runs as a synchronous service that returns the XML print data for a device's Ethernet
 * parameters. DoExecute first prepares an empty ParameterTable as a fallback. When enough
 * arguments are given, it picks a handler by the data source id and replaces the fallback with
 * that handler's XML. Any exception is swallowed, so the caller receives a one-element array
 * instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace AtsOptimumEthernetServices.Print
{
    internal class CustomDataToPrint : SynchronousService
    {
        private const string serviceId = "CustomDataToPrint";
        
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENTATTRIB_ID = "id";
        private const string _XMLELEMENTATTRIB_LABEL = "label";

        IDeviceBrick serviceOwner;
        IModel deviceModel;
        ParametersManagerBrick devicePm;
        IConfiguration _ramConfiguration;
        bool _online;
        string _title;
        string _representationId;
        string _dataSourceId;

        public CustomDataToPrint(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            this.serviceOwner = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string xmlData = null;
            try
            {
                // The handlers created below repeat this lookup in their base constructor.
                devicePm = serviceOwner.Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);
                if (devicePm != null)
                {
                    deviceModel = devicePm.GetModel("DeviceParameters");
                    _ramConfiguration = deviceModel?.GetConfiguration("RAM");
                }

                // Assigned before any step that can fail, so too few arguments, an unknown data
                // source id or an exception still yield the empty table.
                xmlData = GetXmlEmptyDataTable();

                // At least five arguments are needed. The first four are cast to the online flag,
                // title, data source id and representation id. A wrong type or a null flag throws,
                // and the catch below then leaves the empty table as the result.
                if (arguments != null && arguments.Length >= 5)
                {
                    _online = (bool)arguments[0];
                    _title = (string)arguments[1];
                    _dataSourceId = (string)arguments[2];
                    _representationId = (string)arguments[3];
                 
                    // The data source id selects the handler; any other id keeps the empty table.
                    switch (_dataSourceId)
                    {
                        case "EmbeddedEthernetCustomPrintData":
                            EmbeddedEthernetCustomDataToPrintHandler embeddedEthernetPrintHandler =
                            new EmbeddedEthernetCustomDataToPrintHandler(serviceOwner, _title);
                            xmlData = embeddedEthernetPrintHandler.GetEmbeddedEthernetCustomPrintData();
                            break;
                        case "OptionEthernetCustomPrintData":
                            AdvancedEthernetCustomDataDataToPrintHandler optionEthernetPrintHandler =
                            new AdvancedEthernetCustomDataDataToPrintHandler(serviceOwner, _title);
                            xmlData = optionEthernetPrintHandler.GetOptionEthernetCustomPrintData();
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return new object[] { xmlData };
        }

        /// <summary>
        /// Builds a ParameterTable with id and label "Empty" and empty FdtDocumentVariables and
        /// TableHeader elements; no XML declaration is written because WriteStartDocument is not
        /// called.
        /// </summary>
        private string GetXmlEmptyDataTable()
        {
            StringBuilder builder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(builder))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();
                }
            }

            return builder.ToString();
        }
    }
}
