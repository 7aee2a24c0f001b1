/*
 * Turns a raw diagnostic byte array into a dictionary of named values, using a template that gives
 * each parameter's code, offset, length and type. DecodeFileData clears the shared result and,
 * when the template asks, first recomputes offsets through DynamicMapping. It then copies each
 * parameter's bytes and passes them to the virtual FillDecodedResponse, which subclasses extend.
 * Original offsets are kept per parameter object in a static weak table, so repeated decodes can
 * restore them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace CommonDiagnosticsFileDecoder
{
    public class FileDecoder
    {
        #region Variable
        protected IFileTemplate _iFileTemplate;
        protected byte[] _fileDataBytes;
        /// <summary>
        /// Keyed weakly on each ParameterDataStructure and holding its Index as first seen, so the
        /// value outlives later rewrites of Index.
        /// </summary>
        private static readonly ConditionalWeakTable<object, object> _templateIndexes = new ConditionalWeakTable<object, object>();
        #endregion
        
        #region Property to store decoded data
        /// <summary>
        /// Every DecodeFileData call returns this same instance and clears it first, so a caller
        /// holding an earlier result sees it emptied.
        /// </summary>
        protected Dictionary<string, object> decodedResponse = new Dictionary<string, object>();
        #endregion

        #region Constructor
        /// <summary>
        ///     Initializes a new instance of the <see cref="FileDecoder"/> class.
        /// </summary>
        /// <param name="fileTemplate">The file template.</param>
        /// <param name="fileData">The file data.</param>
        public FileDecoder(IFileTemplate fileTemplate, byte[] fileData)
        {
            _iFileTemplate = fileTemplate;
            _fileDataBytes = fileData;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Decodes the file data.
        /// </summary>
        public virtual Dictionary<string, object> DecodeFileData()
        {
            decodedResponse.Clear();
            if (_iFileTemplate != null && _fileDataBytes != null)
            {
                // The shown template returns null until CreateFileStructureTemplate has run, so
                // loading must come first.
                IFileTemplate fileTemplate = _iFileTemplate.GetFileTemplate();
                if (fileTemplate.DynamicMapping == 1)
                {
                    this.DynamicMapping(fileTemplate, _fileDataBytes);
                }
                foreach (ParameterDataStructure data in fileTemplate.FileDataParameters)
                {
                    // Parameters that do not fit are skipped silently; Index 10 with 4 bytes needs
                    // a length of at least 14.
                    if (_fileDataBytes.Length >= (data.Index + data.NumberOfBytes))
                    {
                        byte[] dataBytes = new byte[data.NumberOfBytes];
                        Array.Copy(_fileDataBytes, data.Index, dataBytes, 0, data.NumberOfBytes);
                        FillDecodedResponse(data.CustomDataType, dataBytes, data.Code);
                    }
                }
            }
            return decodedResponse;
        }

        /// <summary>
        /// Fills the decoded response.
        /// </summary>
        /// <param name="customDataType">Type of the custom data.</param>
        /// <param name="data">The data.</param>
        /// <param name="paramCode">The parameter code.</param>
        public virtual void FillDecodedResponse(DataType customDataType, byte[] data, string paramCode)
        {
            switch (customDataType)
            {
                case DataType.MACAddress:
                    {
                        // Hex pairs joined by hyphens, e.g. 00 1A 2B gives "00-1A-2B".
                        string macAddress = BitConverter.ToString(data);
                        decodedResponse.Add(paramCode, macAddress);
                    }
                    break;
                case DataType.IPAddress:
                    {
                        string ipAddress = $"{data[0]}.{data[1]}.{data[2]}.{data[3]}";
                        decodedResponse.Add(paramCode, ipAddress);
                    }
                    break;
                case DataType.UInt32:
                    {
                        // The bytes are reversed before BitConverter, so on a little-endian host
                        // the field reads big-endian: 00 00 01 02 gives 258.
                        uint paramValue = BitConverter.ToUInt32(new byte[] { data[3], data[2], data[1], data[0] }, 0);
                        decodedResponse.Add(paramCode, paramValue);
                    }
                    break;
                case DataType.UInt16:
                    {
                        ushort paramValue = BitConverter.ToUInt16(new byte[] { data[1], data[0] }, 0);
                        decodedResponse.Add(paramCode, paramValue);
                    }
                    break;
                case DataType.Byte:
                    {
                        decodedResponse.Add(paramCode, data[0]);
                    }
                    break;
                case DataType.AsciiString:
                    {
                        // Leading and trailing NUL and space characters are removed.
                        string paramValue = Encoding.ASCII.GetString(data).Trim('\0', ' ');
                        decodedResponse.Add(paramCode, paramValue);
                    }
                    break;
                // String, Int32, Int16 and the FDR types add nothing here, so their codes are
                // absent unless a subclass handles them.
                default:
                    break;
            }
        }
        #endregion
        #region Private Method
        /// <summary>
        /// Dynamics the mapping.
        /// </summary>
        /// <param name="fileTemplate">The File Template.</param>
        /// <param name="fileData">The file data.</param>
        private void DynamicMapping(IFileTemplate fileTemplate, byte[] fileData)
        {
            uint index = fileTemplate.DataStartIndex;
            int fixedStringLength = 8;
            if (fileData != null && fileData.Length >= 4)
            {
                // Bytes 2 and 3 give 16 flags, most significant bit first; when byte 1 equals 1
                // and there are six bytes, bytes 4 and 5 extend this to 32.
                string firstByte = Convert.ToString(Convert.ToInt64(fileData[2]), 2).PadLeft(fixedStringLength, '0');
                string secondByte = Convert.ToString(Convert.ToInt64(fileData[3]), 2).PadLeft(fixedStringLength, '0');
                string ethernetadapter1or2 = string.Concat(firstByte, secondByte);
                if (fileData[1] == 1 && fileData.Length >= 6)
                {
                    string thirdByte = Convert.ToString(Convert.ToInt64(fileData[4]), 2).PadLeft(fixedStringLength, '0');
                    string fourthByte = Convert.ToString(Convert.ToInt64(fileData[5]), 2).PadLeft(fixedStringLength, '0');
                    ethernetadapter1or2 = string.Concat(ethernetadapter1or2, thirdByte, fourthByte);
                }
                // Splitting on an empty pattern gives one string per character plus empty ends,
                // which the filter drops.
                string[] bits = Regex.Split(ethernetadapter1or2, "");
                string[] arrayOfBits = bits?.Where(entry => !string.IsNullOrEmpty(entry)).ToArray();
                EthernetDiagFileTemplate ethernetTemplate = fileTemplate as EthernetDiagFileTemplate;
                if (ethernetTemplate != null)
                {
                    if (arrayOfBits.Length >= ethernetTemplate.ethernetDiagParameterData.Count)
                    {
                        foreach (ParameterDataStructure data in ethernetTemplate.ethernetDiagParameterData)
                        {
                            // The first visit stores the parameter's current Index; later calls
                            // get that stored value back, not a rewritten one.
                            uint templateIndex = Convert.ToUInt32(_templateIndexes.GetValue(data, key => data.Index));
                            // Order is used directly as a position in the flag string, position 0
                            // being the top bit of byte 2. Bytes 05 and 80 give 0000010110000000,
                            // so Orders 5, 7 and 8 are set; from DataStartIndex 10 with 4, 2 and 6
                            // bytes in that list order they get Index 10, 14 and 16.
                            if (data.Order != 0 && string.Equals(arrayOfBits[data.Order], "1"))
                            {
                                data.Index = index;
                                index = index + data.NumberOfBytes;
                            }
                            else
                            {
                                // Order 0 or a clear flag restores the template offset, undoing
                                // earlier dynamic placement.
                                data.Index = templateIndex;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
