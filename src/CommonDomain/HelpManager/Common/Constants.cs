/*
 * Shared string and number constants for the help manager: port ids, attribute and menu element
 * names, navigation type codes, MIME types and command format strings.
 */
using System;
using ParametersManager.Architecture;

namespace CommonDomain.HelpManager.Common
{
    public class Constants
    {
        public enum WindowsMessages
        {
            WM_KEYDOWN = 0x100
        }

        public const string _GUIMANAGER_PORT_ID = "GUIManagerPort";
        public const string _PARAMETER_MANAGER_PORT_ID = "HelpBrickPm";
        public const string _HELP_MANAGER_PORT_ID = "HelpManagerPort";

        public const string _EXCEPTION_OWNER = "owner";
        public const string _EXCEPTION_PARAMETERPORT = "IParameterPort";

        public const string _HELPFILE_ATTRIBUTE_ID = "HelpFile";
        /// <summary>
        /// Parameter attribute names that HelpAccessor.InitializeHelpParameters reads for each help
        /// parameter.
        /// </summary>
        public const string _HELPCONTEXT_ATTRIBUTE_ID = "HelpContext";
        public const string _NAVIGATION_TYPE_ATTRIBUTE_ID = "NavigationType";

        public const string _HELP_IDENTIFIER = "Help::HelpIdentifier";
        public const string _HELP_FULLINFORMATION_ID = "HelpContext::HelpTopic::";

        /// <summary>
        /// Id of the parameter model that is fetched after the help XML is loaded.
        /// </summary>
        public const string _HELPMODEL_ID = "Help";

        /// <summary>
        /// Navigation type codes stored with each help context. GetNavigationType maps the names
        /// TopicID, Topic, NamedDest and PageNo to 0 to 3, and any other name to 0.
        /// </summary>
        public const uint _NAVIGATION_TYPE_TOPICID = 0;
        public const uint _NAVIGATION_TYPE_TOPIC = 1;
        public const uint _NAVIGATION_TYPE_NAMEDDEST = 2;
        public const uint _NAVIGATION_TYPE_PAGENO = 3;

        public const string _MIME_TYPE = "application/octetstream";
        public const string _MIME_TYPE_REGISTRYKEY = "Content Type";

        public const string _ACROBAT_EXE = "AcroRd32.exe";

        public const string _HHID = "HHID";

        public const string _FILE_TYPE_PDF = "application/pdf";
        /// <summary>
        /// MIME type that makes GetHelpData run the help file validation service.
        /// </summary>
        public const string _FILE_TYPE_CHM = "application/chm";

        /// <summary>
        /// Element and attribute names of the help menu XML that InitializeHelpMenu parses;
        /// LanguageCode values become lower-case dictionary keys.
        /// </summary>
        public const string _MENU_ELEMENT_DEVICE = "Device";
        public const string _MENU_ELEMENT_ID = "ID";
        public const string _MENU_ELEMENT_DISPLAYNAME = "DisplayName";
        public const string _MENU_ELEMENT_MIMETYPE = "MimeType";
        public const string _MENU_ELEMENT_PATH = "Path";
        public const string _MENU_ELEMENT_LANGUAGECODE = "LanguageCode";
        public const string _MENU_ELEMENT_LOCALIZEDINFO = "LocalizedInfo";


        /// <summary>
        /// Separator between the parts of a display id, such as 'Ctrl::Page::1033'.
        /// </summary>
        public const string _HHID_SPLITTER = "::";
        public const char _HHID_DELIMITER = ';';

        public const string DDE_SERVICE_ID = "Acroview";
        public const string DDE_TOPIC_ID = "Control";
        /// <summary>
        /// Format strings with {0} and {1} placeholders for document open and navigation commands.
        /// </summary>
        public const string CMD_DOC_OPEN = "[DocOpen(\"{0}\")]";
        public const string CMD_GOTO_NAMEDDEST = "[DocGoToNameDest(\"{0}\",\"{1}\")]";
        public const string CMD_GOTO_PAGENO = "[DocGoTo(\"{0}\",\"{1}\")]";

        // FB 107940
        public const string EXTRA_DATA_PM_MODEL = "ExtraDataPM";

        public const string GRID_COLUMN_ATTRIBUTE_MAPPING_CONFIG = "GridColumnAttributeMapping";
        public const string MAPPED_HELP_CONTEXT_COLUMN = "MappedHelpContext";
        public const string MAPPED_CODE_COLUMN = "MappedCode";
        // End FB 107940
    }
}
