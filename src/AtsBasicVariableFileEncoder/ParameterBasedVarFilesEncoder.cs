namespace AtsBasicVariableFileEncoder
{
    using System;
    using System.Collections.Generic;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Files;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Descriptors.DataTypes.Mixed;

    /// <summary>
    /// 
    /// Base class for parameters based variable files encoders
    /// 
    /// TBytePositionEnum and TByteSizeEnum are two enums that contains 
    /// the positions and sizes in the variable file for the variable parameters
    /// 
    /// This classes manage general variable files, when a variable file contains parameters
    /// 
    /// </summary>
    /// <typeparam name="TBytePositionEnum"></typeparam>
    /// <typeparam name="TByteSizeEnum"></typeparam>
    public abstract class ParameterBasedVarFilesEncoder<TBytePositionEnum, TByteSizeEnum> : AtsBasicParameterFileEncoders.AtsBasicFileEncoder
    {
        #region " Fields "

        // Simple file size
        private ushort _fileSize;

        // Starting index of data in variable files
        // The first three elements are the size, the checksum and the string representation
        private readonly int _startingIndexOfData = 3;

        #endregion


        #region " Public Properties "


        public ushort FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        #endregion


        #region " Protected Methods "


        protected override int GetStartingIndexOfData()
        {
            return _startingIndexOfData;
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int startingIndex, string confName)
        {
            // An empty or short content list, or any failure before the image is loaded, yields a
            // zeroed buffer of fileSize bytes.
            var encodedData = new byte[fileSize];

            try
            {
                // Note: first element is data length, second element is the checksum and third element is a string representation of the file data
                if (fileContentElements != null && fileContentElements.Count >= _startingIndexOfData)
                {
                    // The third element contains the string representation of the file data
                    // This should be used like the default data for not initialized parameters

                    Byte[] initialData = GetBytes(fileContentElements[2].GetAttribute().AsString());
                    
                    // Initialize data array with the initial data
                    if (fileSize != initialData?.Length) initialData = new byte[fileSize];

                    // The stored file image is the base, so any byte not owned by a listed
                    // parameter keeps its last read value. If its length differs from fileSize the
                    // base is all zeros instead.
                    encodedData = initialData;

                    // Start at index 3, ignoring 0, 1 and 2 with the size, the checksum and the string representation
                    for (var i = startingIndex; i < fileContentElements.Count; i++)
                    {
                        var fileContentElement = fileContentElements[i];
                        var attribute = fileContentElement.GetAttribute();

                        // Elements without a parent are the size, checksum and image entries, not
                        // parameters, and are skipped.
                        if (attribute?.Parent != null) // Only parameters
                        {
                            // The Id of the element is the enum constant name

                            var constName = attribute.Parent.Id;
                            // The parameter Id must be a constant name in both enums; Enum.Parse
                            // throws otherwise, and the catch below then returns the buffer as
                            // filled so far, so later parameters keep their stored bytes.
                            var enumPosition = Convert.ToInt32(Enum.Parse(typeof(TBytePositionEnum), constName));
                            var enumSize = Convert.ToInt32(Enum.Parse(typeof(TByteSizeEnum), constName));

                            // May return null when the attribute cannot be converted; the copy
                            // below then throws and stops the loop.
                            var valueBytes = GetBytesOfAttribute(attribute, enumSize);

                            // Bytes are written at the parameter's position, at most enumSize of
                            // them, so a value never spills into the next field. A position plus
                            // size past fileSize throws and ends encoding early.
                            for (int j = enumPosition, o = 0; j < enumPosition + enumSize && o < enumSize; j++, o++)
                                encodedData[j] = valueBytes[o];
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return encodedData;
        }

        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                // Null or empty input, and any exception, leave every parameter unchanged.
                if (fileData != null && fileData.Length > 0)
                {
                    // Start reading bytes of file

                    var dataBytes = GetActualData(fileData);
                    if (dataBytes?.Length > 0 && fileToEncode != null)
                    {
                        var content = fileToEncode.GetContent();
                        if (content != null)
                        {
                            // Update parameters/attributes individually

                            if (content?.Count > 0)
                            {
                                // Update string representation of file data
                                // It's used for not initialized variables

                                var stringRepresentationAttribute = content[2].GetAttribute();
                                if (stringRepresentationAttribute != null)
                                {
                                    // Runs before the image is stored and before individual
                                    // parameters are read, so numeric parameters built from
                                    // several bytes are refreshed first; its return value is
                                    // ignored, so an override must work through side effects.
                                    UpdateParametersOfVariableFile(dataBytes, confName, currentUsecase);

                                    var stringRepresentation = GetString(dataBytes);
                                    stringRepresentationAttribute.ChangeFrom(this, stringRepresentation, true);
                                }
                            }

                            // Note: first element is data length, second element is the checksum and third element the string representation
                            if (content?.Count >= _startingIndexOfData) // Start at index 3
                            {
                                for (var i = _startingIndexOfData;i < content.Count;i++)
                                {
                                    var element = content[i];
                                    var attribute = element.GetAttribute();

                                    if (attribute?.Parent != null) // Only parameters
                                    {
                                        // The elements Id are the enum constants

                                        var constName = attribute.Parent.Id;
                                        var enumPosition = Convert.ToInt32(Enum.Parse(typeof(TBytePositionEnum), constName));
                                        var enumSize = Convert.ToInt32(Enum.Parse(typeof(TByteSizeEnum), constName));

                                        var attributeBytes = attribute.AsBytes();

                                        if (attributeBytes != null)
                                        {
                                            // Copy bytes for updating parameters

                                            var valueBytes = (attribute.DataType is StringType) ? new byte[enumSize] : new byte[Math.Max(enumSize, attributeBytes.Length)];
                                            // Stops at the end of the data, so a truncated file
                                            // leaves the tail of the value zero instead of
                                            // throwing.
                                            for (int j = enumPosition, o = 0; j < dataBytes.Length && o < enumSize; j++, o++)
                                                valueBytes[o] = dataBytes[j];

                                            // The file stores numbers big-endian, so the slot bytes
                                            // are reversed for BitConverter; e.g. file bytes 01 02 for
                                            // a UInt16 become 02 01, which reads as 0x0102 = 258.
                                            // Strings are kept in file order.
                                            if (BitConverter.IsLittleEndian && !(attribute.DataType is StringType))
                                                Array.Reverse(valueBytes, 0, enumSize);

                                            UpdateBytesOfAttribute(attribute, valueBytes, confName, currentUsecase);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 
        /// Update parameters of variable files when there exists variables that are built with numerical parameters
        /// 
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="confName"></param>
        /// <param name="currentUsecase"></param>
        /// <returns></returns>
        protected virtual byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            return fileData;
        }


        /// <summary>
        /// 
        /// Convert bytes of variable file parameter to the string representation
        /// 
        /// Overriding this method makes possible to parse
        /// strings in different codifications/encodings
        /// 
        /// </summary>
        /// <param name="valueBytes"></param>
        /// <returns></returns>
        protected virtual string GetStringValueFromBytes(byte[] valueBytes)
        {
            return System.Text.Encoding.UTF8.GetString(valueBytes);
        }

        #endregion

        #region " Public Methods "

        /// <summary>
        /// 
        /// Get the bytes from an attribute (parameter)
        /// 
        /// If the size of the attribute is fixed (size param != -1), the size is defined
        /// in the encoder, so it's necessary to check for extreme bytes
        /// 
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="byteSize"></param>
        /// <returns></returns>
        public virtual byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
        {
            byte[] valueBytes = null;

            try
            {
                if (attribute != null)
                {
                    var attributeBytes = attribute.AsBytes();

                    // Matching widths: reverse to big-endian. Note that this reverses the array
                    // returned by AsBytes itself rather than a copy.
                    if (attributeBytes.Length == byteSize)
                    {
                        if (BitConverter.IsLittleEndian)
                            Array.Reverse(attributeBytes);

                        valueBytes = attributeBytes;
                    }
                    else
                    {
                        // Copy
                        valueBytes = new byte[byteSize];

                        if (BitConverter.IsLittleEndian)
                        {
                            // Ignore extreme bytes in Big Endian
                            // In Little Endian it works pretty well

                            for (int i = 0, j = byteSize - 1; i < byteSize && j >= 0; i++, j--)
                                valueBytes[i] = j < attributeBytes.Length ? attributeBytes[j] : (byte)0;
                        }
                        else
                        {
                            // Cast, ignoring extreme bytes

                            for (int i = 0, j = 0; i < byteSize && j < attributeBytes.Length; i++, j++)
                                valueBytes[i] = attributeBytes[j];
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return valueBytes;
        }


        /// <summary>
        /// 
        /// Update attribute with variable file parameter bytes
        /// 
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="valueBytes"></param>
        /// <param name="confName"></param>
        /// <param name="currentUsecase"></param>
        public void UpdateBytesOfAttribute(IAttribute attribute, byte[] valueBytes, string confName, string currentUsecase)
        {
            try
            {
                if (attribute != null)
                {
                    object changeFromObj = null;

                    var attrDataType = attribute.DataType;

                    // BitConverter reads in host order, so valueBytes must already be in host
                    // order; at least 2 bytes (4 for 32-bit types) must be present or it throws
                    // and the update is skipped.
                    if (attrDataType is UInt16Type || attrDataType is EnumType<UInt16> || attrDataType is MixedType<UInt16> || attrDataType is RegisterDataTypeTemplate<UInt16>) // "UInt16" Type
                    {
                        changeFromObj = BitConverter.ToUInt16(valueBytes, 0);
                        UpdateAttribute(attribute, changeFromObj, confName, currentUsecase);
                    }
                    else if (attrDataType is Int16Type || attrDataType is EnumType<Int16> || attrDataType is MixedType<Int16> || attrDataType is RegisterDataTypeTemplate<Int16>) // "Int16" Type
                    {
                        changeFromObj = BitConverter.ToInt16(valueBytes, 0);
                        UpdateAttribute(attribute, changeFromObj, confName, currentUsecase);
                    }
                    else if (attrDataType is UInt32Type || attrDataType is EnumType<UInt32> || attrDataType is MixedType<UInt32> || attrDataType is RegisterDataTypeTemplate<UInt32>) // "UInt32" Type
                    {
                        changeFromObj = BitConverter.ToUInt32(valueBytes, 0);
                        UpdateAttribute(attribute, changeFromObj, confName, currentUsecase);
                    }
                    else if (attrDataType is Int32Type || attrDataType is EnumType<Int32> || attrDataType is MixedType<Int32> || attrDataType is RegisterDataTypeTemplate<Int32>) // "Int32" Type
                    {
                        changeFromObj = BitConverter.ToInt32(valueBytes, 0);
                        UpdateAttribute(attribute, changeFromObj, confName, currentUsecase);
                    }
                    else
                    {
                        var regAttribute = attribute as RegisterBaseAttribute;
                        if (regAttribute != null) // Simple type
                        {
                            // A register wrapper that is not one of the numeric types is unwrapped
                            // and its inner value is converted with the same bytes.
                            attribute = regAttribute.Value;
                            UpdateBytesOfAttribute(attribute, valueBytes, confName, currentUsecase);
                        }
                        else
                        {
                            // Knowing the position and the size of a parameter in the variable file, get the actual string value
                            changeFromObj = GetStringValueFromBytes(valueBytes);
                            UpdateAttribute(attribute, changeFromObj, confName, currentUsecase);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// 
        /// Copy a set of bytes from a source index to the end of array
        /// 
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="sourceIndex"></param>
        /// <returns></returns>
        public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex)
        {
            // Remaining bytes

            var bytesRemaining = bytes.Length - sourceIndex;

            return CopyBytesFrom(bytes, sourceIndex, bytesRemaining);
        }


        /// <summary>
        /// 
        /// Copy a set of bytes from a source index in the array
        /// 
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="sourceIndex"></param>
        /// <param name="maxBytes"></param>
        /// <returns></returns>
        public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex, int maxBytes)
        {
            byte[] copiedBytes = null;

            try
            {
                // Zero or negative count returns null, not an empty array.
                if (maxBytes > 0)
                {
                    copiedBytes = new byte[maxBytes];

                    // Source shorter than requested leaves the tail zero. A null source throws,
                    // and null is returned.
                    for (int i = 0, index = sourceIndex; i < maxBytes && index < bytes.Length; i++, index++)
                        copiedBytes[i] = bytes[index];
                }
            }
            catch (Exception)
            {

            }

            return copiedBytes;
        }

        /// <summary>
        /// 
        /// Get array of bytes
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] GetByteArray(IFileContent fileToEncode)
        {
            var content = fileToEncode.GetContent();
            byte[] dataBytes = null;

            try
            {
                // Note: first element is file size; element 2 holds the file image
                if (content != null && content.Count >= 3)
                {
                    dataBytes = GetBytes(content[2].GetAttribute().AsString());

                    // The image is only kept when its byte length equals FileSize; otherwise a
                    // zeroed buffer of FileSize bytes is returned.
                    if (_fileSize != dataBytes.Length)
                        dataBytes = new byte[(ushort)_fileSize];
                }
            }
            catch (Exception)
            {
            }

            return dataBytes;
        }

        public string GetString(byte[] byteArray)
        {
            // Uses the system default code page, as GetBytes does, so the stored image round-trips
            // only on machines with the same code page. Parameter strings use UTF8 instead.
            return System.Text.Encoding.Default.GetString(byteArray);
        }

        public byte[] GetBytes(string data)
        {
            return System.Text.Encoding.Default.GetBytes(data);
        }

        #endregion
    }
}
