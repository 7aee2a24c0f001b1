/*
 * A node of the help menu tree: an id, localized help entries keyed by lower-case language code,
 * and child nodes keyed by their id. The constructor creates both dictionaries empty, so a node
 * with no entries or children still answers ContainsKey lookups.
 */
using System.Collections.Generic;

namespace CommonDomain.HelpManager.Descriptors
{
    public class DeviceNode : IDeviceNode
    {
        public DeviceNode()
        {
            LanguageCollection = new Dictionary<string, ILocalizedInfo>();
            SubDeviceNodeList = new Dictionary<string, IDeviceNode>();
        }

        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// InitializeHelpMenu fills this only one level deep.
        /// </summary>
        public Dictionary<string, IDeviceNode> SubDeviceNodeList
        {
            get
            {
                return subDeviceNodeList;
            }
            set
            {
                subDeviceNodeList = value;
            }
        }

        public Dictionary<string, ILocalizedInfo> LanguageCollection
        {
            get
            {
                return langCollection;
            }
            set
            {
                langCollection = value;
            }
        }


        private string id;
        private Dictionary<string, ILocalizedInfo> langCollection;
        private Dictionary<string, IDeviceNode> subDeviceNodeList;
    }
}
