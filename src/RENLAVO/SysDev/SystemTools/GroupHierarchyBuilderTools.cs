/*
 * Writes an XML fragment describing a device's selectable group tree. The fragment is a
 * DeviceGroupHierarchy element holding the device label, an optional selection state, the full id
 * and the format version. Inside it come nested Group elements for each labelled root group and
 * its subtree, followed by raw fragments supplied for each sub-device. Labels, selection states
 * and sub-device fragments come from a data provider passed to each build, while the device id and
 * the sub-device list come from the brick given to the constructor. The text is returned only when
 * at least one group or sub-device produced output; otherwise the result is null.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Attributes;

using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.SystemTools
{
    public class GroupHierarchyBuilderTools
    {
        #region CONSTANTS
        private const string _FunctionNameBuildDeviceSelectableGroupHierarchy          = "BuildDeviceGroupHierarchy";
        private const string _FunctionNameWriteDeviceSelectedGroupHierarchyRootNodeStart             = "WriteDeviceGroupHierarchyRootNodeStart"; 
        private const string _FunctionNameBuildSelectableGroupHierarchy                = "BuildGroupHierarchy";
        
        private const string _ParameterNameSelectableGroupHierarchyDataProvider        = "selectableGroupHierarchyDataProvider";

        private const string _ErrorMsgParameterCanNotBeNull                            = "{0}-{1} : parameter \"{2}\" can not be null.";
        private const string _ErrorMsgCanNotRetrieveLabelForGroup                      = "{0}-{1} : can not retrieve the label for the group \"{2}\".";
        private const string _ErrorMsgCanNotRetrieveLabelForDevice                     = "{0}-{1} : can not retrieve the label for the device \"{2}\".";
        private const string _ErrorMsgCanBuildGroupHierarchyForGroup                   = "{0}-{1} : can not build the group hierarchy for the group \"{2}\".";
        #endregion

        #region INTERFACES
        /// <summary>
        /// Source of everything the builder does not read from the brick. GetGroups(null) must
        /// return the root groups. GetGroupHierarchy returns a sub-device's finished fragment, or
        /// null or empty when it has none. The GetData overloads return null for missing values: a
        /// null group label drops that whole group, while a null device label is still handed to
        /// the writer.
        /// </summary>
        public interface IGroupHierarchyBuilderDataProvider
        {
            string                              GetGroupHierarchy(IDeviceBrick device);
            IList<IGroup>                       GetGroups(IGroup parentGroup);

            string                              GetData(GroupHierarchyDeviceDataId  dataId);
            string                              GetData(IGroup                      group,
                                                        GroupHierarchyGroupDataId   groupDataId);
        }
        #endregion

        #region ENUMERATIONS
        /// <summary>
        /// Count follows the real ids, so its value equals the number of ids before it, which is 2.
        /// </summary>
        public enum GroupHierarchyDeviceDataId
        {
            Label,
            SelectionState,
            Count
        }

        public enum GroupHierarchyGroupDataId
        {
            Label,
            SelectionState,
            Count
        }
        #endregion

        #region INNER TYPES
        /// <summary>
        /// Partial provider that keeps the root groups and the device-level data in memory;
        /// subclasses supply sub-device fragments and per-group data. Fill RootGroups and call
        /// SetData before a build, because GetGroups(null) and GetData read these collections
        /// directly.
        /// </summary>
        public abstract class GroupHierarchyBuilderDataProviderBase :
        GroupHierarchyBuilderTools.IGroupHierarchyBuilderDataProvider
        {
            #region VARIABLES
            private readonly RENLAVO.SysDev.Architecture.IDeviceBrick device;
            /// <summary>
            /// Handed out as a mutable list through RootGroups, so callers add root groups to this
            /// very instance.
            /// </summary>
            private readonly List<IGroup>                        rootGroups = new List<ParametersManager.Valorizations.Groups.IGroup>();
            private readonly Dictionary<RENLAVO.SysDev.SystemTools.GroupHierarchyBuilderTools.GroupHierarchyDeviceDataId, string> deviceData = new Dictionary<RENLAVO.SysDev.SystemTools.GroupHierarchyBuilderTools.GroupHierarchyDeviceDataId, string>();
            #endregion



            #region CONSTRUCTORS
            protected GroupHierarchyBuilderDataProviderBase(IDeviceBrick theDevice)
            {
                device = theDevice;
            }
            #endregion



            #region PUBLIC PROPERTIES
            protected IDeviceBrick                             Device
            {
                get
                {
                    return device;
                }
            }

            public IList<IGroup>                               RootGroups
            {
                get
                {
                    return rootGroups;
                }
            }
            #endregion

            #region PUBLIC METHODS
            /// <summary>
            /// Clears only the device data; root groups stay in place.
            /// </summary>
            public virtual void ClearData()
            {
                deviceData.Clear();
            }

            /// <summary>
            /// Works as an upsert where null means remove. Non-null data replaces or adds the
            /// entry, and null deletes any existing entry, so GetData then returns null for that
            /// id.
            /// </summary>
            public void SetData(GroupHierarchyDeviceDataId dataId,
                                string                     data)
            {
                bool isContains = deviceData.ContainsKey(dataId);

                if (data != null)
                {
                    if (isContains)
                    {
                        deviceData[dataId] = data;
                    }
                    else
                    {
                        deviceData.Add(dataId, data);
                    }
                }
                else
                {
                    if (isContains)
                    {
                        deviceData.Remove(dataId);
                    }
                }
            }
            #endregion

            #region PUBLIC METHODS IGroupHierarchyBuilderDataProvider
            /// <summary>
            /// Builds a new list on each call, so changing the returned list never alters
            /// rootGroups. A null parent yields the root groups; any other parent yields its
            /// subgroups.
            /// </summary>
            public virtual IList<ParametersManager.Valorizations.Groups.IGroup> GetGroups(ParametersManager.Valorizations.Groups.IGroup parentGroup)
            {
                List<IGroup> groups = new List<IGroup>();

                if (parentGroup != null)
                {
                    groups.AddRange(parentGroup.GetSubgroups());
                }
                else
                {
                    groups.AddRange(rootGroups);
                }

                return groups;
            }

            /// <summary>
            /// A missing id gives null rather than throwing.
            /// </summary>
            public string GetData(GroupHierarchyDeviceDataId dataId)
            {
                string data = null;

                if (deviceData.ContainsKey(dataId))
                {
                    data = deviceData[dataId];
                }

                return data;
            }

            public abstract string GetGroupHierarchy(IDeviceBrick  device);
            public abstract string GetData(IGroup                  group,
                                           GroupHierarchyGroupDataId groupDataId);
            #endregion
        }
        #endregion

        #region CONSTANTS
        /// <summary>
        /// This is only the initial capacity of the StringBuilder; longer output still grows it.
        /// </summary>
        private const int                                       _GroupHierarchyStringDefaultLength = 8192;

        /// <summary>
        /// These names and the version string are written verbatim into every fragment this class
        /// produces.
        /// </summary>
        public const string                                     _GroupHierarchyVersionXmlAttributeName          = "version";
        public const string                                     _GroupHierarchyDeviceIdXmlAttributeName         = "deviceId";        
        public const string                                     _GroupHierarchyLabelXmlAttributeName            = "label";
        public const string                                     _GroupHierarchySelectedXmlAttributeName         = "selected";
        
        public const string                                     _GroupHierarchyGroupXmlNodeName                 = "Group";
        public const string                                     _GroupHierarchyGroupIdXmlAttributeName          = "groupId";

        public const string                                     _GroupHierarchyDeviceXmlNodeName                = "DeviceGroupHierarchy";
        public const string                                     _GroupHierarchyCurrentVersion                   = "1.0.0.0";
        #endregion

        #region VARIABLES
        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick    deviceBrick;
        #endregion

        #region BUILDERS
        /// <summary>
        /// The brick supplies FullId and SubDevices; the provider passed to each build supplies
        /// everything else.
        /// </summary>
        public GroupHierarchyBuilderTools(RENLAVO.SysDev.Architecture.IDeviceBrick myDeviceBrick)
        {
            deviceBrick = myDeviceBrick;
        }
        #endregion BUILDERS

        #region DATA
        public RENLAVO.SysDev.Architecture.IDeviceBrick              MyDeviceBrick
        {
            get
            {
                return deviceBrick;
            }
        }
        #endregion DATA

        #region OPERATIONS
        public string              BuildDeviceGroupHierarchy(IGroupHierarchyBuilderDataProvider groupHierarchyBuilderDataProvider)
        {
            StringBuilder           groupHierarchyStringBuilder = new StringBuilder(_GroupHierarchyStringDefaultLength);

            bool                    isHierarchyBuild            = false;

            XmlWriterSettings       xmlWriterSettings           = new XmlWriterSettings();

            xmlWriterSettings.Encoding                          = Encoding.UTF8;
            xmlWriterSettings.Indent                            = true;
            xmlWriterSettings.OmitXmlDeclaration                = true;
            // Fragment conformance with no declaration lets the output be embedded raw inside a
            // parent device element, the same way sub-device fragments are embedded further down.
            xmlWriterSettings.ConformanceLevel                  = ConformanceLevel.Fragment;

            XmlWriter               xmlWriter                   = XmlWriter.Create(groupHierarchyStringBuilder, xmlWriterSettings);

            WriteDeviceGroupHierarchyRootNodeStart(groupHierarchyBuilderDataProvider, 
                                                   xmlWriter);

            // Passing null asks the provider for the root groups.
            IList<ParametersManager.Valorizations.Groups.IGroup> rootGroups  = groupHierarchyBuilderDataProvider.GetGroups(null);
            int                                     rootGroupsCount          = rootGroups.Count;

            for (int index = 0 ; index < rootGroupsCount ; index++)
            {
                // The |= keeps the flag true once any root group has been written. A group without
                // a label writes nothing and contributes false.
                isHierarchyBuild                               |= BuildGroupHierarchy(groupHierarchyBuilderDataProvider, 
                                                                                     rootGroups[index], 
                                                                                     xmlWriter);
            }

            // Sub-device fragments come after all root groups, inside the same device element, in
            // the enumeration order of SubDevices.
            foreach (KeyValuePair<string, RENLAVO.SysDev.Architecture.IDeviceBrick> pairSubDevice in deviceBrick.SubDevices)
            {
                string subDeviceGroupHierarchy           = groupHierarchyBuilderDataProvider.GetGroupHierarchy(pairSubDevice.Value);
                bool   isSubDeviceHierarchyBuild         = !string.IsNullOrEmpty(subDeviceGroupHierarchy);

                isHierarchyBuild                        |= isSubDeviceHierarchyBuild;

                if (isSubDeviceHierarchyBuild)
                {
                    // WriteRaw inserts the text unescaped and unchecked, so the provider has to
                    // return well-formed XML.
                    xmlWriter.WriteRaw(subDeviceGroupHierarchy);
                }
            }      

            // The root element is closed even when nothing was built; the text is then simply not
            // returned.
            WriteDeviceGroupHierarchyRootNodeEnd(groupHierarchyBuilderDataProvider,
                                                 xmlWriter);

            // Flushing and closing before ToString ensures that any output still buffered in the
            // writer has reached the StringBuilder.
            xmlWriter.Flush();
            xmlWriter.Close();

            string value = null;
            // Example: a device whose only root group has a null label, and which has no
            // sub-devices, yields null, even though the writer produced an empty
            // DeviceGroupHierarchy element.
            if (isHierarchyBuild)
            {
                value = groupHierarchyStringBuilder.ToString();
            }
            return value;
        }        

        /// <summary>
        /// Opens the device element and writes its attributes in the order label, selected,
        /// deviceId, version. The element is left open, so WriteDeviceGroupHierarchyRootNodeEnd has
        /// to follow on the same writer.
        /// </summary>
        public void                WriteDeviceGroupHierarchyRootNodeStart(IGroupHierarchyBuilderDataProvider              groupHierarchyBuilderDataProvider,
                                                                               XmlWriter                                       xmlWriter)
        {
            xmlWriter.WriteStartElement(_GroupHierarchyDeviceXmlNodeName);

            string                  deviceLabel                         = groupHierarchyBuilderDataProvider.GetData(GroupHierarchyDeviceDataId.Label);
            xmlWriter.WriteAttributeString(_GroupHierarchyLabelXmlAttributeName, 
                                           deviceLabel);

            // Lower-casing turns "True" into "true". A null state leaves out the selected
            // attribute entirely.
            string                  deviceSelectionState                = groupHierarchyBuilderDataProvider.GetData(GroupHierarchyDeviceDataId.SelectionState)?.ToLower();

            if (deviceSelectionState != null)
            {
                xmlWriter.WriteAttributeString(_GroupHierarchySelectedXmlAttributeName, 
                                               deviceSelectionState);
            }

            // The id comes from the brick given to the constructor, not from the provider.
            xmlWriter.WriteAttributeString(_GroupHierarchyDeviceIdXmlAttributeName, 
                                           deviceBrick.FullId);
            xmlWriter.WriteAttributeString(_GroupHierarchyVersionXmlAttributeName, 
                                           _GroupHierarchyCurrentVersion);
       }

        /// <summary>
        /// Closes whichever element is currently open. That is the device element as long as every
        /// group element written since the start has been closed. The provider argument is not
        /// used.
        /// </summary>
        public void                WriteDeviceGroupHierarchyRootNodeEnd(IGroupHierarchyBuilderDataProvider                groupHierarchyBuilderDataProvider,
                                                                             XmlWriter                                         xmlWriter)
        {
            xmlWriter.WriteEndElement();
        }
        #endregion OPERATIONS

        #region PRIVATE METHODS
        /// <summary>
        /// Writes one Group element and its subtree, depth first. Returns true only when this group
        /// has a label. A null group or a null label writes nothing, and none of that group's
        /// subgroups are visited either.
        /// </summary>
        private bool                BuildGroupHierarchy(IGroupHierarchyBuilderDataProvider    groupHierarchyBuilderDataProvider,
                                                        IGroup                                 group,
                                                        XmlWriter                              xmlWriter)
        {
            bool                    isHierarchyBuild                    = false;

            if (group != null)
            {
                string              groupLabel                          = groupHierarchyBuilderDataProvider.GetData(group, GroupHierarchyGroupDataId.Label);
                string              groupSelectionState                 = groupHierarchyBuilderDataProvider.GetData(group, GroupHierarchyGroupDataId.SelectionState);
                
                if (groupLabel != null)
                {                    
                    xmlWriter.WriteStartElement(_GroupHierarchyGroupXmlNodeName);
                    xmlWriter.WriteAttributeString(_GroupHierarchyLabelXmlAttributeName, 
                                                   groupLabel);
                    
                    // Uses the same lower-casing as the device element, so "False" becomes
                    // "false".
                    if (groupSelectionState != null)
                    {
                        xmlWriter.WriteAttributeString(_GroupHierarchySelectedXmlAttributeName, 
                                                       groupSelectionState.ToLower());
                    }

                    xmlWriter.WriteAttributeString(_GroupHierarchyGroupIdXmlAttributeName, 
                                                   group.Id);

                    // Subgroups are read from the group itself, not through the provider's
                    // GetGroups, so an override of GetGroups affects only the root level.
                    IList<IGroup>   subGroups                           = group.GetSubgroups();
                    int             subGroupsCount                      = subGroups.Count;

                    for (int subGroupIndex = 0 ; subGroupIndex < subGroupsCount ; subGroupIndex++)
                    {
                        IGroup      subGroup                            = subGroups[subGroupIndex];

                        // The child's result is not kept; the parent counts as built because its
                        // own label was present.
                        BuildGroupHierarchy(groupHierarchyBuilderDataProvider, 
                                            subGroup, 
                                            xmlWriter);
                    }

                    xmlWriter.WriteEndElement();

                    isHierarchyBuild                                    = true;
                }
            }

            return isHierarchyBuild;
        }
        #endregion PRIVATE METHODS
    }
}
