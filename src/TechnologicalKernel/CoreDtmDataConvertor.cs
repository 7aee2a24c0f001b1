using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using CommonTools.IO;
using Tools.Xml;

namespace TechnologicalKernel
{
    /// <summary>
    /// Converts the core manager's buffers: the device type and user information the frame gives
    /// (to the SetDeviceInfo and SetUserInfo services' arguments), and the device information the
    /// architecture layer's services return (GetDeviceInfo, GetHelpInfo, GetSupportedDataVersion,
    /// GetSupportedLanguages, GetSupportedProtocols, GetDocumentation) to the FDT information,
    /// parameter and documentation documents. A service's return is carried over whole: its root
    /// element's attributes and content go into the FDT element of the same information.
    /// </summary>
    internal class CoreDtmDataConvertor : FdtDtmDataConvertor
    {
        private const string NAME_ATTRIBUTE = "name";
        private static readonly string[] UserInfoAttributes = { "loginTime", "administrator", "oemService", "loginLocation" };

        public CoreDtmDataConvertor(FilesManager filesManager, string systemTag)
            : base(filesManager, systemTag)
        {
            this.fdtFormatsToDelegates.Add(CoreFormatId.DeviceInfo, this.ToSetDeviceInfoArgs);
            this.fdtFormatsToDelegates.Add(CoreFormatId.UserInfo, this.ToSetUserInfoArgs);
            this.ps3FormatsToDelegates.Add(CoreFormatId.DtmInfo, this.ToFdtDtmInfo);
            this.ps3FormatsToDelegates.Add(CoreFormatId.Parameters, this.ToFdtParameters);
            this.ps3FormatsToDelegates.Add(CoreFormatId.DtmDocumentation, this.ToFdtDocumentation);
        }

        /// <summary>
        /// Writes the device's information into the FDT parameter document and returns the
        /// device's name (the name attribute of the GetDeviceInfo return), which names the DTM's device.
        /// </summary>
        public string AppendFdtDtmParameters(XmlWriter outputWriter, string deviceInfo, string supportedLanguages,
            string supportedProtocols, string helpInfo, string deviceName)
        {
            WriteServiceReturn(outputWriter, "DeviceInfo", deviceInfo);
            WriteServiceReturn(outputWriter, "SupportedLanguages", supportedLanguages);
            WriteServiceReturn(outputWriter, "SupportedProtocols", supportedProtocols);
            WriteServiceReturn(outputWriter, "HelpInfo", helpInfo);
            return GetRootAttribute(deviceName, NAME_ATTRIBUTE);
        }

        /// <summary>In: the device type (.dtm file path). Out: &lt;SetDeviceInfoArgs deviceType="..."/&gt;.</summary>
        private string ToSetDeviceInfoArgs(IList<string> inputData)
        {
            if (inputData == null || inputData.Count != 1 || string.IsNullOrEmpty(inputData[0]))
            {
                throw new ArgumentException("The input must hold the device type only.");
            }
            return this.WriteBuffer("SetDeviceInfoArgs", w => w.WriteAttributeString("deviceType", inputData[0]));
        }

        /// <summary>In: the FDT user information. Out: SetUserInfoArgs with the user's name, level and project.</summary>
        private string ToSetUserInfoArgs(IList<string> inputData)
        {
            if (inputData == null || inputData.Count != 1)
            {
                throw new ArgumentException("The input must hold the user information only.");
            }
            using (XmlReader reader = Reading.CreateXmlReader(inputData[0], true, true, true))
            {
                Reading.ReadToMandatoryElement(reader, "FDTUserInformation");
                return this.WriteBuffer("SetUserInfoArgs", w =>
                {
                    w.WriteAttributeString("userName", reader.GetAttribute("userName") ?? string.Empty);
                    w.WriteAttributeString("userLevel", reader.GetAttribute("userLevel") ?? string.Empty);
                    w.WriteAttributeString("projectName", reader.GetAttribute("projectName") ?? string.Empty);
                    foreach (string attribute in UserInfoAttributes)
                    {
                        Writing.CopyAnAttributeIfExists(reader, w, attribute, attribute);
                    }
                });
            }
        }

        /// <summary>
        /// In: the version information, device, help, data version, languages and protocols
        /// returns, and the supported FDT version. Out: the FDT DTM information document.
        /// </summary>
        private string ToFdtDtmInfo(IList<string> inputData)
        {
            if (inputData == null || inputData.Count != 7)
            {
                throw new ArgumentException("The input must hold seven buffers.");
            }
            return this.WriteFdtDocument("x-schema:DTMInformationSchema.xml", "DtmInfo", w =>
            {
                if (!string.IsNullOrEmpty(inputData[6]))
                {
                    w.WriteAttributeString("fdtVersion", _NS_FDT_DATATYPES_SCHEMA, inputData[6]);
                }
                WriteRawXml(w, inputData[0]);
                WriteServiceReturn(w, "DeviceInfo", inputData[1]);
                WriteServiceReturn(w, "HelpInfo", inputData[2]);
                WriteServiceReturn(w, "SupportedDataVersion", inputData[3]);
                WriteServiceReturn(w, "SupportedLanguages", inputData[4]);
                WriteServiceReturn(w, "SupportedProtocols", inputData[5]);
            });
        }

        /// <summary>In: the device, languages, protocols and device returns. Out: the FDT parameter document.</summary>
        private string ToFdtParameters(IList<string> inputData)
        {
            if (inputData == null || inputData.Count != 4)
            {
                throw new ArgumentException("The input must hold four buffers.");
            }
            return this.WriteFdtDocument("x-schema:DTMParameterSchema.xml", "DtmDevice", w =>
            {
                string name = GetRootAttribute(inputData[3], NAME_ATTRIBUTE);
                if (name != null)
                {
                    w.WriteAttributeString("tag", _NS_FDT_DATATYPES_SCHEMA, name);
                }
                this.AppendFdtDtmParameters(w, inputData[0], inputData[1], inputData[2], null, inputData[3]);
            });
        }

        /// <summary>In: the title, the version information and the GetDocumentation return. Out: the FDT documentation document.</summary>
        private string ToFdtDocumentation(IList<string> inputData)
        {
            if (inputData == null || inputData.Count != 3)
            {
                throw new ArgumentException("The input must hold three buffers.");
            }
            return this.WriteFdtDocument("x-schema:DocumentationSchema.xml", "Documentation", w =>
            {
                w.WriteAttributeString("title", inputData[0] ?? string.Empty);
                WriteRawXml(w, inputData[1]);
                WriteServiceReturn(w, "Content", inputData[2]);
            });
        }

        private string WriteBuffer(string rootName, Action<XmlWriter> writeContent)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, rootName, null);
                writeContent(writer);
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        private string WriteFdtDocument(string schema, string elementName, Action<XmlWriter> writeContent)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Writing.CreateXmlWriter(true, false, buffer))
            {
                Writing.StartBuffer(writer, "FDT", schema, new KeyValuePair<string, string>(_NS_FDT_PREFIX, _NS_FDT_DATATYPES_SCHEMA));
                writer.WriteStartElement(elementName, schema);
                writeContent(writer);
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        /// <summary>Writes the element with the return's root attributes and content; nothing for an empty return.</summary>
        private static void WriteServiceReturn(XmlWriter writer, string elementName, string serviceReturn)
        {
            if (string.IsNullOrEmpty(serviceReturn))
            {
                return;
            }
            using (XmlReader reader = Reading.CreateXmlReader(serviceReturn, true, true, true))
            {
                reader.MoveToContent();
                writer.WriteStartElement(elementName);
                if (reader.MoveToFirstAttribute())
                {
                    do
                    {
                        if (reader.Prefix != "xmlns" && reader.Name != "xmlns")
                        {
                            writer.WriteAttributeString(reader.LocalName, reader.Value);
                        }
                    }
                    while (reader.MoveToNextAttribute());
                    reader.MoveToElement();
                }
                writer.WriteRaw(reader.ReadInnerXml());
                writer.WriteEndElement();
            }
        }

        private static void WriteRawXml(XmlWriter writer, string xml)
        {
            if (!string.IsNullOrEmpty(xml))
            {
                writer.WriteRaw(xml);
            }
        }

        private static string GetRootAttribute(string xml, string attributeName)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            using (XmlReader reader = Reading.CreateXmlReader(xml, true, true, true))
            {
                reader.MoveToContent();
                return reader.GetAttribute(attributeName);
            }
        }
    }
}
