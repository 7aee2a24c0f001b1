using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using ArchitectureLayer.Architecture;
using ScopeGUI.FilesManager.Base.DialogBox;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.FM.Architecture;
using ScopeCommon;
using ScopeGUI.Architecture.ScopeModel;

namespace ScopeGUI.Services
{
    /// <summary>Helpers of the scope: parameter lookup, file dialogs and access, and the scope configuration file.</summary>
    public static class Utility
    {
        /// <summary>The attribute names of the device's parameters, set by the brick that loads the scope.</summary>
        public static DeviceScopeAttributeMapping AttributeMapping { get; set; }

        /// <summary>
        /// The scope information of the parameter at the path ("CFG#RAM|PRM#Speed", optionally
        /// from the model's own key) in the device model, null when the model doesn't hold it or
        /// it lacks the attribute that marks it for this scope type.
        /// </summary>
        public static ParameterInfo GetParameterInfoFromDeviceModel<T>(IModel rootDeviceModel, ScopeType scopeType, string deviceName, string path) where T : ParameterInfo
        {
            IElement element = rootDeviceModel;
            foreach (string key in path.Split(Element.PathSeparator))
            {
                if (element == null || (element == rootDeviceModel && key == ((Element)rootDeviceModel).Key))
                {
                    continue;
                }
                element = element.GetChild(key);
            }
            IParameter parameter = element as IParameter;
            string scopeAttribute = AttributeMapping?.ScopeAttribName(scopeType);
            if (parameter == null || (scopeAttribute != null && parameter.GetAttribute(scopeAttribute) == null))
            {
                return null;
            }
            T info = (T)Activator.CreateInstance(typeof(T), parameter.Id, parameter, AttributeMapping);
            info.DeviceName = deviceName;
            return info;
        }

        public static string GetToolTip(ParameterInfo parameter)
        {
            string caption = parameter.ParameterCaption(1);
            return parameter.DeviceName + " : " + parameter.ParameterCaption(0) + (string.IsNullOrEmpty(caption) ? string.Empty : " - " + caption);
        }

        /// <summary>The file the user confirmed in the dialog the settings name, null on cancel.</summary>
        public static string GetFileOfTypeDialog(IFunctionsProvider functionManager, IKernel kernel, FileDialogSettings settings)
        {
            object[] answer = functionManager?.DisplayFileDialogBox(settings);
            if (answer != null && (int)answer[0] == (int)FileDialogueResult.Save)
            {
                return ((FileDialogSettings)answer[1]).SelectedFile;
            }
            return null;
        }

        /// <summary>
        /// Makes the name a full path and tells whether the file can't be written: { true, reason }
        /// for a read-only file or one another program holds open, { false, "" } otherwise.
        /// </summary>
        public static object[] IsFileOpenOrReadOnly(ref string fileName)
        {
            fileName = Path.GetFullPath(fileName);
            if (!File.Exists(fileName))
            {
                return new object[] { false, string.Empty };
            }
            if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
            {
                return new object[] { true, fileName };
            }
            try
            {
                using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return new object[] { false, string.Empty };
            }
            catch (IOException ex)
            {
                return new object[] { true, ex.Message };
            }
        }

        /// <summary>
        /// Writes the configuration in the form ScopeController.OpenScopeConfiguration reads; false
        /// when the file cannot be written (a file refused to this user throws, for the caller to report).
        /// </summary>
        public static bool SaveScopeConfiguration(IScopeConfiguration configuration, string fileName, UserPreference userPreference)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("ScopeConfig"));
            Value(root, "DtmId", configuration.DtmId);
            Value(root, "UsedDevices", configuration.UsedDevices);
            Value(root, "SelectedScopeType", configuration.ActiveScopeType.ToString());
            WriteScope(root, "Slow", configuration.SlowScope);
            WriteScope(root, "Fast", configuration.FastScope);
            XmlElement preference = Add(root, "UserPreference");
            Add(preference, "SettingPanel").SetAttribute("Width", userPreference.SettingPanelWidth.ToString(CultureInfo.InvariantCulture));
            XmlElement channels = Visible(preference, "Channels", userPreference.ChannelVisible);
            foreach (ChannelInfo channel in configuration.ActiveScope.Channels)
            {
                XmlElement element = Add(channels, "Channel");
                element.SetAttribute("Enabled", (channel.ChannelParamInfo?.ChannelEnabled ?? false).ToString());
                element.SetAttribute("Color", (channel.ChannelParamInfo?.ChannelColor ?? Color.Empty).ToArgb().ToString(CultureInfo.InvariantCulture));
            }
            Visible(preference, "Trigger", userPreference.TriggerVisible);
            Visible(preference, "ParametersSetting", userPreference.SettingsVisible);
            Visible(preference, "Capture", userPreference.CaptureVisible);
            try
            {
                document.Save(fileName);
            }
            catch (IOException)
            {
                return false;
            }
            return true;
        }

        private static void WriteScope(XmlElement root, string prefix, Scope scope)
        {
            XmlElement element = Add(root, prefix + "Scope");
            XmlElement sampling = Add(element, "Sampling");
            Value(sampling, "SelectedDuration", scope.Sampling.Duration.ToString());
            Value(sampling, "SelectedRate", scope.Sampling.Rate.ToString());
            Value(sampling, "SelectedPresetRate", scope.Sampling.PresetRate);
            WriteParameters(Add(element, "ParametersSetting"), scope.SettingsData.ParameterList);
            XmlElement capture = Add(element, "CaptureData");
            Value(capture, "CaptureDataEnable", scope.Capture.CaptureEnable.ToString());
            WriteParameters(capture, scope.Capture.ParametersList);
            XmlElement channels = Add(element, prefix + "Channels");
            foreach (ChannelInfo channel in scope.Channels)
            {
                XmlElement item = Add(channels, "Channel");
                item.SetAttribute("ParameterPath", channel.ChannelParamInfo?.Path ?? string.Empty);
                item.SetAttribute("ParameterDeviceName", channel.ChannelParamInfo?.DeviceName ?? string.Empty);
            }
            XmlElement triggers = Add(element, prefix + "Triggers");
            Value(triggers, "SelectedDisplay", scope.Triggers.SelectedDisplay.ToString());
            WriteTriggers(Add(triggers, prefix + "StandardTriggers"), prefix + "StandardTrigger", scope.Triggers.Standard);
            WriteTriggers(Add(triggers, prefix + "ExpertTriggers"), prefix + "ExpertTrigger", scope.Triggers.Expert);
        }

        private static void WriteParameters(XmlElement element, List<ParameterInfo> parameters)
        {
            List<string> devices = new List<string>(), paths = new List<string>(), values = new List<string>();
            foreach (ParameterInfo parameter in parameters)
            {
                devices.Add(parameter.DeviceName);
                paths.Add(parameter.Path);
                CaptureDataParameterInfo captured = parameter as CaptureDataParameterInfo;
                values.Add(captured != null ? captured.CaptureValue : parameter.Parameter?.GetAttribute(parameter.ScopeMapping?.EditParamAttribName ?? string.Empty)?.AsDisplayedValue());
            }
            Value(element, "ParameterDeviceNamesList", string.Join(",", devices));
            Value(element, "ParametersList", string.Join(",", paths));
            Value(element, "ParametersValues", string.Join(",", values));
        }

        private static void WriteTriggers(XmlElement element, string triggerName, StandardExpertTrigger triggers)
        {
            Value(element, "SelectedMode", triggers.Mode?.Id);
            for (int i = 0; i < triggers.TriggerList.Count; i++)
            {
                XmlElement trigger = Add(element, triggerName + (i + 1));
                Value(trigger, "SelectedDelay", triggers.TriggerList[i].Delay.ToString());
                Value(trigger, "SelectedFilter", triggers.TriggerList[i].Filter.ToString());
                foreach (TriggerCondition condition in triggers.TriggerList[i].Conditions)
                {
                    XmlElement item = Add(trigger, condition.Id);
                    Value(item, "ParameterDeviceName", condition.ParameterDeviceName);
                    Value(item, "ParameterPath", condition.ParameterPath);
                    Value(item, "Selected", condition.Enabled.ToString());
                    Value(item, "Type", condition.Type?.Id);
                    Value(item, "LinkedWithCondition", condition.LinkType?.Id);
                    Value(item, "Value1", condition.Value1);
                    Value(item, "Value2", condition.Value2);
                }
            }
        }

        private static XmlElement Add(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        private static void Value(XmlElement parent, string name, string value)
        {
            Add(parent, name).SetAttribute("value", value ?? string.Empty);
        }

        private static XmlElement Visible(XmlElement parent, string name, bool visible)
        {
            XmlElement element = Add(parent, name);
            element.SetAttribute("Visible", visible.ToString());
            return element;
        }
    }
}
