using System;
using System.IO;
using System.Text;
using System.Xml;
using ATVK2Dtm.OB.Profinet.Services.Properties;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumEthernetServices.Print;

namespace ATVK2Dtm.OB.Profinet.Services.src.Print
{
    /// <summary>
    ///   class CustomDataToPrint
    /// </summary>
    public class CustomDataToPrint : SynchronousService
    {
        #region fields
        // Profinet service Id
        private const string ServiceId = "CustomDataToPrint";

        // XML element tag for table characteristic paramters
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";

        // XML element tag for FDT document variables
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";

        // XML element tag for FDT table header
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";

        // XML element attribute 'id'
        private const string _XMLELEMENTATTRIB_ID = "id";

        // XML element attribute 'label'
        private const string _XMLELEMENTATTRIB_LABEL = "label";

        // the owner device
        private readonly IDeviceBrick _serviceOwner;
        #endregion fields 

        #region constructor
        /// <summary>
        /// Constructor for the custom data to print service.
        /// </summary>
        /// <param name="serviceOwner"> device service owner </param> 
        public CustomDataToPrint(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _serviceOwner = serviceOwner;
        }
        #endregion constructor

        #region public method

        /// <summary>
        /// Service execution - return the specific data to print an FDT document for ethernet devices.
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns> XML String containing all necessary data for printing. </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays null only if building the empty table itself throws; otherwise callers always
            // get some XML back.
            string printData = null;

            //initializes print data as an empty table
            try
            {
                // The empty table is built first so any later failure, including a failure inside
                // the handler, still returns a valid placeholder document.
                printData = GetXmlEmptyDataTable();

                //verify there are at least 3 arguments
                if ((arguments != null) && (arguments.Length >= 3))
                {
                    string profinetOutputPath = arguments[1] as string;
                    string serviceId = arguments[2] as string;
                    // Any other service id leaves the empty placeholder table as the result.
                    if ((profinetOutputPath != null) && (serviceId != null) && (serviceId == "ProfinetCustomPrintData"))
                    {
                        //get profinet printdata in xml format
                        ProfinetCustomDataToPrintServiceHandler profinetCustomData =
                            new ProfinetCustomDataToPrintServiceHandler(_serviceOwner, profinetOutputPath);
                        printData = profinetCustomData.GetProfinetCustomPrintData();
                     }
                }
            }
            catch (Exception)
            {
            }
            return new object[] { printData };
        }

        /// <summary>
        /// Create an empty data table, required when the DTM can't give the right data of the device
        /// </summary>
        /// <returns></returns>
        private string GetXmlEmptyDataTable()
        {
            // Produces a ParameterTable root with id and label "Empty", holding empty
            // FdtDocumentVariables and TableHeader elements, so consumers always see the same
            // structure.
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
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
            return sb.ToString();
        }
        #endregion public method
    }
}
