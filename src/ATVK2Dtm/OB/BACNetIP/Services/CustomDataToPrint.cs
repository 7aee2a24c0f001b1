using System;
using System.Text;
using System.Xml;
using System.IO;

using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

using AtsOptimumEthernetServices.Print;
using ATVK2Dtm.OB.BACNetIP.Services.Properties;

namespace ATVK2Dtm.OB.BACNetIP.Services
{
    /// <summary>
    /// Service that answers print requests with an XML parameter table. It always returns a
    /// one-element array whose only item is that XML string, never an exception.
    /// </summary>
    public class CustomDataToPrint : SynchronousService
    {
        #region Constants

        /// <summary>
        /// The ID of the CustomDataToPrint service
        /// </summary>
        private const String ServiceId = "CustomDataToPrint";

        /// <summary>
        /// The xml element attribute parameter table
        /// </summary>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";

        /// <summary>
        /// The xml element attribute FDT document variables
        /// </summary>
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";

        /// <summary>
        /// The xml element attribute header of the table
        /// </summary>
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";

        /// <summary>
        /// The xml element attribute id
        /// </summary>
        private const string _XMLELEMENTATTRIB_ID = "id";

        /// <summary>
        /// The xml element attribute label
        /// </summary>
        private const string _XMLELEMENTATTRIB_LABEL = "label";

        #endregion

        #region Attributes

        /// <summary>
        /// The service owner
        /// </summary>
        private readonly IDeviceBrick _serviceOwner;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDataToPrint"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public CustomDataToPrint(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            this._serviceOwner = serviceOwner;
        }

        #endregion

        /// <summary>
        /// Template function which must be overridden by derived classes to do the work of the service.
        /// </summary>
        /// <param name="arguments">An array of objects passed to the service.</param>
        /// <returns>An array of objects which the service returns to the caller.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Starts as null only briefly. It is replaced by the empty table before anything that
            // could throw, so callers receive that table unless the empty-table writer itself
            // fails.
            string customPrintingData = null;

            // Any exception, including one from the handler or from missing parameters, is
            // swallowed. The caller then gets whatever was last assigned, normally the empty
            // table.
            try
            {
                // First, read empty data table.
                customPrintingData = GetXmlEmptyDataTable();

                // Frame data table with the wanted content
                if (arguments != null && arguments.Length >= 3)
                {
                    // Index 0 is never read. Index 1 carries the title and index 2 the request
                    // type, so fewer than three arguments yields the empty table.
                    string titleProperty = arguments[1] as string;

                    // A non-string or null title falls back to the empty table rather than
                    // printing an untitled one.
                    if (titleProperty != null)
                    {
                        string requestType = arguments[2] as string;
                        // Only this exact, case-sensitive request type produces board data. Any
                        // other request type gets the empty table.
                        if (requestType != null && requestType == "BACnetIPCustomPrintData")
                        {
                            // A new handler is built per request, so the title and configuration
                            // are read fresh each time.
                            BACnetIPCustomDataToPrintServiceHandler serviceHandler =
                                    new BACnetIPCustomDataToPrintServiceHandler(this._serviceOwner, titleProperty);

                            customPrintingData = serviceHandler.GetBACnetIPCustomPrintData();
                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            // Wrapped in an array because the service contract returns object arrays. The single
            // element may be null only if building the empty table failed.
            return new Object[] { customPrintingData };
        }

        /// <summary>
        /// Gets the XML empty data table.
        /// </summary>
        private string GetXmlEmptyDataTable()
        {
            // The table is written into memory; no XML declaration is emitted because
            // WriteStartDocument is never called.
            StringBuilder xmlResult = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(xmlResult))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    // Write header
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    // The id and label "Empty" let consumers tell this placeholder apart from a
                    // real table.
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");

                    // Write FdtDocumentVariables
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    xmlWriter.WriteEndElement();

                    // Write Table header
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                    xmlWriter.WriteEndElement();

                    // Closes ParameterTable, the root opened above.
                    xmlWriter.WriteEndElement();
                }
            }

            return xmlResult.ToString();
        }
    }
}
