/*
 * Encodes the HMI user-menu variable file and rebuilds the menu from a file that has been read.
 * When encoding, the base class produces the buffer, and then the device name bytes (PAN
 * parameters of the RAM configuration) and the count and Position values of the configuration's
 * MyMenu group are written into it at fixed offsets. When updating, the count and positions are
 * read back from the file. Each position is matched to a Mnemo through the parameters collected
 * recursively from the CompleteSettings group, and the matching RAM parameters are added to the
 * MyMenu group in file order. The collected list is kept in a field that is reset at each update.
 */
using CfgHmiParamUserMenuCustomVarFileEncoder;
using Ats48PlusVariableFileEncoder;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Text;
using ParametersManager.Architecture;

#pragma warning disable 1591

namespace CfgHmiParamUserMenuCustomVarFileEncoder
{
    public class CfgHmiParamUserMenuCustomVarFileEncoder : ParameterBasedVarFilesEncoder<CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarBytePosition, CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarByteSize>
    {
        #region overrided methods

        /// <summary>
        /// PanIndex is 104 and PanCounter is 8. The name area therefore covers bytes 104 to 119.
        /// </summary>
        private const int PanIndex = (int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarBytePosition.ProductApplicationName;
        private const int PanCounter = (int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarByteSize.ProductApplicationName / 2;
        /// <summary>
        /// These are 53 and 52. The count byte sits directly before the two-byte position entries.
        /// </summary>
        private const int UserMenuElementsIndex = (int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarBytePosition.UserMenuElements;
        private const int UserMenuElementsCountIndex = (int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarBytePosition.NbUserMenuElements;

        /// <inheritdoc/>
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Total number of parameters in the file (except first 3 parameters
            return (ushort)(fileContentElements.Count - 3);
        }

        /// <summary>
        /// Scratch list of every parameter found under CompleteSettings. It is cleared and refilled
        /// on each menu update, and it is not shared between calls.
        /// </summary>
        private List<IParameter> _menuParameters;

        /// <inheritdoc/>
        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            // The base class builds the buffer from the layout enums. The name and menu bytes
            // written afterwards overwrite the corresponding areas.
            byte[] encodedData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);

            // A null buffer is returned as it is, without the extra encoding.
            if (encodedData != null)
            {
                // Encode also some paramters that are not included in a file,
                // but usecase compliant on HMI level is needed.
                encodedData = EnocdeParametersOfVariableFile(encodedData, confName);
            }

            return encodedData;
        }

        /// <inheritdoc/>
        public override byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
        {
            // In case of QRCode labels and additional data, a dynamic byte size based on
            // attribute value must be supported.
            byte[] bytes = new byte[0];
            try
            {
                //QRCode1Lbl
                string parentId = attribute.Parent.Id;
                // Every QRCode field except the count byte QRCodeNo is treated as text. For
                // example, the parent QRCode1Lbl gets its string as ASCII in a 15-byte,
                // zero-padded buffer.
                if (parentId.Contains("QRCode") && parentId != "QRCodeNo")
                {
                    bytes = new byte[byteSize];
                    // Encoding.ASCII replaces characters outside ASCII with '?'.
                    byte[] bytesFromAttribute = Encoding.ASCII.GetBytes(attribute.AsString());
                    // If the text is longer than byteSize, Array.Copy throws. The catch below then
                    // returns the zero-filled buffer of byteSize.
                    System.Array.Copy(bytesFromAttribute, bytes, bytesFromAttribute.Length);
                }
                else
                {
                    bytes = base.GetBytesOfAttribute(attribute, byteSize);
                }
            }
            catch (Exception)
            {
            }

            // On any exception, the result is whatever bytes held at that point. That is an empty
            // array if the failure came before the QR buffer was created or inside the base call.
            return bytes;
        }

        #endregion overrided methods


        #region General methods

        /// <summary>
        /// Overlays the device name and the menu onto the encoded buffer. Nothing changes when the
        /// DeviceParameters model cannot be found.
        /// </summary>
        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData, string confName)
        {
            
            //DeviceParameters   -    RAM - configuration
            IModel deviceModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");

            if (deviceModel != null)
            {
                IConfiguration ramConfiguration = deviceModel.GetConfiguration("RAM");

                // ----------------------------------------------------------------------- //
                // MyMenu group: Each configuration has different group, with different naming scheme
                // ----------------------------------------------------------------------- //
                string correctMyMenuGroupName = GetCorrectMyMenuNameForEncoding(confName);
                // The group name comes from the encoding variant: "" maps to MyMenu, and otherwise
                // path segments 1 and 2 are used.
                IGroup myMenuGroup = deviceModel.GetGroup(correctMyMenuGroupName);

                // Encode: PAN
                if (ramConfiguration != null)
                {
                    EncodeDeviceName(ref encodedData, ramConfiguration, confName);

                }

                // Encode: MyMenu
                EncodeDeviceHmiMenu(ref encodedData, myMenuGroup);

            }
            return encodedData;
        }

        /// <summary>
        /// Writes 16 name bytes at offset 104. Each PANn Value is reversed byte by byte, so a value
        /// whose bytes are 0x41 0x42 is stored as 0x42 0x41.
        /// </summary>
        private void EncodeDeviceName(ref byte[] encodedData, IConfiguration ramConfiguration, string confName)
        {
            if (ramConfiguration != null)
            {
                int currentIndex = PanIndex;

                byte[] panBytes = new byte[PanCounter * 2];
                int panBytesIndex = 0;
                for (int panParameterCount = 0; panParameterCount < PanCounter; panParameterCount++)
                {
                    // Parameters PAN0 to PAN7 are read in order. A missing parameter or attribute
                    // adds no bytes, so later values move forward and the unfilled zeros end up at
                    // the tail.
                    IExtendedAttribute panValueAttribute = ramConfiguration.GetParameter("PAN" + panParameterCount)?.GetAttribute("Value");

                    if (panValueAttribute != null)
                    {
                        byte[] panValueBytes = GetAttributeValue(panValueAttribute, confName, false);

                        if (panValueBytes != null)
                        {
                            //It should be reverted as Byte, and AsBytes() from PAN parameter gives the 2 byte in wrong position
                            for (int i = panValueBytes.Length - 1; i >= 0; i--)
                            {
                                panBytes[panBytesIndex] = panValueBytes[i];
                                panBytesIndex++;
                            }
                        }
                    }
                }

                //Encode all of PAN bytes into main File data
                for (int i = 0; i < panBytes.Length; i++)
                {
                    // All 16 bytes are written, including zeros for missing values. This clears
                    // any name bytes the base class put there.
                    encodedData[currentIndex] = panBytes[i];
                    currentIndex++;
                }
            }
        }

        /// <summary>
        /// Writes the number of group parameters at offset 52 and their concatenated Position bytes
        /// from offset 53. A null group, or a group without a parameter list, leaves the buffer
        /// unchanged.
        /// </summary>
        private void EncodeDeviceHmiMenu(ref byte[] encodedData, IGroup myMenuGroup)
        {
            IList<IParameter> myMenuList = myMenuGroup?.GetParameters();
            if (myMenuList != null)
            {
                // This buffer is used only for its length (50). Nothing is written into it.
                byte[] myMenuBytes = new byte[(int)CfgHmiParamUserMenuCustomVar.CfgHmiParamUserMenuCustomVarByteSize.UserMenuElements];

                // The cast keeps only the low 8 bits of the count, so 300 parameters would be
                // recorded as 44.
                byte myMeuListCount = (byte)myMenuList.Count;

                List<byte> houseListBytes = new List<byte>();
                foreach (IParameter parameter in myMenuList)
                {
                    IExtendedAttribute myMenuPositionAttribu = parameter.GetAttribute("Position");
                    // The Position bytes are appended in the group's parameter order. The update
                    // path reads this order back as two-byte values.
                    houseListBytes.AddRange(myMenuPositionAttribu.AsBytes());
                }

                if (UserMenuElementsCountIndex < encodedData.Length)
                {
                    encodedData[UserMenuElementsCountIndex] = myMeuListCount;
                }

                // The positions are copied only when the buffer extends beyond the full 50-byte
                // area. The copy itself is limited to 50 bytes.
                if (encodedData.Length > UserMenuElementsIndex + myMenuBytes.Length)
                {
                    Array.Copy(houseListBytes.ToArray(), 0, encodedData, UserMenuElementsIndex, Math.Min(houseListBytes.Count, myMenuBytes.Length));
                }

            }
        }

        /// <summary>
        /// Reverse direction: rebuilds the MyMenu group of the DeviceParameters model from the menu
        /// count and positions stored in fileData. The buffer is returned unchanged.
        /// </summary>
        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            //DeviceParameters   -    RAM - configuration
            IModel deviceModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
            IConfiguration ramConfiguration = deviceModel?.GetConfiguration("RAM");

            // ----------------------------------------------------------------------- //
            // MyMenu group
            // ----------------------------------------------------------------------- //
            string correctMyMenuGroupName = GetCorrectMyMenuNameBasedOnConfig(confName);

            IGroup myMenuGroup = deviceModel?.GetGroup(correctMyMenuGroupName);

            IGroup completeSettingGroup = deviceModel?.GetGroup("CompleteSettings");

            UpdateDeviceHmiMenuParameters(ref fileData, ramConfiguration, myMenuGroup, completeSettingGroup);

            return fileData;
        }

        /// <summary>
        /// "Custom/Conf0" maps to "MyMenu". Otherwise the first two path segments are joined, so
        /// "Custom/Conf1" gives "MyMenu_CustomConf1". A name without '/' makes the index [1] throw.
        /// </summary>
        private string GetCorrectMyMenuNameBasedOnConfig(string confName)
        {
            string correctMyMenuGroupName = "";
            if (confName == "Custom/Conf0")
            {
                correctMyMenuGroupName = "MyMenu";
            }
            else
            {
                string[] splitedConfigName = confName.Split('/');
                correctMyMenuGroupName = "MyMenu_" + splitedConfigName[0] + splitedConfigName[1];
            }
            return correctMyMenuGroupName;
        }

        /// <summary>
        /// An empty name maps to "MyMenu". Otherwise segments 1 and 2 are joined, so
        /// "X/Custom/Conf1" gives "MyMenu_CustomConf1". At least three segments are required.
        /// </summary>
        private string GetCorrectMyMenuNameForEncoding(string confName)
        {
            string correctMyMenuGroupName = "";

            if (confName == "")
            {
                correctMyMenuGroupName = "MyMenu";
            }
            else
            {
                string[] splitedConfigName = confName.Split('/');
                correctMyMenuGroupName = "MyMenu_" + splitedConfigName[1] + splitedConfigName[2];
            }

            return correctMyMenuGroupName;
        }

        /// <summary>
        /// Clears the MyMenu group and refills it from the file's position table. The steps are:
        /// collect all CompleteSettings parameters, map each stored position to a Mnemo, then add
        /// the RAM parameter with that Mnemo for each table entry in file order. CompleteSettings
        /// is dereferenced whenever the file data and the group are present.
        /// </summary>
        private void UpdateDeviceHmiMenuParameters(ref byte[] fileData, IConfiguration ramConfiguration, IGroup myMenuGroup, IGroup completeSettingGroup)
        {
            byte indexPanOffsetCompletionForMyMenuCorrectDisplay = 1;

            if (fileData != null && myMenuGroup != null)
            {
                myMenuGroup.Clear(false);

                if (_menuParameters == null)
                {
                    _menuParameters = new List<IParameter>();
                }
                else
                {
                    _menuParameters.Clear();
                }

                FillMenuParameterList(completeSettingGroup);

                // prepare model
                if (_menuParameters != null)
                {
                    // <BuildingBlock - Key, Attribut Position>
                    Dictionary<int, string> panAndPositionHolder = new Dictionary<int, string>();

                    // get number of pans
                    byte userMenuElementsCount = fileData[UserMenuElementsCountIndex];

                    // start index
                    int UserMenuElementsIndexWork = UserMenuElementsIndex;

                    // list for pan position on the panAndPositionHolder
                    List<ushort> indexTable = new List<ushort>();

                    if (userMenuElementsCount > 0)
                    {
                        for (int i = 0; i < userMenuElementsCount; i++)
                        {
                            // BitConverter reads in the machine's byte order. On little-endian
                            // hardware, bytes 0x05 0x00 give position 5.
                            ushort positionOfTransversalArray = BitConverter.ToUInt16(fileData, UserMenuElementsIndexWork);
                            // The table keeps duplicates and the file order. The dictionary keeps
                            // each position only once.
                            indexTable.Add(positionOfTransversalArray);

                            // Only a new position is added to the holder. The read index moves
                            // forward after every entry.
                            if (!panAndPositionHolder.ContainsKey(positionOfTransversalArray))
                            {
                                panAndPositionHolder.Add(positionOfTransversalArray, "");
                            }

                            //Next 2 byte (ushort)
                            UserMenuElementsIndexWork = UserMenuElementsIndexWork + 2;
                        }
                    }

                    int found = 0;
                    foreach (IParameter parameter in _menuParameters)
                    {
                        IExtendedAttribute positionAttribut = parameter.GetAttribute("Position");
                        if (positionAttribut != null)
                        {
                            ushort hasknowPos;
                            // If parsing fails, the position becomes 0. Such a parameter then
                            // matches a stored position 0.
                            ushort.TryParse(positionAttribut.AsString(), out hasknowPos);

                            if (panAndPositionHolder.ContainsKey(hasknowPos))
                            {
                                IExtendedAttribute MnemoAttribut = parameter.GetAttribute("Mnemo");
                                if (MnemoAttribut != null)
                                {
                                    // The counter increases only the first time a position gets a
                                    // Mnemo. A later parameter with the same position overwrites
                                    // the Mnemo without counting again.
                                    if (panAndPositionHolder[hasknowPos] == "")
                                    {
                                        found++;
                                    }
                                    panAndPositionHolder[hasknowPos] = MnemoAttribut.AsString();
                                }                                
                            }
                        }
                        // The scan stops once every stored position has a Mnemo. With an empty
                        // table, this happens after the first parameter.
                        if (found == panAndPositionHolder.Count)
                        {
                            break;
                        }
                    }

                    int myMenuCounterEndustStep = 1;

                    // The group is told that modification ends only on the last add. The step
                    // counter starts at 1 and grows by 1, so with 3 entries EndModification
                    // becomes true before the third add. With no entries it stays false.
                    myMenuGroup.EndModification = false;

                    for (int indexTableStep = 0; indexTableStep < indexTable.Count; indexTableStep++)
                    {
                        if (myMenuCounterEndustStep == indexTable.Count)
                        {
                            myMenuGroup.EndModification = true;
                        }

                        // A position that appears twice in the table is looked up twice, and the
                        // same parameter is passed to AddParameter again.
                        if (panAndPositionHolder.TryGetValue(indexTable[indexTableStep], out string hmiMenuBuildingBlockNumber))
                        {
                            IParameter parameter = ramConfiguration.GetParameter(hmiMenuBuildingBlockNumber);
                            if (parameter != null)
                            {
                                //We need to use the ID of parameter, because a two parameter can have the same menemo
                                myMenuGroup.AddParameter(parameter, parameter.Id, false);
                            }
                        }

                        myMenuCounterEndustStep = myMenuCounterEndustStep + indexPanOffsetCompletionForMyMenuCorrectDisplay;
                    }
                }
            }
        }
        /// <summary>
        /// Collects every parameter of the group and of all its subgroups, depth first, into
        /// _menuParameters, skipping parameters already present. Parameters are taken only when
        /// GetParameters returns a List&lt;IParameter&gt;; any other list type contributes nothing
        /// for that group.
        /// </summary>
        private void FillMenuParameterList(IGroup @group)
        {
            if (@group.GetParameters() is List<IParameter> parameters)
            {
                foreach (var item in parameters)
                {
                    if (_menuParameters != null && !_menuParameters.Contains(item))
                    {
                        _menuParameters.Add(item);
                    }
                }
            }

            var subGroups = @group.GetSubgroups();

            foreach (var item in subGroups)
            {
                FillMenuParameterList(item);
            }
        }

        #endregion overrided methods
    }

}
