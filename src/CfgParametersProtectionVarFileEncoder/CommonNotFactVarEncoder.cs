/*
 * Encodes a variable file and restores parameters from it, adding a block of per-parameter
 * protection flags after the fixed header fields. GetEncodedData lets the base class build the
 * bytes, then writes one bit per protectable parameter, placed by its ValRank attribute and set
 * from its Hidden attribute, starting at byte 5. UpdateParamteresOfVariableFile reverses this: it
 * reads the same number of flag bytes from byte 5 and writes each bit back into the matching
 * Hidden attribute. Both directions fetch the same parameter group through the kernel and size the
 * block with GetMaxValRank, so they agree only while the set of ranks is unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanratraVarFileEncoder;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Parameters;

namespace CfgParametersProtectionVarFileEncoder
{
    /// <summary>
    /// Supplied to the base class as its position type argument, one value per header field.
    /// </summary>
    public enum CfgParametersProtectionVarBytePosition
    {
        ULR = 0,
        DLR = 1,
        PCD = 2,
        LAC = 4
    }

    /// <summary>
    /// Field widths in bytes, paired by name with the positions above.
    /// </summary>
    public enum CfgParametersProtectionVarByteSize
    {
        ULR = 1,
        DLR = 1,
        PCD = 2,
        LAC = 1
    }

    public class CommonNotFactVarEncoder : ParamBasedVarFilesEncoder<CfgParametersProtectionVarBytePosition, CfgParametersProtectionVarByteSize>
    {
        private const ushort NumberOfItemsInFile = 5;
        private const string ModelPath = "LANRATRA#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// The flag block starts right after the header fields: PCD spans bytes 2 and 3 and LAC
        /// ends at byte 4.
        /// </summary>
        private const ushort ParametersProtectFlagIndex = 5;

        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // The count is fixed at 5 whatever elements are passed in.
            return NumberOfItemsInFile;
        }
        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            var encodedData = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
            // The base builds the header bytes first, and the flags are then written into that
            // same buffer from index 5, so it must already be long enough to hold them.
            encodedData = this.EnocdeParametersOfVariableFile(encodedData);
            return encodedData;
        }

        private byte[] EnocdeParametersOfVariableFile(byte[] encodedData)
        {
            // Any missing link from brick to model, group or parameter list leaves the data
            // exactly as the base produced it.
            var parametersManager = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(ModelPath);
            if (parametersManager != null)
            {
                var deviceParametersModel = parametersManager.GetModel("DeviceParameters");
                if (deviceParametersModel != null)
                {
                    var protectableParameterListGroup = deviceParametersModel.GetGroup("ProtectableParameterList");
                    if (protectableParameterListGroup != null)
                    {
                        var protectableParameterList = protectableParameterListGroup.GetParameters();
                        if (protectableParameterList != null)
                        {
                            var maxValRank = GetMaxValRank(protectableParameterList);
                            // One bit per rank from 0 up to the highest rank; bits for ranks that
                            // no parameter uses stay false.
                            var bitsArray = new BitArray(maxValRank);
                            foreach (var paramater in protectableParameterList)
                            {
                                var isHiddenAttribute = paramater.GetAttribute("Hidden");
                                var valRank = paramater.GetAttribute("ValRank");
                                // Parameters lacking either attribute are skipped.
                                if (isHiddenAttribute != null && valRank != null)
                                {
                                    // ushort.Parse throws if the rank text is not a whole number
                                    // from 0 to 65535, which stops the encoding.
                                    var valRankIndex = ushort.Parse((string)valRank.AsObject());
                                    if (valRankIndex < maxValRank)
                                    {
                                        bitsArray[valRankIndex] = isHiddenAttribute.AsBoolean();
                                        var temp = isHiddenAttribute.AsBoolean();
                                    }
                                }
                            }
                            // With ranks 3 and 9 the array has 10 bits, so two bytes land at
                            // indices 5 and 6, rank 9 being bit 1 of byte 6.
                            BitArrayToByteArray(bitsArray).CopyTo(encodedData, ParametersProtectFlagIndex);
                        }
                    }
                }
            }

            return encodedData;
        }

        private int GetMaxValRank(IList<IParameter> protectableParameters)
        {
            // Returns the highest ValRank plus one, the bit count needed: ranks 3 and 9 give 10.
            // With no ranked parameters DefaultIfEmpty makes it 1, so one zero byte is still
            // written.
            return protectableParameters.Select(parameter => parameter.GetAttribute("ValRank"))
                .Where(valRankAttribute => valRankAttribute != null)
                .Select(valRankAttribute => Convert.ToInt32(valRankAttribute.AsDisplayedValue())).DefaultIfEmpty(0).Max() + 1;
        }

        protected override byte[] UpdateParamteresOfVariableFile(byte[] fileData, string confName, string currentUsecase)
        {
            var parametersManager = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(ModelPath);
            if (parametersManager != null)
            {
                var deviceParametersModel = parametersManager.GetModel("DeviceParameters");
                if (deviceParametersModel != null)
                {
                    var protectableParameterListGroup = deviceParametersModel.GetGroup("ProtectableParameterList");
                    if (protectableParameterListGroup != null)
                    {
                        var protectableParameterList = protectableParameterListGroup.GetParameters();
                        if (protectableParameterList != null)
                        {
                            // The byte count comes from the highest rank, matching the bytes the
                            // encoder wrote: a highest rank of 10 reads 2 bytes.
                            var maxValRank = GetMaxValRank(protectableParameterList);
                            var byteNumber= maxValRank / 8;
                            if (maxValRank % 8 != 0)
                            {
                                byteNumber++;
                            }

                            // A null result leaves the parameters untouched and the data returned
                            // as it came.
                            var flags = this.CopyBytesFrom(fileData, ParametersProtectFlagIndex, byteNumber);
                            if (flags != null)
                            {
                                // The array holds every bit of the bytes read, so 10 ranks give 16
                                // bits; the length check below bounds each index to that.
                                var bitsArray = new BitArray(flags);
                                foreach (var paramater in protectableParameterList)
                                {
                                    var isHiddenAttribute = paramater.GetAttribute("Hidden");
                                    var valRank = paramater.GetAttribute("ValRank");
                                    if (isHiddenAttribute != null && valRank != null)
                                    {
                                        var valRankIndex = ushort.Parse((string)valRank.AsObject());
                                        if (valRankIndex < bitsArray.Length)
                                        {
                                            // Each Hidden attribute takes its stored bit, with
                                            // this encoder passed as the source of the change.
                                            isHiddenAttribute.ChangeFrom(this, bitsArray[valRankIndex], true);
                                            var temp = isHiddenAttribute.AsBoolean();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The file bytes are returned as given; only the parameters change.
            return fileData;
        }

        /// <summary>
        /// Packs the bits into the fewest whole bytes, rounding up: 10 bits give 2 bytes, the top 6
        /// bits of the second zero. BitArray.CopyTo puts bit 0 in the lowest bit of the first byte.
        /// </summary>
        private byte[] BitArrayToByteArray(BitArray bits)
        {
            var byteNumber = bits.Count / 8;
            if (bits.Count % 8 != 0)
            {
                byteNumber++;
            }
            byte[] ret = new byte[byteNumber];
            bits.CopyTo(ret, 0);
            return ret;
        }
    }
}
