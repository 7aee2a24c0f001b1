/*
 * Runs the factory-setting operations on the device model. A full reset goes through the
 * interpreter with consistency suspended. An OEM reset copies "OemConf0Value" into "Value" across
 * the current configuration. An Ethernet reset copies each parameter's FactoryValue into its value
 * and profile attributes and then recomputes its modified flags. The device name is rebuilt from
 * eight PAN words and written to the environment model. Every copy shares one
 * ParametersManagerElementCopier, which is reset before each use so the attribute pairs set by one
 * copy never carry into the next.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusSystemServices;
using IGroup = ParametersManager.Valorizations.Groups.IGroup;
using ParametersManager.Tools;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public class FactorySettingHandler
	{
		private readonly GpHandler                              gpHandlerObj                = null;
		private readonly ParametersManagerBrick                 pmBrickObj                  = null;
		/// <summary>
		/// Shared by ExecuteOemFactorySettings and ParameterCopier; each caller calls Reset and
		/// sets its own source/target pair before copying.
		/// </summary>
		private readonly ParametersManagerElementCopier         modelCopier                 = new ParametersManagerElementCopier();
		/// <summary>
		/// Created on first use by GetActionHandlerInstance and then reused for every later flag
		/// update.
		/// </summary>
		private ActionRequestHandler                            _actionRequestHandler       = null;
		
		/// <summary>
		/// Number of 16-bit PAN words read (PAN0 to PAN7); each word gives at most two characters,
		/// so the name is at most 16 characters.
		/// </summary>
		private const   int                                     NameArraySize               = 8;
		
        public           FactorySettingHandler(GpHandler gpHandler)
		{
			// A null GpHandler is rejected with NullReferenceException, so pmBrickObj is always
			// taken from a non-null handler.
			gpHandlerObj    = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
			pmBrickObj      = gpHandlerObj.GetParametersManagerBrick();
		}
        public void ResetToFactorySettings()
		{
			// Consistency is turned off for the reset and then turned back on, even if the reset
			// throws.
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
		public void UpdateDeviceNameToEnvModel()
		{
			// The name is synced only when there is no kernel, or when the kernel is not the
			// control interface.
			if (gpHandlerObj.Kernel == null||!gpHandlerObj.Kernel.IsControlInterface)
			{
				var currentConfiguration = gpHandlerObj.GetCurrentConfiguration();
				// The array starts as all zeros, and GetUintToString drops zero bytes. A missing
				// configuration or PAN value therefore adds nothing to the name, and with no
				// configuration the name is empty.
				ushort[] nameArray = new ushort[NameArraySize];
				if (currentConfiguration != null)
				{
					for (int i = 0; i < nameArray.Length; i++)
					{
						var panParameter = currentConfiguration.GetParameter("PAN" + i).GetAttribute("Value");
						if (panParameter != null)
						{
							nameArray[i] = (ushort)panParameter.AsObject();
						}
					}
				}

				var deviceName = GetUintToString(nameArray);
                // Each step is null-conditional: without a system device, extra-data port or
                // DeviceName attribute, the computed name is not written anywhere.
                IParametersManagerPort extraDataParameterManagerPort = gpHandlerObj.GetSystemDevice()?.ExtraDataParametersManager;
                IAttribute envParam = extraDataParameterManagerPort?.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
                envParam?.ChangeFrom(this, deviceName);
            }
		}
		public void ExecuteOemFactorySettings()
		{
			var currentConfiguration = gpHandlerObj.GetCurrentConfiguration();
			// The copy's source and target are the same configuration, so each parameter's
			// OemConf0Value attribute overwrites its own Value.
			modelCopier.Reset();
			modelCopier.AddAttributeToCopy("OemConf0Value", "Value");
			modelCopier.CopyConfiguration(currentConfiguration, currentConfiguration);
		}
		public void ExecuteAdvancedEthernetFCS()
		{
			var currentOptionBoardName = gpHandlerObj.GetSystemDeviceParameterManagerPort()?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");
			// The reset runs only when the first option board's name starts with the EtherNet/IP -
			// ModbusTCP prefix; other boards or a missing attribute leave everything unchanged.
			if (currentOptionBoardName != null && currentOptionBoardName.AsString().StartsWith("EtherNet/IP - ModbusTCP"))
			{
				ExecuteEthernetFactorySettings("EthernetParameterAdvancedGroup");
                // The master group is reset only when the control parameters do not already hold a
                // populated EthernetParameters group.
                if(!IsDtmUnderMaster())
				{
                    ExecuteEthernetFactorySettings("EthernetParameterAdvancedMasterGroup");
                }
			}
		}
		/// <summary>
		/// Recomputes three flag properties of a parameter's Value attribute. ModifiedFS means
		/// different from the factory value, and is false when there is no FactoryValue or no
		/// action handler. ModifiedCV copies Value.Modified, and ModifiedEx is the OR of the two.
		/// Example: Modified false and different from factory true gives ModifiedFS true,
		/// ModifiedCV false, ModifiedEx true.
		/// </summary>
		private void UpdateEthernetParameterValueProperty(IParameter parameter)
		{
			IAttribute modifiedFSProperty = null, modifiedCVProperty = null, reachedExtremeProperty = null;
			var modifiedForcedSet = false;

			var valueAttribute = parameter.GetAttribute("Value");
			if (valueAttribute != null)
			{
				// The comparison with the factory value uses the displayed form of the value, not
				// its raw object.
				var parameterValue = valueAttribute.AsDisplayedValue();
				if (valueAttribute is IExtendedAttribute extendedAttribute)
				{
					modifiedFSProperty    = extendedAttribute.GetProperty("ModifiedFS");
					modifiedCVProperty    = extendedAttribute.GetProperty("ModifiedCV");
					reachedExtremeProperty = extendedAttribute.GetProperty("ModifiedEx");
				}
				var factoryValueAtt  = parameter.GetAttribute("FactoryValue");
				if (factoryValueAtt != null)
				{
					var actionHandler = GetActionHandlerInstance();
					if (actionHandler != null)
					{
						modifiedForcedSet = actionHandler.IsDifferentFromFactoryValue(factoryValueAtt, parameterValue);
					}

				}
				modifiedFSProperty?.ChangeFrom(this, modifiedForcedSet);
				modifiedCVProperty?.ChangeFrom(this, valueAttribute.Modified);
				reachedExtremeProperty?.ChangeFrom(this, valueAttribute.Modified|| modifiedForcedSet);

			}
		}
        /// <summary>
        /// Each ushort adds its high byte, then its low byte. On a little-endian host, GetBytes
        /// puts the low byte at index 0. For example, 0x4142 gives bytes [0x42, 0x41] and appends
        /// 0x41 then 0x42, which is "AB". Zero bytes are skipped wherever they fall, so 0x4100
        /// gives "A" and 0 gives nothing. Encoding.ASCII turns bytes above 0x7F into '?'.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
		{
			var result = new List<byte>();
			foreach (ushort val in nameArray)
			{
				var bytes = BitConverter.GetBytes(val);
				if (bytes[1] != 0)
				{
					result.Add(bytes[1]);
				}
				if (bytes[0] != 0)
				{
					result.Add(bytes[0]);
				}
			}
			return Encoding.ASCII.GetString(result.ToArray());
		}
		/// <summary>
		/// Parameters without a FactoryValue attribute are left untouched. For the others,
		/// FactoryValue is copied into Value, CustomProfile and 100/101AssemblyProfile, but only
		/// into those attributes the parameter actually has. A missing model, group or empty group
		/// name makes this a no-op.
		/// </summary>
		private void ExecuteEthernetFactorySettings(string groupName)
		{
			var model = pmBrickObj?.GetModel("DeviceParameters");
			if (!string.IsNullOrEmpty(groupName) && model != null)
			{
				var ethernetParameters      = model.GetGroup(groupName);
				if (ethernetParameters != null)
				{
					string CustomProfile            = "CustomProfile";
					string _100_101AssemblyProfile  = "100/101AssemblyProfile";
					foreach (var item in ethernetParameters.GetParameters())
					{
						if (item.GetAttribute("FactoryValue") != null)
						{
							if (item.GetAttribute("Value") != null)
							{
								ParameterCopier("FactoryValue", "Value", item);
							}

							if (item.GetAttribute(CustomProfile) != null)
							{
								ParameterCopier("FactoryValue", CustomProfile, item);
							}

							if (item.GetAttribute(_100_101AssemblyProfile) != null)
							{
								ParameterCopier("FactoryValue", _100_101AssemblyProfile, item);
							}

							// The flags are refreshed after the copies so that they describe the
							// value that was just restored.
							UpdateEthernetParameterValueProperty(item);
						}
					}
				}
			}
		}
		/// <summary>
		/// Maps one source attribute to one target attribute and copies within the same parameter;
		/// Reset clears the pair used by the previous call.
		/// </summary>
		void ParameterCopier(string sourceAttributeId, string targetAttributeId, IParameter item)
		{
			if (modelCopier != null)
			{
				modelCopier.Reset();
				modelCopier.AddAttributeToCopy(sourceAttributeId, targetAttributeId);
				modelCopier.CopyParameter(item, item);
			}
		}
        private ActionRequestHandler GetActionHandlerInstance()
        {
            // The system device is passed with an as-cast, so the handler receives null when that
            // device is not a DeviceBrick.
            return _actionRequestHandler ?? (_actionRequestHandler = new ActionRequestHandler(gpHandlerObj.GetSystemDevice() as DeviceBrick));
        }
        /// <summary>
        /// Returns true only when the ControlParameters XML has a ParameterGroup with id
        /// EthernetParameters that has at least one child node. A missing brick, a missing
        /// attribute or an empty string gives false.
        /// </summary>
        private bool IsDtmUnderMaster()
        {
            var underMaster = false;
			ParametersManagerBrick extraDataPMBrick = gpHandlerObj.GetExtraDataPmBrick();

			if (extraDataPMBrick != null)
			{
                IAttribute controlParameters = extraDataPMBrick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
                // XElement.Parse throws XmlException on malformed text, and that exception is not
                // caught in this method.
                string xml = controlParameters != null && !string.IsNullOrEmpty(controlParameters.AsString()) ? XElement.Parse(controlParameters.AsString()).ToString() : string.Empty;

                if (!string.IsNullOrEmpty(xml))
                {
					XmlDocument doc = new XmlDocument();
					// With no resolver set, LoadXml does not fetch external DTDs or entities.
					doc.XmlResolver = null;
					doc.LoadXml(xml);
					if(doc.GetElementsByTagName("ParameterGroup").Count > 0)
					{
						XmlNode ethernetParametersNode = doc.SelectSingleNode("//ParameterGroup[@id='EthernetParameters']");

						// ChildNodes counts text and comment nodes too, so an element that
						// contains only text still counts as populated.
						if (ethernetParametersNode != null && ethernetParametersNode.ChildNodes.Count > 0)
						{
							underMaster = true;
						}
					}
                }
            }
            return underMaster;
        }
    }
}
