/*
 * Compares a device's current parameter values against an XML snapshot passed as the first service
 * argument and reports whether any of them differ. The snapshot needs a <device> root whose id
 * matches the owning device, holding <group> elements whose children carry id and value
 * attributes, which is the shape GetCurrentInstanceChildData produces. DoExecute passes the string
 * to CompareDeviceData. That method resolves each listed parameter through GetParameter and turns
 * its live value into display text through GetDisplayModeValueFromRawValue. It then writes the
 * outcome onto the parameter's IsDifferentFromValue and CompareValue attributes. The result is a
 * one-element array holding true when at least one compared parameter differs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmServices.InstanceData
{
    public class GetCompareInstanceData : SynchronousService
    {
        private const string GET_INSTANCE_DATA_SERVICE_ID = "GetCompareInstanceData";

        /// <summary>
        /// Set from the service owner in the constructor and null when the owner is not an
        /// IDeviceBrick; both the comparison and the display conversion dereference it without a
        /// check.
        /// </summary>
        private IDeviceBrick _deviceBrick;

        /// <summary>
        /// Name of the parameter model looked up in the device's ParametersManager; the snapshot's
        /// groups are resolved against this model.
        /// </summary>
        private const string DeviceParameters = "DeviceParameters";
        /// <summary>
        /// Parameter ids listed here are skipped: their IsDifferentFromValue flag and CompareValue
        /// are left untouched, and they never make the result true.
        /// </summary>
        private List<string> excludedList = new List<string> {
            "HMIS", "THD", "PTH","VBUS", "RPF", "ULN", "FRH", "RFR", "LCR", "SPD" , "UOP" , "OPR", "OTR", "THR", "RTH",
            "PTH", "URES", "RFC" , "RPE" , "RPO", "TAC","LFT", "DP0", "DP1", "DP2","EP1" , "EP2", "IP1", "IP2","CMP1" ,
            "RFP1", "ULP1","ULP2", "CRP1", "HS1", "HS2","TDP1", "TDP2", "TJP1", "TJP2", "SFP1", "SFP2", "RPC", "ALR1",
            "AGS","ALCT", "LALR", "ST02", "ST04"
        };

        public GetCompareInstanceData(IServiceOwner serviceOwner) : base(GET_INSTANCE_DATA_SERVICE_ID, serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }
        /// <summary>
        /// With no arguments the service returns false without reading the device; otherwise
        /// arguments[0] is taken as the XML snapshot string.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var anyModifiedValue = false;
            if (arguments != null && arguments.Length > 0)
            {
                anyModifiedValue = CompareDeviceData(_deviceBrick, arguments[0] as string);
            }
            return new object[] { anyModifiedValue };
        }

        private bool CompareDeviceData(IDeviceBrick device, string compareData)
        {
            var anyModifiedValue = false;
            XmlDocument xdoc = new XmlDocument();
            // Clearing the resolver stops LoadXml from fetching external DTDs or entities that the
            // snapshot references.
            xdoc.XmlResolver = null;
            // Malformed XML throws XmlException here, and nothing in this class catches it.
            xdoc.LoadXml(compareData);

            // The device id is spliced into the XPath; if no element anywhere carries a matching
            // id, nothing is compared and false is returned.
            XmlNode deviceNode = xdoc.SelectSingleNode("//device[@id='" + device.DeviceId + "']");
            if (deviceNode != null)
            {
                // Groups are read only from directly under a root <device> element, so a matching
                // device node nested deeper passes the check above but yields no groups.
                XmlNodeList allGroups = xdoc.SelectNodes(@"/device/group");
                if (allGroups != null)
                {
                    // Both variables persist across loop iterations: AllParameters must appear
                    // before its subgroups, and a subgroup reference stays in effect until a later
                    // group replaces it.
                    IGroup allParamGroup = null;
                    IGroup allParamSubGroup = null;
                    var deviceParametersModel = device.ParametersManager.GetModel(DeviceParameters);
                    if (deviceParametersModel != null)
                    {
                        // The RAM configuration is the fallback lookup for ids not found in the
                        // current subgroup.
                        var ramConfiguration = deviceParametersModel.GetConfiguration("RAM");
                        for (int j = 0; j < allGroups.Count; j++)
                        {
                            XmlNode group = allGroups[j];
                            if (group != null && group.Attributes != null)
                            {
                                var groupId = group.Attributes["id"].Value;
                                if (groupId == null)
                                {
                                    throw new ArgumentNullException(nameof(device));
                                }

                                // Selecting AllParameters leaves allParamSubGroup unchanged, so
                                // when it is the first group (as GetCurrentInstanceChildData
                                // writes it), its parameters are looked up in the RAM
                                // configuration.
                                if ("AllParameters".Equals(groupId))
                                {
                                    allParamGroup = deviceParametersModel.GetGroup(groupId);
                                }
                                else
                                {
                                    // A subgroup listed before any AllParameters group cannot be
                                    // resolved and keeps the previous, possibly null, subgroup
                                    // reference.
                                    if (allParamGroup != null)
                                    {
                                        allParamSubGroup = allParamGroup.GetSubgroup(groupId);
                                    }
                                }

                                foreach (XmlNode childParam in group.ChildNodes)
                                {
                                    if (childParam.Attributes != null)
                                    {
                                        var prmId = childParam.Attributes["id"].Value;
                                        var param = GetParameter(prmId, ramConfiguration, allParamSubGroup);
                                        var checkCompare = false;

                                        if (param != null)
                                        {
                                            if (!excludedList.Contains(prmId))
                                            {
                                                checkCompare = true;
                                            }

                                            if (checkCompare)
                                            {
                                                // Stays empty when the parameter has no Value
                                                // attribute; such a parameter is not compared,
                                                // because the check below also requires
                                                // editAttribute.
                                                var displayModeValue = string.Empty;
                                                var editAttribute = param.GetAttribute("Value");
                                                if (editAttribute != null)
                                                {
                                                    var rawValue = editAttribute.AsObject().ToString();
                                                    displayModeValue = GetDisplayModeValueFromRawValue(rawValue, editAttribute);
                                                }

                                                var cmpAttribute = param.GetAttribute("CompareValue");

                                                // Only parameters carrying both CompareValue and
                                                // Value attributes take part; all others are left
                                                // out of the result.
                                                if (cmpAttribute != null && editAttribute != null)
                                                {
                                                    var compValue = childParam.Attributes["value"].Value;
                                                    var attribute = param.GetAttribute("IsDifferentFromValue");

                                                    if (attribute != null)
                                                    {
                                                        // Culture-invariant match on display text. For
                                                        // example, a device value shown as "50.0" against
                                                        // snapshot "50" differs, so the flag is set and the
                                                        // result becomes true.
                                                        if (!string.Equals(displayModeValue, compValue, StringComparison.InvariantCulture) && !excludedList.Contains(prmId))
                                                        {
                                                            anyModifiedValue = true;
                                                            attribute.ChangeFrom(this, true, true);
                                                        }
                                                        else
                                                        {
                                                            // A match resets the flag to false, which clears any
                                                            // difference left from an earlier comparison.
                                                            attribute.ChangeFrom(this, false, true);
                                                        }
                                                    }

                                                    // CompareValue receives the snapshot value whether
                                                    // or not it differed, and also when
                                                    // IsDifferentFromValue is absent.
                                                    cmpAttribute.ChangeFrom(this, compValue, true);
                                                }
                                            }

                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return anyModifiedValue;
        }

        /// <summary>
        /// Looks in the given subgroup first and falls back to the RAM configuration; returns null
        /// when neither is available or neither holds the id.
        /// </summary>
        private IParameter GetParameter(string prmId, IConfiguration ramConfiguration, IGroup allParamSubGroup)
        {
            IParameter param = null;
            if (allParamSubGroup != null)
            {
                param = allParamSubGroup.GetParameter(prmId);
                if (param is EthernetParameter)
                {
                    param.HasAttribute("Value");
                }
            }

            if (param == null)
            {
                if (ramConfiguration != null)
                {
                    param = ramConfiguration.GetParameter(prmId);
                }
            }

            return param;
        }
        /// <summary>
        /// Asks ParametersManagerServices to convert the raw value into its display form; if the
        /// call throws or returns an empty array, the raw string is returned unchanged. The cast of
        /// the first element sits outside the try, so a non-string result throws to the caller.
        /// </summary>
        public string GetDisplayModeValueFromRawValue(string comparedValue, IAttribute editAttribute)
        {
            var displayModeValue = comparedValue;
            object[] resValues;
            try
            {
                resValues = _deviceBrick.Kernel.ServicesManager.ExecuteInternalService(
                                            "ParametersManagerServices", PMServicesType.GetDisplayConvertValue, editAttribute, displayModeValue);
            }
            catch
            {
                resValues = null;
            }


            if (resValues != null && resValues.Length != 0)
            {
                displayModeValue = (string)resValues[0];

            }

            return displayModeValue;
        }
    }
}
