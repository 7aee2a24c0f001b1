/*
 * Builds the control-parameters XML string that this input service returns. ExecuteService starts
 * from an inline template and fills its DeviceName parameter with the configured project tag. It
 * then uses, in order of preference, the result of a registered "GetCurrentControlParameters"
 * sub-service or a non-empty value stored in the domain's parameter model. The chosen string goes
 * to UpdateTopologyInformation, which parses it and appends a locked TopologyParameters group
 * built from IdentificationTools data. DecodeParameters and EncodeResult pass arrays through
 * unchanged, and any exception ends in an error notification and a single empty-string result.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Device;
using System.Diagnostics;
using ParametersManager.Architecture;
using System.Xml;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.System;
using BriraTix.Identification;

namespace BriraTix.Common
{
	/// <summary>
	/// Gets cet control parameters from device.
	/// </summary>
    [DefaultServiceAttribute(true)]
	internal class GetControlParameters : InputService
    {
	    private const string ServiceId = "GetControlParameters";
        /// <summary>
        /// Null when the owning brick is not a SystemDeviceBrick; ExecuteService then fills the
        /// DeviceName placeholder with an empty string.
        /// </summary>
        private SystemDeviceBrick m_SystemDevice;
        private const string GET_INSTANCE_SUB_SERVICE = "GetCurrentControlParameters";
        /// <summary>
        /// Created once per service from the same owner and asked for topology data on each
        /// execution.
        /// </summary>
        private IdentificationTools m_IdentificationTools;
	    public GetControlParameters(DeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            m_SystemDevice = serviceOwner as SystemDeviceBrick;
            m_IdentificationTools = new IdentificationTools(serviceOwner);
        }
	    /// <summary>
	    /// Parameters reach ExecuteService untouched.
	    /// </summary>
	    protected override object[] DecodeParameters(object[] parameters)
        {
			return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            IServicesManager serviceManager = kernel.ServicesManager;
            object[] returnValue;
            // The {0} in the DeviceName parameter is the only format placeholder, and
            // string.Format fills it below.
            string defaultStandardMode = @"<?xml version='1.0' encoding='UTF-8'?><CetControlParameters xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'  xsi:noNamespaceSchemaLocation='CetControlParameters.xsd'><ParameterGroup  id='EthernetParameters' lockedForChanges='true'> <Parameter id='IPAddress' lockedForChanges='true' value=''/><Parameter id='GatewayAddress' lockedForChanges='true' value=''/><Parameter id='Subnet' lockedForChanges='true' value=''/><Parameter id='DHCPEnabled' lockedForChanges='true' value='true'/><Parameter id='DeviceName' lockedForChanges='true' value='{0}'/></ParameterGroup></CetControlParameters>";
            try
            {
                string deviceNameCgfPath = "MDL#Environment|CFG#ProjectInformation|ATB#DtmTag";
                if (m_SystemDevice != null)
                {
                    ParametersManager.Valorizations.Attributes.IAttribute deviceNameAttribute = m_SystemDevice.extraDataParametersManager.GetAttribute(deviceNameCgfPath);
                    if (deviceNameAttribute != null)
                    {
                        //Maximum device proper name is 16 chars
                        int MAX_LENGTH=16;
                        string deviceName = deviceNameAttribute.AsString();
                        // Remove(16) keeps the first 16 characters, so a 20-character tag becomes
                        // its first 16; names of 16 characters or fewer are left as they are.
                        if (!string.IsNullOrEmpty(deviceName) && deviceName.Length > MAX_LENGTH)
                        {
                            deviceName = deviceName.Remove(MAX_LENGTH);
                        }
                        // Escaping turns characters such as & or ' into entities, so the name
                        // cannot break the single-quoted value attribute or the later LoadXml.
                        defaultStandardMode = string.Format(defaultStandardMode, System.Security.SecurityElement.Escape(deviceName));
                    }
                }
                else
                {
                    defaultStandardMode = string.Format(defaultStandardMode, "");
                }
                // When the sub-service exists, its result replaces both the template and the
                // parameter-model lookup; the topology group is still appended if the result's
                // first element is a string.
                if (serviceManager.SynchronousServiceRegistered(GET_INSTANCE_SUB_SERVICE))
                {
                    returnValue = serviceManager.ExecuteInternalService(GET_INSTANCE_SUB_SERVICE, parameters);
                }
                else
                {
                    string controlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";
                    string controlParametersCDPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    
                    if (kernel?.DomainId != null)
                    {
                        // The element key is the domain id followed by the fixed CD path; a
                        // missing element, or one of another type, yields null and leaves the
                        // template in place.
                        ParametersManagerBrick controlParametersCD = kernel.ElementsProvider.GetElement(kernel.DomainId + controlParametersCDPath) as ParametersManagerBrick;
                        if (controlParametersCD != null)
                        {
                            //get control params from base device
                            var controlParameters = controlParametersCD.GetElement(controlParametersPath) as ParametersManager.Valorizations.Attributes.IAttribute;
                            if (controlParameters != null && !string.IsNullOrEmpty(controlParameters.AsString()))
                            {
                                // The stored value replaces the whole template, including the
                                // device name filled in above.
                                defaultStandardMode = controlParameters.AsString();
                            }
                        }
                    }
                    //Switch to control interface plus when control parameters are available
                    if (kernel != null && !kernel.IsControlInterfacePlus && !string.IsNullOrEmpty(defaultStandardMode))
	                {
                        kernel.IsControlInterfacePlus = true;
	                }


                    returnValue = new object[] { defaultStandardMode };

                }
                //update topology data
                if (returnValue != null && returnValue.Length > 0)
                {
                    // A result whose first element is not a string is returned unchanged, without
                    // topology data.
                    string currentStandardMode = returnValue[0] as string;
                    if (currentStandardMode != null)
                    {
                        UpdateTopologyInformation(ref currentStandardMode);
                        returnValue = new object[] { currentStandardMode };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including malformed XML reaching UpdateTopologyInformation, is
                // reported at Error level and turned into a single empty string.
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, "Error occured while getting control parameters data.\r\nMessage:" + ex.Message);
                returnValue = new object[] { "" };
            }
            return returnValue;
        }

        /// <summary>
        /// Rewrites the string only when the topology has a non-empty Reference; otherwise the
        /// caller's string is left exactly as passed.
        /// </summary>
        private void UpdateTopologyInformation(ref string controlParameterResult)
        {
             //adding topology info
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, loading does not resolve external DTDs or entities referenced
            // by the input.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(controlParameterResult);

            // Finds the root element by name with no namespace. If it is absent, the group is
            // built but never attached, and the string is still reserialized below.
            XmlNode firstXElement = xmlDoc.SelectSingleNode("CetControlParameters");   
            XmlElement topologyGroup = xmlDoc.CreateElement("ParameterGroup");
            topologyGroup.SetAttribute("id", "TopologyParameters");
            topologyGroup.SetAttribute("lockedForChanges", "true");


            TopologyInfo topologyInfo = m_IdentificationTools.GetProjectTopologyInfo();
            if (!string.IsNullOrEmpty(topologyInfo.Reference))
            {
                XmlElement newDriveRF = AddTopologyParameter(xmlDoc, "Drive_Reference", topologyInfo.Reference);
                topologyGroup.AppendChild(newDriveRF);

                XmlElement newDriveFWVesion = AddTopologyParameter(xmlDoc, "Drive_FirmwareVersion", topologyInfo.FirmwareVersion);
                topologyGroup.AppendChild(newDriveFWVesion);

                XmlElement newOptionBoard1 = AddTopologyParameter(xmlDoc, "OptionBoard1", topologyInfo.SlotAName);
                topologyGroup.AppendChild(newOptionBoard1);

                XmlElement newOptionBoard2 = AddTopologyParameter(xmlDoc, "OptionBoard2", topologyInfo.SlotBName);
                topologyGroup.AppendChild(newOptionBoard2);

                // IsStandardMode is added only when it has a value, so Drive_Family is either the
                // fifth or the sixth parameter in the group.
                if (topologyInfo.IsStandardMode != null)
                {
                    string isStandard = topologyInfo.IsStandardMode.Value ? "YES" : "NO";
                    XmlElement newIsStandardMode = AddTopologyParameter(xmlDoc, "IsStandardMode", isStandard);
                    topologyGroup.AppendChild(newIsStandardMode);
                }
                
                XmlElement newFamily = AddTopologyParameter(xmlDoc, "Drive_Family", topologyInfo.Family);
                topologyGroup.AppendChild(newFamily);

                if (firstXElement != null)
                {
                    firstXElement.AppendChild(topologyGroup);
                }

                // OuterXml reserializes the document, and because whitespace is not preserved,
                // insignificant whitespace in the input, such as in the template, is dropped.
                controlParameterResult = xmlDoc.OuterXml;
            }
            

        }

        /// <summary>
        /// Only creates the element; the caller appends it. SetAttribute values are escaped when
        /// the document is serialized, so raw topology strings need no escaping here.
        /// </summary>
        private XmlElement AddTopologyParameter(XmlDocument xmlDoc, string parameterId, string parameterValue)
        {
            XmlElement newParameter = xmlDoc.CreateElement("Parameter");
            newParameter.SetAttribute("id", parameterId);
            newParameter.SetAttribute("lockedForChanges", "true");
            newParameter.SetAttribute("value", parameterValue);

            return newParameter;
        }
      
        /// <summary>
        /// Results are returned exactly as ExecuteService built them.
        /// </summary>
        protected override object[] EncodeResult(object[] parameters)
        {
			return parameters;
        }

	}
}
