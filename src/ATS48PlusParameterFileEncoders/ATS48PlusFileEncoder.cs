/*
 * Converts between a device parameter file and a list of parameter attributes. The file holds an
 * 8-byte header, a body of big-endian 16- and 32-bit parameter values, and a trailing 4-byte CRC.
 * Encoding takes the body size and object id from the first two content elements and then packs
 * each integer-typed attribute in list order. The value can come from the live attribute or from a
 * per-configuration attribute chosen by the configuration name. The result is wrapped with the
 * header and the CRC. Decoding first checks the received array with CanWriteData, then strips the
 * header and CRC in WriteInFile and walks the same element order to write values back.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using CommonParameterTemplates;
using ParametersManager.Services;

namespace ATS48PlusParameterFileEncoders
{
    /// <summary>
    /// Encoder whose two directions rely on the same element order: elements 0 and 1 carry the size
    /// and object id, and each later integer attribute maps to a consecutive 2- or 4-byte slot.
    /// </summary>
    public class ATS48PlusFileEncoder : FileEncoder
    {
        /// <summary>
        /// Extra bytes around the body: 8 header bytes in front and 4 CRC bytes at the end, so a
        /// 100-byte body becomes a 112-byte file.
        /// </summary>
        private const ushort FileHeaderLenght = 12;
        private const ushort FileObjectNumberIndex = 0;
        /// <summary>
        /// Besides naming a header position, its value 2 serves as the first parameter element
        /// index in WriteInFile and as the 16-bit slot width when decoding.
        /// </summary>
        private const ushort FileObjectIdIndex = 2;
        /// <summary>
        /// Its value 4 also serves as the 32-bit slot width when decoding.
        /// </summary>
        private const ushort FileObjectSizeIndex = 4;
        private const ushort FileItemNumberIndex = 6;
        /// <summary>
        /// Offset where the body starts, both when building the file and when stripping the header
        /// in GetActualData.
        /// </summary>
        private const ushort FileDataIndex = 8;
        /// <summary>
        /// Suffix appended to kernel.DomainId to locate the element model that holds the
        /// downgraded-communication settings.
        /// </summary>
        private const string Extradatapm = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string Downgradedcompath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string Downgradedmodepath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        /// <summary>
        /// Mode value under which CanWriteData accepts data longer than expected.
        /// </summary>
        private const string DriveLessMode = "DRIVE_LESS";
        /// <summary>
        /// Mode value under which CanWriteData accepts data shorter than expected.
        /// </summary>
        private const string DriveSupMode = "DRIVE_SUP";

        /// <summary>
        /// Elements 0 and 1 hold the size and object id, so parameters start at index 2; derived
        /// classes change this through GetStartingIndexOfData.
        /// </summary>
        private int startingIndexOfData = 2;

        /// <summary>
        /// Returns null when the content is null or empty, when either header attribute is null, or
        /// when any step throws, for example when the list has only one element.
        /// </summary>
        public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
        {
            byte[] encodedData = null;
            try
            {
                IList<FileContentElement> fileContentElements = fileToEncode?.GetContent();
                if (fileContentElements != null && fileContentElements.Count > 0)
                {
                    ushort fileSize = 0;
                    ushort fileObjectId = 0;
                    // Computed before any parsing, so it is the element count minus the two header
                    // elements even if some elements later contribute no bytes.
                    ushort numberOfItemsInFile = GetNumberOfItemsInTheFile(fileContentElements);

                    IAttribute fileObjectSizeAttribute = fileContentElements[0].GetAttribute();
                    IAttribute fileObjectIdAttribute = fileContentElements[1].GetAttribute();

                    if (fileObjectSizeAttribute != null && fileObjectIdAttribute != null)
                    {
                        // A failed parse leaves the value 0, which gives an empty body and a
                        // 12-byte file holding only the header and CRC.
                        ushort.TryParse(fileObjectSizeAttribute.AsString(), out fileSize);
                        ushort.TryParse(fileObjectIdAttribute.AsString(), out fileObjectId);

                        int startIndexOfData = GetStartingIndexOfData();
                        encodedData = GetEncodedData(fileContentElements, fileSize, startIndexOfData, confName);
                    }
                    confName.Split('/');
                    // Runs even when encodedData is still null; UpdateDataWithHeaderAndCRC then
                    // returns null as well.
                    encodedData = UpdateDataWithHeaderAndCRC(encodedData, fileSize, fileObjectId, numberOfItemsInFile);
                }
            }
            catch (Exception) { }
            return encodedData;
        }

        /// <summary>
        /// Example: 42 content elements give 40 items; a list of exactly one element would give
        /// 65535 after the ushort cast, but EncodeContent fails before using it.
        /// </summary>
        protected virtual ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            ushort numberOfItemsInTheFile = 0;

            if (fileContentElements != null && fileContentElements.Count > 0)
            {
                numberOfItemsInTheFile = (ushort)(fileContentElements.Count - 2); // minus 2 to remove file header informations to get len
            }

            return numberOfItemsInTheFile;
        }

        protected virtual int GetStartingIndexOfData()
        {
            return startingIndexOfData;
        }

        /// <summary>
        /// The buffer length is fixed at fileSize bytes. If the parameters need more room, the
        /// write past its end throws, and the catch returns the buffer filled so far. If they need
        /// less, the tail stays zero.
        /// </summary>
        protected virtual byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize,
            int startingIndex, string confName)
        {
            byte[] encodedData = new byte[fileSize];
            int indexOfEncodedData = 0;
            try
            {
                for (int i = startingIndex; i < fileContentElements.Count; i++)
                {
                    IAttribute attribute = fileContentElements[i].GetAttribute();

                    bool is32BitParam = false;
                    bool shouldEncodeParam = false;

                    IDataType dataType = attribute?.DataType;
                    // Attributes with no data type, or a type that matches neither group below,
                    // take no bytes in the body.
                    if (dataType != null)
                    {
                        if (dataType is UInt16Type || dataType is Int16Type || dataType is EnumType<ushort> ||
                            dataType is EnumType<short> || dataType is MixedType<ushort> || dataType is MixedType<short> ||
                            dataType is RegisterDataTypeTemplate<ushort> || dataType is RegisterDataTypeTemplate<short>)
                        {
                            shouldEncodeParam = true;
                        }
                        else if (dataType is UInt32Type || dataType is Int32Type || dataType is EnumType<uint> ||
                            dataType is EnumType<int> || dataType is MixedType<uint> || dataType is MixedType<int>
                            || dataType is RegisterDataTypeTemplate<uint> || dataType is RegisterDataTypeTemplate<int>)
                        {
                            is32BitParam = true;
                            shouldEncodeParam = true;
                        }

                        if (shouldEncodeParam)
                        {
                            // A null result from the lookup leaves the parameter's slot zero, so
                            // the parameters after it stay where the decoder reads them.
                            byte[] attributeValueBytes = GetAttributeValue(attribute, confName, is32BitParam);
                            // The bytes are written reversed from the order returned; a returned
                            // {0x34, 0x12} lands in the file as 0x12, 0x34.
                            if (attributeValueBytes != null)
                            {
                                if (is32BitParam)
                                {
                                    encodedData[indexOfEncodedData] = attributeValueBytes[3];
                                    encodedData[indexOfEncodedData + 1] = attributeValueBytes[2];
                                    encodedData[indexOfEncodedData + 2] = attributeValueBytes[1];
                                    encodedData[indexOfEncodedData + 3] = attributeValueBytes[0];
                                    indexOfEncodedData += 4;
                                }
                                else
                                {
                                    encodedData[indexOfEncodedData] = attributeValueBytes[1];
                                    encodedData[indexOfEncodedData + 1] = attributeValueBytes[0];
                                    indexOfEncodedData += 2;
                                }
                            }
                            else
                            {
                                indexOfEncodedData += is32BitParam ? 4 : 2;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return encodedData;
        }

        /// <summary>
        /// Reads the boolean at Downgradedcompath; it is false when the element is missing or not
        /// an attribute.
        /// </summary>
        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            bool returnValue = false;
            if (envPm.GetElement(Downgradedcompath) is IAttribute downgradedComAttribute)
            {
                returnValue = downgradedComAttribute.AsBoolean();
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the mode string at Downgradedmodepath; it is empty when the element is missing or
        /// not an attribute, and then no mode case matches in CanWriteData.
        /// </summary>
        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            string returnValue = string.Empty;
            if (envPm.GetElement(Downgradedmodepath) is IAttribute downgradedModeAttribute)
            {
                returnValue = downgradedModeAttribute.AsString();
            }

            return returnValue;
        }

        /// <summary>
        /// An empty confName selects the live value. Otherwise the name is split on '/', with
        /// segment 1 as the kind and segment 2 as the configuration, and the name picks a sibling
        /// value attribute on the parent parameter. A name with fewer than three segments throws
        /// inside the try and yields null.
        /// </summary>
        public byte[] GetAttributeValue(IAttribute attribute, string confName, bool is32BitParam)
        {
            byte[] returnValue = null;
            try
            {
                if (confName == "")
                {
                    returnValue = attribute.AsBytes();
                }
                else
                {
                    string[] subsegment = confName.Split('/');
                    string confNameVal = "";
                    if (subsegment[1] == "Custom")
                    {
                        // Example: "x/Custom/Conf2" selects "CusConf2Value".
                        confNameVal = "Cus" + subsegment[2] + "Value";
                    }
                    else if (subsegment[1] == "OEM" && subsegment[2] == "ConfCmn")
                    {
                        // The shared OEM configuration reads the same attribute as OEM Conf0.
                        confNameVal = "OemConf0Value";
                    }
                    else if (subsegment[1] == "OEM")
                    {
                        // Example: "x/OEM/Conf1" selects "OemConf1Value".
                        confNameVal = "Oem" + subsegment[2] + "Value";
                    }
                    // Custom Conf0 is the live configuration, so its bytes come from the attribute
                    // itself rather than from a stored copy.
                    if(subsegment[2] == "Conf0" && subsegment[1] == "Custom")
                    {
                        returnValue = attribute.AsBytes();
                    }
                    else
                    {
                        // The per-configuration values are kept as string attributes on the parent
                        // parameter, and ValueInBytes converts them back into the parameter's byte
                        // form.
                        if (((IElement)attribute).Parent is BaseDeviceParameter baseDevParam)
                        {
                            string confNameAttribute = baseDevParam.GetAttributeValue(confNameVal);
                            if (confNameAttribute != null)
                            {
                               returnValue = baseDevParam.ValueInBytes(confNameAttribute);                               
                            }
                            else if (baseDevParam.GetAttribute("Conf0Value") != null)
                            {
                                confNameAttribute = ((IAttribute)baseDevParam.GetAttribute("Conf0Value")).AsString();
                                if (confNameAttribute != null)
                                {
                                    returnValue = baseDevParam.ValueInBytes(confNameAttribute);                                   
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception) { }
            return returnValue;
        }

        /// <summary>
        /// Byte 1 and 2 contains the version
        /// Byte 3 and 4 contains the file object ID
        /// Byte 5 and 6 contains the file object size (including number of items in the file)
        /// Byte 7 and 8 contains the number of items in the file
        /// 
        /// This function returns byte array which has header and 
        /// the file data content with CRC details attached at the end of byte content.
        /// 
        /// </summary>
        /// <param name="fileData">This is byte content with only file data</param>
        /// <param name="fileSize">This is the file size details without header</param>
        /// <param name="fileObjectId">This is the unique file object ID</param>
        /// <param name="numberOfItemsInFile">Item details without the header content</param>
        /// <returns></returns>
        protected virtual byte[] UpdateDataWithHeaderAndCRC(byte[] fileData, ushort fileSize, ushort fileObjectId, ushort numberOfItemsInFile)
        {
            // Returns null for null data, so a failed encode stays null instead of becoming a
            // header-only file.
            byte[] modifiedData = null;
            if (fileData != null)
            {
                // Example: a 100-byte body gives 112 bytes, with the body at offsets 8 to 107 and
                // the CRC at 108 to 111.
                modifiedData = new byte[fileData.Length + FileHeaderLenght];
                // The stored size is the body size plus 2; 100 becomes 102, written as 0x00, 0x66.
                fileSize += 2;
                // BitConverter output follows host byte order. Taking index 1 before index 0
                // writes big-endian on a little-endian host.
                byte[] fileObjectIdBytes = BitConverter.GetBytes(fileObjectId);
                byte[] fileSizeBytes = BitConverter.GetBytes(fileSize);
                byte[] numberOfItemsBytes = BitConverter.GetBytes(numberOfItemsInFile);

                // 2, 1 Version
                modifiedData[0] = 0x00;
                modifiedData[1] = 0x01;

                // 4, 3 File Object ID
                modifiedData[2] = fileObjectIdBytes[1];
                modifiedData[3] = fileObjectIdBytes[0];

                // 6, 5 File Object size + 2
                modifiedData[4] = fileSizeBytes[1];
                modifiedData[5] = fileSizeBytes[0];

                // 8, 7 Number of items in the file
                modifiedData[6] = numberOfItemsBytes[1];
                modifiedData[7] = numberOfItemsBytes[0];

                //data file content
                fileData.CopyTo(modifiedData, FileDataIndex);

                //CRC bytes                   
                byte[] crcValue = CRC32.ComputeCRC(modifiedData);

                Array.Copy(crcValue, 0, modifiedData, modifiedData.Length - 4, 4);
            }
            return modifiedData;
        }

        /// <summary>
        /// Accepts data only when it is non-empty and the content has elements. An exact size match
        /// (body size + 12) requires the CRC to match. A size mismatch is judged only by the
        /// downgraded-communication settings, and no CRC is checked in that case.
        /// </summary>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            bool returnValue = false;
            try
            {
                IList<FileContentElement> fileContentElements = fileToWriteOn.GetContent();
                if (fileContentElements != null && fileData != null && fileData.Length != 0 && fileContentElements.Count > 0)
                {
                    IAttribute fileObjectSizeAttribute = fileContentElements[0].GetAttribute();
                    ushort fileSize = 0;
                    if (fileObjectSizeAttribute != null)
                    {
                        ushort.TryParse(fileObjectSizeAttribute.AsString(), out fileSize);
                    }
                    if (fileSize + FileHeaderLenght == fileData.Length)
                    {
                        //calculate crc 
                        byte[] receivedCrc = new byte[4];
                        // The received CRC is taken from the last four bytes and compared with
                        // CRC32.ComputeCRC over the full received array, CRC bytes included.
                        Array.Copy(fileData, fileData.Length - 4, receivedCrc, 0, 4);

                        byte[] calculatedCrc = CRC32.ComputeCRC(fileData);
                        if (calculatedCrc[0] == receivedCrc[0] && calculatedCrc[1] == receivedCrc[1] &&
                            calculatedCrc[2] == receivedCrc[2] && calculatedCrc[3] == receivedCrc[3])
                        {
                            returnValue = true;
                        }
                    }
                    else
                    {
                        // If this lookup returns null, DowngradedCom throws, the catch is reached
                        // and the data is rejected.
                        ParametersManagerBrick extradataPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + Extradatapm);
                        if (DowngradedCom(extradataPm))
                        {
                            switch (DowngradedMode(extradataPm))
                            {
                                case DriveSupMode:
                                    // Reached only when the length differs from the expected
                                    // length, so in practice this accepts longer data.
                                    if (fileData.Length >= (fileSize + FileHeaderLenght))
                                        returnValue = true;
                                    break;
                                case DriveLessMode:
                                    // Likewise, in practice this accepts only shorter data.
                                    if (fileData.Length <= (fileSize + FileHeaderLenght))
                                        returnValue = true;
                                    break;
                            }
                        }
                        else
                        {
                            // Without downgraded communication, any length mismatch is accepted.
                            returnValue = true;
                        }
                    }
                }
            }
            catch (Exception) { }
            return returnValue;
        }

        /// <summary>
        /// Failures are swallowed, so a rejected or malformed array leaves the attributes unchanged
        /// or only partly updated.
        /// </summary>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                if(fileToEncode != null && fileData != null && fileData.Length > 0)
                {
                    var dataWithoutHeader = GetActualData(fileData);
                    if(dataWithoutHeader != null && dataWithoutHeader.Length > 0)
                    {
                        IList<FileContentElement> fileContentElement = fileToEncode.GetContent();
                        if(fileContentElement != null)
                        {
                            // Decoding starts at element index 2, the value of this constant,
                            // which skips the two header elements in the same way EncodeContent
                            // does.
                            UpdateTheDataToParameterModel(fileContentElement, dataWithoutHeader, ATS48PlusFileEncoder.FileObjectIdIndex, confName, currentUsecase);
                        }
                    }
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Reads the body big-endian, moving by 2 or 4 bytes per attribute in element order. The
        /// loop stops at the first value that would not fit; for example, with 5 bytes and
        /// dataIndex 4, a 16-bit read needs up to byte 6 and so ends the loop.
        /// </summary>
        protected void UpdateTheDataToParameterModel(IList<FileContentElement> fileContentElements, byte[] data,
            int staringIndex, string confName, string currentUsecase)
        {
            try
            {
                int dataIndex = 0;
                for (int childIndex = staringIndex; childIndex < fileContentElements.Count; childIndex++)
                {
                    IAttribute attribute = fileContentElements[childIndex].GetAttribute();
                    // Unlike encoding, a null attribute here takes no slot and does not advance
                    // dataIndex.
                    if (attribute != null)
                    {
                        object returnValue = null;
                        int dataBytesLen = 0;
                        IDataType dataType = attribute.DataType;
                        if (dataType is UInt16Type || dataType is EnumType<ushort> ||
                            dataType is MixedType<ushort> || dataType is RegisterDataTypeTemplate<ushort>)
                        {
                            if (dataIndex + FileObjectIdIndex > data.Length)
                            {
                                break;
                            }
                            returnValue = FromByteTo16(data[dataIndex], data[dataIndex + 1]);
                            dataBytesLen = FileObjectIdIndex;
                        }
                        else if (dataType is Int16Type || dataType is EnumType<short> ||
                                   dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<short>)
                        {
                            if (dataIndex + FileObjectIdIndex > data.Length)
                            {
                                break;
                            }
                            returnValue = FromByteToInt16(data[dataIndex], data[dataIndex + 1]);
                            dataBytesLen = FileObjectIdIndex;
                        }
                        else if (dataType is UInt32Type || dataType is EnumType<uint>
                            || dataType is MixedType<uint> || dataType is RegisterDataTypeTemplate<uint>)
                        {
                            if (dataIndex + FileObjectSizeIndex > data.Length)
                            {
                                break;
                            }
                            returnValue = FromByteTo32(data[dataIndex], data[dataIndex + 1], data[dataIndex + 2], data[dataIndex + 3]);
                            dataBytesLen = FileObjectSizeIndex;
                        }
                        else if (dataType is Int32Type || dataType is EnumType<int>
                            || dataType is MixedType<int> || dataType is RegisterDataTypeTemplate<int>)
                        {
                            if (dataIndex + FileObjectSizeIndex > data.Length)
                            {
                                break;
                            }
                            returnValue = FromByteToInt32(data[dataIndex], data[dataIndex + 1], data[dataIndex + 2], data[dataIndex + 3]);
                            dataBytesLen = FileObjectSizeIndex;
                        }
                        // For a data type outside the four groups, dataBytesLen stays 0 and
                        // UpdateAttribute still receives a null value.
                        dataIndex += dataBytesLen;

                        UpdateAttribute(attribute, returnValue, confName, currentUsecase);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes the 8 header bytes and the trailing 4 CRC bytes; a 112-byte file yields 100 body
        /// bytes. Input shorter than 12 bytes throws on the array size, and an empty array is
        /// returned.
        /// </summary>
        protected virtual byte[] GetActualData(byte[] fileData)
        {
            byte[] dataWithoutHeader = new byte[0];
            try
            {
                if (fileData != null && fileData.Length > 0)
                {
                    dataWithoutHeader = new byte[fileData.Length - FileHeaderLenght];
                    Array.Copy(fileData, FileDataIndex, dataWithoutHeader, 0, fileData.Length - FileHeaderLenght);
                }
            }
            catch (Exception) { }
            return dataWithoutHeader;
        }

        /// <summary>
        /// Here the kind is at segment 0 and the configuration at segment 1. The live value is
        /// written only for PrdConfigPackCompat and for Custom Conf0/ConfCmn. The other OEM and
        /// Custom configurations are stored as strings in their per-configuration attributes.
        /// </summary>
        protected virtual void UpdateAttribute(ParametersManager.Valorizations.Attributes.IAttribute attribute, object attributeValue, string confName, string currentUsecase)
        {
            string correctConfName = "";
            // These lines run before the try. A null confName or parent throws to the caller's
            // catch, which ends the whole decoding loop.
            string[] subsegment = confName.Split('/');
            string parentPNAME = ((IElement)attribute).Parent.Id;
            try
            {
                // In comparison mode, values are passed on for comparison without first checking
                // equality, because UpdateValueToAttribute does its own comparison.
                if ("OnlineCompare".Equals(currentUsecase))
                {
                    if (subsegment[0] == "PrdConfigPackCompat")
                    {
                        // Parameters whose parent id is VGP or VFD are never written or compared
                        // here.
                        if (!parentPNAME.Equals("VGP") && !parentPNAME.Equals("VFD"))
                        {
                            UpdateValueToAttribute(attribute, attributeValue, currentUsecase);
                        }
                    }
                    else if (subsegment[0] == "Custom" && (subsegment[1] == "Conf0" || subsegment[1] == "ConfCmn"))
                    {
                        if (!parentPNAME.Equals("VGP") && !parentPNAME.Equals("VFD"))
                        {
                            UpdateValueToAttribute(attribute, attributeValue, currentUsecase);
                        }
                    }
                }
                else
                {
                    if (subsegment[0] == "PrdConfigPackCompat")
                    {
                        // An equal value is skipped, so no change is raised for parameters that
                        // already hold it.
                        if (!attribute.AsObject().Equals(attributeValue))
                        {
                            if (!parentPNAME.Equals("VGP") && !parentPNAME.Equals("VFD"))
                            {
                                UpdateValueToAttribute(attribute, attributeValue, currentUsecase);
                            }
                        }
                    }
                    else
                    {
                        if (subsegment[0] == "Custom" && (subsegment[1] == "Conf0" || subsegment[1] == "ConfCmn"))
                        {
                            if (!attribute.AsObject().Equals(attributeValue))
                            {
                                if (!parentPNAME.Equals("VGP") && !parentPNAME.Equals("VFD"))
                                {
                                    UpdateValueToAttribute(attribute, attributeValue, currentUsecase);
                                }
                            }
                        }
                        else if (subsegment[0] == "OEM" && (subsegment[1] == "ConfCmn" || subsegment[1] == "Conf0"))
                        {
                            correctConfName = "OemConf0Value";
                            // Both OEM Conf0 and OEM ConfCmn are stored in the same attribute,
                            // matching the mapping GetAttributeValue uses when encoding.
                            SetCorrectConfName(attribute, attributeValue, correctConfName);
                        }
                        else if (subsegment[1] == "Conf1" || subsegment[1] == "Conf2" || subsegment[1] == "Conf3")
                        {
                            if (subsegment[0] == "Custom")
                            {
                                correctConfName = "Cus" + subsegment[1] + "Value";
                            }
                            else if (subsegment[0] == "OEM")
                            {
                                correctConfName = "Oem" + subsegment[1] + "Value";
                            }
                            SetCorrectConfName(attribute, attributeValue, correctConfName);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Converts the decoded value to the parameter's string form and stores it under the named
        /// attribute; the parameter's live value is untouched.
        /// </summary>
        private static void SetCorrectConfName(IAttribute attribute, object attributeValue, string correctConfName)
        {
            if (((IElement)attribute).Parent is BaseDeviceParameter baseDevParam)
            {
                string convertedConfigValue = baseDevParam.BytesToString(attributeValue);

                baseDevParam.SetAttributeValue(correctConfName, convertedConfigValue);
            }
        }

        /// <summary>
        /// In OnlineCompare mode the live value is never changed. An equal value clears
        /// IsDifferentFromValue. A different, non-null value is converted by the
        /// ParametersManagerServices service into CompareValue, and IsDifferentFromValue is set. In
        /// any other use case the value is written directly.
        /// </summary>
        private void UpdateValueToAttribute(IAttribute attribute, object attributeValue, string currentUsecase)
        {

            if (attribute != null && "OnlineCompare".Equals(currentUsecase))
            {
                bool isAttributeNull = attribute.AsObject().Equals(attributeValue);

                IAttribute compareResultsAttribute = ((IElement)attribute).Parent.GetChild("ATB#CompareValue") as IAttribute;
                IAttribute isDifferentFromValue = ((IElement)attribute).Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                if (isAttributeNull && isDifferentFromValue != null)
                {
                    isDifferentFromValue.ChangeFrom(this, false);
                }
                else if (compareResultsAttribute != null && isDifferentFromValue != null && attributeValue != null)
                {
                    object[] results = kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", new object[] { PMServicesType.ConvertDataFromDslToDict, attribute, attributeValue.ToString() });

                    if (results != null)
                    {
                        string convertedvalue = results[0] as string;
                        compareResultsAttribute.ChangeFrom(this, convertedvalue);
                        isDifferentFromValue.ChangeFrom(this, true);
                    }
                }
            }
            else
            {
                attribute?.ChangeFrom(this, attributeValue);
            }

        }

        private ushort FromByteTo16(byte byte0, byte byte1)
        {
            // Big-endian: bytes 0x12, 0x34 give 0x1234, which is 4660.
            ushort returnValue = (ushort)(((ushort)((ushort)byte0 * 256)) + byte1);
            return returnValue;
        }

        private short FromByteToInt16(byte byte0, byte byte1)
        {
            // Bytes 0xFF, 0xFE give 65534 before the cast, which the cast to short turns into -2.
            short returnValue = (short)((uint)byte1 + ((int)byte0 << 8));
            return returnValue;
        }

        /// <summary>
        /// Reverses the bytes on little-endian hosts so the result is big-endian whatever the host
        /// order; 0x00, 0x00, 0x01, 0x00 gives 256.
        /// </summary>
        internal static uint FromByteTo32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            uint returnValue;
            if (BitConverter.IsLittleEndian)
            {
                returnValue = BitConverter.ToUInt32(new byte[] { byte3, byte2, byte1, byte0 }, 0);
            }
            else
            {
                returnValue = BitConverter.ToUInt32(new byte[] { byte0, byte1, byte2, byte3 }, 0);
            }
            return returnValue;
        }

        public static int FromByteToInt32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            // With byte0 of 0x80 or more the sum passes int.MaxValue. In an unchecked context it
            // wraps, so 0xFF, 0xFF, 0xFF, 0xFE gives -2.
            return ((byte0) * 0x1000000) + ((byte1) * 0x10000) + ((byte2) * 0x100) + byte3;
        }
    }
}
