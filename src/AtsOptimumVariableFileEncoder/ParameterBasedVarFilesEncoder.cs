using AtsOptimumParameterFileEncoders;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using System;
using System.Collections.Generic;
using System.Text;

namespace AtsOptimumVariableFileEncoder
{
    /// <summary>
    /// Each parameter's id is parsed as a member name of TBytePositionEnum (byte offset) and
    /// TByteSizeEnum (byte width). Both enums need a member named after every parameter stored in
    /// the file. Otherwise Enum.Parse throws and the surrounding catch ends the rest of that pass.
    /// </summary>
    public abstract class ParameterBasedVarFilesEncoder<TBytePositionEnum, TByteSizeEnum> : AtsOptimumFileEncoder
    {
        #region Private Variables

        /// <summary>
        /// Content elements below this index are not treated as individual parameters. Element 2
        /// holds the whole file image as a string.
        /// </summary>
        private readonly int _startingIndexOfData = 3;

        #endregion Private Variables

        #region Public Properties

        private ushort _fileSize;

        public ushort FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override int GetStartingIndexOfData()
        {
            return _startingIndexOfData;
        }

        /// <summary>
        /// Gets the encoded data.
        /// </summary>
        /// <param name="fileContentElements">The file content elements.</param>
        /// <param name="fileSize">Size of the file.</param>
        /// <param name="confName">Name of the conf.</param>
        /// <returns></returns>
        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int startingIndex, string confName)
        {
            // If elements are missing, this zero-filled buffer is returned.
            var encodedData = new byte[fileSize];
            try
            {
                if (fileContentElements != null && fileContentElements.Count >= 3)
                {
                    // The previously stored file image is reused as the base. Bytes not mapped to
                    // any parameter keep their earlier values.
                    encodedData = GetBytes(fileContentElements[2].GetAttribute().AsString());
                    // A stored image of the wrong length is dropped in favour of zeros, so the
                    // result is always exactly fileSize bytes long.
                    if (fileSize != encodedData?.Length)
                    {
                        encodedData = new byte[fileSize];
                    }

                    // Parameter values are written after the base image is chosen, so they
                    // override whatever the image held at those positions.
                    AddAdditionalEncodedDataIfExists(fileContentElements, startingIndex, encodedData);
                }
            }
            catch (Exception)
            {
            }

            return encodedData;
        }

        #endregion Protected Methods

        #region Public Methods

        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                if (fileData != null && fileData.Length > 0)
                {
                    byte[] byteArray = GetActualData(fileData);

                    if (byteArray != null && byteArray.Length > 0 && fileToEncode != null)
                    {
                        var fileContentElements = fileToEncode.GetContent();
                        if (fileContentElements != null)
                        {
                            if (fileContentElements.Count > 0)
                            {
                                var attribute = fileContentElements[2]?.GetAttribute();
                                if (attribute != null)
                                {
                                    // The return value is ignored. An override must change the
                                    // array in place for its changes to reach the stored image
                                    // below.
                                    UpdateParametersOfVariableFile(byteArray, confName, currentUsecase);
                                    var data = GetString(byteArray);
                                    attribute.ChangeFrom(this, data, true);
                                }
                            }

                            // Runs even when element 2 could not be updated, so parameters are
                            // still decoded from the same bytes.
                            WriteAdditionalParametersInFile(fileContentElements, byteArray, confName, currentUsecase);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the parameters of variable file that are not obtained from parameters anymore and are calculated and hardcoded before compile in the variable file.
        /// </summary>
        /// <param name="fileData">The file data.</param>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        /// <returns></returns>
        protected virtual byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            return fileData;
        }

        /// <summary>
        /// Gets the string value from bytes.
        /// </summary>
        /// <param name="valueBytes">The value bytes.</param>
        /// <returns></returns>
        protected virtual string GetStringValueFromBytes(byte[] valueBytes)
        {
            var stringValue = Encoding.UTF8.GetString(valueBytes);
            return stringValue;
        }

        /// <summary>
        /// Gets the bytes of attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="byteSize">Size of the byte.</param>
        /// <returns></returns>
        public virtual byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
        {
            byte[] valueBytes = null;
            try
            {
                var parentValueBytes = attribute.AsBytes();
                if (parentValueBytes.Length == byteSize)
                {
                    // When the widths match, the value is reversed on little-endian hosts so the
                    // file holds big-endian order. For example, ushort 0x1234 becomes bytes 12 34.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(parentValueBytes);
                    }

                    valueBytes = parentValueBytes;
                }
                else
                {
                    // When the widths differ, the result is cut or zero-padded to byteSize.
                    valueBytes = new byte[byteSize];
                    if (BitConverter.IsLittleEndian)
                    {
                        // Takes the low byteSize bytes in reverse, giving big-endian order. For
                        // example, int 0x00001234 with byteSize 2 gives 12 34. If the attribute
                        // has fewer than byteSize bytes, the missing high-order bytes stay zero.
                        for (int i = 0, j = byteSize - 1; i < byteSize && j >= 0; i++, j--)
                        {
                            valueBytes[i] = j < parentValueBytes.Length ? parentValueBytes[j] : (byte)0;
                        }
                    }
                    else
                    {
                        // On a big-endian host the leading bytes are copied unchanged and the
                        // extra width stays zero.
                        for (int i = 0, j = 0; i < byteSize && j < parentValueBytes.Length; i++, j++)
                        {
                            valueBytes[i] = parentValueBytes[j];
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
        /// Updates the bytes of attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="valueBytes">The value bytes.</param>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        public void UpdateBytesOfAttribute(IAttribute attribute, byte[] valueBytes, string confName, string currentUsecase)
        {
            try
            {
                if (attribute != null)
                {
                    object value = null;
                    var dataType = attribute.DataType;
                    // BitConverter reads in host order, so callers must already have reversed the
                    // big-endian file bytes. Only the first 2 or 4 bytes are read. A shorter array
                    // throws, the exception is swallowed, and the attribute is left unchanged.
                    if (dataType is UInt16Type || dataType is EnumType<ushort> || dataType is MixedType<ushort> || dataType is RegisterDataTypeTemplate<ushort>)
                    {
                        value = BitConverter.ToUInt16(valueBytes, 0);
                    }
                    else if (dataType is Int16Type || dataType is EnumType<short> || dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<short>)
                    {
                        value = BitConverter.ToInt16(valueBytes, 0);
                    }
                    else if (dataType is UInt32Type || dataType is EnumType<uint> || dataType is MixedType<uint> || dataType is RegisterDataTypeTemplate<uint>)
                    {
                        value = BitConverter.ToUInt32(valueBytes, 0);
                    }
                    else if (dataType is Int32Type || dataType is EnumType<int> || dataType is MixedType<int> || dataType is RegisterDataTypeTemplate<int>)
                    {
                        value = BitConverter.ToInt32(valueBytes, 0);
                    }
                    else if (attribute is RegisterBaseAttribute)
                    {
                        attribute = ((RegisterBaseAttribute)attribute).Value;
                        UpdateBytesOfAttribute(attribute, valueBytes, confName, currentUsecase);
                        return;
                    }
                    else
                    {
                        // Any other type is decoded as UTF-8 text. Zero padding in the field
                        // becomes '\0' characters in the string.
                        value = GetStringValueFromBytes(valueBytes);
                    }

                    UpdateAttribute(attribute, value, confName, currentUsecase);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the bytes from source index.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="sourceIndex">Index of the source.</param>
        /// <returns></returns>
        public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex)
        {
            // Copies to the end of the array. A sourceIndex at or past the end makes maxBytes zero
            // or negative, which gives null.
            var maxBytes = bytes.Length - sourceIndex;
            return CopyBytesFrom(bytes, sourceIndex, maxBytes);
        }

        /// <summary>
        /// Copies the bytes from source index.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="sourceIndex">Index of the source.</param>
        /// <param name="maxBytes">The maximum bytes.</param>
        /// <returns></returns>
        public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex, int maxBytes)
        {
            byte[] returnBytes = null;
            try
            {
                if (maxBytes > 0)
                {
                    returnBytes = new byte[maxBytes];
                    // If the source runs out before maxBytes, the remaining bytes stay zero.
                    for (int i = 0, j = sourceIndex; i < maxBytes && j < bytes.Length; i++, j++)
                    {
                        returnBytes[i] = bytes[j];
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnBytes;
        }

        /// <summary>
        /// Gets the byte array.
        /// </summary>
        /// <param name="fileToEncode">The file to encode.</param>
        /// <returns></returns>
        public byte[] GetByteArray(IFileContent fileToEncode)
        {
            var fileContentElements = fileToEncode.GetContent();
            byte[] byteArray = null;
            try
            {
                if (fileContentElements != null && fileContentElements.Count >= 3)
                {
                    byteArray = GetBytes(fileContentElements[2].GetAttribute().AsString());
                    // As in GetEncodedData, an image whose length is not FileSize is replaced by
                    // zeros.
                    if (_fileSize != byteArray.Length)
                    {
                        byteArray = new byte[_fileSize];
                    }
                }
            }
            catch (Exception)
            {
            }
            return byteArray;
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <returns></returns>
        public string GetString(byte[] byteArray)
        {
            // On .NET Framework, Encoding.Default is the system ANSI code page. GetBytes must use
            // the same encoding so the stored image round-trips. Byte values with no mapping in
            // that code page may come back changed.
            return Encoding.Default.GetString(byteArray);
        }

        /// <summary>
        /// Gets the bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public byte[] GetBytes(string data)
        {
            return Encoding.Default.GetBytes(data);
        }

        #endregion Public Methods

        #region Private Method

        /// <summary>
        /// Writes the additional parameters in file.
        /// </summary>
        /// <param name="fileContentElements">The file content elements.</param>
        /// <param name="data">The data.</param>
        /// <param name="confName">Name of the conf.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        private void WriteAdditionalParametersInFile(IList<FileContentElement> fileContentElements, byte[] data, string confName, string currentUsecase)
        {
            if (fileContentElements != null && fileContentElements.Count >= _startingIndexOfData && data != null && data.Length > 0)
            {
                for (int i = _startingIndexOfData; i < fileContentElements.Count; i++)
                {
                    var attribute = fileContentElements[i].GetAttribute();
                    if (attribute?.Parent != null)
                    {
                        var id = attribute.Parent.Id;
                        var bytePosition = Convert.ToInt32(Enum.Parse(typeof(TBytePositionEnum), id));
                        var byteSize = Convert.ToInt32(Enum.Parse(typeof(TByteSizeEnum), id));
                        var originalValueBytes = attribute.AsBytes();
                        if (originalValueBytes != null)
                        {
                            // String fields get a buffer of the field width. Other types take the
                            // wider of the field and the attribute's own byte length, so the field
                            // fits and BitConverter has enough bytes to read.
                            var valueBytes = attribute.DataType is StringType ? new byte[byteSize] : new byte[Math.Max(byteSize, originalValueBytes.Length)];
                            // Reading stops at the end of data, so a field running past the file
                            // leaves its tail zero.
                            for (int j = bytePosition, k = 0; j < data.Length && k < byteSize; j++, k++)
                            {
                                valueBytes[k] = data[j];
                            }

                            // The field bytes of a number are reversed, at the front of the buffer;
                            // strings stay in file order.
                            if (BitConverter.IsLittleEndian && !(attribute.DataType is StringType))
                            {
                                Array.Reverse(valueBytes, 0, byteSize);
                            }

                            UpdateBytesOfAttribute(attribute, valueBytes, confName, currentUsecase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the additional encoded data if exists.
        /// </summary>
        /// <param name="fileContentElements">The file content elements.</param>
        /// <param name="startingIndex">Index of the starting.</param>
        /// <param name="encodedData">The encoded data.</param>
        private void AddAdditionalEncodedDataIfExists(IList<FileContentElement> fileContentElements, int startingIndex, byte[] encodedData)
        {
            if (fileContentElements != null && fileContentElements.Count >= _startingIndexOfData && encodedData != null)
            {
                // Loops from the caller's startingIndex, while the guard above checks against
                // _startingIndexOfData.
                for (int i = startingIndex; i < fileContentElements.Count; i++)
                {
                    var attribute = fileContentElements[i].GetAttribute();
                    if (attribute?.Parent != null)
                    {
                        var id = attribute.Parent.Id;
                        var bytePosition = Convert.ToInt32(Enum.Parse(typeof(TBytePositionEnum), id));
                        var byteSize = Convert.ToInt32(Enum.Parse(typeof(TByteSizeEnum), id));
                        var valueBytes = GetBytesOfAttribute(attribute, byteSize);
                        // Positions outside encodedData or valueBytes are skipped. A field lying
                        // beyond fileSize is therefore not written.
                        for (int j = bytePosition, k = 0; j < bytePosition + byteSize && k < byteSize; j++, k++)
                        {
                            if (encodedData.Length - 1 >= j && valueBytes.Length - 1 >= k)
                            {
                                encodedData[j] = valueBytes[k];
                            }
                        }
                    }
                }
            }
        }

        #endregion Private Method
    }
}
