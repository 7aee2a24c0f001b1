using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.Device
{
    /// <summary>
    /// Service "GetParameterTableToPrint": the parameters of a group of the device's parameter
    /// model as a table to print. Arguments: the group's path (e.g.
    /// "MDL#DeviceParameters|GRP#ParametersListDataSources...") and the table's title. Result: the
    /// ParameterTable XML; its columns are those the device maps the document variables to
    /// (GetFdtDocumentVariableMapping), each filled with the parameter's attribute of that id (or
    /// the one the models hold for it); the subgroups are nested tables. An unknown group gives an empty table.
    /// </summary>
    public abstract class GetParameterTableToPrint : SynchronousService
    {
        public const string ServiceId = "GetParameterTableToPrint";

        private const string XmlElementParameterTable = "ParameterTable";
        private const string XmlElementFdtDocumentVariables = "FdtDocumentVariables";
        private const string XmlElementFdtMapping = "FdtMapping";
        private const string XmlElementTableHeader = "TableHeader";
        private const string XmlElementColumnHeader = "ColumnHeader";
        private const string XmlElementNestedTable = "NestedTable";
        private const string XmlElementParameter = "Parameter";
        private const string XmlElementAttribute = "Attribute";
        private const string XmlAttributeId = "id";
        private const string XmlAttributeLabel = "label";
        private const string XmlAttributeFdtId = "fdtId";
        private const string XmlAttributeColId = "colId";
        private const string XmlAttributeValue = "value";

        /// <summary>
        /// The attribute of the drive models that fills a column when the parameter holds none of
        /// the column's id, as the parameter grid fills these columns (074): the code is the
        /// mnemonic, the current value the Value; the column the drives map their factory (default)
        /// value to shows the FactoryValue.
        /// </summary>
        private static readonly Dictionary<string, string> ModelAttributes = new Dictionary<string, string>
        {
            { "Code", "Mnemo" }, { "CurrentValue", "Value" }, { "Modified", "FactoryValue" }
        };

        private readonly DeviceBrick deviceBrick;

        /// <summary>The element of the parameter model being printed.</summary>
        protected IElement m_elementToPrint;

        protected GetParameterTableToPrint(DeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
        }

        /// <summary>The column of the table that fills a document variable; null: the table does not fill it.</summary>
        protected abstract string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable);

        protected override object[] DoExecute(params object[] arguments)
        {
            string elementPath = arguments != null && arguments.Length > 0 ? arguments[0] as string : null;
            string title = arguments != null && arguments.Length > 1 ? arguments[1] as string : null;
            m_elementToPrint = deviceBrick.parametersManager?.GetElement(elementPath);
            return new object[] { GetXmlDataTable(m_elementToPrint as IGroup, title ?? string.Empty) };
        }

        private string GetXmlDataTable(IGroup group, string title)
        {
            var mappings = new List<KeyValuePair<eFdtDocVariable, string>>();
            if (group != null)
            {
                foreach (eFdtDocVariable variable in Enum.GetValues(typeof(eFdtDocVariable)))
                {
                    string column = GetFdtDocumentVariableMapping(variable);
                    if (!string.IsNullOrEmpty(column))
                        mappings.Add(new KeyValuePair<eFdtDocVariable, string>(variable, column));
                }
            }
            List<string> columns = mappings.Select(m => m.Value).Distinct().ToList();

            var sb = new StringBuilder();
            using (var strWriter = new StringWriter(sb))
            using (var xmlWriter = new XmlTextWriter(strWriter))
            {
                xmlWriter.WriteStartElement(XmlElementParameterTable);
                xmlWriter.WriteAttributeString(XmlAttributeId, title);
                xmlWriter.WriteAttributeString(XmlAttributeLabel, title);
                xmlWriter.WriteStartElement(XmlElementFdtDocumentVariables);
                foreach (KeyValuePair<eFdtDocVariable, string> mapping in mappings)
                {
                    xmlWriter.WriteStartElement(XmlElementFdtMapping);
                    xmlWriter.WriteAttributeString(XmlAttributeFdtId, mapping.Key.ToString());
                    xmlWriter.WriteAttributeString(XmlAttributeId, mapping.Value);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement(XmlElementTableHeader);
                foreach (string column in columns)
                {
                    xmlWriter.WriteStartElement(XmlElementColumnHeader);
                    xmlWriter.WriteAttributeString(XmlAttributeId, column);
                    xmlWriter.WriteAttributeString(XmlAttributeLabel, column);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                if (group != null)
                    WriteGroupRows(xmlWriter, group, columns);
                xmlWriter.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteGroupRows(XmlWriter xmlWriter, IGroup group, IList<string> columns)
        {
            foreach (IParameter parameter in group.GetParameters())
            {
                xmlWriter.WriteStartElement(XmlElementParameter);
                xmlWriter.WriteAttributeString(XmlAttributeId, parameter.Id);
                foreach (string column in columns)
                {
                    xmlWriter.WriteStartElement(XmlElementAttribute);
                    xmlWriter.WriteAttributeString(XmlAttributeColId, column);
                    xmlWriter.WriteAttributeString(XmlAttributeValue, (parameter.GetAttribute(column) ?? (ModelAttributes.TryGetValue(column, out string attribute) ? parameter.GetAttribute(attribute) : null))?.AsDisplayedValue() ?? string.Empty);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            foreach (IGroup subGroup in group.GetSubgroups())
            {
                xmlWriter.WriteStartElement(XmlElementNestedTable);
                xmlWriter.WriteAttributeString(XmlAttributeId, subGroup.Id);
                xmlWriter.WriteAttributeString(XmlAttributeLabel, subGroup.Id);
                WriteGroupRows(xmlWriter, subGroup, columns);
                xmlWriter.WriteEndElement();
            }
        }
    }
}
