/*
 * Builds XML fragments for a printed report of a device's parameters and reads values from the
 * device's RAM parameter configuration. The constructor resolves the parameter manager and its RAM
 * configuration once. ReadDeviceName and GetValue then read from that configuration, returning 0
 * or an empty string when something is missing. The writer methods emit nested elements on a
 * caller's writer and must be called in order: MapDocumentVariables opens the ParameterTable,
 * WriteTableHeader adds the columns, each WriteGroupTable opens a NestedTable that WriteParameter
 * fills and WriteGroupTableEnd closes. The column ids LongLabel and CurrentValue tie the header,
 * the rows and the FDT mappings together.
 */
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

namespace AtsOptimumEthernetServices.Print
{
    /// <summary>
    /// Shared base for the print handlers; its constructor is protected, so it is only built
    /// through a derived class.
    /// </summary>
    public class BaseCustomDataToPrintHandler
    {
        private const string XmlElementParameterTable = "ParameterTable";
        private const string XmlElementFdtDocVar = "FdtDocumentVariables";
        private const string XmlElementFdtMapping = "FdtMapping";
        private const string XmlElementTableHeader = "TableHeader";
        private const string XmlElementColumnHeader = "ColumnHeader";
        private const string XmlElementNestedTable = "NestedTable";
        private const string XmlElementParameter = "Parameter";
        private const string XmlElementAttribute = "Attribute";
        private const string XmlElementAttributeId = "id";
        private const string XmlElementAttributeLabel = "label";
        private const string XmlElementAttributeFdtId = "fdtId";
        private const string XmlElementAttributeColumnId = "colId";
        private const string XmlElementAttributeValue = "value";
        private const string XmlElementAttributeAlign = "align";
        private const string XmlElementAttributePrefix = "prefix";
        private const string XmlElementAttributeColumnSpan = "colspan";
        private const string XmlElementAttributeBgColor = "bgcolor";
        private const string XmlElementAttributeFdtDescriptor = "descriptor";
        private const string XmlElementAtributeFdtDisplay = "display";

        /// <summary>
        /// Column ids shared by the header, each parameter row and the FDT mapping, so all three
        /// must use the same strings.
        /// </summary>
        private const string LongLabel = "LongLabel";
        private const string CurrentValue = "CurrentValue";

        private readonly string _title;

        protected ParametersManager.Valorizations.Model.IModel DeviceModel;
        protected ParametersManagerBrick DevicePm;
        protected IConfiguration RamConfiguration;
        protected Dictionary<string, PrintCommonEnums.DeviceParam> ioParameterList;

        protected readonly IDeviceBrick Owner;

        protected const string Master1IpAddress1 = "Master1IPAddress1";
        protected const string Master1IpAddress2 = "Master1IPAddress2";
        protected const string Master1IpAddress3 = "Master1IPAddress3";
        protected const string Master1IpAddress4 = "Master1IPAddress4";
        protected const string Master2IpAddress1 = "Master2IPAddress1";
        protected const string Master2IpAddress2 = "Master2IPAddress2";
        protected const string Master2IpAddress3 = "Master2IPAddress3";
        protected const string Master2IpAddress4 = "Master2IPAddress4";
        protected const string Master3IpAddress1 = "Master3IPAddress1";
        protected const string Master3IpAddress2 = "Master3IPAddress2";
        protected const string Master3IpAddress3 = "Master3IPAddress3";
        protected const string Master3IpAddress4 = "Master3IPAddress4";
        protected const string DeviceParametersModel = "DeviceParameters";
        /// <summary>
        /// Appended to the kernel's domain id to form the element id of the device parameter
        /// manager.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        protected BaseCustomDataToPrintHandler(IDeviceBrick serviceOwner, string title)
        {
            Owner = serviceOwner;
           
            // If Kernel is null the lookup is skipped and DevicePm, DeviceModel and
            // RamConfiguration stay null; later reads then fall back to 0 or an empty string
            // instead of failing.
            DevicePm = serviceOwner.Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);
            if (DevicePm != null)
            {
                // RamConfiguration is also left null when the DeviceParameters model is not found.
                DeviceModel = DevicePm.GetModel(DeviceParametersModel);
                RamConfiguration = DeviceModel?.GetConfiguration("RAM");
            }

            _title = title;
        }

        /// <summary>
        /// Writes one row: a Parameter element holding two left-aligned Attribute children, one for
        /// each column id.
        /// </summary>
        protected void WriteParameter(XmlTextWriter xmlWriter,
                                    string parameterId,
                                    string longLabel,
                                    string value)
        {
            xmlWriter.WriteStartElement(XmlElementParameter);
            xmlWriter.WriteAttributeString(XmlElementAttributeId, parameterId);

            xmlWriter.WriteStartElement(XmlElementAttribute);
            xmlWriter.WriteAttributeString(XmlElementAttributeColumnId, LongLabel);
            xmlWriter.WriteAttributeString(XmlElementAttributeValue, longLabel);
            xmlWriter.WriteAttributeString(XmlElementAttributeAlign, "left");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlElementAttribute);
            xmlWriter.WriteAttributeString(XmlElementAttributeColumnId, CurrentValue);
            // Device strings may carry NUL padding, and only the text before the first NUL is
            // kept, so "ABC\0\0" is written as "ABC"; a null value skips this step.
            if (value != null && value.Contains("\0"))
            {
                var splitStr = value.Split('\0');
                if (splitStr.Length != 0)
                {
                    value = splitStr[0];
                }
            }
            xmlWriter.WriteAttributeString(XmlElementAttributeValue, value);
            xmlWriter.WriteAttributeString(XmlElementAttributeAlign, "left");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Closes whichever element is currently open; it is meant to end the NestedTable started
        /// by WriteGroupTable, so calls must be paired.
        /// </summary>
        protected void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Opens the ParameterTable, using the handler's title as both id and label, and writes the
        /// FDT document variable block; the ParameterTable stays open for the header and rows that
        /// follow, and the caller must end it.
        /// </summary>
        protected void MapDocumentVariables(XmlTextWriter xmlWriter)
        {
            // Only the descriptor and display variables are mapped; each key is paired with the
            // fdtId attribute value written for it.
            Dictionary<PrintCommonEnums.eFdtDocVariable, string> fdtMappingFields = new Dictionary<PrintCommonEnums.eFdtDocVariable, string>
            {
                { PrintCommonEnums.eFdtDocVariable.FdtDocVar_Descriptor, XmlElementAttributeFdtDescriptor },
                { PrintCommonEnums.eFdtDocVariable.FdtDocVar_Display, XmlElementAtributeFdtDisplay }
            };

            xmlWriter.WriteStartElement(XmlElementParameterTable);
            xmlWriter.WriteAttributeString(XmlElementAttributeId, _title);
            xmlWriter.WriteAttributeString(XmlElementAttributeLabel, _title);
            xmlWriter.WriteStartElement(XmlElementFdtDocVar);

            foreach (PrintCommonEnums.eFdtDocVariable fdtMappingField in fdtMappingFields.Keys)
            {
                // Both keys here resolve to a column id, so both mappings are written; a variable
                // mapped to null would be skipped.
                string parameterColumnId = GetFdtDocumentVariableMapping(fdtMappingField);
                if (!string.IsNullOrEmpty(parameterColumnId))
                {
                    xmlWriter.WriteStartElement(XmlElementFdtMapping);
                    xmlWriter.WriteAttributeString(XmlElementAttributeFdtId, fdtMappingFields[fdtMappingField]);
                    xmlWriter.WriteAttributeString(XmlElementAttributeId, parameterColumnId);
                    xmlWriter.WriteEndElement();
                }
            }
            // Ends FdtDocumentVariables only; ParameterTable is still open.
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Declares the two columns; their ids must match the colId values that WriteParameter
        /// writes.
        /// </summary>
        protected void WriteTableHeader(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement(XmlElementTableHeader);

            xmlWriter.WriteStartElement(XmlElementColumnHeader);
            xmlWriter.WriteAttributeString(XmlElementAttributeId, LongLabel);
            xmlWriter.WriteAttributeString(XmlElementAttributeLabel, LongLabel);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(XmlElementColumnHeader);
            xmlWriter.WriteAttributeString(XmlElementAttributeId, CurrentValue);
            xmlWriter.WriteAttributeString(XmlElementAttributeLabel, CurrentValue);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Opens a NestedTable without closing it, so rows written afterward become its children
        /// until WriteGroupTableEnd is called.
        /// </summary>
        protected void WriteGroupTable(XmlWriter xmlWriter, string label, int level = 0)
        {
            // Indentation grows with depth: level 0 gives ">" followed by two non-breaking spaces,
            // and level 2 puts twelve non-breaking spaces before the ">".
            string prefix = new string('\xA0', level * 6) + ">" + new string('\xA0', 2);
            // ToArgb formatted as X8 is AARRGGBB; dropping the first two digits removes alpha,
            // giving "#D3D3D3" for LightGray.
            string color = "#" + Color.LightGray.ToArgb().ToString("X8").Substring(2);

            xmlWriter.WriteStartElement(XmlElementNestedTable);
            xmlWriter.WriteAttributeString(XmlElementAttributeId, label);
            xmlWriter.WriteAttributeString(XmlElementAttributePrefix, prefix);
            xmlWriter.WriteAttributeString(XmlElementAttributeLabel, label);
            // The invariant culture keeps the span as the plain digit "3".
            xmlWriter.WriteAttributeString(XmlElementAttributeColumnSpan, 3.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString(XmlElementAttributeBgColor, color);
        }

        /// <summary>
        /// Reads the device name stored across eight 16-bit parameters, PAN0 to PAN7, two ASCII
        /// characters per parameter, and decodes them into one string.
        /// </summary>
        protected string ReadDeviceName()
        {
            const string ParamId = "PAN";

            const int DeviceNameUnit16 = 8;

            var nameArray = new ushort[DeviceNameUnit16];
            for (int index = 0; index < DeviceNameUnit16; index++)
            {
                // A missing or non-UInt16 parameter reads as 0 and so adds no characters.
                nameArray[index] = ReadUintValue(ParamId + index, out bool _);
            }

            return GetUintToString(nameArray);
        }

        /// <summary>
        /// Returns an empty string if the configuration, parameter or attribute is missing, or if
        /// AsString returns null.
        /// </summary>
        protected string GetValue(IConfiguration configuration, string parameterId, string attributeId = "Value")
        {
            return configuration?.GetParameter(parameterId)?.GetAttribute(attributeId)?.AsString() ?? string.Empty;
        }

        /// <summary>
        /// Each value contributes its high byte and then its low byte, and zero bytes are dropped
        /// wherever they occur; for example 0x4142 gives "AB" and 0x4100 gives "A".
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            var uintByteList = new List<byte>();
            foreach (var uint16 in nameArray)
            {
                var tmp = BitConverter.GetBytes((short)uint16);
                // On a little-endian host GetBytes yields the low byte first, so reversing puts
                // the high byte first to match the character order.
                Array.Reverse(tmp);

                if (tmp != null)
                {
                    if (tmp[0] != 0)
                    {
                        uintByteList.Add(tmp[0]);
                    }
                    if (tmp[1] != 0)
                    {
                        uintByteList.Add(tmp[1]);
                    }
                }
            }

            return Encoding.ASCII.GetString(uintByteList.ToArray());
        }

        /// <summary>
        /// Returns 0 when the model, the RAM configuration or the parameter is absent, or when its
        /// Value attribute is not a UInt16Attribute; paramModifiedFs is always false.
        /// </summary>
        private ushort ReadUintValue(string paramId, out bool paramModifiedFs)
        {
            paramModifiedFs = false;

            ushort value = 0;

            if (DeviceModel != null)
            {
                var parameter = RamConfiguration?.GetParameter(paramId);
                if (parameter != null)
                {
                    if (parameter.GetAttribute("Value") is UInt16Attribute Attribute)
                    {
                        value = Attribute.Value;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Maps an FDT document variable to the column id it reads from; values not listed return
        /// null.
        /// </summary>
        private string GetFdtDocumentVariableMapping(PrintCommonEnums.eFdtDocVariable fdtDocVariable)
        {
            string mapping = null;

            switch (fdtDocVariable)
            {
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_Name:
                    mapping = "Code";
                    break;
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_Descriptor:
                    mapping = LongLabel;
                    break;
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_Display:
                    mapping = CurrentValue;
                    break;
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_LowerRange:
                    mapping = "MinValue";
                    break;
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_UpperRange:
                    mapping = "MaxValue";
                    break;
                case PrintCommonEnums.eFdtDocVariable.FdtDocVar_StatusFlag:
                    mapping = "Modified";
                    break;
            }

            return mapping;
        }
    }
}
