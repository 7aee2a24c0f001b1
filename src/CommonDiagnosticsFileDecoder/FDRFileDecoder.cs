/*
 * Extends the byte decoder with two entries whose values come from the device's parameters manager
 * rather than from the file bytes. The manager is taken from the device brick at construction.
 * FillDecodedResponse reads the attribute at FDRPath or FDSPath when a template parameter has type
 * FDRError or FDRStatus, and every other type falls through to FileDecoder. Derived decoders
 * change which device parameters are read by overriding the two paths.
 */
using ParametersManager.Architecture;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using CommonDiagnosticsFileDecoder.Properties;

namespace CommonDiagnosticsFileDecoder
{
    public class FdrFileDecoder : FileDecoder
    {
        /// <summary>
        /// Stays null when no device brick is given, and then the FDR entries are left out of the
        /// result.
        /// </summary>
        protected IParametersManagerPort _parameterManager;

        /// <summary>
        /// Gets the FDR path.
        /// </summary>
        protected virtual string FDRPath => "MDL#DeviceParameters|CFG#RAM|PRM#FDR1|ATB#Value";

        /// <summary>
        /// Gets the FDS path.
        /// </summary>
        protected virtual string FDSPath => "MDL#DeviceParameters|CFG#RAM|PRM#FDS1|ATB#Value";
        
        /// <summary>
        /// Client status codes mapped to localized texts; keys run 0 to 10 with no entry for 3.
        /// </summary>
        readonly Dictionary<int, string> _fdrClientStatusDictionary = new Dictionary<int, string>()
        {
            {0, Resource.Fdr_ClientStatus_Init },
            {1, Resource.Fdr_ClientStatus_Idle },
            {2, Resource.Fdr_ClientStatus_Operational },
            {4, Resource.Fdr_ClientStatus_Ready },
            {5, Resource.Fdr_ClientStatus_IpConfiguring},
            {6, Resource.Fdr_ClientStatus_Fallback },
            {7, Resource.Fdr_ClientStatus_UnConfigured },
            {8, Resource.Fdr_ClientStatus_Get }, 
            {9, Resource.Fdr_ClientStatus_Set },
            {10, Resource.Fdr_ClientStatus_App },
        };

        /// <summary>
        /// Transfer status codes 0 through 17 mapped to localized texts.
        /// </summary>
        readonly Dictionary<int, string> _fdrErrorDictionary1 = new Dictionary<int, string>()
        {
            {0, Resource.Fdr_TransferStatus_No },
            {1, Resource.Fdr_TransferStatus_NoResponse },
            {2, Resource.Fdr_TransferStatus_NoFile },
            {3, Resource.Fdr_TransferStatus_CorruptFile },
            {4, Resource.Fdr_TransferStatus_EmptyFile },
            {5, Resource.Fdr_TransferStatus_ParametersInvalid },
            {6, Resource.Fdr_TransferStatus_CRCMismatch },
            {7, Resource.Fdr_TransferStatus_DeviceParameterMismatch },
            {8, Resource.Fdr_TransferStatus_FdrOperational },
            {9, Resource.Fdr_TransferStatus_NoFileHost },
            {10, Resource.Fdr_TransferStatus_SizeFail },
            {11, Resource.Fdr_TransferStatus_OpenFail },
            {12, Resource.Fdr_TransferStatus_ReadFail },
            {13, Resource.Fdr_TransferStatus_SectionCountMismatch },
            {14, Resource.Fdr_TransferStatus_InvalidFileName },
            {15, Resource.Fdr_TransferStatus_FileSizeIncorrect },
            {16, Resource.Fdr_TransferStatus_OpenFailServer },
            {17, Resource.Fdr_TransferStatus_ReadFailServer },
        };

        #region Constructor
        /// <summary>
        ///     Initializes a new instance of the <see cref="FdrFileDecoder"/> class.
        /// </summary>
        /// <param name="fileTemplate">The descriptor.</param>
        /// <param name="fileData">The file data.</param>
        /// <param name="deviceBrick">The device brick.</param>
        public FdrFileDecoder(IFileTemplate fileTemplate, byte[] fileData, IDeviceBrick deviceBrick)
            : base(fileTemplate, fileData)
        {
            _iFileTemplate = fileTemplate;
            _fileDataBytes = fileData;
            if (deviceBrick != null)
            {
                _parameterManager = deviceBrick.ParametersManager;
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Fills the decoded response.
        /// </summary>
        /// <param name="customDataType">Type of the custom data.</param>
        /// <param name="data">The data.</param>
        /// <param name="paramCode">The parameter code.</param>
        public override void FillDecodedResponse(DataType customDataType, byte[] data, string paramCode)
        {
            // For the two FDR types the data bytes are ignored, and the value is the attribute's
            // string form at the moment of decoding.
            switch (customDataType)
            {
                case DataType.FDRError:
                    {
                        // The null-conditional call gives null when there is no parameters
                        // manager, and a null attribute from either cause adds nothing for this
                        // code.
                        ParametersManager.Valorizations.Attributes.IAttribute errorAttribute =_parameterManager?.GetAttribute(FDRPath);
                        if (errorAttribute != null)
                        {
                            // Add throws if another parameter already used the same code.
                            decodedResponse.Add(paramCode, errorAttribute.AsString());

                        }
                    }
                    break;
                case DataType.FDRStatus:
                    {
                        // Same pattern as the error entry, reading the status path instead.
                        ParametersManager.Valorizations.Attributes.IAttribute fdrStatusAttribute =_parameterManager?.GetAttribute(FDSPath);
                        if (fdrStatusAttribute != null)
                        {
                            decodedResponse.Add(paramCode, fdrStatusAttribute.AsString());
                        }
                    }
                    break;
                default:
                    // MAC, IP, integer, byte and ASCII types are decoded from the bytes by the
                    // base class.
                    base.FillDecodedResponse(customDataType, data, paramCode);
                    break;
            }
        }
        #endregion
    }
}
