using AtsBasicVariableFileEncoder;
using ParametersManager.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AtsBasicCfgHmiPresenceTokenMenuVarFileEncoder
{
    public class CfgHmiPresenceTokenMenuVar
    {
        /// <summary>
        /// Configuration Hmi PresenceTokenMenu Var byte positions in the file
        /// </summary>
        public enum CfgHmiPresenceTokenMenuVarBytePosition
        {
            /// <summary>
            /// Number of items in the file position (on 2 bytes)
            /// </summary>
            NbrPresenceTokenMenu = 0,

            /// <summary>
            /// List of items in the file position (17 * 8 = 136)
            /// </summary>
            PresenceTokenMenu = NbrPresenceTokenMenu + (int)CfgHmiPresenceTokenMenuVarByteSize.NbrPresenceTokenMenu, // 2
        }

        /// <summary>
        /// Configuration Hmi PresenceTokenMenu Var number of bytes in the file
        /// </summary>
        public enum CfgHmiPresenceTokenMenuVarByteSize
        {
            /// <summary>
            /// Number of items in the file size (2 bytes)
            /// </summary>
            NbrPresenceTokenMenu = 2,

            /// <summary>
            /// List of items in the file size (17 * 8 = 136)
            /// </summary>
            PresenceTokenMenu = 17,
        }
    }

    /// <summary>
    /// Cfg_HmiPresenceTokenMenuVar file encoder class
    /// </summary>
    public class CfgHmiPresenceTokenMenuVarFileEncoder : ParameterBasedVarFilesEncoder<CfgHmiPresenceTokenMenuVar.CfgHmiPresenceTokenMenuVarBytePosition, CfgHmiPresenceTokenMenuVar.CfgHmiPresenceTokenMenuVarByteSize>
    {
        /// <summary>
        /// The Cfg_HmiPresenceTokenMenuVar file has a static size of 2 items
        /// </summary>
        private const ushort NumberOfItemsInFile = 2;

        /// <summary>
        /// Index of the "presenceTokenMenu" parameter, which has a particular format (17 bytes)
        /// </summary>
        private const ushort HmiPresenceTokenMenuIndex = 2;

        /// <summary>
        /// Cfg_HmiPresenceTokenMenuVar file has 2 items
        /// </summary>
        protected override ushort GetNumberOfItemsInTheFile(IList<ParametersManager.Valorizations.Files.FileContentElement> fileContentElements)
        {
            // The count is fixed and does not depend on the supplied elements.
            return NumberOfItemsInFile;
        }

        /// <summary>
        /// Cfg_HmiPresenceTokenMenuVar file encoder
        /// </summary>
        /// <param name="fileContentElements">List of all file content elements</param>
        /// <param name="fileSize">File Size</param>
        /// <param name="staringIndex">Start position/index of the data which have to be encoded, it could be different from 0 if the file has not been created</param>
        /// <param name="confName">Configuration to use in the encoded file</param>
        /// <returns>Data to write in the file encoded by this class</returns>
        protected override byte[] GetEncodedData(IList<ParametersManager.Valorizations.Files.FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            byte[] fileData = null;
            try
            {
                fileData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
                // The bitmask overwrites the start of the base encoding, so the base result must
                // be at least 2 bytes plus the bitmask length.
                fileData = this.EnocdeParametersOfVariableFile(fileData);
            }
            catch (Exception) { }
            return fileData;
        }

        /// <summary>
        /// Set the string value which is coded on byte array
        /// </summary>
        /// <param name="valueBytes">Value bytes read from file</param>
        /// <returns>String of the byte array content</returns>
        protected override string GetStringValueFromBytes(byte[] valueBytes)
        {
            return Encoding.Default.GetString(valueBytes);
        }

        /// <summary>
        /// Get the byte array of the attribute with the size which is defined
        /// In this method we have to reverse the bytes
        /// </summary>
        /// <param name="attribute">Attribute for wich it is required the bytes array</param>
        /// <param name="byteSize">Size of the byte array</param>
        /// <returns>The bytes array</returns>
        public override byte[] GetBytesOfAttribute(ParametersManager.Valorizations.Attributes.IAttribute attribute, int byteSize)
        {
            byte[] fileData = null;
            try
            {
                byte[] attributeBytes;

                // This entry's value is taken as text encoded with the platform default code page
                // rather than as raw attribute bytes.
                if(attribute.Parent.Id.Equals("PresenceTokenMenu"))
                {
                    attributeBytes = Encoding.Default.GetBytes(attribute.AsString());
                }
                else
                {
                    attributeBytes = attribute.AsBytes();
                }

                // If bytes are null then return null too.
                if (attributeBytes != null)
                {
                    // If size of parameter equal to file item size
                    if (attributeBytes.Length == byteSize)
                    {
                        // Reverse the order if the environment is little endian
                        if (BitConverter.IsLittleEndian)
                        {
                            // Equal-length values are fully reversed so the file holds them
                            // big-endian.
                            Array.Reverse(attributeBytes);
                        }
                        fileData = attributeBytes;
                    }
                    else
                    {
                        // For sizes that differ the output is zero-filled to exactly byteSize.
                        fileData = new Byte[byteSize];
                        // Manages the case where the value is coded on fewer bytes than the size
                        // required in the file.
                        if (BitConverter.IsLittleEndian)
                        {
                            // Lsb aligned, copy from the end for the little endian
                            int i = 0;
                            // For a shorter source the missing high-order bytes stay zero.
                            int j = byteSize - 1;
                            while (i < byteSize && j >= 0)
                            {
                                fileData[i] = j < attributeBytes.Length ? attributeBytes[j] : (byte)0;
                                i++;
                                j--;
                            }
                        }
                        else
                        {
                            // Msb aligned, start copy from the beginning
                            int i = 0;
                            int j = 0;
                            while (i < byteSize && j < attributeBytes.Length)
                            {
                                fileData[i] = attributeBytes[j];
                                i++;
                                j++;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return fileData;
        }


        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData)
        {
            var paramManager = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            var model = paramManager?.GetModel("DeviceParameters");
            var variablesGroup = model?.GetGroup("Hmi_Menus");
            if (variablesGroup != null)
            {
                ushort numberOfItemInTable = Convert.ToUInt16(variablesGroup.GetParameters().Count);
                // The bit count equals the number of parameters in the group, so entries without
                // Hidden or ValRank still reserve a bit that remains set.
                BitArray bitArray = new BitArray(numberOfItemInTable, true); // By default all the items are visible                            
                foreach (var parameter in variablesGroup.GetParameters())
                {
                    var isHiddenAttr = parameter.GetAttribute("Hidden");
                    var valRankAttr = parameter.GetAttribute("ValRank");
                    if (isHiddenAttr != null && valRankAttr != null)
                    {
                        // ValRank is read as its string form and parsed; a non-numeric or negative
                        // value throws and aborts encoding of the whole file.
                        var valrankAttrValue = ushort.Parse((string)valRankAttr.AsObject());
                        if (valrankAttrValue < bitArray.Length)
                        {
                            // The bit index is the entry's ValRank, not its position in the group,
                            // so ranks must be unique and below the entry count; a duplicate rank
                            // lets the later entry win and an out-of-range rank is ignored and
                            // stays visible.
                            bitArray[valrankAttrValue] = !isHiddenAttr.AsBoolean(); // Hidden = true -> bit = 0, Hidden = false -> bit = 1
                        }
                    }
                }
                // The count is written big-endian on 2 bytes; for 17 entries the bytes are 0x00
                // 0x11 after the reversal on a little-endian host.
                byte[] encodedDataToCopyTo = BitConverter.GetBytes(numberOfItemInTable);
                Array.Reverse(encodedDataToCopyTo);

                encodedDataToCopyTo.CopyTo(encodedData, 0);
                // Bits follow the count at offset 2; with 17 entries this writes 3 bytes, and the
                // fixed layout reserves 17 bytes, so at most 136 entries fit.
                BitArrayToByteArray(bitArray).CopyTo(encodedData, 2);
            }
            return encodedData;
        }

        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            var paramManager = this.kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(this.kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            var model = paramManager?.GetModel("DeviceParameters");
            // Reading uses the configuration of the group while encoding uses the group itself, so
            // both must expose the same parameters with the same ranks.
            var variablesGroup = model?.GetConfiguration("Hmi_Menus");
            var parameters = variablesGroup?.GetParameters();
            if (parameters != null)
            {
                // The 2-byte count is skipped and not checked; bits beyond the written entries
                // decode as whatever trailing bytes hold.
                byte[] parametersValues = CopyBytesFrom(fileData, 2);
                // BitArray takes bit 0 from the least significant bit of each byte, while the file
                // stores rank 0 in the most significant bit, so each byte is bit-reversed first to
                // keep ranks aligned with the encoder.
                BitArray bitArray = new BitArray(ReverseBytes(parametersValues));
                foreach (var parameter in parameters)
                {
                    var isHiddenAttr = parameter.GetAttribute("Hidden");
                    var valRankAttr = parameter.GetAttribute("ValRank");
                    if (isHiddenAttr != null && valRankAttr != null)
                    {
                        int valrankAttrValue = ushort.Parse((string)valRankAttr.AsObject());
                        if (valrankAttrValue < bitArray.Length)
                        {
                            // A cleared bit means hidden, the inverse of the encoder's mapping.
                            isHiddenAttr.ChangeFrom(this, !bitArray[valrankAttrValue], true);
                        }
                    }
                }
            }

            return fileData;
        }

        /// <summary>
        /// Converts the BitArray to Byte Array
        /// </summary>
        /// <param name="bits"></param>
        private byte[] BitArrayToByteArray(BitArray bits)
        {
            byte[] outPut;
            int bitsPerByte = 8;
            int statingBitPosition = 7;
            int length = bits.Count / bitsPerByte;
            if (bits.Count % bitsPerByte != 0)
            {
                // A partial last byte is rounded up and its unused low bits stay 0, which reads
                // back as hidden for ranks that have no entry.
                length++;
            }
            outPut = new byte[length];
            int currentIndex = 0;
            int reset = 0;
            for (int i = 0; i < bits.Count; ++i)
            {
                if (bits[i])
                {
                    // The first bit of each byte goes to the most significant position, so ranks 0
                    // to 7 map to 0x80 down to 0x01 of the first byte, and ranks 8 to 15 to the
                    // second byte.
                    outPut[currentIndex] |= (byte)(1 << (statingBitPosition - reset));
                }
                reset++;
                if (reset == bitsPerByte)
                {
                    reset = 0;
                    currentIndex++;
                }
            }
            return outPut;
        }

        /// <summary>
        /// Reverses the bit order of each byte in a given array of bytes
        /// </summary>
        /// <param name="bytes">Byte array to be reversed</param>
        /// <returns>Reversed byte array</returns>
        private byte[] ReverseBytes(byte[] bytes)
        {
            // The lookup is rebuilt on every call; only 256 entries, each from ReverseByte.
            var lookup = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                lookup[i] = ReverseByte((byte)i);
            }

            for (int i = 0; i < bytes?.Length; i++)
            {
                // The array is modified in place and also returned.
                bytes[i] = lookup[bytes[i]];
            }
            return bytes;
        }

        /// <summary>
        /// Reverses the bits in the given byte
        /// </summary>
        /// <param name="b">Byte to be reversed</param>
        /// <returns>Reversed byte </returns>
        private byte ReverseByte(byte b)
        {
            // swap the high and the low part of the byte
            int x = (b >> 4) | ((b & 0x0f) << 4);
            // swap the bits in two sets of 2
            x = ((x & 0xCC) >> 2) | ((x & 0x33) << 2);
            // swap the single bits
            x = ((x & 0xAA) >> 1) | ((x & 0x55) << 1);
            return (byte)x;
        }
    }
}
