/*
 * Turns a raw diagnostics byte array into a dictionary from parameter code to decoded value.
 * DecodeFileData walks the template's parameters and copies each byte range that fits in the data.
 * It passes that range to the virtual FillDecodedResponse, which subclasses override for extra
 * data types. When the template asks for dynamic mapping, offsets are recalculated from header
 * flags first, which changes the template's shared parameter objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace DiagnosticsFileDecoder
{
    public class FileDecoder
    {
        #region Data members

        protected IFileTemplate _iFileTemplate;
        protected byte[] _fileDataBytes;
        /// <summary>
        /// The same dictionary is returned from every call and cleared at the start of the next
        /// one. A result kept by a caller empties when the decoder runs again.
        /// </summary>
        protected Dictionary<string, Object> decodedResponse = new Dictionary<string, Object>();
        /// <summary>
        /// Remembers each parameter's Index as first seen, keyed weakly by the parameter object.
        /// Later remaps can then restore the template offset and not a previously shifted one.
        /// </summary>
        private static readonly ConditionalWeakTable<object, object> _templateIndexes = new ConditionalWeakTable<object, object>();
        #endregion

        #region Constructor

        public FileDecoder(IFileTemplate fileTemplate, byte[] fileData)
        {
            _iFileTemplate = fileTemplate;
            _fileDataBytes = fileData;
        }

        #endregion

        #region Decodes filedata

        public virtual Dictionary<string, Object> DecodeFileData()
        {
            decodedResponse.Clear();

            if (_iFileTemplate != null && _fileDataBytes != null)
            {
                IFileTemplate fileTemplate = _iFileTemplate.GetFileTemplate();

                if (fileTemplate != null && fileTemplate.DynamicMapping ==1)
                {
                    DynamicMapping(fileTemplate,_fileDataBytes);
                }
                if (fileTemplate != null && fileTemplate.FileDataParameters != null)
                {
                    foreach (var parameter in fileTemplate.FileDataParameters)
                    {
                        // Parameters whose range would end past the data are skipped silently and
                        // get no entry.
                        if (_fileDataBytes.Length >= (parameter.Index + parameter.NumberOfBytes))
                        {
                            byte[] data = new byte[parameter.NumberOfBytes];
                            Array.Copy(_fileDataBytes, parameter.Index, data, 0, parameter.NumberOfBytes);
                            FillDecodedResponse(parameter.CustomDataType, data, parameter.Code);
                        }
                    }
                }
            }

            return decodedResponse;
        }

        #endregion

        #region Fills decoded file data to dictionary

        /// <summary>
        /// Multi-byte numbers are big-endian. On a little-endian host, UInt32 {0x00, 0x00, 0x01,
        /// 0x02} gives 258. String, Int32, Int16 and the FDR types add no entry here.
        /// </summary>
        public virtual void FillDecodedResponse(DataType customDataType, byte[] data, string paramCode)
        {
            switch (customDataType)
            {
                case DataType.MACAddress:
                    // Produces hyphen-separated upper-case hex, for example {0x00, 0x1A, 0x2B}
                    // gives "00-1A-2B".
                    var value = BitConverter.ToString(data);
                    decodedResponse.Add(paramCode, value);
                    break;

                case DataType.IPAddress:
                    // Needs at least four bytes and formats them in dotted-decimal order.
                    var value1 = $"{data[0]}.{data[1]}.{data[2]}.{data[3]}";
                    decodedResponse.Add(paramCode, value1);
                    break;

                case DataType.UInt32:
                    var value2 = BitConverter.ToUInt32(new[] { data[3], data[2], data[1], data[0] }, 0);
                    decodedResponse.Add(paramCode, value2);
                    break;

                case DataType.UInt16:
                    var value3 = BitConverter.ToUInt16(new[] { data[1], data[0] }, 0);
                    decodedResponse.Add(paramCode, value3);
                    break;

                case DataType.AsciiString:
                    // Trims NUL padding and spaces from both ends.
                    var value4 = Encoding.ASCII.GetString(data).Trim('\0', ' ');
                    decodedResponse.Add(paramCode, value4);
                    break;
            }
        }

        /// <summary>
        /// Bytes 2 and 3 hold 16 presence flags, with the most significant bit of byte 2 first.
        /// Parameters whose Order points at a set flag are packed one after another from offset 4,
        /// in list order. For example, with byte2 = 0x60, Order 1 (6 bytes) and Order 2 (4 bytes)
        /// land at 4 and 10. Parameters with Order 0 or a clear flag go back to their template
        /// offset.
        /// </summary>
        private void DynamicMapping(IFileTemplate fileTemplate,  byte[] fileData)
        {
            uint index = 4;
            int numberOfBits = 8;
            if (fileData != null && fileData.Length >= 4)
            {
                try
                {
                    //this header bytes not in binary value
                    //Byte 2
                    string valByte2 = Convert.ToString( Convert.ToInt64(fileData[2]), 2).PadLeft(numberOfBits , '0');
                    //Byte 3
                    string valByte3 = Convert.ToString(Convert.ToInt64(fileData[3]), 2).PadLeft(numberOfBits, '0');

                    //get the single bit flags
                    string[] binaryStringFlags =  Regex.Split(valByte2 + valByte3, "");

                    // Splitting on an empty pattern leaves empty strings at the ends. Removing
                    // them leaves exactly 16 single-character flags.
                    binaryStringFlags = binaryStringFlags?.Where(entry => !string.IsNullOrEmpty(entry)).ToArray();

                    var ethernetDiagFileTemplate = fileTemplate as EthernetDiagFileTemplate;
                    // Remapping happens only for this template type and only when there are no
                    // more than 16 parameters.
                    if (ethernetDiagFileTemplate != null && binaryStringFlags.Length >= ethernetDiagFileTemplate.ethernetDiagParameterData.Count)
                    { 
                        foreach (var parameter in ethernetDiagFileTemplate.ethernetDiagParameterData)
                        {
                            uint templateIndex = Convert.ToUInt32(_templateIndexes.GetValue(parameter, key => parameter.Index));
                            if (parameter.Order != 0 && string.Equals(binaryStringFlags[parameter.Order], "1"))
                            {
                                parameter.Index = index;
                                index += parameter.NumberOfBytes;
                            }
                            else
                            {
                                parameter.Index = templateIndex;
                            }
                        }
                    }


                }
                catch (Exception) { }
            }
        }

        #endregion
    }
}
