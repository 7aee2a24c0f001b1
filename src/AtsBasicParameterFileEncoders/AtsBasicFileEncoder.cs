/*
 * Encodes a parameter file's elements into a binary image, and decodes such an image back into the
 * parameter model. To encode, it walks the elements after the first two and packs each 16- or
 * 32-bit value high byte first into a buffer sized from element 0. It then wraps that buffer in an
 * 8-byte header and a trailing 4-byte CRC32. Before decoding, CanWriteData accepts an image whose
 * length matches the expected size and whose checksum agrees; for any other length it decides from
 * the downgraded-communication settings of an environment parameter model. WriteInFile then strips
 * the header and CRC and walks the elements in the same order. For each element it decodes a value
 * and either writes it into the model, stores it under a per-configuration attribute, or only
 * flags differences during an online compare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors.DataTypes;
using System.Collections;
using System.IO;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Services;
using System.Resources;

namespace AtsBasicParameterFileEncoders
{
    /// <summary>
    /// The image is laid out as follows: bytes 0-1 hold a fixed 0x0001, bytes 2-3 the object id,
    /// bytes 4-5 the size and bytes 6-7 the item count, each high byte first. The packed values
    /// follow, then four CRC bytes.
    /// </summary>
    public class AtsBasicFileEncoder : FileEncoder
    {
        /// <summary>
        /// Eight leading header bytes plus the four trailing CRC bytes; every size check and the
        /// data extraction adds or subtracts this.
        /// </summary>
        private const ushort FileHeaderLength = 12;

        /// <summary>
        /// Byte offsets of the two-byte header fields; the values begin at FileDataIndex, right
        /// after the last field.
        /// </summary>
        private const ushort FileObjectNumberIndex = 0;

        private const ushort FileObjectIdIndex = 2;

        private const ushort FileObjectSizeIndex = 4;

        private const ushort FileItemNumberIndex = 6;

        private const ushort FileDataIndex = 8;    

        /// <summary>
        /// Elements 0 and 1 carry file-level values, so packing and decoding begin at element 2.
        /// Decoding reads this field directly, so overriding GetStartingIndexOfData moves only
        /// where encoding begins.
        /// </summary>
        private int startingIndexOfData = 2;   

        /// <summary>
        /// Appended to kernel.DomainId to look up the environment parameter model that holds the
        /// downgraded-communication settings.
        /// </summary>
        private const string Extradatapm = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Paths inside that model: one to the flag that turns downgraded communication on, one to
        /// the mode string compared against DRIVE_SUP and DRIVE_LESS.
        /// </summary>
        private const string Downgradedcompath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string Downgradedmodepath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string DriveLessMode = "DRIVE_LESS";
        private const string DriveSupMode = "DRIVE_SUP";
        /// <summary>
        /// Returns null when the content is null or empty, when element 0 or 1 has no attribute, or
        /// when any step throws, since the catch swallows the error. A list with a single element
        /// throws on index 1 and also yields null.
        /// </summary>
        public override byte[] EncodeContent(IFileContent fileToEncode, string confName)
        {            
            byte[] fileData = null;

            try
            {
                IList<FileContentElement> fileContentElements = fileToEncode == null ? null: fileToEncode.GetContent();

                if (fileContentElements != null && fileContentElements.Count > 0)
                {  
                    
                    ushort fileSize = 0;
                    ushort fileObjectId = 0;

                    // Counts every element after the first two, including ones that GetEncodedData
                    // later skips because of their type.
                    ushort numberOfItemsInFile = GetNumberOfItemsInTheFile(fileContentElements);

                    IAttribute fileObjectAttribute = fileContentElements[0].GetAttribute();
                    IAttribute fileSizeAttribute = fileContentElements[1].GetAttribute();

                    if (fileObjectAttribute != null && fileSizeAttribute != null)
                    {
                        // Element 0's text is parsed into fileSize and element 1's into
                        // fileObjectId; text that fails to parse leaves 0. CanWriteData also reads
                        // element 0 as the size, so both agree on the expected image length.
                        ushort.TryParse(fileObjectAttribute.AsString(), out fileSize);
                        ushort.TryParse(fileSizeAttribute.AsString(), out fileObjectId);

                        int startingIndex = GetStartingIndexOfData();

                        fileData = GetEncodedData(fileContentElements, fileSize, startingIndex, confName);
                    }
                    
                    // Runs even when the attributes were missing; a null fileData then stays null.
                    fileData = UpdateDataWithHeaderAndCRC(fileData, fileSize, fileObjectId, numberOfItemsInFile);
                }
            }
            catch (Exception e)
            {
               
            }

            return fileData;
        }

        /// <summary>Check if the file can be written to.</summary>
        /// <param name="fileToWriteOn">File content to be written on.</param>
        /// <param name="fileData">File data to be written.</param>
        /// <returns>True if the file can be written, false otherwise.</returns>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            bool canWrite = false;

            try
            {
                IList<FileContentElement> fileContentElements = fileToWriteOn == null ? null: fileToWriteOn.GetContent();

                if (fileContentElements != null && fileData != null && fileData.Length != 0 && fileContentElements.Count > 0)
                {
                    IAttribute fileObjectAttribute = fileContentElements[0].GetAttribute();

                    ushort fileSize = 0;

                    if (fileObjectAttribute != null)
                    {
                        ushort.TryParse(fileObjectAttribute.AsString(), out fileSize);
                    }

                    // Equal length means a full image, so its integrity is checked by comparing
                    // the CRC32 computed over the whole buffer with the buffer's last four bytes.
                    if (fileSize + FileHeaderLength == fileData.Length) // full download
                    {
                        int sizeOfCRC = 4;
                        byte[] checkSum = new byte[sizeOfCRC];
                        Array.Copy(fileData, fileData.Length - sizeOfCRC, checkSum, 0, sizeOfCRC);
                        byte[] crc = CRC32.ComputeCRC(fileData);

                        if (crc[0] == checkSum[0] && 
                            crc[1] == checkSum[1] && 
                            crc[2] == checkSum[2] && 
                            crc[3] == checkSum[3])
                        {
                            canWrite = true;
                        }
                    }
                    else // incremental compatible file
                    {
                        //Let's check the env parameter                       

                        ParametersManagerBrick envPm = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + Extradatapm);

                        // kernel comes from the base encoder; when it or the environment model is
                        // missing, DowngradedCom returns false and the image is accepted without a
                        // check.
                        if (DowngradedCom(envPm) == true)
                        {
                            // Only the two known modes can accept; an empty or other mode string
                            // falls to default and rejects. Because equal length was handled
                            // above, DRIVE_SUP in effect accepts only longer images and DRIVE_LESS
                            // only shorter ones. With 112 expected, a 120-byte image passes
                            // DRIVE_SUP and a 104-byte one passes DRIVE_LESS.
                            var downgradeMode = DowngradedMode(envPm);
                            switch (downgradeMode)
                            {
                                case DriveSupMode:
                                    //Accept if current file is lighter. Supmode less params
                                    if (fileData.Length >= fileSize + FileHeaderLength)
                                    {
                                        canWrite = true;
                                    }

                                    break;

                                case DriveLessMode:
                                    //Accept if current file is heavier. Drivemode
                                    if (fileData.Length <= fileSize + FileHeaderLength)
                                    {
                                        canWrite = true;
                                    }

                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            canWrite = true;//New parameter, no need to check                            
                        }
                    }                    
                }
            }
            catch(Exception e)
            {

            }

            return canWrite;
        }

        /// <summary>Write data to the file.</summary>
        /// <param name="fileToEncode">File content to be written within.</param>
        /// <param name="fileData">Data to be written.</param>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {            
            try
            {
                if (fileToEncode != null && fileData != null && fileData.Length != 0)
                {
                    var actualData = GetActualData(fileData);

                    if (actualData != null && actualData.Length != 0)
                    {
                        IList<FileContentElement> fileContentElements = fileToEncode.GetContent();
                        if (fileContentElements != null)
                        {
                            UpdateTheDataToParameterModel(fileContentElements, actualData, startingIndexOfData, confName, currentUsecase);
                        }
                    }                   
                }
            }
            catch(Exception e)
            {
               
            }
        }

        /// <summary>
        /// Picks the bytes to pack for one attribute according to confName, which is split on '/'
        /// and read at segments 1 and 2. Otherwise the value is looked up on the parent parameter
        /// under a per-configuration name. For example, "x/Custom/Conf2" gives CusConf2Value,
        /// "x/OEM/ConfCmn" gives OemConf0Value and "x/OEM/Conf1" gives OemConf1Value. Fewer than
        /// three segments, or a parent that is not a BaseDeviceParameter, returns null.
        /// </summary>
        public byte[] GetAttributeValue(IAttribute attribute, string confName, bool is32BitParam)
        {
            byte[] attributeValueInByte = null;

            try
            {
                // Only the empty string takes the attribute's own bytes; a null confName skips the
                // split and ends with null.
                if (confName == "")
                {                    
                    attributeValueInByte = attribute.AsBytes();
                }
                else
                {
                    string[] nameArray = confName == null ? null : confName.Split('/');
                    string correctName = "";

                    if (nameArray != null)
                    {
                        //Get correct ConfDxValue.
                        if (nameArray[1] == "Custom")
                        {
                            correctName = "Cus" + nameArray[2] + "Value";
                        }
                        else if (nameArray[1] == "OEM" && nameArray[2] == "ConfCmn")
                        {
                            correctName = "OemConf0Value";
                        }
                        else if (nameArray[1] == "OEM")
                        {
                            correctName = "Oem" + nameArray[2] + "Value";
                        }

                        // Custom Conf0 is the incremental case and packs the attribute's current
                        // value rather than a stored configuration value.
                        if (nameArray[2] == "Conf0" && nameArray[1] == "Custom")
                        {
                            // Incremental
                            attributeValueInByte = attribute.AsBytes();
                        }
                        else
                        {
                            //Current Conf or Conf0.
                            BaseDeviceParameter baseParameter = ((IElement)attribute).Parent as BaseDeviceParameter;

                            if (baseParameter != null)
                            {
                                string confValue = baseParameter.GetAttributeValue(correctName);


                                //If null take conf0
                                if (confValue != null)
                                {
                                    attributeValueInByte = baseParameter.ValueInBytes(confValue);                                    
                                }
                                else
                                {
                                    if (baseParameter.GetAttribute("Conf0Value") != null)
                                    {
                                        confValue = ((IAttribute)baseParameter.GetAttribute("Conf0Value")).AsString();
                                        if (confValue != null)
                                        {
                                            attributeValueInByte = baseParameter.ValueInBytes(confValue);                                            
                                        }
                                    }
                                }                               
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {               
            }

            return attributeValueInByte;
        }

        /// <summary>
        /// Fills a buffer of exactly fileSize bytes. Elements whose type is neither 16- nor 32-bit
        /// consume no bytes, and one whose value comes back null leaves its slot zero. The decoder
        /// skips the same types, so positions stay aligned.
        /// </summary>
        protected virtual byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int startingIndex, string confName)
        {            
            // Sized from element 0's value alone, so the buffer length does not depend on how many
            // elements actually pack.
            byte[] fileData = new byte[fileSize];
            int fileDataIndex = 0;

            try
            {       
                             
                // The cursor moves by the type's width whatever each lookup returns, so with a
                // UInt16 element followed by an Int32 element the values occupy bytes 0-1 and 2-5.
                for (int i = startingIndex; i < fileContentElements.Count; i++)
                {                 
                    IAttribute elementAttribute = fileContentElements[i].GetAttribute();

                    bool is32Bit = false;
                    bool canBeEncoded = false;
                                      

                    IDataType dataType = elementAttribute == null ? null : elementAttribute.DataType;

                    if (dataType != null)
                    {
                        // Signed and unsigned 16-bit plain, enum, mixed and register types share
                        // the two-byte width; the decoder tells signed from unsigned by type
                        // alone.
                        if (dataType is UInt16Type || dataType is Int16Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<UInt16> || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<Int16> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<UInt16> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<Int16> || dataType is RegisterDataTypeTemplate<UInt16> || dataType is RegisterDataTypeTemplate<Int16>)
                        {
                            canBeEncoded = true;
                        }
                        else if (dataType is UInt32Type || dataType is Int32Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<UInt32> || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<Int32> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<UInt32> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<Int32> || dataType is RegisterDataTypeTemplate<UInt32> || dataType is RegisterDataTypeTemplate<Int32>)
                        {
                            is32Bit = true;
                            canBeEncoded = true;
                        }

                        if (canBeEncoded)
                        {
                            byte[] attributeValueInBytes = GetAttributeValue(elementAttribute, confName, is32Bit);

                            if (attributeValueInBytes != null)
                            {
                                // The returned bytes are written in reverse, highest index first,
                                // since the decoder reads each value high byte first.
                                if (is32Bit)
                                {
                                    fileData[fileDataIndex] = attributeValueInBytes[3];
                                    fileData[fileDataIndex + 1] = attributeValueInBytes[2];
                                    fileData[fileDataIndex + 2] = attributeValueInBytes[1];
                                    fileData[fileDataIndex + 3] = attributeValueInBytes[0];

                                    fileDataIndex = fileDataIndex + 4;

                                }
                                else
                                {
                                    fileData[fileDataIndex] = attributeValueInBytes[1];
                                    fileData[fileDataIndex + 1] = attributeValueInBytes[0];

                                    fileDataIndex = fileDataIndex + 2;
                                }
                            }
                            else
                            {
                                fileDataIndex = fileDataIndex + (is32Bit ? 4 : 2);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            
            // If the values overrun fileSize, the write throws, the catch ends the loop, and the
            // buffer filled so far is still returned.
            return fileData;
        }

        /// <summary>
        /// Wraps the packed values. fileSize 6 gives a 6-byte data buffer and an 18-byte result,
        /// with size field 8 (bytes 0x00 0x08), values at 8-13 and CRC at 14-17. Returns null for
        /// null data, or when fileSize+2 overflows a ushort, which Convert.ToUInt16 throws on and
        /// the catch swallows.
        /// </summary>
        protected virtual byte[] UpdateDataWithHeaderAndCRC(byte[] fileData, ushort fileSize, ushort fileObjectId, ushort numberOfItemsInFile)
        {
            byte[] result = null;

            try
            {
                if (fileData != null)
                {
                    result = new byte[fileData.Length + FileHeaderLength];
                    fileSize = Convert.ToUInt16(fileSize + 2);

                    // BitConverter gives host byte order; taking index 1 before index 0 writes the
                    // high byte first on a little-endian host.
                    var newfileObjectId = BitConverter.GetBytes(fileObjectId);
                    var newfileSize = BitConverter.GetBytes(fileSize);
                    var newnumberOfItemsInFile = BitConverter.GetBytes(numberOfItemsInFile);

                    int secondByteOffset = 1;

                    // The first two bytes are the constant 0x00 0x01 regardless of input.
                    result[FileObjectNumberIndex] = 0x00;
                    result[FileObjectNumberIndex + secondByteOffset] = 0x01;

                    result[FileObjectIdIndex] = newfileObjectId[1];
                    result[FileObjectIdIndex + secondByteOffset] = newfileObjectId[0];

                    result[FileObjectSizeIndex] = newfileSize[1];
                    result[FileObjectSizeIndex + secondByteOffset] = newfileSize[0];

                    result[FileItemNumberIndex] = newnumberOfItemsInFile[1];
                    result[FileItemNumberIndex + secondByteOffset] = newnumberOfItemsInFile[0];

                    fileData.CopyTo(result, FileDataIndex);

                    int crcSize = 4;

                    // The CRC is computed over the whole result while its last four bytes are
                    // still zero, then stored in those bytes.
                    Array.Copy(CRC32.ComputeCRC(result), 0, result, result.Length - crcSize, crcSize);
                }
            }
            catch (Exception e)
            {              
            }

            return result;
        }

        /// <summary>
        /// Returns the bytes between the 8-byte header and the 4-byte CRC, so an 18-byte image
        /// gives the 6 bytes at offsets 8-13. Null or empty input gives an empty array. An image
        /// shorter than 12 bytes makes the allocation throw, so the empty array is returned then
        /// too.
        /// </summary>
        protected virtual byte[] GetActualData(byte[] fileData)
        {
            byte[] data = new byte[0];
            try
            {
                if (fileData != null && fileData.Length != 0)
                {
                    data = new byte[fileData.Length - FileHeaderLength];
                    Array.Copy(fileData, FileDataIndex, data, 0, fileData.Length - FileHeaderLength);
                }
            }

            catch (Exception e)
            {
            }

            return data;
        }

        /// <summary>
        /// Subtracts the two file-level elements; a null or empty list gives 0. The count can
        /// differ from the number of packed values when some elements have other types.
        /// </summary>
        protected virtual ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
           
            ushort numberOfItems = 0;
            int fileObjectNumber = 2;

            if (fileContentElements != null && fileContentElements.Count > 0)
            {
                //Excluding first 2 attributes such as file number and file size.
                numberOfItems = Convert.ToUInt16(fileContentElements.Count - fileObjectNumber);
            }
           
            return numberOfItems;
        }

        protected virtual int GetStartingIndexOfData()
        {
            //Starting from 2. Not taking into account first 2 attributes : [0] = file object number and [1] = file size.
            return startingIndexOfData; 
        }

        /// <summary>
        /// Routes a decoded value by use case: the exact string OnlineCompare only marks
        /// differences, and anything else writes values. The parameter id is read before the try,
        /// so a null attribute or parent throws to the caller, and the catch in
        /// UpdateTheDataToParameterModel then stops the rest of the loop.
        /// </summary>
        protected virtual void UpdateAttribute(IAttribute attribute, object attributeValue, string confName, string currentUsecase)
        {
            string correctConfName = "";
            string[] nameArray = confName == null ? null:confName.Split('/');
            string parameterId = ((IElement)attribute).Parent.Id;

            try
            {
                if ("OnlineCompare".Equals(currentUsecase))
                {
                    OnlineCompare(nameArray, parameterId, attribute, attributeValue, currentUsecase);                                      
                    
                }
                else //Offline case
                {
                    OfflineCompare(nameArray, parameterId, attribute, attributeValue, currentUsecase, correctConfName);                    
                }
            }
            catch(Exception e)
            {
                
            }            
        }

        /// <summary>
        /// Walks the elements with one byte cursor: GetDataIndex may reposition it, and the private
        /// decoder reads at it and advances it by the value's width. An element whose type has no
        /// decoding, or whose bytes run past the data, gets null and leaves the cursor unchanged,
        /// yet is still passed to UpdateAttribute. Any exception ends the walk, with earlier
        /// elements already updated.
        /// </summary>
        protected void UpdateTheDataToParameterModel(IList<FileContentElement> fileContentElements, byte[] data, int staringIndex, string confName, string currentUsecase)
        {
            try
            {
                int dataByteIndex = 0;
                for (int i = staringIndex; i < fileContentElements.Count; i++)
                {
                    IAttribute attribute = fileContentElements[i].GetAttribute();
                    dataByteIndex = GetDataIndex(attribute, dataByteIndex);
                    object attributeValue = GetAttributeValue(attribute, data, ref dataByteIndex);

                    UpdateAttribute(attribute, attributeValue, confName, currentUsecase);                    
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Where the value of the attribute starts in the file's data: by default right after the
        /// previous one; a file whose values stand at fixed positions tells its own.
        /// </summary>
        protected virtual int GetDataIndex(IAttribute attribute, int byteIndex)
        {
            return byteIndex;
        }

        /// <summary>
        /// Reads one value high byte first at byteIndex and advances the index by 2 or 4. If the
        /// attribute is null, too few bytes remain, or the type is not one of the sixteen listed,
        /// it returns null and leaves the index alone.
        /// </summary>
        private object GetAttributeValue(IAttribute attribute, byte[] data, ref int byteIndex)
        {
            object attributeValue = null;

            if (attribute != null)
            {
                //One byte offset
                int index1 = 1;
                //Two bytes
                int index2 = 2;
                //Three bytes offset
                int index3 = 3;
                //Four bytes
                int index4 = 4;

                IDataType dataType = attribute.DataType;                

                //16 bit parameter.
                if (dataType is UInt16Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<UInt16> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<UInt16> || dataType is RegisterDataTypeTemplate<UInt16>)
                {
                    if (byteIndex + index2 <= data.Length)
                    {
                        attributeValue = FromByteTo16(data[byteIndex], data[byteIndex + index1]);
                        byteIndex = byteIndex + index2;
                    }
                }
                else if (dataType is Int16Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<Int16> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<Int16> || dataType is RegisterDataTypeTemplate<Int16>)
                {
                    if (byteIndex + index2 <= data.Length)
                    {
                        attributeValue = FromByteToInt16(data[byteIndex], data[byteIndex + index1]);
                        byteIndex = byteIndex + index2;
                    }
                }
                // 32bit parameter.
                else if (dataType is UInt32Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<UInt32> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<UInt32> || dataType is RegisterDataTypeTemplate<UInt32>)
                {
                    if (byteIndex + index4 <= data.Length)
                    {
                        attributeValue = FromByteTo32(data[byteIndex], data[byteIndex + index1], data[byteIndex + index2], data[byteIndex + index3]);
                        byteIndex = byteIndex + index4;
                    }
                }                
                else if (dataType is Int32Type || dataType is ParametersManager.Descriptors.DataTypes.Enums.EnumType<Int32> || dataType is ParametersManager.Descriptors.DataTypes.Mixed.MixedType<Int32> || dataType is RegisterDataTypeTemplate<Int32>)
                {
                    if (byteIndex + index4 <= data.Length)
                    {
                        attributeValue = FromByteToInt32(data[byteIndex], data[byteIndex + index1], data[byteIndex + index2], data[byteIndex + index3]);
                        byteIndex = byteIndex + index4;

                    }
                }
            }

            return attributeValue;
        }

        /// <summary>
        /// Reads segments 0 and 1 of the configuration path. Only PrdConfigPackCompat, or Custom
        /// with Conf0 or ConfCmn, reaches the difference marking, and parameters with id VGP or VFD
        /// are never compared. A Custom path with no second segment throws, and UpdateAttribute
        /// swallows the error.
        /// </summary>
        private void OnlineCompare(string[] nameArray, string parameterId, IAttribute attribute, object attributeValue, string currentUseCase)
        {
            if (nameArray != null)
            {
                //Only for Conf0.
                if (nameArray[0] == "PrdConfigPackCompat")
                {
                    if (!parameterId.Equals("VGP") && !parameterId.Equals("VFD"))
                    {
                        UpdateValueToAttribute(attribute, attributeValue, currentUseCase);
                    }
                }
                //Conf0 or ConfCmn of Custom conf.
                else if (nameArray[0] == "Custom")
                {
                    if (nameArray[1] == "Conf0" || nameArray[1] == "ConfCmn")
                    {
                        if (!parameterId.Equals("VGP") && !parameterId.Equals("VFD"))
                        {
                            UpdateValueToAttribute(attribute, attributeValue, currentUseCase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The paths that OnlineCompare accepts write the value into the attribute itself, but only
        /// when it differs from the current value, and never for VGP or VFD. For other paths the
        /// value is stored on the parent parameter instead, leaving the attribute unchanged. OEM
        /// with ConfCmn or Conf0 stores into OemConf0Value, and Conf1 to Conf3 under Custom or OEM
        /// store into names such as CusConf3Value or OemConf1Value.
        /// </summary>
        private void OfflineCompare(string[] nameArray, string parameterId, IAttribute attribute, object attributeValue, string currentUseCase, string correctConfName)
        {
            if (nameArray != null)
            {
                //Conf0 alone or <CFG><CFG><PRM>/<CFG><CFG>

                //Open
                //PRD config yes. Update all values
                if (nameArray[0] == "PrdConfigPackCompat")
                {
                    if (!attribute.AsObject().Equals(attributeValue) && !parameterId.Equals("VGP") && !parameterId.Equals("VFD"))
                    {
                        UpdateValueToAttribute(attribute, attributeValue, currentUseCase);                        
                    }                   
                }
                //<CFGSP><CFG><PRM>/Custom/<CFG>
                else if (nameArray[0] == "Custom" && (nameArray[1] == "Conf0" || nameArray[1] == "ConfCmn"))
                {
                    if (!attribute.AsObject().Equals(attributeValue) && !parameterId.Equals("VGP") && !parameterId.Equals("VFD"))
                    {
                        UpdateValueToAttribute(attribute, attributeValue, currentUseCase);                            
                    }
                }
                //Parameter for both ConfCmn and Conf0.
                else if (nameArray[0] == "OEM" && (nameArray[1] == "ConfCmn" || nameArray[1] == "Conf0"))
                {
                    correctConfName = "OemConf0Value";
                    SetCorrectConfName(attribute, attributeValue, correctConfName);
                }
                else if (nameArray[1] == "Conf1" || nameArray[1] == "Conf2" || nameArray[1] == "Conf3")
                {
                    if (nameArray[0] == "Custom")
                    {
                        correctConfName = "Cus" + nameArray[1] + "Value";
                    }
                    else if (nameArray[0] == "OEM")
                    {
                        correctConfName = "Oem" + nameArray[1] + "Value";
                    }

                    SetCorrectConfName(attribute, attributeValue, correctConfName);
                }                
            }
        }

        /// <summary>
        /// False when the model is null or has no attribute at that path; otherwise the attribute's
        /// boolean value.
        /// </summary>
        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            bool dowgradedCom = false;

            IAttribute pmAttribute = envPm?.GetElement(Downgradedcompath) as IAttribute;

            if (pmAttribute != null)
            {
                dowgradedCom = pmAttribute.AsBoolean();
            }

            return dowgradedCom;
        }

        /// <summary>
        /// Empty string when the model or attribute is missing, which CanWriteData treats as an
        /// unknown mode and rejects.
        /// </summary>
        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            string downgradedMode = string.Empty;            

            IAttribute pmAttribute = envPm?.GetElement(Downgradedmodepath) as IAttribute;

            if (pmAttribute != null)
            {
                downgradedMode = pmAttribute.AsString();
            }

            return downgradedMode;
        }

        /// <summary>
        /// Stores the decoded value as text on the parent parameter under the named configuration
        /// attribute, using the parent's own conversion. Nothing is stored when the parent is not a
        /// BaseDeviceParameter.
        /// </summary>
        private static void SetCorrectConfName(IAttribute attribute, object attributeValue, string correctConfName)
        {
            BaseDeviceParameter baseParameter = ((IElement)attribute).Parent as BaseDeviceParameter;

            if (baseParameter != null)
            {
                string attributeValueConvertedToString = baseParameter.BytesToString(attributeValue);

                baseParameter.SetAttributeValue(correctConfName, attributeValueConvertedToString, true);
            }
        }

        /// <summary>
        /// In an online compare the attribute keeps its value. An equal value clears the
        /// IsDifferentFromValue sibling. A different non-null value is turned into display text by
        /// the ParametersManagerServices internal service and written to the CompareValue sibling,
        /// and the flag is set. Without those siblings, or when the service returns null, nothing
        /// changes. Any other use case writes the value straight into the attribute.
        /// </summary>
        private void UpdateValueToAttribute(IAttribute attribute, object attributeValue, string currentUsecase)
        {
            if (attribute != null)
            {
                if ("OnlineCompare".Equals(currentUsecase))
                {
                    var attributeEqual = attribute.AsObject().Equals(attributeValue);

                    IAttribute valueAttribute = ((IElement)attribute).Parent.GetChild("ATB#CompareValue") as IAttribute;
                    IAttribute differenceDisplayAttribute = ((IElement)attribute).Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

                    if (attributeEqual && differenceDisplayAttribute != null)
                    {
                        differenceDisplayAttribute.ChangeFrom(this, false, true);
                    }
                    else if (valueAttribute != null && differenceDisplayAttribute != null && attributeValue != null)
                    {
                        object[] constantValue = kernel?.ServicesManager?.ExecuteInternalService("ParametersManagerServices", new object[] { PMServicesType.AttributeValueToStringConversion, attribute, attributeValue.ToString() });

                        if (constantValue != null)
                        {
                            // The first element of the service result is taken as the text; if it
                            // is not a string, null is written to CompareValue.
                            string valueInText = constantValue[0] as String;

                            valueAttribute.ChangeFrom(this, valueInText, true);
                            differenceDisplayAttribute.ChangeFrom(this, true, true);
                        }
                    }
                }
                else
                {
                    attribute.ChangeFrom(this, attributeValue, true);
                }
                
            }            
        }

        /// <summary>
        /// Big-endian: byte0 is the high byte, so 0x01, 0x02 gives 258.
        /// </summary>
        private ushort FromByteTo16(byte byte0, byte byte1)
        {
            return (ushort)(byte0 * 256 + byte1);
        }

        /// <summary>
        /// Shifts byte0 into the high byte and casts, so 0xFF, 0xFE gives -2.
        /// </summary>
        private short FromByteToInt16(byte byte0, byte byte1)
        {
            return (short)(byte1 + (byte0 << 8));
        }

        /// <summary>
        /// Weights byte0 as the most significant byte, so 0x00, 0x01, 0x00, 0x00 gives 65536.
        /// </summary>
        private int FromByteToInt32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            return ((byte0 * 16777216) + (byte1 * 65536) + (byte2 * 256) + byte3);               
        }

        /// <summary>
        /// Produces the same big-endian reading on any host by passing BitConverter the bytes in
        /// host order, reversed on little-endian machines. For example, 0x00, 0x00, 0x01, 0x02
        /// gives 258.
        /// </summary>
        private UInt32 FromByteTo32(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            UInt32 converted;

            if (BitConverter.IsLittleEndian)
            {
                converted = BitConverter.ToUInt32(new byte[] { byte3, byte2, byte1, byte0 }, 0);
            }
            else
            {
                converted = BitConverter.ToUInt32(new byte[] { byte0, byte1, byte2, byte3 }, 0);
            }

            return converted;
        }
    }
}
