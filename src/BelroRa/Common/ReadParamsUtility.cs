/*
 * Reads device parameters and Ethernet settings for a drive, either from the project's
 * configuration or live from the device through its protocol manager. PostUpload takes the Modbus
 * address of each parameter in a named group, reads all of them in one ReadParamsNonCons call and
 * writes the values back into the model. In the OnlineCompare use case it instead records
 * comparison attributes. The Ethernet getters build an EthernetInfo from either project parameters
 * or a ReadObjects reply, and share private helpers that format IP bytes, map the IP mode to its
 * label and assemble the device name. Every device read is skipped when there is no protocol
 * manager or it reports a timeout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using CommonDtmShared.Ethernet;
using ParametersManager.Valorizations.Configurations;
using System.Globalization;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations;
using ParametersManager.Services;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

namespace BelroRa.Common
{
    /// <summary>
    /// PostUpload is an instance method; the Ethernet getters and their helpers are static and keep
    /// no state.
    /// </summary>
    public class ReadParamsUtility
    {
        /// <summary>
        /// Non Consulative Service
        /// </summary>
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        /// <summary>
        /// index of the status
        /// </summary>
        private const ushort StatusIndex = 0;

        /// <summary>
        /// index of the result
        /// </summary>
        private const ushort ResultIndex = 1;

        /// <summary>
        /// the read parameters the communication services returns status and result each status it is a uint16
        /// </summary>
        private const ushort ReadNonConscParamsResLength = 2;

        /// <summary>
        /// Reads the parameters of the given group from the device and updates their values,
        /// or compares them with the project values in the online compare use case
        /// </summary>
        /// <param name="deviceBrick"></param>
        /// <param name="currentUsecase"></param>
        /// <param name="groupToUpdate"></param>
        public bool PostUpload(IDeviceBrick deviceBrick, string groupToUpdate, string currentUsecase)
        {
            // This return value only tells whether the read service was called. It stays true even
            // if the reply is rejected or no parameter value is applied.
            bool valReturn = false;
            IList<IParameter> parameters = null;

            // Without the DeviceParameters model, parameters stays null, nothing is read, and
            // false is returned.
            IModel model = deviceBrick.ParametersManager.GetModel("DeviceParameters");
            if (model != null)
            {
                IGroup group = model.GetGroup(groupToUpdate);
                if (group == null)
                {
                    return false;
                }
                parameters = group.GetParameters();
            }
            //if the group has parameters
            if (parameters != null)
            {
                // paramAddeses has one slot per parameter, in group order, so position i in the
                // reply matches parameters[i].
                int paramCount = parameters.Count;
                //create the adresses of the parameter
                object[] paramAddeses = new object[paramCount];
                //create the object of the parameter
                object[] params_res = null;

                int paramIndex = 0;

                foreach (IParameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        UInt16Attribute mbAttribute = parameter.GetAttribute("mbAddress") as UInt16Attribute;
                        if (mbAttribute != null)
                        {
                            // A parameter that is null or has no mbAddress leaves a null entry,
                            // which keeps the positions aligned with parameters.
                            paramAddeses[paramIndex] = mbAttribute.Value;
                        }
                    }
                    paramIndex++;
                }

                // The service is not called while the protocol manager reports a timeout;
                // params_res then stays null and no value is changed.
                if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
                {
                    //check the communication timeout 
                    params_res = (object[])deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, paramAddeses);
                    valReturn = true;
                }

                //if the service returned a successful status and a result
                if (params_res != null && params_res.Length == ReadNonConscParamsResLength && params_res[0] is bool
                    && (bool)params_res[0])
                {
                    //check the value of a specifique parameter
                    ReadParamResult[] paramsResults = (ReadParamResult[])params_res[ResultIndex];

                    // Element 0 must be true and element 1 holds one ReadParamResult per address
                    // sent.
                    if (paramsResults != null)
                    {
                        for (int index = 0; index < paramsResults.Length; index++)
                        {
                            // This check runs on the first pass. If the reply count differs from
                            // the parameter count, no value is applied at all, because positions
                            // could not be matched.
                            if (paramsResults.Length != paramCount)
                            {
                                break;
                            }
                            // The attribute is read from parameters[index], so a null entry in the
                            // group would fail here when the device returned a value for it.
                            IExtendedAttribute extendedAttribute = parameters[index].GetAttribute("Value");
                            //if the reading service return no error => it returns the value
                            if (paramsResults[index].result == (ushort)CS301_Errors.ERR_NoError)
                            {
                                //assign the value and not the valuation of an attribute with the offline data model
                                uint paramReadValue = paramsResults[index].value;

                                // In OnlineCompare the project value is left untouched; only the
                                // helper attributes beside it are updated.
                                if ("OnlineCompare".Equals(currentUsecase))
                                {
                                    //compare the read value with the Attribute value
                                    bool isDifferent = extendedAttribute.AsString().Equals(
                                        paramReadValue.ToString(CultureInfo.InvariantCulture));

                                    // specific Online/Offline compare usecase
                                    var valueAttribute = extendedAttribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
                                    // Both helper attributes are looked up as siblings on the
                                    // parent of the Value attribute; if either one is missing,
                                    // this parameter gets no compare update.
                                    var isDifferentFromValueAttribute = extendedAttribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                                    // When the attribute's string equals the read value written in
                                    // invariant culture, for example "50" and 50,
                                    // IsDifferentFromValue is set to false.
                                    if (isDifferent && isDifferentFromValueAttribute != null)
                                    {
                                        isDifferentFromValueAttribute.ChangeFrom(this, false);
                                    }
                                    else if (valueAttribute != null && isDifferentFromValueAttribute != null)
                                    {
                                        // Otherwise the raw read value is converted through the
                                        // ParametersManagerServices service into its displayed
                                        // form. That form is stored in CompareValue and
                                        // IsDifferentFromValue is set to true.
                                        object[] valuation = deviceBrick.Kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices",
                                            PMServicesType.RawValue_To_DisplayValue_Converter, extendedAttribute, paramReadValue.ToString());

                                        if (valuation != null)
                                        {
                                            string converted = valuation[0] as string;
                                            valueAttribute.ChangeFrom(this, converted);
                                            isDifferentFromValueAttribute.ChangeFrom(this, true);
                                        }
                                    }
                                }
                                else
                                {
                                    //assign the value and not the valuation of an attribute
                                    extendedAttribute.ChangeFrom(deviceBrick, paramReadValue);
                                }
                            }
                        }
                    }
                }
            }
            // true only if the device was actually called.
            return valReturn;
        }

        /// <summary>
        /// Return the embedded ethernet information from project model
        /// Embedded are the parameters IM00-31
        /// </summary>
        /// <param name="ramConfiguration"></param>
        /// <returns></returns>
        public static EthernetInfo GetEmbeddedEthernetInfoFromProject(IConfiguration ramConfiguration)
        {
            // The device name comes from the PAN0–PAN7 parameters; see GetDeviceNameFromProject.
            EthernetInfo ethernetInfo = new EthernetInfo();
            ethernetInfo.DeviceName = GetDeviceNameFromProject(ramConfiguration);
            IExtendedAttribute extendedAttribute = ramConfiguration.GetParameter("IM00").GetAttribute("Value");
            // The Value object must be a boxed short; unboxing it as any other type throws.
            ethernetInfo.IPMode = (int)(short)extendedAttribute.AsObject();
            ethernetInfo.IPModeLabel = extendedAttribute.AsDisplayedValue();

            string ic1 = ramConfiguration.GetParameter("IC01").GetAttribute("Value").AsString();
            string ic2 = ramConfiguration.GetParameter("IC02").GetAttribute("Value").AsString();
            string ic3 = ramConfiguration.GetParameter("IC03").GetAttribute("Value").AsString();
            string ic4 = ramConfiguration.GetParameter("IC04").GetAttribute("Value").AsString();
            // Each address part comes from four parameters (IC01–IC04, IM01–IM04, IG01–IG04),
            // joined with dots. Each part is the attribute's string, so the result is only a
            // dotted address if each string is a plain number.
            ethernetInfo.IPAddess = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            ic1 = ramConfiguration.GetParameter("IM01").GetAttribute("Value").AsString();
            ic2 = ramConfiguration.GetParameter("IM02").GetAttribute("Value").AsString();
            ic3 = ramConfiguration.GetParameter("IM03").GetAttribute("Value").AsString();
            ic4 = ramConfiguration.GetParameter("IM04").GetAttribute("Value").AsString();
            ethernetInfo.SubnetMask = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            ic1 = ramConfiguration.GetParameter("IG01").GetAttribute("Value").AsString();
            ic2 = ramConfiguration.GetParameter("IG02").GetAttribute("Value").AsString();
            ic3 = ramConfiguration.GetParameter("IG03").GetAttribute("Value").AsString();
            ic4 = ramConfiguration.GetParameter("IG04").GetAttribute("Value").AsString();
            ethernetInfo.Gateway = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            // Any of these parameters missing from the configuration would make the chained
            // GetAttribute call fail.
            return ethernetInfo;
        }

        /// <summary>
        /// Return the ethernet information form project model
        /// Wich represents the option ethernet
        /// Option are the IM10-31
        /// </summary>
        /// <param name="ramConfiguration"></param>
        /// <returns></returns>
        public static EthernetInfo GetOptionEthernetInfoFromProject(IConfiguration ramConfiguration)
        {
            EthernetInfo ethernetInfo = new EthernetInfo();
            ethernetInfo.DeviceName = GetDeviceNameFromProject(ramConfiguration);
            // Same layout as the embedded version, using the parameter set numbered 10–14 instead
            // of 00–04.
            IExtendedAttribute extendedAttribute = ramConfiguration.GetParameter("IM10").GetAttribute("Value");
            ethernetInfo.IPMode = (int)(short)extendedAttribute.AsObject();
            ethernetInfo.IPModeLabel = extendedAttribute.AsDisplayedValue();

            string ic1 = ramConfiguration.GetParameter("IC11").GetAttribute("Value").AsString();
            string ic2 = ramConfiguration.GetParameter("IC12").GetAttribute("Value").AsString();
            string ic3 = ramConfiguration.GetParameter("IC13").GetAttribute("Value").AsString();
            string ic4 = ramConfiguration.GetParameter("IC14").GetAttribute("Value").AsString();
            ethernetInfo.IPAddess = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            ic1 = ramConfiguration.GetParameter("IM11").GetAttribute("Value").AsString();
            ic2 = ramConfiguration.GetParameter("IM12").GetAttribute("Value").AsString();
            ic3 = ramConfiguration.GetParameter("IM13").GetAttribute("Value").AsString();
            ic4 = ramConfiguration.GetParameter("IM14").GetAttribute("Value").AsString();
            ethernetInfo.SubnetMask = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            ic1 = ramConfiguration.GetParameter("IG11").GetAttribute("Value").AsString();
            ic2 = ramConfiguration.GetParameter("IG12").GetAttribute("Value").AsString();
            ic3 = ramConfiguration.GetParameter("IG13").GetAttribute("Value").AsString();
            ic4 = ramConfiguration.GetParameter("IG14").GetAttribute("Value").AsString();
            ethernetInfo.Gateway = String.Format("{0}.{1}.{2}.{3}", ic1, ic2, ic3, ic4);

            return ethernetInfo;
        }

        /// <summary>
        /// Return the embedded ethernet information from device.
        /// Embedded are the parameters IM00-31
        /// </summary>
        /// <param name="deviceBrick"></param>
        /// <param name="ramConfiguration"></param>
        /// <returns></returns>
        public static EthernetInfo GetEmbeddedEthernetInfoFromDevice(IDeviceBrick deviceBrick, IConfiguration ramConfiguration)
        {
            EthernetInfo ethernetInfo = new EthernetInfo();
            ethernetInfo.DeviceName = GetDeviceNameFromDevice(deviceBrick);

            if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
            {
                // A single ReadObjects call with the embedded-Ethernet object code returns the
                // whole block of settings as one byte array.
                object[] arguments = { (ushort)CCOTCodes.CCOT_EmbeddedethernetInfo };
                object[] service_res = (object[])deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", arguments);

                // The reply must be a two-element array holding a bool and a ReadObjectResult
                // array. If it is not, only DeviceName is filled and the other fields keep their
                // defaults.
                if (service_res != null && service_res.Length == 2 && service_res[0] is bool && service_res[1] is ReadObjectResult[])
                {
                    //check the value of a specifique parameter
                    ReadObjectResult[] paramsResults = (ReadObjectResult[])service_res[1];

                    if (paramsResults != null && paramsResults.Length == 1 && paramsResults[0].value != null)
                    {
                        // Byte 0 is the IP mode. Bytes 1–4, 5–8 and 9–12 are the address, mask and
                        // gateway, which is why GetIp is called at offsets 1, 5 and 9.
                        ethernetInfo.IPMode = (int)paramsResults[0].value[0];
                        // The label is taken from the project's IM00 attribute type, so the
                        // displayed text matches the project's value list for the raw byte.
                        ethernetInfo.IPModeLabel = GetIPMode(paramsResults[0].value[0], ramConfiguration.GetParameter("IM00").GetAttribute("Value"));
                        ethernetInfo.IPAddess = GetIp(paramsResults[0].value, 1);
                        ethernetInfo.SubnetMask = GetIp(paramsResults[0].value, 5);
                        ethernetInfo.Gateway = GetIp(paramsResults[0].value, 9);
                    }
                }
            }

            return ethernetInfo;
        }

        /// <summary>
        /// Return the ethernet information from device
        /// Wich represents the option ethernet
        /// Option are the IM10-31
        /// </summary>
        /// <param name="deviceBrick"></param>
        /// <param name="ramConfiguration"></param>
        /// <returns></returns>
        public static EthernetInfo GetOptionEthernetInfoFromDevice(IDeviceBrick deviceBrick, IConfiguration ramConfiguration)
        {
            EthernetInfo ethernetInfo = new EthernetInfo();
            ethernetInfo.DeviceName = GetDeviceNameFromDevice(deviceBrick);
            if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
            {
                // Same as the embedded read, but with the option-Ethernet object code; the label
                // uses the IM10 attribute.
                object[] arguments = { (ushort)CCOTCodes.CCOT_OptionEthernetInfo };
                object[] service_res = (object[])deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", arguments);
                if (service_res != null && service_res.Length == 2 && service_res[0] is bool && service_res[1] is ReadObjectResult[])
                {
                    //check the value of a specifique parameter
                    ReadObjectResult[] paramsResults = (ReadObjectResult[])service_res[1];

                    if (paramsResults != null && paramsResults.Length == 1 && paramsResults[0].value != null)
                    {
                        // The reply must hold at least 13 bytes, or GetIp indexes past the end and
                        // throws.
                        ethernetInfo.IPMode = (int)paramsResults[0].value[0];
                        ethernetInfo.IPModeLabel = GetIPMode(paramsResults[0].value[0], ramConfiguration.GetParameter("IM10").GetAttribute("Value"));
                        ethernetInfo.IPAddess = GetIp(paramsResults[0].value, 1);
                        ethernetInfo.SubnetMask = GetIp(paramsResults[0].value, 5);
                        ethernetInfo.Gateway = GetIp(paramsResults[0].value, 9);
                    }
                }
            }

            return ethernetInfo;
        }

        /// <summary>
        /// retrieve the Ip from the device data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="ipAddressIndex"></param>
        /// <returns></returns>
        private static string GetIp(Byte[] data, int ipAddressIndex)
        {
            ushort ic1 = (ushort)data[ipAddressIndex];
            ushort ic2 = (ushort)data[ipAddressIndex + 1];
            ushort ic3 = (ushort)data[ipAddressIndex + 2];
            ushort ic4 = (ushort)data[ipAddressIndex + 3];
            return ic1.ToString() + "." + ic2.ToString() + "." + ic3.ToString() + "." + ic4.ToString();
        }

        /// <summary>
        /// convert the IPmode into displayed value
        /// </summary>
        /// <param name="data"></param>
        /// <param name="relatedAttribute"></param>
        /// <returns></returns>
        private static string GetIPMode(byte data, IAttribute relatedAttribute)
        {
            // This label is returned unchanged when no attribute or no DataType is available to
            // interpret the byte.
            string valueToDisplay = Properties.Resources.IPMODE_FIXED;
            if (null != relatedAttribute)
            {
                DataType datatype = relatedAttribute.DataType as DataType;
                if (null != datatype)
                {
                    // A temporary attribute of the same data type is seeded with the current value
                    // and given the type's range, so that the raw byte can be shown as that type's
                    // text.
                    Attribute tempAttribute = datatype.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                    tempAttribute.UpdateRange(datatype.GetRange());
                    // Assigning the raw byte and reading AsDisplayedValue turns the numeric mode
                    // into its label without changing the project attribute.
                    tempAttribute.ChangeFrom(null, data);
                    valueToDisplay = tempAttribute.AsDisplayedValue();
                }
            }
            return valueToDisplay;
        }

        /// <summary>
        /// Return the device name from the current project
        /// </summary>
        /// <param name="ramConfiguration"></param>
        private static string GetDeviceNameFromProject(IConfiguration ramConfiguration)
        {
            List<byte> deviceNameBytes = new List<byte>();

            // Eight parameters, PAN0 to PAN7, each hold a part of the name.
            for (int i = 0; i < 8; i++)
            {
                string parameterName = "PAN" + i.ToString();
                byte[] transferedBytes = ramConfiguration.GetParameter(parameterName).GetAttribute("Value").AsBytes();
                // The bytes of each parameter are reversed before being appended. For a two-byte
                // parameter holding [b1, b2], the name gets b2 then b1.
                Array.Reverse(transferedBytes);
                deviceNameBytes.AddRange(transferedBytes);
            }

            // The bytes are decoded as ASCII and padding NUL characters are trimmed from both
            // ends.
            return Encoding.ASCII.GetString(deviceNameBytes.ToArray()).Trim('\0');
        }

        /// <summary>
        /// Return the device name from the device
        /// </summary>
        /// <param name="deviceBrick"></param>
        private static string GetDeviceNameFromDevice(IDeviceBrick deviceBrick)
        {
            string deviceName = string.Empty;

            object[] arguments = { (ushort)CCOTCodes.CCOT_deviceName };
            // No request is sent during a protocol timeout; the name then stays empty.
            object[] service_res = (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
                ? (object[])deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", arguments)
                : null;
            if (service_res != null && service_res.Length == 2 && service_res[0] is bool && service_res[1] is ReadObjectResult[])
            {
                ReadObjectResult[] paramsResults = (ReadObjectResult[])service_res[1];

                if (paramsResults != null && paramsResults.Length == 1)
                {
                    // The single result's byte array is decoded as ASCII as it is, so padding
                    // bytes stay in the returned name.
                    deviceName = Encoding.ASCII.GetString(paramsResults[0].value);
                }
            }

            return deviceName;
        }
    }
}
