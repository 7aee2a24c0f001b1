/*
 * Resets drive parameters to their factory values and keeps related data in step with that reset.
 * ResetToFactorySettings runs the interpreter's reset while consistency is switched off. The two
 * Ethernet methods copy each group parameter's FactoryValue into its value and profile attributes,
 * then refresh its modified flags. The OEM method copies OemConf0Value into Value across the
 * current configuration, and UpdateDeviceNameToEnvModel rebuilds the device name from the PAN0 to
 * PAN7 words and writes it to the environment model. One ParametersManagerElementCopier is shared
 * by every copy, and every public method except ClearMyMenuGroup swallows its exceptions.
 */
using Ats48PlusSystemServices;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Tools;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    /// A global class for Factory setting doing Factory setting and its consequences handling
    /// </summary>
    public class FactorySettingHandler
    {
        /// <summary>
        /// handler of the GP which instance the class
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// parameter manager brick of the DTM
        /// </summary>
        private readonly ParametersManagerBrick pmBrickObj;

        /// <summary>
        /// Created on first use by GetActionHandlerInstance and then reused for every later
        /// factory-value comparison.
        /// </summary>
        private ActionRequestHandler _actionRequestHandler;

        /// <summary>
        /// Name array size
        /// </summary>
        private const int NameArraySize = 8;

        /// <summary>
        /// Id of the group that ClearMyMenuGroup empties in the DeviceParameters model.
        /// </summary>
        private const string MYMENU_GROUP = "MyMenu";

        /// <summary>
        /// Shared by ExecuteOemFactorySettings and ParameterCopier; each use calls Reset first so
        /// the attribute mapping set for one copy does not carry into the next.
        /// </summary>
        private readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();

        /// <summary>
        /// The parameters-manager brick is resolved once here, so later calls use the brick that
        /// was current at construction.
        /// </summary>
        public FactorySettingHandler(GpHandler gpHandler)
        {
            // A null handler throws NullReferenceException at once rather than failing later
            // inside one of the methods.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            pmBrickObj = gpHandlerObj.GetParametersManagerBrick();
        }

        /// <summary>
        /// Do Factory Setting
        /// </summary>
        public void ResetToFactorySettings()
        {
            // Any failure, including one from disabling or enabling consistency, is swallowed
            // here, so callers get no signal that the reset failed.
            try
            {
                // Consistency is off while the factory values are written, so no rules run on
                // half-reset values; consistency is turned back on even if the reset throws.
                gpHandlerObj.GpConsistencyHandler.DisableConsistency();
                try
                {
                    gpHandlerObj.Ps3Interpreter.ResetToFactorySettings();
                }
                finally
                {
                    gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the DeviceName to environment model. Which will update the Name on left pane and also in comissioning screen.
        /// </summary>
        public void UpdateDeviceNameToEnvModel()
        {
            try
            {
                // Return when running under a control interface.
                if (gpHandlerObj.Kernel != null && gpHandlerObj.Kernel.IsControlInterface) return;
                // Eight 16-bit words, read from PAN0 to PAN7, hold the name as up to two
                // characters per word.
                ushort[] nameArray = GetPANParametersNameArray();
                if (nameArray != null)
                {
                    string deviceName = GetUintToString(nameArray);
                    // The explicit cast throws InvalidCastException if the system device is not an
                    // IDeviceBrick, and the catch below swallows it; a null device or manager just
                    // leaves the attribute null.
                    IParametersManagerPort extraDeviceDataParameterManager = ((IDeviceBrick)gpHandlerObj.GetSystemDevice())?.ExtraDataParametersManager;
                    IAttribute deviceNameAttribute = extraDeviceDataParameterManager?.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
                    if (deviceNameAttribute == null) return;
                    // Passing this as the sender marks the change as coming from this handler.
                    deviceNameAttribute.ChangeFrom(this, deviceName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Executes the basic ethernet fcs.
        /// </summary>
        public void ExecuteBasicEthernetFCS()
        {
            try
            {
                // Only the basic group is reset here, with no check on the option board.
                ExecuteEthernetFactorySettings("EthernetParameterBasicGroup");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Executes the advanced ethernet fcs.
        /// </summary>
        public void ExecuteAdvancedEthernetFCS()
        {
            try
            {
                // The advanced groups apply only when option board 1 reports a name starting with
                // EtherNet/IP - ModbusTCP; for any other name, or a missing attribute, nothing is
                // changed.
                IAttribute ob1NameAttribute = gpHandlerObj.GetSystemDeviceParameterManagerPort()?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");
                if (ob1NameAttribute != null && ob1NameAttribute.AsString().StartsWith("EtherNet/IP - ModbusTCP"))
                {
                    ExecuteEthernetFactorySettings("EthernetParameterAdvancedGroup");
                    // When IsDtmUnderMaster finds a non-empty EthernetParameters group in the
                    // control parameters, the master group keeps its current values.
                    if (!IsDtmUnderMaster())
                    {
                        ExecuteEthernetFactorySettings("EthernetParameterAdvancedMasterGroup");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Executes the OEM FCS
        /// </summary>
        public void ExecuteOemFactorySettings()
        {
            try
            {
                IConfiguration config = gpHandlerObj.GetCurrentConfiguration();
                // Reset clears mappings left by an earlier copy before the single
                // OemConf0Value-to-Value mapping is added.
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy("OemConf0Value", "Value");
                // Source and target are the same configuration, so each parameter's Value is
                // overwritten with its own OemConf0Value.
                modelCopier.CopyConfiguration(config, config, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the jbus name array
        /// </summary>
        private ushort[] GetPANParametersNameArray()
        {
            // The returned array always has eight slots; slots whose attribute is missing, and all
            // slots when there is no current configuration, stay zero.
            IConfiguration config = gpHandlerObj.GetCurrentConfiguration();
            ushort[] nameArray = new ushort[NameArraySize];

            if (config != null)
            {
                for (int count = 0; count < nameArray.Length; count++)
                {
                    IAttribute attribute = config.GetParameter("PAN" + count.ToString()).GetAttribute("Value");

                    if (attribute != null)
                    {
                        // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535,
                        // and the exception reaches the caller's catch.
                        nameArray[count] = Convert.ToUInt16(attribute.AsObject());
                    }
                }
            }

            return nameArray;
        }

        /// <summary>
        /// Joins the words into an ASCII string, high byte first, dropping every zero byte wherever
        /// it appears. On a little-endian machine BitConverter puts the low byte at index 0, so for
        /// 0x4142 split is {0x42, 0x41} and the code adds 0x41 then 0x42, giving "AB". A word of
        /// 0x4100 gives just "A", and an all-zero array yields an empty string.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            List<byte> byteList = new List<byte>();
            foreach (ushort x in nameArray)
            {
                // The cast to short keeps the same 16 bits, so the bytes match those of the
                // unsigned value.
                byte[] split = BitConverter.GetBytes((short)x);

                if (split[1] != 0)
                {
                    byteList.Add(split[1]);
                }

                if (split[0] != 0)
                {
                    byteList.Add(split[0]);
                }
            }
            // Bytes above 0x7F are not valid ASCII, and the ASCII decoder replaces them with '?'.
            return Encoding.ASCII.GetString(byteList.ToArray());
        }

        /// <summary>
        /// Execute ethernet factory settings for groups of parameters that are not parameters of current Configuration.
        /// FactoryValue Attribute is copied for every parameter of the Group.
        /// </summary>
        /// <param name="groupName">group name Id</param>
        private void ExecuteEthernetFactorySettings(string groupName)
        {
            // The groups are looked up in the DeviceParameters model, not in the current
            // configuration; a null brick, an empty group name, or a missing model or group does
            // nothing.
            var pmParamModel = pmBrickObj?.GetModel("DeviceParameters");
            if (!string.IsNullOrEmpty(groupName) && pmParamModel != null)
            {
                var group = pmParamModel.GetGroup(groupName);
                if (group != null)
                {
                    var customProfileId = "CustomProfile";
                    var assemblyProfileId = "100/101AssemblyProfile";

                    foreach (var parameter in group.GetParameters())
                    {
                        // Parameters with no FactoryValue attribute are skipped entirely,
                        // including the modified-flag refresh.
                        if (parameter.GetAttribute("FactoryValue") != null)
                        {
                            if (parameter.GetAttribute("Value") != null)
                            {
                                // Each target is written only if that attribute exists on the
                                // parameter, so a parameter may get one, two or all three copies.
                                ParameterCopier("FactoryValue", "Value", parameter);
                            }

                            if (parameter.GetAttribute(customProfileId) != null)
                            {
                                ParameterCopier("FactoryValue", customProfileId, parameter);
                            }
                            if (parameter.GetAttribute(assemblyProfileId) != null)
                            {
                                ParameterCopier("FactoryValue", assemblyProfileId, parameter);
                            }

                            // Runs after the copies, so the flags compare the freshly written
                            // Value with FactoryValue.
                            UpdateEthernetParameterValueProperty(parameter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one attribute onto another within the same parameter, replacing the shared
        /// copier's mapping with this single pair.
        /// </summary>
        private void ParameterCopier(string sourceAttributeId, string targetAttributeId, IParameter item)
        {
            if (modelCopier != null)
            {
                modelCopier.Reset();
                modelCopier.AddAttributeToCopy(sourceAttributeId, targetAttributeId);
                modelCopier.CopyParameter(item, item, true);
            }
        }

        /// <summary>
        /// Updates all needed properties of Ethernet parameters regardless of group or modelType
        /// </summary>
        /// <param name="parameter"><see cref="IParameter"/></param>
        private void UpdateEthernetParameterValueProperty(IParameter parameter)
        {
            // These stay null unless Value is an IExtendedAttribute; the ?. calls below then skip
            // the missing flags.
            IAttribute modifiedFSAttribute = null;
            IAttribute modifiedCvAttribute = null;
            IAttribute modifiedExAttribute = null;

            // Stays false when there is no FactoryValue or no action handler, so ModifiedFS is
            // then written as false.
            bool different = false;

            IAttribute valueAttribute = parameter.GetAttribute("Value");

            if (valueAttribute != null)
            {
                // The displayed text of Value, not its raw object, is what gets compared with the
                // factory value.
                string value = valueAttribute.AsDisplayedValue();
                if (valueAttribute is IExtendedAttribute valAtt)
                {
                    modifiedFSAttribute = valAtt.GetProperty("ModifiedFS");
                    modifiedCvAttribute = valAtt.GetProperty("ModifiedCV");
                    modifiedExAttribute = valAtt.GetProperty("ModifiedEx");
                }

                IAttribute factoryValueAttribute = parameter.GetAttribute("FactoryValue");
                if (factoryValueAttribute != null)
                {
                    var actionHandler = GetActionHandlerInstance();
                    if (actionHandler != null)
                    {
                        different = actionHandler.IsDifferentFromFactoryValue(factoryValueAttribute, value);
                    }
                }
                // Example: a Value not marked Modified but differing from the factory value gives
                // ModifiedFS true, ModifiedCV false and ModifiedEx true.
                modifiedFSAttribute?.ChangeFrom(this, different);
                modifiedCvAttribute?.ChangeFrom(this, valueAttribute.Modified);
                modifiedExAttribute?.ChangeFrom(this, valueAttribute.Modified || different);
            }
        }

        /// <summary>
        /// Get ActionRequestHanlde instance
        /// </summary>
        /// <returns>ActionRequestHandler</returns>
        private ActionRequestHandler GetActionHandlerInstance()
        {
            // If the system device is not a DeviceBrick, the as cast passes null to the
            // constructor.
            return _actionRequestHandler ?? (_actionRequestHandler = new ActionRequestHandler(gpHandlerObj.GetSystemDevice() as DeviceBrick));
        }

        /// <summary>
        /// Is Dtm Uinder Master
        /// </summary>
        /// <returns>True or False</returns>
        private bool IsDtmUnderMaster()
        {
            // Returns true only when the ControlParameters attribute holds XML with a
            // ParameterGroup whose id is EthernetParameters and which has at least one child node;
            // a missing brick, a missing attribute or an empty string gives false.
            bool status = false;
            var brick = gpHandlerObj.GetExtraDataPmBrick();
            if (brick != null)
            {
                IAttribute param = brick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
                // XElement.Parse throws on malformed XML, and ExecuteAdvancedEthernetFCS swallows
                // that exception; by then the advanced group has already been reset, but the
                // master group is not.
                string xmlDoc = param != null && !string.IsNullOrEmpty(param.AsString()) ? XElement.Parse(param.AsString()).ToString() : string.Empty;
                if (!string.IsNullOrEmpty(xmlDoc))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xmlDoc);
                    // The tag count is a quick check made before the XPath search for the
                    // EthernetParameters group.
                    if (xmlDocument.GetElementsByTagName("ParameterGroup").Count > 0)
                    {
                        XmlNode ethernetNode = xmlDocument.SelectSingleNode("//ParameterGroup[@id='EthernetParameters']");
                        if (ethernetNode != null && ethernetNode.ChildNodes.Count > 0)
                        {
                            status = true;
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// This method used to clear the items from MYmenu group
        /// </summary>
        public void ClearMyMenuGroup()
        {
            // Does nothing when the brick, the DeviceParameters model or the MyMenu group is
            // missing.
            var pmParamModel = pmBrickObj?.GetModel("DeviceParameters");
            if (pmParamModel != null)
            {
                var myMenu = pmParamModel.GetGroup(MYMENU_GROUP);
                if (myMenu != null)
                {
                    myMenu.Clear();
                }
            }
        }
    }
}
