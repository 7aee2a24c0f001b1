/*
 * Encodes and decodes a device HMI variable file on top of a generic parameter-based encoder. When
 * encoding, the base class builds the buffer, and then the device model "DeviceParameters" is
 * fetched from the kernel to write the eight PAN values as the device name and the menu group's
 * positions as a count plus a list. When decoding, UpdateParametersOfVariableFile reads that count
 * and those positions back, resolves each position to a mnemonic by searching the
 * "CompleteSettings" group tree, and rebuilds the menu group from the RAM configuration. The menu
 * group name is derived from the configuration name, using different rules for each direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.ByteCodecs;
using ParametersManager.Valorizations.Files;
using AtsBasicVariableFileEncoder;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Commands;
using ParametersManager.Valorizations.Model;
using ArchitectureLayer;
using ParametersManager.Valorizations.Types;
using CfgHmiParamUserMenuCustomVarFileEncoder;


namespace CfgHmiParamUserMenuCustomVarFileEncoder
{
    public class CfgHmiParamUserMenuCustomVarFileEncoder : ParameterBasedVarFilesEncoder<CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarBytePosition,
                                                                                    CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarByteSize>
    {
        #region Fields

        /// <summary>
        /// 103 is the ProductApplicationName offset; 8 PAN values of 2 bytes each fill its 16
        /// bytes.
        /// </summary>
        private const int PanIndex = 103;
        private const int PanCounter = 8;
        /// <summary>
        /// The encoding path and the update path both use these two offsets, so positions written
        /// by one are read from the same bytes by the other.
        /// </summary>
        private const int UserMenuElementsIndex = 53;
        private const int UserMenuElementsCountIndex = 52;
        /// <summary>
        /// Flattened parameter list of the CompleteSettings tree; it is kept on the instance and is
        /// cleared and refilled on each update.
        /// </summary>
        private List<IParameter> _menuParameters;
        #endregion

        #region Protected methods
        /// <summary>
        /// Three elements are not counted as items; for example, 40 elements give 37. With fewer
        /// than 3 elements the difference is negative and Convert.ToUInt16 throws an
        /// OverflowException.
        /// </summary>
        protected override UInt16 GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            return Convert.ToUInt16(fileContentElements.Count - /*number of parameters skipped*/3);
        }

        /// <summary>
        /// Adds the device name and the menu on top of the base encoding. Any exception is
        /// passed on to the caller, so no partly encoded data is returned.
        /// </summary>
        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, UInt16 fileSize, int staringIndex, string confName)
        {
            // When the base returns null, the device name and menu steps are skipped and null is
            // returned.
            byte[] fileData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);

            if (fileData != null)
            {
                fileData = EnocdeParametersOfVariableFile(fileData, confName);
            }
            return fileData;
        }
        /// <summary>
        /// Parents whose id contains "QRCode", except "QRCodeNo", get their text as ASCII,
        /// zero-padded to byteSize; for example, "AB" with byteSize 4 gives the two ASCII codes
        /// followed by two zeros. Any exception is swallowed, which leaves an empty array if it
        /// happens before allocation or the zero-filled buffer if it happens after.
        /// </summary>
        public override byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
        {
            byte[] personnalizedListOfPins = new byte[0];
            try
            {
                string idParent = attribute.Parent.Id;

                if (idParent.Contains("QRCode") && !idParent.Equals("QRCodeNo"))
                {
                    personnalizedListOfPins = new byte[byteSize];
                    byte[] asciiRepresentation = System.Text.Encoding.ASCII.GetBytes(attribute.AsString());
                    // Text longer than byteSize makes Array.Copy throw, and the catch then returns
                    // the zero-filled buffer.
                    Array.Copy(asciiRepresentation, personnalizedListOfPins, asciiRepresentation.Length);
                }
                else
                    personnalizedListOfPins = base.GetBytesOfAttribute(attribute, byteSize);
            }
            catch (Exception)
            {
            }

            return personnalizedListOfPins;
        }
        /// <summary>
        /// Only rebuilds the menu group; fileData is read and never written, so the same array is
        /// returned, and any lookup or parsing exception is swallowed.
        /// </summary>
        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                // Every lookup is null-conditional, so a missing module, model or group ends up as
                // a null menu group, and UpdateDeviceHmiMenuParameters then does nothing.
                var deviceModule = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                var deviceModel = deviceModule?.GetModel("DeviceParameters");

                IConfiguration ramConfiguration = deviceModel?.GetConfiguration("RAM");

                // "Custom/Conf0" maps to "MyMenu"; any other name joins its first and second '/'
                // parts, for example "P/M/x" gives "MyMenu_PM".
                string correctMyMenuNameBasedOnConfig = GetCorrectMyMenuNameBasedOnConfig(confName);
                var myMenuGroup = deviceModel?.GetGroup(correctMyMenuNameBasedOnConfig);
                var completeSettingGroup = deviceModel?.GetGroup("CompleteSettings");

                UpdateDeviceHmiMenuParameters(ref fileData, ramConfiguration, myMenuGroup, completeSettingGroup);
            }
            catch (Exception)
            {

            }
            return fileData;
        }

        #endregion

        #region Private methods
        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData, string confName)
        {
            // ElementsProvider is accessed without a null check here, and unlike the update path,
            // exceptions from this method reach the caller of GetEncodedData.
            var deviceModule = this.kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            var deviceModel = deviceModule?.GetModel("DeviceParameters");

            if (deviceModel != null)
            {
                var ramConfiguration = deviceModel?.GetConfiguration("RAM");

                // An empty name maps to "MyMenu"; otherwise the second and third '/' parts are
                // joined, for example "A/B/C" gives "MyMenu_BC".
                string correctMyMenuNameForEncoding = GetCorrectMyMenuNameForEncoding(confName);
                var myMenuGroup = deviceModel?.GetGroup(correctMyMenuNameForEncoding);

                if (ramConfiguration != null)
                {
                    // The name is written only when RAM exists, while the menu step always runs
                    // and does nothing when the group is null.
                    EncodeDeviceName(ref encodedData, ramConfiguration, confName);
                }

                EncodeDeviceHmiMenu(ref encodedData, myMenuGroup);
            }



            return encodedData;
        }

        /// <summary>
        /// Fills a 16-byte buffer from the "Value" attributes of PAN0 to PAN7 in order, with each
        /// value's bytes reversed, and then copies all 16 bytes to offset 103. A missing PAN leaves
        /// its slot as zeros and shifts nothing. Values longer than 2 bytes advance byteIndex past
        /// 16 and throw IndexOutOfRangeException.
        /// </summary>
        private void EncodeDeviceName(ref byte[] encodedData, IConfiguration ramConfiguration, string confName)
        {
            if (ramConfiguration != null)
            {
                int indexOfData = PanIndex;

                byte[] nameOfDevice = new byte[PanCounter * 2];
                int byteIndex = 0;
                for (int i = 0; i < PanCounter; i++)
                {
                    var panI = ramConfiguration?.GetParameter("PAN" + i.ToString());
                    IExtendedAttribute attrValue = panI?.GetAttribute("Value");
                    if (attrValue != null)
                    {
                        byte[] personnalizedValue = GetAttributeValue(attrValue, confName, false);
                        if (personnalizedValue != null)
                        {
                            // Reversed copy: a value with bytes [a, b] is written as b then a.
                            for (int j = (personnalizedValue.Length - 1); j >= 0; j--)
                            {
                                nameOfDevice[byteIndex] = personnalizedValue[j];
                                byteIndex++;
                            }
                        }
                    }
                }

                //copy encoded data
                for (int j = 0; j < nameOfDevice.Length; j++)
                {
                    // encodedData must hold at least 119 bytes (103 + 16), or this write throws.
                    encodedData[indexOfData] = nameOfDevice[j];
                    indexOfData++;
                }
            }
        }



        /// <summary>
        /// Writes the parameter count at offset 52 and the concatenated Position bytes from offset
        /// 53, copying at most 50 bytes. For example, 3 parameters with 2-byte positions give a
        /// count of 3 and bytes 53 to 58. The count is written even when the buffer is too short
        /// for the list, and it can exceed the 25 positions that fit.
        /// </summary>
        private void EncodeDeviceHmiMenu(ref byte[] encodedData, IGroup myMenuGroup)
        {
            var myMenuParameters = myMenuGroup?.GetParameters();
            if (myMenuParameters != null)
            {
                const int UserMenus = 25 * 2;
                byte[] userMenusData = new byte[UserMenus];
                // Convert.ToByte throws when there are more than 255 items. The positions copied
                // are limited to the 50-byte menu area.
                byte numberOfMenuItemPersonalized = Convert.ToByte(myMenuParameters.Count);

                List<byte> userMenuElements = new List<byte>();
                foreach (var item in myMenuParameters)
                {
                    // A parameter with no Position attribute makes this call throw, and the
                    // exception reaches the encoding caller.
                    IExtendedAttribute attributePosition = item.GetAttribute("Position");
                    userMenuElements.AddRange(attributePosition.AsBytes());
                }

                if (UserMenuElementsCountIndex < encodedData.Length)
                    encodedData[UserMenuElementsCountIndex] = numberOfMenuItemPersonalized;
                if (encodedData.Length > (UserMenuElementsIndex + userMenusData.Length))
                    Array.Copy(userMenuElements.ToArray(), 0, encodedData, UserMenuElementsIndex, Math.Min(userMenuElements.Count, userMenusData.Length));
            }
        }

        /// <summary>
        /// Used only on the update path; confName is split on '/', so a null name throws inside the
        /// caller's try block.
        /// </summary>
        private string GetCorrectMyMenuNameBasedOnConfig(string confName)
        {
            string correctMyMenuNameBasedOnConfig = string.Empty;
            if (confName == "Custom/Conf0")
            {
                correctMyMenuNameBasedOnConfig = "MyMenu";
            }
            else
            {
                int confIndexOfProduct = 0;
                int confIndexOfMenu = 1;
                correctMyMenuNameBasedOnConfig = GetMenuName(confName, confIndexOfProduct, confIndexOfMenu);
            }
            return correctMyMenuNameBasedOnConfig;
        }

        private string GetCorrectMyMenuNameForEncoding(string confName)
        {
            string correctMyMenuNameBasedOnConfig = string.Empty;
            if (confName == string.Empty)
            {
                correctMyMenuNameBasedOnConfig = "MyMenu";
            }
            else
            {
                int confIndexOfProduct = 1;
                int confIndexOfMenu = 2;
                correctMyMenuNameBasedOnConfig = GetMenuName(confName, confIndexOfProduct, confIndexOfMenu);
            }
            return correctMyMenuNameBasedOnConfig;
        }

        /// <summary>
        /// confName needs more than index2 '/'-separated parts; otherwise splits[index2] throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string GetMenuName(string confName, int index1, int index2)
        {
            string menuName = string.Empty;
            var splits = confName.Split('/');
            menuName = "MyMenu_" + splits[index1] + splits[index2];
            return menuName;
        }

        private void UpdateDeviceHmiMenuParameters(ref byte[] fileData, IConfiguration ramConfiguration, IGroup myMenuGroup, IGroup completeSettingGroup)
        {
            if (fileData != null && myMenuGroup != null)
            {
                // The group is emptied before anything is read from the file, so a later failure
                // leaves it empty or partly rebuilt.
                myMenuGroup.Clear(false);

                if (_menuParameters == null)
                    _menuParameters = new List<IParameter>();
                else
                    _menuParameters.Clear();

                // Must run after the list is reset, because it only appends parameters that are
                // not already present.
                FillMenuParameterList(completeSettingGroup);

                if (_menuParameters != null && fileData.Length != 0)
                {
                    var parametersAndMenuPosition = new Dictionary<int, string>();

                    // A non-empty buffer shorter than 53 bytes throws here, and
                    // UpdateParametersOfVariableFile catches the exception.
                    byte numberOfMenuItemPersonalized = fileData[UserMenuElementsCountIndex];
                    int index = UserMenuElementsIndex;
                    var listOfMenuPositions = new List<ushort>();

                    if (numberOfMenuItemPersonalized > 0)
                    {
                        AddMenuPositions(listOfMenuPositions, numberOfMenuItemPersonalized, ref fileData, parametersAndMenuPosition, index);
                    }
                    int numberOfLookups = 0;
                    // Fills in the mnemonic for each file position found among the settings; when
                    // several parameters share a position, the last one in tree order wins.
                    foreach (var hmiConfparameter in _menuParameters)
                    {
                        GetHmiConfigurationParameterPosition(hmiConfparameter, parametersAndMenuPosition, numberOfLookups);
                        if (numberOfLookups == parametersAndMenuPosition.Count)
                            break;
                    }
                    int count = 1;
                    // Modification stays open while parameters are added; AddMyMenuGroup sets
                    // EndModification to true just before the last entry, and it stays false when
                    // the list is empty.
                    myMenuGroup.EndModification = false;
                    for (int i = 0; i < listOfMenuPositions.Count; i++)
                    {
                        // Positions are added in file order, so duplicate positions look up the
                        // same mnemonic again.
                        AddMyMenuGroup(ref count, listOfMenuPositions, myMenuGroup, parametersAndMenuPosition, ramConfiguration, i);
                    }
                }
            }
        }

        /// <summary>
        /// Reads little-endian ushort positions starting at index. The index moves on after every
        /// position; only a new one is added to the dictionary.
        /// </summary>
        private void AddMenuPositions(List<ushort> listOfMenuPositions, byte numberOfMenuItemPersonalized, ref byte[] fileData, Dictionary<int, string> parametersAndMenuPosition, int index)
        {
            if (numberOfMenuItemPersonalized > 0)
            {
                for (int i = 0; i < numberOfMenuItemPersonalized; i++)
                {
                    // Each position uses 2 bytes, so a count of 255 reads up to byte 53 + 510;
                    // reading past the buffer makes BitConverter throw.
                    ushort position = BitConverter.ToUInt16(fileData, index);
                    listOfMenuPositions.Add(position);
                    if (!parametersAndMenuPosition.ContainsKey(position))
                    {
                        parametersAndMenuPosition.Add(position, "");
                    }
                    index = index + 2;
                }
            }
        }

        /// <summary>
        /// Position text that fails to parse leaves positionAsUshort at 0, so such a parameter
        /// matches a file position of 0. Only positions read from the file are updated, and the
        /// mnemonic replaces the empty placeholder.
        /// </summary>
        private void GetHmiConfigurationParameterPosition(IParameter hmiConfparameter, Dictionary<int, string> parametersAndMenuPosition, int numberOfLookups)
        {
            IExtendedAttribute parameterPosition = hmiConfparameter.GetAttribute("Position");
            if (parameterPosition != null)
            {
                ushort positionAsUshort;
                ushort.TryParse(parameterPosition.AsString(), out positionAsUshort);
                if (parametersAndMenuPosition.ContainsKey(positionAsUshort))
                {
                    IExtendedAttribute hmiConfParameterMnemo = hmiConfparameter.GetAttribute("Mnemo");
                    if (hmiConfParameterMnemo != null)
                    {
                        parametersAndMenuPosition[positionAsUshort] = hmiConfParameterMnemo.AsString();
                        numberOfLookups++;
                    }
                }
            }
        }
        /// <summary>
        /// count starts at 1 and is incremented on every call, so it equals the list length on the
        /// final call, which sets EndModification to true before that last parameter is added. An
        /// entry is added only when the RAM configuration returns a parameter for the looked-up
        /// mnemonic.
        /// </summary>
        private void AddMyMenuGroup(ref int count, List<ushort> listOfMenuPositions, IGroup myMenuGroup,
           Dictionary<int, string> parametersAndMenuPosition, IConfiguration ramConfiguration, int indexOfMenuPositions)
        {
            if (count == listOfMenuPositions.Count)
            {
                myMenuGroup.EndModification = true;
            }
            string hmiConfParameter;
            if (parametersAndMenuPosition.TryGetValue(listOfMenuPositions[indexOfMenuPositions], out hmiConfParameter))
            {
                IParameter panParameter = ramConfiguration.GetParameter(hmiConfParameter);
                if (panParameter != null)
                {
                    myMenuGroup.AddParameter(panParameter, panParameter.Id, false);
                }
            }
            count++;
        }

        /// <summary>
        /// Depth first: a group's own parameters come before those of its subgroups, and parameters
        /// already in the list are skipped.
        /// </summary>
        private void FillMenuParameterList(IGroup group)
        {
            if (group != null)
            {
                // GetParameters must return a List<IParameter>; any other collection type makes
                // the cast null and the foreach throw.
                var parametersList = group.GetParameters() as List<IParameter>;
                foreach (IParameter parameter in parametersList)
                {
                    if (_menuParameters != null && _menuParameters.Contains(parameter) == false)
                    {
                        _menuParameters.Add(parameter);
                    }
                }

                var subGroups = group.GetSubgroups();
                foreach (var subGroup in subGroups)
                {
                    FillMenuParameterList(subGroup);
                }
            }
        }
        #endregion

    }
}
