/*
 * Copies ten compatibility parameters between a byte buffer and the "RAM" configuration of the
 * device parameter model. Both directions walk the same name list, take offset and size from the
 * enums by parameter Id, and skip any parameter, attribute or value that is missing. On read, file
 * bytes are reversed into host order before being handed to the attribute; on write, the attribute
 * bytes are stored reversed into the buffer the base class produced. Exceptions are swallowed in
 * both entry points.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Files;
using System.Linq;
using AtsBasicVariableFileEncoder;
using ParametersManager.Architecture;
using AtsBasicParameterFileEncoders;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace AtsBasicCfgCheckCompatNotFactVarFileEncoder
{
    public class CfgCheckCompatNotFactVarFileEncoder : ParameterBasedVarFilesEncoder<CfgCheckCompatNotFactVar.CfgCheckCompatNotFactVarBytePosition, CfgCheckCompatNotFactVar.CfgCheckCompatNotFactVarByteSize>
    {
        /// <summary>
        /// Parameter names looked up in the RAM configuration; their order sets the order in which
        /// fields are read and written.
        /// </summary>
        private readonly string[] _paramArray = new[]
            {
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.VGP),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.VFD),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.C1CT),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.C1SV),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.C1SB),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.C1HV),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.CTVU),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.NCD),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.SCAL),
                nameof(CfgCheckCompatNotFactVar.ParamsOFCommonNotFactVarFile.PWVU),
            };

        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // A null list yields a boxed null, which Convert turns into 0; a count below 3 makes
            // Convert throw OverflowException.
            return Convert.ToUInt16(fileContentElements?.Count - 3);
        }

        protected override byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            try
            {
                // The configuration is fetched again on every call; when it is null the buffer
                // comes back untouched.
                var ramConfiguration = GetRamConfiguration();
                if (ramConfiguration != null)
                    UpdateIdentificationParameters(ref fileData, ramConfiguration, confName, currentUsecase);
            }
            catch (Exception)
            {
            }
            return fileData;
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            byte[] encodedData = null;
            try
            {
                // If the base call throws, null is returned; if the later step throws, the base
                // result is returned with whatever fields were already written.
                encodedData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
                encodedData = EnocdeParametersOfVariableFile(encodedData, confName);
            }
            catch (Exception)
            {
            }
            return encodedData;
        }

        private IConfiguration GetRamConfiguration()
        {
            IConfiguration ramConfiguration = null;
            // Any null link in the chain (kernel, provider, element, model) ends in a null result
            // instead of an exception.
            var deviceParametersModel = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")?.GetModel("DeviceParameters");
            if (deviceParametersModel != null)
            {
                var configuration = deviceParametersModel.GetConfiguration("RAM");
                if (configuration != null)
                    ramConfiguration = configuration;
            }
            return ramConfiguration;
        }

        private void UpdateIdentificationParameters(ref byte[] fileData, IConfiguration ramConfiguration, string confName, string currentUsecase)
        {
            foreach (var paramName in _paramArray)
            {
                var param = ramConfiguration?.GetParameter(paramName);
                if (param != null)
                {
                    var paramValue = param.GetAttribute("Value");
                    if (paramValue != null)
                    {
                        // Enum.Parse on param.Id throws unless the Id matches an enum member name
                        // exactly.
                        var bytePosOfParam = BytePosition(param);
                        var byteSizeOfParam = ByteSize(param);
                        var bytesFromFile = paramValue.AsBytes();
                        if (bytesFromFile != null)
                        {
                            // The buffer length follows the attribute's current byte count, not
                            // the field size; if the file is too short, the remaining bytes stay
                            // zero.
                            var bytes = new byte[bytesFromFile.Length];
                            for (int j = bytePosOfParam, k = 0; j < fileData.Length && k < byteSizeOfParam; j++, k++)
                                bytes[k] = fileData[j];

                            // Example: VFD bytes 0x12 0x34 at offset 0x02 become [0x34, 0x12] on a
                            // little-endian host. No reversal happens when the lengths differ.
                            if (bytesFromFile.Length == byteSizeOfParam && BitConverter.IsLittleEndian)
                                Array.Reverse(bytes);
                            UpdateBytesOfAttribute(paramValue, bytes, confName, currentUsecase);
                        }
                    }
                }
            }
        }

        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData, string confName)
        {
            var ramConfiguration = GetRamConfiguration();
            if (ramConfiguration != null)
                EncodeCompatibilityData(encodedData, ramConfiguration, confName);
            return encodedData;
        }

        private byte[] EncodeCompatibilityData(byte[] encodedData, IConfiguration ramConfiguration, string confName)
        {
            foreach (var paramName in _paramArray)
            {
                var param = ramConfiguration?.GetParameter(paramName);
                if (param != null)
                {
                    var attribute = param.GetAttribute("Value");
                    if (attribute != null)
                    {
                        // Returns the attribute's bytes for this configuration, or null to skip
                        // the field.
                        var bytes = GetAttributeValue(attribute, confName, false);
                        if (bytes != null)
                        {
                            var bytePos = BytePosition(param);
                            var byteCount = ByteSize(param);

                            // Writes the bytes in reverse: for a 2-byte field at offset 0x04,
                            // encodedData[4] = bytes[1] and encodedData[5] = bytes[0], the same
                            // order the read side undoes.
                            for (int i = bytePos, j = byteCount; i < bytePos + byteCount && j >= 0; i++, j--)
                                encodedData[i] = bytes[j - 1];
                        }
                    }
                }
            }
            return encodedData;
        }

        /// <summary>
        /// Field length from CommonNotFactVarFileInfoSize, matched by the parameter Id.
        /// </summary>
        private int ByteSize(IParameter param)
        {
            return Convert.ToInt32(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoSize), param.Id));
        }

        /// <summary>
        /// Field start from CommonNotFactVarFileInfoOffset, matched by the parameter Id.
        /// </summary>
        private int BytePosition(IParameter param)
        {
            return Convert.ToInt32(Enum.Parse(typeof(CfgCheckCompatNotFactVar.CommonNotFactVarFileInfoOffset), param.Id));
        }
    }
}
