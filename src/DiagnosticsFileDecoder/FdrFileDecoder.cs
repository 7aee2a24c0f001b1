/*
 * Extends FileDecoder with two extra field kinds, FDR error codes and FDR client status codes.
 * Each is read as a two-byte big-endian number and turned into a resource text through a fixed
 * lookup table. Any other data type falls through to the base decoder.
 */
using DiagnosticsFileDecoder.Properties;
using System;
using System.Collections.Generic;

namespace DiagnosticsFileDecoder
{
    public class FdrFileDecoder : FileDecoder
    {
        #region Data members

        /// <summary>
        /// Maps the numeric client status to its resource text. Codes 1 and 3, and any code above
        /// 8, have no entry.
        /// </summary>
        private Dictionary<int, string> _fdrClientStatusDictionary = new Dictionary<int, string>
        {
            {0, Resource.Fdr_ClientStatus_Init},
            {2, Resource.Fdr_ClientStatus_Operational},
            {4, Resource.Fdr_ClientStatus_Ready},
            {5, Resource.Fdr_ClientStatus_IpConfiguring},
            {6, Resource.Fdr_ClientStatus_Fallback},
            {7, Resource.Fdr_ClientStatus_UnConfigured},
            {8, Resource.Fdr_ClientStatus_CriticalFault}
        };

        /// <summary>
        /// Maps the numeric transfer error code to its resource text. The codes run from 0 to 17
        /// with no gaps.
        /// </summary>
        private Dictionary<int, string> _fdrErrorDictionary1 = new Dictionary<int, string>
        {
            {0, Resource.Fdr_TransferStatus_Uninitialized},
            {1, Resource.Fdr_TransferStatus_NoResponse},
            {2, Resource.Fdr_TransferStatus_NoFile},
            {3, Resource.Fdr_TransferStatus_CorruptFile},
            {4, Resource.Fdr_TransferStatus_EmptyFile},
            {5, Resource.Fdr_TransferStatus_ParametersInvalid},
            {6, Resource.Fdr_TransferStatus_CRCMismatch},
            {7, Resource.Fdr_TransferStatus_DeviceParameterMismatch},
            {8, Resource.Fdr_TransferStatus_FdrOperational},
            {9, Resource.Fdr_TransferStatus_NoFileHost},
            {10, Resource.Fdr_TransferStatus_SizeFail},
            {11, Resource.Fdr_TransferStatus_OpenFail},
            {12, Resource.Fdr_TransferStatus_ReadFail},
            {13, Resource.Fdr_TransferStatus_SectionCountMismatch},
            {14, Resource.Fdr_TransferStatus_InvalidFileName},
            {15, Resource.Fdr_TransferStatus_FileSizeIncorrect},
            {16, Resource.Fdr_TransferStatus_OpenFailServer},
            {17, Resource.Fdr_TransferStatus_ReadFailServer}
        };

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor already stores both arguments. These assignments set the same
        /// values again.
        /// </summary>
        public FdrFileDecoder(IFileTemplate fileTemplate, byte[] fileData) : base(fileTemplate, fileData)
        {
            _iFileTemplate = fileTemplate;
            _fileDataBytes = fileData;
        }

        #endregion

        #region Decode custom data fiels

        /// <summary>
        /// Both FDR cases read data[0] and data[1], so a parameter must be at least two bytes long
        /// or an IndexOutOfRangeException is thrown. Add throws if paramCode is already in the
        /// result.
        /// </summary>
        public override void FillDecodedResponse(DataType customDataType, byte[] data, string paramCode)
        {
            switch (customDataType)
            {
                case DataType.FDRError:
                    // The bytes are swapped before conversion, so on a little-endian host the
                    // first byte is the high byte. For example, {0x00, 0x06} gives 6, the
                    // CRC-mismatch text.
                    var errorCode = BitConverter.ToUInt16(new[] {data[1], data[0]}, 0);
                    // TryGetValue writes null into errorText when the code is absent, so "Unknown"
                    // is never what gets stored.
                    string errorText = "Unknown";
                    _fdrErrorDictionary1.TryGetValue(errorCode, out errorText);
                    decodedResponse.Add(paramCode, errorText);
                    break;

                case DataType.FDRStatus:
                    var statusCode = BitConverter.ToUInt16(new[] { data[1], data[0] }, 0);
                    string statusText = "";
                    // An unknown status code stores null, just as an unknown error code does.
                    _fdrClientStatusDictionary.TryGetValue(statusCode, out statusText);
                    decodedResponse.Add(paramCode, statusText);
                    break;

                default:
                    base.FillDecodedResponse(customDataType, data, paramCode);
                    break;
            }
        }

        #endregion

    }
}
