/*
 * Moves ten identification parameters between the RAM configuration of the device parameter model
 * and fixed byte positions in a variable file. Encoding runs the base encoder first and then
 * writes each parameter's value bytes, reversed, at its offset in that output. Decoding reads the
 * bytes at the same offsets, reverses them on little-endian hosts and stores them in the
 * parameter's Value attribute. Both paths skip all work when the model lookup returns null.
 */
using Ats48PlusVariableFileEncoder;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CfgCheckCompatNotFactVarFileEncoder
{
    public class CfgCheckCompatNotFactVarFileEncoder : ParameterBasedVarFilesEncoder<CfgCheckCompatNotFactVar.CfgCheckCompatNotFactVarBytePosition, CfgCheckCompatNotFactVar.CfgCheckCompatNotFactVarByteSize>
    {
        /// <summary>
        /// The order sets the processing order, and each parameter's Id must name a member of both
        /// the offset and size enums, or Enum.Parse throws.
        /// </summary>
        private readonly string[] _paramArray = { "VGP", "VFD", "C1CT", "C1SV", "C1SB", "C1HV", "CTVU", "NCD", "SCAL", "PWVU" };

        #region overridden methods
        /// <summary>
        /// For example, 13 elements give 12; with fewer than 3 elements the cast wraps, so 2
        /// elements give 65535.
        /// </summary>
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // External module and Common NFVC args are not identification parameters.
            return (ushort)(fileContentElements.Count - 3);
        }

        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            // Any exception is swallowed, and the bytes come back exactly as passed in; attribute
            // updates made before the failure stay.
            try
            {
                // Get the Access to Parameter configuration on DEV
                var acessModel = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
                if (acessModel != null)
                {
                    var ramConfiguration = acessModel.GetConfiguration("RAM");
                    UpdateIdentificationParameters(ref fileData, ramConfiguration, confName, currentUsecase);
                }
            }
            catch (Exception)
            {
            }
            return fileData;
        }

        /// <summary>
        /// Reads file bytes into attributes only; fileData itself is never written here, despite
        /// the ref.
        /// </summary>
        private void UpdateIdentificationParameters(ref byte[] fileData, IConfiguration ramConfiguration, string confName, string currentUsecase)
        {
            foreach (var paramLabel in _paramArray)
            {
                var parameter = ramConfiguration.GetParameter(paramLabel);
                var valueAttribute = parameter?.GetAttribute("Value");
                if (valueAttribute != null)
                {
                    var paramId = parameter.Id;

                    var paramStartPos = (int)(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoOffset), paramId));
                    var paramByteSize = (int)(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoSize), paramId));
                    var paramBytes = valueAttribute.AsBytes();

                    if (paramBytes != null)
                    {
                        // The buffer length follows the attribute's current value, while the copy
                        // stops at the field size or the end of fileData, so extra bytes stay
                        // zero.
                        var readParamBytes = new byte[paramBytes.Length];

                        for (int i = paramStartPos, j = 0; i < fileData.Length && j < paramByteSize; i++, j++)
                        {
                            readParamBytes[j] = fileData[i];
                        }

                        // Only the full field is reversed: VGP bytes 0x12,0x34 at offsets 0 and 1
                        // become 0x34,0x12, the reverse of the order EncodeCompatibilityData
                        // writes.
                        if ((paramBytes.Length == paramByteSize) && BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(readParamBytes);
                        }

                        UpdateBytesOfAttribute(valueAttribute, readParamBytes, confName, currentUsecase);
                    }
                }
            }
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            // Parameter bytes are written after the base output, so they overwrite whatever the
            // base wrote at those offsets.
            var encodedData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);

            encodedData = EnocdeParametersOfVariableFile(encodedData, confName);

            return encodedData;
        }

        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData, string confName)
        {
            // Same lookup as the decode path, but with no exception handling, so a failing
            // Enum.Parse reaches the caller.
            var acessModel = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
            if (acessModel != null)
            {
                var ramConfiguration = acessModel.GetConfiguration("RAM");
                // The return value is not used because the array is changed in place.
                EncodeCompatibilityData(encodedData, ramConfiguration, confName);
            }
            return encodedData;
        }

        private byte[] EncodeCompatibilityData(byte[] encodedData, IConfiguration ramConfiguration, string confName)
        {
            foreach (var identParam in _paramArray)
            {
                var parameter = ramConfiguration.GetParameter(identParam);
                var valueAttribute = parameter?.GetAttribute("Value");

                if (valueAttribute != null)
                {
                    var paramValueBytes = GetAttributeValue(valueAttribute, confName, false);
                    if (paramValueBytes != null)
                    {
                        var paramStartPos = (int)(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoOffset), parameter.Id));
                        var paramByteSize = (int)(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoSize), parameter.Id));

                        // j starts at the field size and counts down, so for VFD at offset 2,
                        // encodedData[2] gets paramValueBytes[1] and encodedData[3] gets
                        // paramValueBytes[0]; NCD copies byte 0 to offset 14. paramValueBytes must
                        // hold at least the field size.
                        for (int i = paramStartPos, j = paramByteSize; (i < (paramStartPos + paramByteSize)) && j >= 0; i++, j--)
                        {
                            encodedData[i] = paramValueBytes[j - 1];
                        }
                    }
                }
            }
            return encodedData;
        }
        #endregion
    }
}
