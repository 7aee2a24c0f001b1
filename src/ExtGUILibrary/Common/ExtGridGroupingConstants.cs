/*
 * Turns parameter data into typed grid settings. ElementType.Parse converts an attribute's text
 * into an eElementType member and wraps any parse failure in an ExtGUILibraryException.
 * StyleApplicationSetting is built from one parameter and a dictionary of style definitions. It
 * parses the template into an application type, reads the style value and resolves the style by
 * its id. It then reads only the target id that belongs to that type. Settings compare by Id, so
 * they can be sorted or searched by plain string keys.
 */
using System.Collections.Generic;

using ParametersManager.Valorizations.Attributes;

namespace ExtGUILibrary.Common
{
    /// <summary>
    /// The private constructor means no instance can be made from outside, so the static Parse is
    /// the only way to use this class.
    /// </summary>
    public sealed class ElementType
    {
		private ElementType()
        {
        }
        /// <summary>
        /// Throws ExtGUILibraryException, naming the attribute path, for a value not in
        /// eElementType; the match is case-sensitive.
        /// </summary>
        public static eElementType Parse(IAttribute element)
        {
            // This start value only satisfies definite assignment; on failure the catch rethrows,
            // so it is never returned in place of a bad value.
            eElementType elementType = eElementType.Property;

            try
            {
                elementType = (eElementType)System.Enum.Parse(typeof(eElementType), element.AsString());
            }
            catch (System.Exception exc)
            {
                // %1 receives the attribute path and %2 the original exception message.
                throw new ExtGUILibraryException("ElementType::Parse()", "The '%1' attribute cannot be parsed! (%2)",
                    element.Path, exc.Message);
            }
                
            return elementType;
        }
    }

    public sealed class StyleApplicationSetting : System.IComparable
    {
        /// <summary>
        /// The member names are the accepted TemplateId strings, and the member chooses the target
        /// attribute. CellStyleApplication reads ColumnId, GroupBarStyleApplication reads
        /// GroupBarId, and NodeStyleApplication reads NodeId and AreaNumber.
        /// </summary>
        public enum eStyleApplicationType
        {
            CellStyleApplication,
            GroupBarStyleApplication,
            NodeStyleApplication
        } ;

        public StyleApplicationSetting(ParametersManager.Valorizations.Parameters.IParameter styleApplicationParam,
            Dictionary<string, StyleDefinitionSetting> styleDefSettingDict)
        {
            // Id is stored first and is the key CompareTo sorts and searches by.
            m_strId = styleApplicationParam.Id;

            try
            {
                // TemplateId must match a member name exactly, or construction fails with the
                // parse message wrapped.
                m_eStyleApplicationType = (eStyleApplicationType)System.Enum.Parse(typeof(eStyleApplicationType),
                    styleApplicationParam.TemplateId);
            }
            catch (System.Exception exc)
            {
                throw new ExtGUILibraryException("StyleApplicationSetting::StyleApplicationSetting()", "The '%1' template cannot be parsed! (%2)",
                    styleApplicationParam.TemplateId, exc.Message);
            }

            // StyleElementValue wins; StylePropertyValue is read only when it is missing, and with
            // neither the value stays null.
            IExtendedAttribute styleElementValueAtt = styleApplicationParam.GetAttribute("StyleElementValue");
            if (styleElementValueAtt != null)
            {
                m_strStyleElementValue = styleElementValueAtt.AsString();
            }
            else
            {
                styleElementValueAtt = styleApplicationParam.GetAttribute("StylePropertyValue");
                if (styleElementValueAtt != null)
                {
                    m_strStyleElementValue = styleElementValueAtt.AsString();
                }
            }

            // The lookup uses whatever key comparison the dictionary was built with, and a present
            // key is read a second time to fetch the definition.
            IExtendedAttribute styleIdAtt = styleApplicationParam.GetAttribute("StyleId");
            // An unknown StyleId leaves Style null instead of throwing.
            if (styleIdAtt != null && styleDefSettingDict.ContainsKey(styleIdAtt.AsString()))
            {
                m_StyleDefinitionSetting = styleDefSettingDict[styleIdAtt.AsString()];
            }

            // Only the id attribute that fits the application type is read; the others stay null.
            if (m_eStyleApplicationType == eStyleApplicationType.CellStyleApplication)
            {
                IExtendedAttribute columnIdAtt = styleApplicationParam.GetAttribute("ColumnId");
                if (columnIdAtt != null)
                {
                    m_strColumnId = columnIdAtt.AsString();
                }
            }
            else
                if (m_eStyleApplicationType == eStyleApplicationType.GroupBarStyleApplication)
                {
                    IExtendedAttribute groupBarIdAtt = styleApplicationParam.GetAttribute("GroupBarId");
                    if (groupBarIdAtt != null)
                    {
                        m_strGroupBarId = groupBarIdAtt.AsString();
                    }
                }
                else
                    if (m_eStyleApplicationType == eStyleApplicationType.NodeStyleApplication)
                    {
                        IExtendedAttribute nodeIdAtt = styleApplicationParam.GetAttribute("NodeId");
                        if (nodeIdAtt != null)
                        {
                            m_strNodeId = nodeIdAtt.AsString();
                        }

                        // AreaNumber is read only for node applications, so for cell and group bar
                        // applications it keeps its default of 0. With the invariant culture, "3"
                        // gives 3 and "-2" gives -2.
                        IExtendedAttribute areaNumberAtt = styleApplicationParam.GetAttribute("AreaNumber");
                        if (areaNumberAtt != null)
                        {
                            try
                            {
                                // An AreaNumber that does not parse or overflows Int32 is ignored
                                // and AreaNumber stays 0.
                                m_iAreaNumber = System.Int32.Parse(areaNumberAtt.AsString(), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (System.FormatException)
                            {
                            }
                            catch (System.OverflowException)
                            {
                            }
                        }
                    }
        }

        /// <summary>
        /// Orders by Id, case-insensitive and culture-invariant; a plain string is compared with
        /// the Id as well, so settings can be searched by key.
        /// </summary>
        public int CompareTo(object obj)
        {
            int cmpResult = -1;
            // Two settings with Ids "Header" and "HEADER" compare as 0 and count as equal keys.
            if (obj is StyleApplicationSetting)
            {
                cmpResult = string.Compare(m_strId, (obj as StyleApplicationSetting).m_strId, true,
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            else
                if (obj.GetType() == typeof(string))
                {
                    cmpResult = string.Compare(m_strId, (string)obj, true, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    // Any other argument type throws, so sorting a collection that mixes settings
                    // with other objects fails here.
                    throw new ExtGUILibraryException("StyleApplicationSetting::CompateTo()", "The object type '%1' is not supported!",
                        obj.GetType().ToString());
                }
            return cmpResult;
        }

        public string Id
        {
            get { return m_strId; }
        }

        public eStyleApplicationType Type
        {
            get { return m_eStyleApplicationType; }
        }

        public string StyleElementValue
        {
            get { return m_strStyleElementValue; }
        }

        /// <summary>
        /// Null when the parameter had no StyleId or the id was not a key in the dictionary given
        /// to the constructor.
        /// </summary>
        public StyleDefinitionSetting Style
        {
            get { return m_StyleDefinitionSetting; }
        }

        /// <summary>
        /// Set only for CellStyleApplication, and null otherwise or when ColumnId is absent.
        /// </summary>
        public string ColumnId
        {
            get { return m_strColumnId; }
        }
        /// <summary>
        /// Set only for GroupBarStyleApplication, and null otherwise or when GroupBarId is absent.
        /// </summary>
        public string GroupBarId
        {
            get { return m_strGroupBarId; }
        }
        /// <summary>
        /// Set only for NodeStyleApplication, and null otherwise or when NodeId is absent.
        /// </summary>
        public string NodeId
        {
            get { return m_strNodeId; }
        }
        public int AreaNumber
        {
            get { return m_iAreaNumber; }
        }
        
        /// <summary>
        /// This field has no initializer; the constructor always assigns it or throws, so a built
        /// instance always holds a parsed type.
        /// </summary>
        private eStyleApplicationType m_eStyleApplicationType;
        /// <summary>
        /// The empty default is replaced by the parameter Id as the constructor's first step.
        /// </summary>
        private string m_strId = string.Empty;
        private string m_strStyleElementValue = null;
        private StyleDefinitionSetting m_StyleDefinitionSetting = null;
        private string m_strColumnId = null;
        private string m_strGroupBarId = null;
        private string m_strNodeId = null;
        private int m_iAreaNumber;
    }
}
