/*
 * Turns a configuration's HMI user menu and product name into a fixed-layout byte buffer, and
 * reads such a buffer back into the device parameter model. When encoding, the base class builds
 * the buffer first, then the product name PAN0 to PAN7 is overlaid at byte 103 and the menu count
 * and 2-byte positions at bytes 51 and 52. When updating, the count and positions are read from
 * the file and matched to parameters through their Position attribute. The matching parameters
 * come from the CompleteSettings group and all its subgroups, gathered into the shared
 * _menuParameters list. The MyMenu group is then rebuilt from the RAM configuration in file order.
 */
using AtsOptimumVariableFileEncoder;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static AtsOptimumCfgHmiParamUserMenuCustomVarFileEncoder.CfgHmiParamUserMenuCustomVar;

namespace AtsOptimumCfgHmiParamUserMenuCustomVarFileEncoder
{
    public class CfgHmiParamUserMenuCustomVarFileEncoder : ParameterBasedVarFilesEncoder<CfgHmiParamUserMenuCustomVarBytePosition, CfgHmiParamUserMenuCustomVarByteSize>
    {
        /// <summary>
        /// The product name lands at byte 103 and spans 16 bytes, which is 8 PAN parameters of 2
        /// bytes each.
        /// </summary>
        const int PanIndex = (int)CfgHmiParamUserMenuCustomVarBytePosition.ProductApplicationName;
        const int PanCounter = 8;
        /// <summary>
        /// Menu positions start at byte 52, right after the one-byte element count at byte 51.
        /// </summary>
        const int UserMenuElementsIndex = (int)CfgHmiParamUserMenuCustomVarBytePosition.UserMenuElements;
        const int UserMenuElementsCountIndex = (int)CfgHmiParamUserMenuCustomVarBytePosition.NbUserMenuElements;
        /// <summary>
        /// This list is reused across updates and cleared before each refill, so it only holds the
        /// parameters of the latest CompleteSettings walk.
        /// </summary>
        private List<IParameter> _menuParameters;

        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // The reported item count is the element count minus three, for example 40 elements
            // give 37.
            return (ushort)(fileContentElements.Count - 3);
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            // The base encoding runs first, so the name and menu bytes written afterwards
            // overwrite whatever it put in those ranges.
            byte[] encodedData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
            if (encodedData != null)
            {
                encodedData = EnocdeParametersOfVariableFile(encodedData, confName);
            }
            return encodedData;
        }

        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            // Any exception, such as a confName without a '/' in the group-name split, is
            // swallowed and the file bytes are returned unchanged.
            try
            {
                // Each lookup in the null-conditional chain yields null when something is missing,
                // and UpdateDeviceHmiMenuParameters then does nothing because myMenuGroup is null.
                IModel deviceParameterModel = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
                IConfiguration ramConfiguration = deviceParameterModel?.GetConfiguration("RAM");

                var hmiConfigurationTargetGroupName = GetCorrectMyMenuNameBasedOnConfig(confName);
                var myMenuGroup = deviceParameterModel?.GetGroup(hmiConfigurationTargetGroupName);
                var completeSetting = deviceParameterModel?.GetGroup("CompleteSettings");
                UpdateDeviceHmiMenuParameters(ref fileData, ramConfiguration, myMenuGroup, completeSetting);
            }
            catch (Exception)
            {
            }
            return fileData;
        }

        public override byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
        {
            // If attribute.Parent is null or the base call throws, an empty array is returned.
            byte[] encodedValue = new byte[0];
            try
            {
                var attributeGroupId = attribute.Parent.Id;
                // Groups whose id contains "QRCode", except the count group "QRCodeNo", are
                // written as ASCII text, zero-padded to byteSize.
                if (attributeGroupId.Contains("QRCode") && attributeGroupId != "QRCodeNo")
                {
                    // The buffer is assigned before the copy, so text longer than byteSize makes
                    // Array.Copy throw and the caught path returns byteSize zero bytes.
                    encodedValue = new byte[byteSize];
                    byte[] strArrayConvertion = Encoding.ASCII.GetBytes(attribute.AsString());
                    Array.Copy(strArrayConvertion, encodedValue, strArrayConvertion.Length);
                }
                else
                {
                    encodedValue = base.GetBytesOfAttribute(attribute, byteSize);
                }
            }
            catch (Exception)
            {
            }
            return encodedValue;
        }

        /// <summary>
        /// Encodes the MyMenu parameters which included the personalized menu and device name parameters
        /// into CfgHmiParamUserMenuCustom.v file packets
        /// </summary>
        /// <param name="encodedData"> The fileData to be updated </param>
        /// <param name="confName"> The configuration name </param>
        /// <returns></returns>
        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData, string confName)
        {
            // get the personalize menu parameters associated with the confName
            IModel deviceParameterModel = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
            if (deviceParameterModel != null)
            {
                IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                // The encoding name uses the second and third path parts, so "x/Custom/Conf1"
                // gives "MyMenu_CustomConf1", while an empty confName gives "MyMenu".
                var hmiConfigurationTargetGroupName = GetCorrectMyMenuNameForEncoding(confName);
                IGroup myMenuGroup = deviceParameterModel.GetGroup(hmiConfigurationTargetGroupName);

                // Get and encode device name, 
                if (ramConfiguration != null)
                {
                    // The name occupies bytes 103 to 118 and the menu occupies bytes 51 onward, so
                    // the two writes touch separate ranges. A null myMenuGroup is handled inside
                    // EncodeDeviceHmiMenu.
                    EncodeDeviceName(ref encodedData, ramConfiguration, confName);
                    EncodeDeviceHmiMenu(ref encodedData, myMenuGroup);
                }
            }
            return encodedData;
        }

        /// <summary>
        /// Encodes the target confName's Device product name parameters into the FileData.
        /// Note: PanIndex is constant
        /// </summary>
        /// <param name="encodedData"> The fileData to be updated </param>
        /// <param name="ramConfiguration"> The Device Parameter's RAM configuration </param>
        /// <param name="confName"> The configuration name </param>
        private void EncodeDeviceName(ref byte[] encodedData, IConfiguration ramConfiguration, string confName)
        {
            // Structure of the encoded productName is stored as PAN0, PAN1, PAN2, PAN3, PAN4, PAN5, PAN6, PAN7.
            // Note: each PAN[x] is 2bytes with little endian encoding
            // Get and encode Device Name parameter
            if (ramConfiguration != null)
            {
                // Writing starts at the fixed product-name offset no matter which configuration is
                // being encoded.
                int encodedIndex = PanIndex;
                // The 16-byte buffer starts zeroed, so a missing PAN leaves trailing zeros and
                // shifts the later PAN bytes forward.
                byte[] encodedHmiProdNamee = new byte[16];
                int encodedHmiProdNameIndex = 0;
                for (int productNameCounter = 0; productNameCounter < PanCounter; productNameCounter++)
                {
                    IExtendedAttribute productNameValueAttrbiute = ramConfiguration.GetParameter("PAN" + productNameCounter.ToString())?.GetAttribute("Value");
                    if (productNameValueAttrbiute != null)
                    {
                        byte[] parameterValue = this.GetAttributeValue(productNameValueAttrbiute, confName, false);
                        if (parameterValue != null)
                        {
                            // Each value's bytes are copied in reverse order, so a value returned
                            // as [0x41, 0x42] is stored as [0x42, 0x41].
                            for (int x = parameterValue.Length -1; x >= 0; x--)
                            {
                                encodedHmiProdNamee[encodedHmiProdNameIndex] = parameterValue[x];
                                encodedHmiProdNameIndex++;
                            }
                        }

                    }
                }

                // All 16 bytes are copied, including any zeros left unfilled, so old bytes at 103
                // to 118 are always replaced.
                for (int prodNameLength = 0; prodNameLength < encodedHmiProdNamee.Length; prodNameLength++)
                {
                    encodedData[encodedIndex] = encodedHmiProdNamee[prodNameLength];
                    encodedIndex++;
                }
            }
        }

        /// <summary>
        /// Encodes the target confName's HMI custom Menu parameters into the FileData.
        /// </summary>
        /// <param name="encodedData"> The fileData to be updated </param>
        /// <param name="myMenuGroup"> The HMI Menu Group of the configuration </param>
        private void EncodeDeviceHmiMenu(ref byte[] encodedData, IGroup myMenuGroup)
        {
            // Structure of the encoded HMI's Custom Menu is stored as (UserMenuLabel)NbUserMenuElements, (UserMenuElements)[0], ... , [49].

            // For each configuration's MyMenu group parameters, 
            // add the bytes of its Position attribute to the list of menu positions. 
            IList<IParameter> myMenuParameters = myMenuGroup?.GetParameters();
            if (myMenuParameters != null)
            {
                // This 50-byte array serves only as the size used in the bounds check before the
                // copy.
                byte[] encodedHmiMenu = new byte[(int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarByteSize.UserMenuElements];
                // The count is truncated to a byte, so 256 parameters would be written as 0.
                byte numberOfPersonalizedMenuElements = (byte)myMenuParameters.Count;
                List<byte> sortedParametersMenuPositionbyte = new List<byte>();
                foreach (IParameter myMenuParam in myMenuParameters)
                {
                    IExtendedAttribute myMenuParamPosAttribute = myMenuParam.GetAttribute("Position");
                    // Position bytes are concatenated in the group's parameter order. With 2-byte
                    // positions, the 50-byte area holds 25 entries.
                    sortedParametersMenuPositionbyte.AddRange(myMenuParamPosAttribute.AsBytes());
                }

                // The count byte is written only when the buffer reaches past byte 51.
                if (UserMenuElementsCountIndex < encodedData.Length)
                {
                    encodedData[UserMenuElementsCountIndex] = numberOfPersonalizedMenuElements;
                }

                // The positions are copied only when the buffer is longer than 102 bytes, which is
                // the start offset plus the 50-byte area.
                if (encodedData.Length > UserMenuElementsIndex + encodedHmiMenu.Length)
                {
                    sortedParametersMenuPositionbyte.ToArray().CopyTo(encodedData, UserMenuElementsIndex);
                }
            }
        }

        private string GetCorrectMyMenuNameBasedOnConfig(string confName)
        {
            string hmiConfigurationTargetGroupName;
            // The decoding name reads the first two path parts, so "Custom/Conf0" maps to plain
            // "MyMenu" and "Custom/Conf1" maps to "MyMenu_CustomConf1". A path without '/' throws,
            // which the caller catches.
            if (confName == "Custom/Conf0")
            {
                hmiConfigurationTargetGroupName = "MyMenu";
            }
            else
            {
                string[] confNameOrder = confName.Split('/');
                hmiConfigurationTargetGroupName = "MyMenu_" + confNameOrder[0] + confNameOrder[1];
            }

            return hmiConfigurationTargetGroupName;
        }

        private string GetCorrectMyMenuNameForEncoding(string confName)
        {
            string hmiConfigurationTargetGroupName;
            if (confName == "")
            {
                hmiConfigurationTargetGroupName = "MyMenu";
            }
            else
            {
                string[] confNameOrder = confName.Split('/');
                hmiConfigurationTargetGroupName = "MyMenu_" + confNameOrder[1] + confNameOrder[2];
            }

            return hmiConfigurationTargetGroupName;
        }

        private void UpdateDeviceHmiMenuParameters(ref byte[] fileData, IConfiguration ramConfiguration, IGroup myMenuGroup, IGroup completeSettingGroup)
        {
            // The rebuild runs only with both file bytes and a target group present. Otherwise the
            // group keeps its current parameters.
            if (fileData != null && myMenuGroup != null)
            {
                // The group is emptied before the new members are added, so nothing from an
                // earlier load survives.
                myMenuGroup.Clear(false);
                if (_menuParameters == null)
                {
                    _menuParameters = new List<IParameter>();
                }
                else
                {
                    _menuParameters.Clear();
                }

                // create a list of menu parameters
                FillMenuParameterList(completeSettingGroup);
                if (_menuParameters != null)
                {
                    Dictionary<int, string> parametersAndMenuPosition = new Dictionary<int, string>();
                    // The element count is read from byte 51, the same place EncodeDeviceHmiMenu
                    // writes it.
                    byte numberOfMenuItemPersonalized = fileData[UserMenuElementsCountIndex];
                    var index = UserMenuElementsIndex;
                    List<ushort> listOfMenuPositions = new List<ushort>();
                    if (numberOfMenuItemPersonalized > 0)
                    {
                        AddMenuPositions(listOfMenuPositions, numberOfMenuItemPersonalized, ref fileData, parametersAndMenuPosition, index);
                    }

                    // The counter is passed by value, so increments inside the lookup do not
                    // return here.
                    int numberOfLookups = 0;
                    GetHmiConfigurationParameterPosition(_menuParameters, parametersAndMenuPosition, numberOfLookups);
                    // Counting starts at 1 so that AddMyMenuGroup sets EndModification to true
                    // just before adding the last position. With no positions, it stays false.
                    var countMenuPositions = 1;
                    myMenuGroup.EndModification = false;
                    AddMyMenuGroup(countMenuPositions, listOfMenuPositions, myMenuGroup, parametersAndMenuPosition, ramConfiguration);
                }
            }
        }


        private void AddMenuPositions(List<ushort> listOfMenuPositions, byte numberOfMenuItemPersonalized, ref byte[] fileData, Dictionary<int, string> parametersAndMenuPosition, int index)
        {
            // get list of MyMenu parameters in order of position using a dictionary.
            if (numberOfMenuItemPersonalized > 0)
            {
                for (int i = 0; i < numberOfMenuItemPersonalized; ++i)
                {
                    // Each position is two bytes read with the platform's byte order. On a
                    // little-endian machine, 0x05 0x00 at bytes 52 and 53 gives position 5.
                    // Reading past the buffer throws, and UpdateParametersOfVariableFile catches
                    // it.
                    var menuPosition = BitConverter.ToUInt16(fileData, index);
                    listOfMenuPositions.Add(menuPosition);
                    // Duplicate positions stay in the list but get one dictionary key, so they
                    // resolve to the same mnemonic.
                    if (!parametersAndMenuPosition.ContainsKey(menuPosition))
                    {
                        parametersAndMenuPosition.Add(menuPosition, ""); // intialize dictionary key position and parameter mnemo
                    }
                    index += 2; // increment index by the size of byte position - 2 bytes
                }
            }
        }

        private void GetHmiConfigurationParameterPosition(List<IParameter> menuParameterlist, Dictionary<int, string> parametersAndMenuPosition, int numberOfLookups)
        {
            foreach (IParameter param in menuParameterlist)
            {
                IExtendedAttribute positionAttribute = param.GetAttribute("Position");
                if (positionAttribute != null)
                {
                    // A Position that fails to parse gives 0, which matches only if position 0 was
                    // read from the file.
                    var convert = ushort.TryParse(positionAttribute.AsString(), out var convertedData);
                    if (parametersAndMenuPosition.ContainsKey(convertedData))
                    {
                        IExtendedAttribute mnemoAttribute = param.GetAttribute("Mnemo");
                        if (mnemoAttribute != null)
                        {
                            // A later parameter with the same position overwrites the mnemonic
                            // stored earlier.
                            parametersAndMenuPosition[convertedData] = mnemoAttribute.AsString();
                            numberOfLookups++;
                        }
                    }
                }
                // The scan stops once the number of matches equals the number of distinct
                // positions.
                if (numberOfLookups == parametersAndMenuPosition.Count)
                {
                    // leave loop once the same number of menu positions have been read as the number of menu elements parsed from the .v configuration conf files
                    break;
                }
            }
        }

        private void AddMyMenuGroup(int count, List<ushort> listOfMenuPositions, IGroup myMenuGroup, Dictionary<int, string> parametersAndMenuPosition, IConfiguration ramConfiguration)
        {
            // Positions are processed in file order, so the group's member order follows the file.
            for (int i = 0; i < listOfMenuPositions.Count; ++i)
            {
                if (count == listOfMenuPositions.Count)
                {
                    myMenuGroup.EndModification = true;
                }
                if (parametersAndMenuPosition.TryGetValue(listOfMenuPositions[i], out string paramMnemo))
                {
                    // Parameters are resolved by mnemonic from the RAM configuration, not taken
                    // from the CompleteSettings list. A mnemonic with no RAM parameter is skipped.
                    IParameter parameter = ramConfiguration.GetParameter(paramMnemo);
                    if (parameter != null)
                    {
                        myMenuGroup.AddParameter(parameter, parameter.Id, false);
                    }
                }
                count++;
            }
        }

        /// <summary>
        /// Creates a list of parameters from the current target Complete Settings group.
        /// Note: A list of parameters for all groups and subgroups will be created recursively
        /// </summary>
        /// <param name="group"> The current group to retrieved all parameters, can be a subgroup </param>
        private void FillMenuParameterList(IGroup group)
        {
            // If GetParameters returns an IList that is not a List, the cast yields null and that
            // group's own parameters are skipped, though its subgroups are still visited.
            List<IParameter> deviceParamList = group.GetParameters() as List<IParameter>;
            if (deviceParamList != null)
            {
                foreach (IParameter param in deviceParamList)
                {
                    // The Contains check keeps a parameter from being listed twice when it shows
                    // up in several groups.
                    if (_menuParameters != null && !_menuParameters.Contains(param))
                    {
                        _menuParameters.Add(param);
                    }
                }
            }

            var subgroups = group.GetSubgroups();
            // The walk is depth-first: a group's own parameters come before those of its
            // subgroups.
            foreach (IGroup subgroup in subgroups)
            {
                FillMenuParameterList(subgroup);
            }
        }
    }
}
