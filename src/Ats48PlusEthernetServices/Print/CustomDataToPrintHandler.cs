/*
 * Writes the XML fragments of a printable parameter report to a caller-supplied writer.
 * GetFdtDocumentVariable opens a ParameterTable and writes its FDT variable mappings.
 * WriteTableHeader defines the LongLabel and CurrentValue columns. WriteGroupTable opens a nested
 * group, WriteParameter writes rows, and WriteGroupTableEnd closes the element currently open.
 * Each method leaves or closes elements that the others depend on, so the caller must keep opens
 * and closes balanced. Every method swallows exceptions, so a failure can leave a half-written
 * element behind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Drawing;

namespace Ats48PlusEthernetServices.Print
{
    /// <summary>
    /// Holds no state, only tag and attribute constants, so one instance can serve any number of
    /// writers.
    /// </summary>
    public class CustomDataToPrintHandler
    {
        /// <summary>
        /// Only Descriptor and Display are written by GetFdtDocumentVariable. Mappings for the
        /// other values exist in GetFdtDocumentVariableMapping but are not emitted.
        /// </summary>
        public enum eFdtDocVariable
        {
            FdtDocVar_Name = 0,
            FdtDocVar_Descriptor = 1,
            FdtDocVar_Display = 2,
            FdtDocVar_Unit = 3,
            FdtDocVar_LowerRange = 4,
            FdtDocVar_UpperRange = 5,
            FdtDocVar_StatusFlag = 6,
        }

        #region XMLTagLabels

        private const string _XMLELEMENT_FDTMAPPING = "FdtMapping";
        private const string _XMLELEMENT_COLUMNHEADER = "ColumnHeader";
        private const string _XMLELEMENT_NESTEDTABLE = "NestedTable";
        private const string _XMLELEMENT_PARAMETER = "Parameter";
        private const string _XMLELEMENT_ATTRIBUTE = "Attribute";
        private const string _XMLELEMENTATTRIB_ID = "id";
        private const string _XMLELEMENTATTRIB_LABEL = "label";
        private const string _XMLELEMENTATTRIB_FDTID = "fdtId";
        private const string _XMLELEMENTATTRIB_COLID = "colId";
        private const string _XMLELEMENTATTRIB_VALUE = "value";
        private const string _XMLELEMENTATTRIB_ALIGN = "align";
        private const string _XMLELEMENTATTRIB_PREFIX = "prefix";
        private const string _XMLELEMENTATTRIB_COLSPAN = "colspan";
        private const string _XMLELEMENTATTRIB_BGCOLOR = "bgcolor";
        private const string _XMLELEMENTATTRIB_FDTDESC = "descriptor";
        private const string _XMLELEMENTATTRIB_FDTDISP = "display";
        /// <summary>
        /// This value is used as a column id in the header, as the colId of each parameter
        /// attribute, and as a mapping target, so all three stay in step.
        /// </summary>
        public const string LongLabel = "LongLabel";
        public const string CurrentValue = "CurrentValue";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";

        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";

        #endregion

        #region Functions

        public CustomDataToPrintHandler()
        {

        }

        /// <summary>
        /// Writes one Parameter element with one Attribute child per header column. It must be
        /// called while a table element is open.
        /// </summary>
        public void WriteParameter(XmlTextWriter xmlWriter, string parameterId, string longLabel, string value)
        {
            try
            {
                xmlWriter.WriteStartElement(_XMLELEMENT_PARAMETER);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, parameterId);
                xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE); // At least two attributes
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, LongLabel);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, longLabel);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, CurrentValue);

                //Fix issue of double format enum value with / UD1225-012 - Génie scanner - Changement de grandeurs - issue 421633
                if (value != null)
                {
                    // Keeps only the text before the first NUL character, e.g. "Fast\0Slow" is
                    // written as "Fast". Split always returns at least one element.
                    if (value.Contains("\0"))
                    {
                        string[] strArray = value.Split('\0');
                        if (strArray.Length > 0)
                        {
                            value = strArray[0];
                        }
                    }
                }

                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, value);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Closes whatever element is innermost: the NestedTable from WriteGroupTable, or the
        /// ParameterTable left open by GetFdtDocumentVariable.
        /// </summary>
        public void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteEndElement();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Leaves the NestedTable open so that WriteParameter rows nest inside it until
        /// WriteGroupTableEnd is called.
        /// </summary>
        public void WriteGroupTable(XmlWriter xmlWriter, string label, int level)
        {
            try
            {
                // The indent is level×6 non-breaking spaces, then ">", then two non-breaking
                // spaces. Level 2 gives 12 spaces plus ">" plus 2. A negative level throws inside
                // the string constructor, so nothing is written.
                string prefix = new string('\u00A0', 1 * level*6) + ">" + new string('\u00A0', 2);
                // ToArgb formatted as X8 gives AARRGGBB, and Substring(2) drops the alpha byte.
                // LightGray (211,211,211) becomes "#D3D3D3".
                string argbval = "#" + Color.LightGray.ToArgb().ToString("X8").Substring(2);

                xmlWriter.WriteStartElement(_XMLELEMENT_NESTEDTABLE);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, label);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_PREFIX, prefix);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, label);
                // The group label spans all three columns of the row.
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLSPAN, 3.ToString(System.Globalization.CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, argbval);
            }
            catch (Exception)
            {
            }
        }

        public void GetFdtDocumentVariable(XmlTextWriter xmlWriter, string title)
        {
            try
            {
                // Maps each emitted variable to its fdtId attribute text; only these two entries
                // are written.
                Dictionary<eFdtDocVariable, string> fdtDocVariablesFdtId = new Dictionary<eFdtDocVariable, string>()
                {
                    {eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC},
                    {eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP},
                };

                xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, title);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, title);

                // Write the fdt document variables
                xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

                string mappingId;
                foreach (eFdtDocVariable fdtDocVariableindex in fdtDocVariablesFdtId.Keys)
                {
                    mappingId = GetFdtDocumentVariableMapping(fdtDocVariableindex);

                    // An entry whose mapping is null or empty is skipped. Both current keys have
                    // non-empty mappings.
                    if (!string.IsNullOrEmpty(mappingId))
                    {
                        xmlWriter.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                        xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, fdtDocVariablesFdtId[fdtDocVariableindex]);
                        xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, mappingId);
                        xmlWriter.WriteEndElement();
                    }
                    
                }

                // Closes only FdtDocumentVariables. The ParameterTable stays open for the header
                // and the rows.
                xmlWriter.WriteEndElement();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The column ids appear in the same order as the Attribute children written by
        /// WriteParameter: LongLabel first, then CurrentValue.
        /// </summary>
        public void WriteTableHeader(XmlTextWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, LongLabel);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, LongLabel); // Used for localization
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, CurrentValue);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, CurrentValue); // Used for localization
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns the report column id that an FDT variable maps to. Unit and any unlisted value
        /// return null.
        /// </summary>
        private string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            string results = null;
            switch (fdtDocVariable)
            {
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_Name:
                    results = "Code";
                    break;
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_Descriptor:
                    results = CustomDataToPrintHandler.LongLabel;
                    break;
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_Display:
                    results = CustomDataToPrintHandler.CurrentValue;
                    break;
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_LowerRange:
                    results = "MinValue";
                    break;
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_UpperRange:
                    results = "MaxValue";
                    break;
                case CustomDataToPrintHandler.eFdtDocVariable.FdtDocVar_StatusFlag:
                    results = "Modified";
                    break;
                default:
                    break;
            }
            return results;
        }

        #endregion
    }
}
