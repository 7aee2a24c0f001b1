/*
 * Holds the two lookup tables behind GetHelpData. The first maps each configuration id and
 * parameter id to a help context and navigation type; it is built from a parameter model plus an
 * optional custom help file. The second is a device tree of localized help file entries, built
 * from the help menu XML. InitializeHelpParameters and InitializeHelpMenu must both run before any
 * lookup. The ChangeSubDeviceIdByLanguage methods rewrite '::'-separated ids between lookups.
 * Because of the dictionary Add calls, each configuration id, device id, sub-device id and
 * language code can be loaded only once.
 */
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;

using System.Xml;
using System.Xml.XPath;

namespace CommonDomain.HelpManager.Descriptors
{
    public class HelpAccessor
    {
        #region Private Members

        /// <summary>
        /// Null until InitializeHelpParameters runs, and again after UnLoadHelpParameters; it is
        /// keyed by configuration id, which GetHelpContext matches against the owner id.
        /// </summary>
        private IHelpConfigurations iHelpConfigurations = null;

        #endregion

        #region Private Methods

        /// <summary>
        /// Each configuration of the model becomes one table keyed by parameter id. Every parameter
        /// must carry both attributes, and the text of the navigation type value must parse as an
        /// unsigned integer, or Convert.ToUInt32 throws. A duplicate parameter id or configuration
        /// id makes Add throw.
        /// </summary>
        internal void InitializeHelpParameters(IModel iModel, IKernel kernel)
        {
            if (iHelpConfigurations == null)
                    iHelpConfigurations = new HelpConfigurations();

            foreach (IConfiguration iConfig in iModel.GetConfigurations())
            {
                IHelpParameters iParams = new HelpParameters();

                foreach (IParameter iParam in iConfig.GetParameters())
                {
                    IAttribute iHelpContext = (IAttribute)iParam.GetAttribute(Common.Constants._HELPCONTEXT_ATTRIBUTE_ID);
                    IAttribute iNavigationType = (IAttribute)iParam.GetAttribute(Common.Constants._NAVIGATION_TYPE_ATTRIBUTE_ID);

                    IHelpAttributes iWizAttributes = new HelpAttributes();
                    iWizAttributes.HelpContext = ((IAttribute)iHelpContext).AsString();
                    iWizAttributes.NavigationType = Convert.ToUInt32(iNavigationType.AsObject().ToString());
                    

                    iParams.HelpParamterCollection.Add(iParam.Id, iWizAttributes);
                }
                // The custom file is read once per configuration, so its entries are added to
                // every configuration's table. Any failure while reading it is written to the
                // trace, and the model entries are kept.
                try
                {
                    // PDL Time Analysis
                    System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    // End PDL Time Analysis

                    if (kernel.FilesManager.IsFileExistEx("data\\SystemDeviceModule\\SystemDevice\\CustomHelp.txt"))
                    {
                        // Existence is checked with the data-relative path, while the reader is
                        // opened on that path combined with the data folder's absolute path.
                        using (System.IO.StreamReader reader = kernel.FilesManager.BuildStreamReader(System.IO.Path.Combine(kernel.FilesManager.DataFolderAbsolutePath,"data\\SystemDeviceModule\\SystemDevice\\CustomHelp.txt")))
                        {
                            LoadCustomHelpFile(reader, iParams);
                        }
                    }
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.WriteLine("HM::Error while reading custom help file. " + exc.Message);
                }
                
                iHelpConfigurations.HelpConfigCollection.Add(iConfig.Id, iParams);
            }
        }

        /// <summary>
        /// Each non-empty line must hold exactly three non-empty '|'-separated fields: key, help
        /// context and navigation type name; other lines are skipped. For example, 'A::B|ctx|Topic'
        /// adds key 'A::B' with context 'ctx' and type 1.
        /// </summary>
        private void LoadCustomHelpFile(System.IO.StreamReader reader, IHelpParameters iWizParams)
        {
            string readedLine = string.Empty;
            while ((readedLine = reader.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(readedLine))
                {
                    string[] sections = readedLine.Split(new char[] { '|' });
                    if ((sections.Length == 3) && (!string.IsNullOrEmpty(sections[0])) && (!string.IsNullOrEmpty(sections[1])) && (!string.IsNullOrEmpty(sections[2])))
                    {
                        IHelpAttributes iWizAttributes = new HelpAttributes();
                        iWizAttributes.HelpContext = sections[1];
                        iWizAttributes.NavigationType = GetNavigationType(sections[2]);

                        // A key that is already present, from the model or an earlier line, keeps
                        // its first value.
                        if (!iWizParams.HelpParamterCollection.ContainsKey(sections[0]))
                        {
                            iWizParams.HelpParamterCollection.Add(sections[0], iWizAttributes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matching is case-sensitive, so 'topic' falls through to the default 0.
        /// </summary>
        private uint GetNavigationType(string navigationType)
        {
        	uint navigationTypeVal = Common.Constants._NAVIGATION_TYPE_TOPICID;
            switch(navigationType)
            {
                case "TopicID":
                   navigationTypeVal = Common.Constants._NAVIGATION_TYPE_TOPICID;
                       break;
                case "Topic":
                    navigationTypeVal = Common.Constants._NAVIGATION_TYPE_TOPIC;
                        break;
                case "NamedDest":
                    navigationTypeVal = Common.Constants._NAVIGATION_TYPE_NAMEDDEST;
                        break;
                case "PageNo":
                    navigationTypeVal = Common.Constants._NAVIGATION_TYPE_PAGENO;
                        break;
                default:
                        break;
            }
           
            return navigationTypeVal;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns null with navigationType 0 when the owner has no configuration or when no entry
        /// matches. An id that contains '_' and has no direct entry is cut down to its first part
        /// plus the text after the last '_' of its second part. So 'Ctrl::Page_1036' becomes
        /// 'Ctrl::1036', and a three-part id loses its third part. An id that contains '_' but no
        /// '::' returns null.
        /// </summary>
        internal string GetHelpContext(string ownerId, string controlId, out uint navigationType)
        {
            navigationType = 0;

            if (!iHelpConfigurations.HelpConfigCollection.ContainsKey(ownerId))
            {
                return null;
            }

            IHelpParameters iHelpParams = iHelpConfigurations.HelpConfigCollection[ownerId];

			// FB 107940 modification for bug 109291
            if (controlId.Contains("_") && !iHelpParams.HelpParamterCollection.ContainsKey(controlId))
            {
				string language = string.Empty;
                string[] slicedControl = controlId.Split(new string[] { Common.Constants._HHID_SPLITTER }, StringSplitOptions.None);
                if (slicedControl.Length < 2)
                {
                    return null;
                }
                // When the second part has no '_', the language stays empty, so 'My_Ctrl::1036'
                // becomes 'My_Ctrl::'.
                if (slicedControl[1].Contains("_"))
					language = slicedControl[1].Remove(0, slicedControl[1].LastIndexOf("_", StringComparison.Ordinal) + 1);

                controlId = slicedControl[0].ToString() + Common.Constants._HHID_SPLITTER + language;
            }
            // End FB 107940 modification

            if (!iHelpParams.HelpParamterCollection.ContainsKey(controlId))
            {
                return null;
            }
			
            IHelpAttributes iHelpAttributes = iHelpParams.HelpParamterCollection[controlId];
			
            navigationType = iHelpAttributes.NavigationType;
            string format = iHelpAttributes.HelpContext;

            return format;
        }

        // FB107940
        public string ChangeSubDeviceIdByLanguage(string controlId)
        {
            // Returns the text before the first '::', or the whole id when there is none:
            // 'Ctrl::Page::1036' gives 'Ctrl'.
            string newControlId = controlId;
            string[] slicedControl = controlId.Split(new string[] { Common.Constants._HHID_SPLITTER }, StringSplitOptions.None);
            if (slicedControl.Length > 0)
            {
                newControlId = slicedControl[0];
            }

            return newControlId;
        }

        public string ChangeSubDeviceIdByLanguage1(string controlId, string currentLanguage)
        {
            // Only an id of exactly three '::' parts changes, with its last part replaced by the
            // language: 'A::B::1036' with '1033' gives 'A::B::1033'. Ids of two or four parts come
            // back unchanged.
            string newControlId = controlId;
            string[] splitControl = controlId.Split(new string[] { Common.Constants._HHID_SPLITTER }, StringSplitOptions.None);
            if (splitControl.Length == 3)
            {
                splitControl[2] = currentLanguage;
                newControlId = splitControl[0] + Common.Constants._HHID_SPLITTER + splitControl[1] + Common.Constants._HHID_SPLITTER + splitControl[2];
            }

            return newControlId;
        }
        // End Fb107940
        
        internal void UnLoadHelpParameters()
        {
            // GetHelpContext needs InitializeHelpParameters to run again after this, which
            // recreates the container.
            iHelpConfigurations = null;
        }

        internal void InitializeHelpMenu(string MenuXmlBuffer)
        {
            // Only the first Device element in document order, the outermost one, becomes a
            // top-level node. Its direct LocalizedInfo children become its entries, and its direct
            // Device children become sub-devices; deeper Device elements are not read.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(MenuXmlBuffer);

            XmlNodeList deviceNodeList = doc.GetElementsByTagName(Common.Constants._MENU_ELEMENT_DEVICE);

            // A menu with no Device element, or whose first Device has no ID, leaves the tree
            // unchanged.
            if (deviceNodeList.Count == 0)
            {
                return;
            }

            if (deviceNodeList.Item(0).Attributes[Common.Constants._MENU_ELEMENT_ID] == null)
            {
                return;
            }

            IDeviceNode deviceNode = new DeviceNode();
            deviceNode.ID = deviceNodeList.Item(0).Attributes[Common.Constants._MENU_ELEMENT_ID].Value;
            foreach (XmlNode node in deviceNodeList.Item(0).ChildNodes)
            {
                if (node.Name == Common.Constants._MENU_ELEMENT_LOCALIZEDINFO)
                {
                    ILocalizedInfo localizedInfo = new LocalizedInfo();
                    // All four attributes must be present; a missing one makes .Value throw a
                    // NullReferenceException.
                    localizedInfo.DisplayName = node.Attributes[Common.Constants._MENU_ELEMENT_DISPLAYNAME].Value;
                    localizedInfo.MimeType = node.Attributes[Common.Constants._MENU_ELEMENT_MIMETYPE].Value;
                    localizedInfo.Path = node.Attributes[Common.Constants._MENU_ELEMENT_PATH].Value;
                    localizedInfo.LanguageCode = node.Attributes[Common.Constants._MENU_ELEMENT_LANGUAGECODE].Value;
                    // Keys are stored in lower case, so lookups must pass lower-case codes; a
                    // repeated code on the same device throws.
                    deviceNode.LanguageCollection.Add((node.Attributes[Common.Constants._MENU_ELEMENT_LANGUAGECODE].Value).ToLower(), localizedInfo);
                }                    
                else if (node.Name == Common.Constants._MENU_ELEMENT_DEVICE)
                {
                    IDeviceNode subdeviceNode = new DeviceNode();
                    subdeviceNode.ID = node.Attributes[Common.Constants._MENU_ELEMENT_ID].Value;
                    foreach (XmlNode subdevicechild in node.ChildNodes)
                    {
                        if (subdevicechild.Name == Common.Constants._MENU_ELEMENT_LOCALIZEDINFO)
                        {
                            ILocalizedInfo localizedInfo = new LocalizedInfo();
                            localizedInfo.DisplayName = subdevicechild.Attributes[Common.Constants._MENU_ELEMENT_DISPLAYNAME].Value;
                            localizedInfo.MimeType = subdevicechild.Attributes[Common.Constants._MENU_ELEMENT_MIMETYPE].Value;
                            localizedInfo.Path = subdevicechild.Attributes[Common.Constants._MENU_ELEMENT_PATH].Value;
                            localizedInfo.LanguageCode = subdevicechild.Attributes[Common.Constants._MENU_ELEMENT_LANGUAGECODE].Value;
                            subdeviceNode.LanguageCollection.Add((subdevicechild.Attributes[Common.Constants._MENU_ELEMENT_LANGUAGECODE].Value).ToLower(), 
                                localizedInfo);
                        }
                    }
                    deviceNode.SubDeviceNodeList.Add(subdeviceNode.ID, subdeviceNode);
                }                    
            }

            if (DeviceNodeList == null)
            {
                DeviceNodeList = new Dictionary<string, IDeviceNode>();
            }

            // Adding a device ID that is already in the tree throws, so the same menu cannot be
            // loaded twice into one accessor.
            DeviceNodeList.Add(deviceNode.ID, deviceNode);
        }

        /// <summary>
        /// Both the device id and the language must be present, or the indexers throw
        /// KeyNotFoundException; sub-devices are not searched.
        /// </summary>
        internal ILocalizedInfo GetDeviceHelpPath(string DeviceId, string currentLanguage)
        {
            return DeviceNodeList[DeviceId].LanguageCollection[currentLanguage];
        }

        /// <summary>
        /// Returns null for a null or empty sub-device id, an unknown sub-device, or a language
        /// that sub-device lacks. The device id itself must be in the tree, because its lookup uses
        /// the indexer.
        /// </summary>
        internal ILocalizedInfo GetSubDeviceHelpPath(string deviceID, string subDeviceID, string currentLanguage)
        {
            ILocalizedInfo localizedInfo = null;
            if (subDeviceID != null && subDeviceID != "")
            {
                IDeviceNode deviceNode = DeviceNodeList[deviceID];
                if (deviceNode.SubDeviceNodeList.ContainsKey(subDeviceID))
                {
                    IDeviceNode subDeviceNode = deviceNode.SubDeviceNodeList[subDeviceID];
                    if (subDeviceNode.LanguageCollection.ContainsKey(currentLanguage))
                    {
                        localizedInfo = subDeviceNode.LanguageCollection[currentLanguage];
                    }
                }
            }
            return localizedInfo;
        }
        #endregion

        #region private members

        /// <summary>
        /// Top-level device nodes keyed by Device ID; created with the accessor and filled by
        /// InitializeHelpMenu.
        /// </summary>
        private Dictionary<string, IDeviceNode> DeviceNodeList = new Dictionary<string, IDeviceNode>();

        #endregion
    }
}
