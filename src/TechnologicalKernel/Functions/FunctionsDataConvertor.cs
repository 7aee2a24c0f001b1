using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using CommonTools.IO;
using TechnologicalKernel.Shared;
using TechnologicalKernel.Shared.TechnoEnums;
using System.Xml;
using KernelInterfaces;

namespace TechnologicalKernel.Functions
{
    using CommonTools = TechnologicalKernel.Shared.CommonTools;

    /// <summary>
    /// Converts function and HMI service payloads between the internal PS3 XML and FDT 3 XML.
    /// Handlers are keyed by format id, one table for each direction.
    /// </summary>
    internal class FunctionsDataConvertor : FdtDtmDataConvertor
    {
        private const string NS_FDT_PREFIX = "fdt";
        private const string NS_FUNCTION_PREFIX = "func";
        private const string NS_APPLICATION_ID_PREFIX = "appId";
        private const string NS_OPERATION_PHASE_PREFIX = "ops";
        private const string NS_FUNCTION_NAMESPACE = "x-schema:DTMFunctionsSchema.xml";
        private const string APP_ID_PREFIX = "appId";
        private const string NS_APPLICATION_ID_NAMESPACE = "x-schema:FDTApplicationIdSchema.xml";
        private const string NS_OPERATION_PHASE_NAMESPACE = "x-schema:FDTOperationPhaseSchema.xml";

        public FunctionsDataConvertor(FilesManager filesManager, string systemTag) : base (filesManager, systemTag)
        {
            // Each format id may be added only once per table; Dictionary.Add throws on a
            // duplicate key.
            this.ps3FormatsToDelegates.Add(FunctionsFormatId.OpenScreenInModalWindowArgs, FromPS3ToFdtOpenModal);
            this.ps3FormatsToDelegates.Add(FunctionsFormatId.OpenScreenInEmbbeddedWindowArgs, FromPS3ToFdtOpenEmb);
            this.ps3FormatsToDelegates.Add(FunctionsFormatId.OpenScreenMessageInModalWindowArgs, FromPS3ToFdtOpenMessageBox);
            this.ps3FormatsToDelegates.Add(FunctionsFormatId.GetFunctionsRet, FromPS3ToFdtFunction);
            

            this.fdtFormatsToDelegates.Add(FunctionsFormatId.SetSystemGuiLabelArgs, FromFdtDtmSystemGUILabel);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.OpenScreenInEmbbeddedWindowRet, FromFdtOpenEmbRet);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.OpenScreenInModalWindowRet, FromFdtOpenWinRet);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.OpenScreenMessageInModalWindowRet, FromFdtToPS3OpenMessageBoxRet);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.InvokeFunctionRequestArgs, FromFdtInvokeFunction);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.GetFunctionsArgs, FromFdtGetFunctionsArg);
            this.fdtFormatsToDelegates.Add(FunctionsFormatId.EnablePrivateDialogArgs, FromFdtPrivateDialogEnabledArg);
        }

        #region tools for convertion


        /// <summary>
        /// Convert the Application Id in the PS3Format to FDT3 format.
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        /// exemple 
        /// IN : CANopen_2
        /// OUT : fdtCANopen_2
        private string ConvertApplicationId(string appId)
        {
            // Prefixes the id, e.g. "CANopen_2" becomes "fdtCANopen_2".
            return "fdt" + appId;
        }

        /// <summary>
        /// Write the appId with the correct appId prefix
        /// </summary>
        /// <param name="Writer"></param>
        /// <param name="appIdValue"></param>
        private static void AddAppIdNode(XmlWriter Writer, string appIdValue)
        {
            // The element goes into the application-id namespace under the "appId" prefix. The
            // value is written unchanged.
            Writer.WriteStartElement(NS_APPLICATION_ID_PREFIX, "ApplicationId", NS_APPLICATION_ID_NAMESPACE);
            Writer.WriteAttributeString("applicationId", appIdValue);
            Writer.WriteEndElement();
        }
        #endregion

        #region Convertion functions PS3 to FDT

        #region show modal dialog


        /// <summary>
        /// 1.Convert the input data from a OpenScreenInModalWindowArgs Xml in PS3Format to a OpenScreenInModalWindowArgs xml in Fdt3 format
        /// </summary>
        private string FromPS3ToFdtOpenModal(IList<string> inputData)
        {
            string returnValue = null;
            // Exactly one input string, the PS3 request XML, is accepted; any other count reports
            // an error and yields null.
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA,
                    "Wrong inputData for the conversion of OpenScreenInModalWindowArgs.");
            else
                returnValue = (this.GetFdtOpenScreenRequest(inputData[0], false));
            return returnValue;
        }

        /// <summary>
        /// 2.Convert the input data from a OpenScreenInEmbbeddedWindowArgs Xml in PS3Format to a OpenScreenInEmbbeddedWindowArgs xml in Fdt3 format
        /// </summary>
        private string FromPS3ToFdtOpenEmb(IList<string> inputData)
        {
            string returnValue = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA,
                    "Wrong inputData for the conversion of OpenScreenInModalWindowArgs.");
            else
                returnValue = (this.GetFdtOpenScreenRequest(inputData[0], true));
            return returnValue;
        }

        /// <summary>
        /// 3.Convert the input data from a OpenScreenMessageInModalWindowArgs Xml in PS3Format to a OpenScreenMessageInModalWindowArgs xml in Fdt3 format
        /// </summary>
        private string FromPS3ToFdtOpenMessageBox(IList<string> inputData)
        {
            string returnValue = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA,
                    "Wrong inputData for the conversion of OpenScreenMessageArgs.");
            else
                returnValue = GetFdtOpenScreenMessageRequest(inputData[0]);
            return returnValue;
        }

        /// <summary>
        /// Generate the convertion from ps3 openScreen request to FDT3 openScreenRequest
        /// </summary>
        /// <param name="ps3OpenScreenrequest"></param>
        /// <param name="isEmbedded"></param>
        /// <returns></returns>
        private string GetFdtOpenScreenRequest(string ps3OpenScreenrequest, bool isEmbedded)
        {
            
            XmlReader reader;
            string element;
            
            // Read PS3 Request.
            if (isEmbedded)
            {
                reader = CommonTools.CreateXmlReader(filesManager, ps3OpenScreenrequest, true, true, true,
                    Path.Combine(filesManager.DataFolderAbsolutePath, "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/External/HMI/OpenScreenInEmbbeddedWindowArgs.xsd"));
                element = "OpenScreenInEmbbeddedWindowArgs";
            }
            else
            {
                reader = CommonTools.CreateXmlReader(filesManager, ps3OpenScreenrequest, true, true, true,
                    Path.Combine(filesManager.DataFolderAbsolutePath, "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/External/HMI/OpenScreenInModalWindowArgs.xsd"));
                element = "OpenScreenInModalWindowArgs";
            }

            // Write FDT request.
            var ns = new StringBuilder();
            XmlWriter writer = CommonTools.CreateXmlWriter(true, ns);
            Dictionary<string, string> listNamespaces = new Dictionary<string, string>();
            listNamespaces.Add(NS_FUNCTION_PREFIX, NS_FUNCTION_NAMESPACE);
            listNamespaces.Add(NS_APPLICATION_ID_PREFIX, NS_APPLICATION_ID_NAMESPACE);
            listNamespaces.Add(NS_OPERATION_PHASE_PREFIX, NS_OPERATION_PHASE_NAMESPACE); 
            // The prefixes are declared on the FDT root so that the namespaced attributes below
            // serialize with those prefixes.
            CommonTools.StartBuffer(writer, "FDT", "x-schema:DTMFunctionCallSchema.xml", listNamespaces);
            writer.WriteStartElement("FDTFunctionCall");

            // Read the FunctionId and write it with all needed namespaces.*
            reader.ReadToFollowing(element);
            string functionId = reader.GetAttribute("functionId");
            // The functionId is written even when it is missing, because WriteAttributeString
            // accepts a null value.
            writer.WriteAttributeString("functionId", NS_FUNCTION_NAMESPACE, functionId);
            string operationPhase = reader.GetAttribute("operationPhase");
            if (operationPhase != null)
            {               
                writer.WriteAttributeString("operationPhase", NS_OPERATION_PHASE_NAMESPACE, operationPhase);
            }

            //  Write the application ID if the OpenScreen request is from a DeviceDTM 
            if (reader.MoveToAttribute("applicationId"))
            {
                AddAppIdNode(writer, reader.Value);
                reader.MoveToElement();
            }

            writer.WriteEndElement();
            reader.Close();
            CommonTools.CloseBuffer(writer);
            writer.Close();
            return ns.ToString();
        }

        /// <summary>
        /// Generate the convertion from ps3 openModal message Box to FDT3 openScreenMessageBoxRequest
        /// </summary>
        /// <param name="ps3OpenScreenMessage"></param>
        /// <returns></returns>
        private string GetFdtOpenScreenMessageRequest(string ps3OpenScreenMessage)
        {            
            XmlReader reader = CommonTools.CreateXmlReader(filesManager, ps3OpenScreenMessage, true, true, true,
                Path.Combine(filesManager.DataFolderAbsolutePath, "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/External/HMI/OpenScreenMessageInModalWindowArgs.xsd"));
            string result = null;
            try
            {
            // Define string to use in the builder.
            string element = "OpenScreenMessageInModalWindowArgs";
            
            // With StringBuilder and XmlWriter :
            var ns = new StringBuilder();
            using (XmlWriter writer = CommonTools.CreateXmlWriter(true, ns))
            {

                // Write FDT request with all needed namespace
                KeyValuePair<string, string> fdtDataTypeNamespace = new KeyValuePair<string, string>(NS_FDT_PREFIX, _NS_FDT_DATATYPES_SCHEMA);
                CommonTools.StartBuffer(writer, "FDT", "x-schema:FDTUserMessageSchema.xml", fdtDataTypeNamespace);               
                writer.WriteStartElement("FDTUserMessage");

                // Read the convenient parameters in the ps3Format and write them in FDT3 Format.
                reader.ReadToFollowing(element);
                string iconType = reader.GetAttribute("iconType");
                writer.WriteAttributeString("messageType", "message" + iconType);
                string buttonsType = reader.GetAttribute("buttonsList");
                writer.WriteAttributeString("messageButtons", "buttons" + buttonsType);
                string defaultButton = reader.GetAttribute("defaultButton");
                writer.WriteAttributeString("messageDefault", "button" + defaultButton);
                string title = reader.GetAttribute("title");
                writer.WriteAttributeString("title", title);
                // ReadToFollowing scans to the end of the document, so TextLine elements are
                // collected wherever they sit after the args element.
                while(reader.ReadToFollowing("TextLine"))
                {
                    writer.WriteStartElement("TextLine");
                    string valueLine = reader.GetAttribute("value");
                    writer.WriteAttributeString(NS_FDT_PREFIX, "string", null, valueLine);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                CommonTools.CloseBuffer(writer);

                }
            result = ns.ToString();
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
            }
            return result;
        }
        #endregion

        #region GetFunctions

        /// <summary>
        /// 1.Convert the input data from a SetSystemGuiLabel Xml in PS3Format to a SetSystemGuiLabel xml in Fdt3 format
        /// </summary>
		private static string FromFdtDtmSystemGUILabel(IList<string> inputData)
        {
            string result = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA, "The inputData must only contain the SystemGUILabel.");
            else
            {
                var str = new StringBuilder();
                using (XmlWriter writer = CommonTools.CreateXmlWriter(true, str))
                {
                    // We keep the argument format for the PS3.
                    writer.WriteStartElement("SetSystemGuiLabelArgs");
                    using (XmlReader reader = CommonTools.CreateXmlReader(inputData[0], true,true,true))
                    {                   
                        reader.ReadToFollowing("SystemGuiLabel");
                        string label = reader.GetAttribute("systemGuiLabel", _NS_FDT_DATATYPES_SCHEMA);
                        writer.WriteAttributeString("label", label);
                    }
                    writer.WriteEndElement();
                }
                result = str.ToString();            
            }
            return result;
        }
        /// <summary>
        /// 4.Convert the input data from a GetFunctionsRet Xml in PS3Format to a GetFunctionsRet xml in Fdt3 format
        /// </summary>
        private string FromPS3ToFdtFunction(IList<string> inputData)
        {            
            KeyValuePair<string, string> fdtDataTypeNamespace = new KeyValuePair<string, string>(NS_FDT_PREFIX, _NS_FDT_DATATYPES_SCHEMA);
            KeyValuePair<string, string> appIdNamespace = new KeyValuePair<string, string>(NS_APPLICATION_ID_PREFIX, NS_APPLICATION_ID_NAMESPACE);
            // Since we don't use the validation of the XML in the stringBuilder, the FDT namespace can be used as the stringBuilder prefix.
            string result = null;
            // One input string is expected: the PS3 GetFunctionsRet XML.
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA, "The inputData must contain one argument : the functions in the ps3 format.");
            else
            {
                using (XmlReader reader = CommonTools.CreateXmlReader(filesManager, inputData[0], true, true, true, Path.Combine(filesManager.DataFolderAbsolutePath, "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/GetFunctionsRet.xsd")))
                {
                    // We read to the ProvidedFunctions element that contains the functions => it is the topmost element in a Function file.
                    reader.ReadToFollowing("ProvidedFunctions");

                    var str = new StringBuilder();
                    // The writer is created with its first flag set to false, unlike the other
                    // converters in this file.
                    using (XmlWriter writer = CommonTools.CreateXmlWriter(false, str))
                    {
                        // The FDT root's default namespace is the functions schema, with the fdt
                        // and appId prefixes declared on the root.
                        CommonTools.StartBuffer(writer, "FDT", NS_FUNCTION_NAMESPACE, fdtDataTypeNamespace, appIdNamespace);
                        //write Default function Id if exist
                        CommonTools.CopyAnAttributeIfExists(reader, writer, "defaultFunctionId", "defaultFunctionId");
                        // Every Functions element reached by Read is converted via a subtree.
                        // Nested Functions are consumed inside the subtree, so only top-level
                        // groups reach this loop.
                        while (reader.Read())
                        {

                            // go to the functions balise contaning all functions
                            if (reader.Name == "Functions")
                            {
                                WriteFunctions(reader.ReadSubtree(), writer);
                            }
                        }
                        // This closes the FDT root opened by StartBuffer.
                        writer.WriteEndElement();
                    }
                    result = str.ToString();                      
                }
            }
            return result;
        }

        /// <summary>
        /// Write the Functions element from a PS3 format to a FDT3 Format in a specific schema from the reader to the writer
        /// </summary>
        /// <param name="inputReader"></param>
        /// <param name="outputWriter"></param>
        private void WriteFunctions(XmlReader inputReader, XmlWriter outputWriter)
        {
            string[,] attrList = new string[2, 2] {{"label", "label"}, {"help", "help"}};
            inputReader.Read();
            outputWriter.WriteStartElement("Functions");

            // The fixed attributes are copied before "name", and the output attribute order
            // follows this array.
            _CopyAttributes(inputReader, outputWriter, attrList);

            // The function name's namespace is in the fdt3 data type schema.
            string name = inputReader.GetAttribute("name");
            outputWriter.WriteAttributeString("name", _NS_FDT_DATATYPES_SCHEMA, name);

            while (inputReader.Read())
            {
                if (inputReader.IsStartElement())
                {
                    switch (inputReader.Name)
                    {
                        case "Status":
                            WriteStatus(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "Function":
                            WriteFunction(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "StandardFunctions":
                            WriteStdFunctions(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "StandardFunction":
                            WriteStdFunction(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "Functions":
                            WriteFunctions(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        default:
                            continue;
                    }
                }
            }
            outputWriter.WriteEndElement();
        }

		/// <summary>
		/// Copies the four flags and then adds "toggle" derived from "enabled". The order is fixed
		/// by the array.
		/// </summary>
		private static void WriteStatus(XmlReader reader, XmlWriter writer)
		{
			string[,] strarrStd = new string[4, 2] { { "checked", "checked" }, { "enabled", "enabled" }, { "hidden", "hidden" }, { "separator", "separator" } };
			reader.Read();
			writer.WriteStartElement("Status");
			_CopyAttributes(reader, writer, strarrStd);
			string enabled = reader.GetAttribute("enabled");
			// "toggle" repeats the value of "enabled" as a boolean attribute.
			CommonTools.WriteAsBooleanAttribute(writer, enabled, "toggle");
			writer.WriteEndElement();
		}

        /// <summary>
        /// Write a function from a PS3 format to a FDT3 Format in a specific schema from the reader to the writer
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="writer"></param>
        private static void WriteFunction(XmlReader reader, XmlWriter writer)
        {
            // The mandatory attributes are copied first, then the name in the fdt namespace, then
            // the optional flags only if present.
            string[,] strarrStd = new string[3, 2] { { "label", "label" }, { "help", "help" }, { "functionId", "functionId" } };
            string[,] strarrOpt = new string[3, 2] { { "hasGUI", "hasGUI" }, { "printable", "printable" }, { "resizable", "resizable" } };

            // move to Function element.
            reader.Read();
            writer.WriteStartElement("Function");

            // Copy attributes.
            _CopyAttributes(reader, writer, strarrStd);
            string name = reader.GetAttribute("name");
            writer.WriteAttributeString("name", _NS_FDT_DATATYPES_SCHEMA, name);
            _CopyAttributesIfExist(reader, writer, strarrOpt);
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Icon":
                            string iconPath = reader.GetAttribute("path");
                            WriteFdtIconElt(writer, iconPath);
                            continue;
                        case "Status":
                            WriteStatus(reader.ReadSubtree(), writer);
                            continue;
                    }
                }
            }

            writer.WriteEndElement();
        }

        private void WriteStdFunction(XmlReader reader, XmlWriter writer)
        {
            string[,] strarrStd = new string[2, 2] { { "help", "help" }, { "functionId", "functionId" } };
            // Unlike Function, the optional flags are renamed here: printable becomes
            // printableStandardFunction and resizable becomes resizableStandardFunction.
            string[,] strarrOpt = new string[3, 2] { { "hasGUI", "hasGUI" }, { "printable", "printableStandardFunction" }, { "resizable", "resizableStandardFunction" } };
            
            // move to Function element.
            reader.Read();
            writer.WriteStartElement("StandardFunction");

            // Copy attributes.
            _CopyAttributes(reader, writer, strarrStd);
            string name = reader.GetAttribute("name");
            // The name is written with an explicit fdt prefix here, whereas the other writers let
            // the namespace choose the prefix.
            writer.WriteAttributeString(NS_FDT_PREFIX, "name", _NS_FDT_DATATYPES_SCHEMA, name);
            _CopyAttributesIfExist(reader, writer, strarrOpt);

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Icon":
                            string iconPath = reader.GetAttribute("path");
                            WriteFdtIconElt(writer, iconPath);
                            continue;
                        case "Status":
                            WriteStatus(reader.ReadSubtree(), writer);
                            continue;
                        case "ApplicationId":
                            WriteApplicationId(reader.ReadSubtree(), writer);
                            continue;
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write the Fdt Icon element
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="iconPath"></param>
        private static void WriteFdtIconElt(XmlWriter writer, string iconPath)
        {
            writer.WriteStartElement("Icon");
            writer.WriteAttributeString("path", iconPath);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write an ApplicationId from the PS3 format to the FDT3 format between the reader and the writer.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="writer"></param>
        private void WriteApplicationId(XmlReader reader, XmlWriter writer)
        {
            reader.Read();
            string appIdValue = reader.GetAttribute("applicationId");
            appIdValue = ConvertApplicationId(appIdValue);
            writer.WriteStartElement(NS_APPLICATION_ID_PREFIX, "ApplicationId", NS_APPLICATION_ID_NAMESPACE);
            writer.WriteAttributeString("applicationId", appIdValue);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Write the standard function fragment fom ps3 format to fdt3 Format, change the namespace.
        /// </summary>
        /// <param name="inputReader"></param>
        /// <param name="outputWriter"></param>
        private void WriteStdFunctions(XmlReader inputReader, XmlWriter outputWriter)
        {
            string[,] strarrStd = new string[1, 2] { { "help", "help" }};
            inputReader.Read();
            outputWriter.WriteStartElement("StandardFunctions");

            // Copy optionnal attributes in the right order
            _CopyAttributes(inputReader, outputWriter, strarrStd);

            // the name attribute has a different namespace in FDT3.
            string name = inputReader.GetAttribute("name");
            outputWriter.WriteAttributeString("name", _NS_FDT_DATATYPES_SCHEMA, name);


            while (inputReader.Read())
            {
                if (inputReader.IsStartElement())
                {
                    switch (inputReader.Name)
                    {
                        case "ApplicationId":
                            WriteApplicationId(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "Status":
                            WriteStatus(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "Function":
                            WriteFunction(inputReader.ReadSubtree(), outputWriter);
                            continue;
                        case "Functions":
                            WriteFunctions(inputReader.ReadSubtree(), outputWriter);
                            continue;
                    }
                }
            }
            outputWriter.WriteEndElement();
        }
        #endregion
        #endregion

        #region convertion functions FDT to PS3

        #region show modal dialog

        /// <summary>
        /// 7.Convert the input data from a OpenScreenInEmbbeddedWindowRet Xml in FDT Format to a OpenScreenInEmbbeddedWindowRet in PS3 format
        /// </summary>
        private static string FromFdtOpenEmbRet(IList<string> inputData)
        {
			string returnValue = null;
			if (inputData.Count != 1)
			{

				CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA, "");
			}
			else
			{

				// The input is a bare boolean string, not XML. bool.Parse throws on anything other
				// than "True" or "False" (case-insensitive).
				bool bParam = bool.Parse(inputData[0]);

				var str = new StringBuilder();
				XmlWriter writer = CommonTools.CreateXmlWriter(true, str);
				writer.WriteStartElement("OpenScreenInEmbbeddedWindowRet");
				writer.WriteAttributeString("success", bParam.ToString());
				writer.WriteEndElement();
				writer.Close();
				returnValue = str.ToString();
			}
			return returnValue;

		}

        /// <summary>
        /// 8.Convert the input data from a OpenScreenInModalWindowRet Xml in FDT Format to a OpenScreenInModalWindowRet in PS3 format
        /// </summary>
        private static string FromFdtOpenWinRet(IList<string> inputData)
        {
            string returnValue = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA , "");
            else
            {                
                // As in the embedded case, bool.Parse throws on any non-boolean text.
                bool bParam = bool.Parse(inputData[0]);

                var str = new StringBuilder();
                using (XmlWriter writer = CommonTools.CreateXmlWriter(true, str))
                {
                    writer.WriteStartElement("OpenScreenInModalWindowRet");
                    writer.WriteAttributeString("success", bParam.ToString());
                    writer.WriteEndElement();
                }
                returnValue = str.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// 9.Convert the input data from a OpenScreenMessageInModalWindowRet Xml in FDT Format to a OpenScreenMessageInModalWindowRet in PS3 format
        /// </summary>
        private static string FromFdtToPS3OpenMessageBoxRet(IList<string> inputData)
        {
            var str = new StringBuilder();
            using (XmlWriter writer = CommonTools.CreateXmlWriter(true, str))
            {
                writer.WriteStartElement("OpenScreenMessageInModalWindowRet");

                using (XmlReader reader = CommonTools.CreateXmlReader(inputData[0], true, true, true))
                {
                    reader.ReadToFollowing("FDTUserMessage");
                    string result = reader.GetAttribute("resultMessage");
                    writer.WriteAttributeString("result", result);
                    string status = reader.GetAttribute("resultStatus");
                    writer.WriteAttributeString("status", status);
                }
                writer.WriteEndElement();
            }

            return str.ToString();
        }

        #endregion

        #region specific
        /// <summary>
        /// 10.Convert the input data from a InvokeFunctionRequestArgs Xml in FDT Format to a InvokeFunction in PS3 format
        /// </summary>
        private static string FromFdtInvokeFunction(IList<string> inputData)
        {
            var str = new StringBuilder();
            using (XmlWriter writer = CommonTools.CreateXmlWriter(true, str))
            {
                writer.WriteStartElement("InvokeFunctionArgs");
                using (XmlReader reader = CommonTools.CreateXmlReader(inputData[0], true, true, true))
                {
                    reader.ReadToFollowing("FDTFunctionCall");
                    // The attribute is looked up by the literal qualified name "func:functionId",
                    // so it matches only when the input uses that exact prefix.
                    string functionId = reader.GetAttribute(NS_FUNCTION_PREFIX+":functionId");// change the function prefix
                    writer.WriteAttributeString("functionId", functionId);
                    // if there is an operation phase, copy it in the ps3 functionCall.
                    CommonTools.CopyAnAttributeIfExists(reader, writer, NS_OPERATION_PHASE_PREFIX + ":operationPhase", "operationPhase");
                }
                writer.WriteEndElement();
            }

            return str.ToString();
        }

        /// <summary>
        /// Reads operationPhase from the FDT root element. If it is absent, the attribute is
        /// written with a null value.
        /// </summary>
        private static string FromFdtGetFunctionsArg(IList<string> inputData)
        {
            string result = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA, "inputData is not in the correct format.");
            else
            {
                var str = new StringBuilder();
                using (XmlWriter writer = CommonTools.CreateXmlWriter(true, str))
                {
                    writer.WriteStartElement("GetFunctionsArgs");
                    using (XmlReader reader = CommonTools.CreateXmlReader(inputData[0], true, true, true))
                    {                     
                        reader.ReadToFollowing("FDT");
                        var opPhase = reader.GetAttribute("operationPhase");
                        writer.WriteAttributeString("operationPhase", opPhase);
                    }
                    writer.WriteEndElement();
                }
                result = str.ToString();
            }
            return result;
        }

        /// <summary>
        /// Convert the input data from a EnablePrivateDialogArgs in FDT Format to a EnablePrivateDialogArgs in PS3 format
        /// </summary>
        private static string FromFdtPrivateDialogEnabledArg(IList<string> inputData)
        {
            string result = null;
            if (inputData.Count != 1)
                CoreManager._ThrowError(Errors.ERROR_WRONG_INPUT_DATA, "inputData is not in the correct format.");
            else
            {
                var str = new StringBuilder();
                XmlWriter writer = CommonTools.CreateXmlWriter(true, str);
                writer.WriteStartElement("EnablePrivateDialogArgs");
                // The raw input string is copied as the "enabled" value without parsing or
                // validation.
                writer.WriteAttributeString("enabled", inputData[0]);
                writer.WriteEndElement();
                writer.Close();
                result = str.ToString();
            }
            return result;
        }

        #endregion

        #endregion
    }
}
