/*
 * Converts an I/O scanning assignment of 32 input and 32 output parameters to and from a 130-byte
 * section buffer. EncodeData reads each parameter's Value and packs the words plus two size bytes
 * into Data before the base encoder runs. DecodeData lets the base run first, then unpacks the
 * words back into the Value and CustomProfile attributes. ValidateDecodeData walks the same words
 * and reports AssemblyMappingChange on the first word that differs from CustomProfile. Parameter
 * numbering and group choice both depend on AdvancedBoardType, and all three paths must use the
 * same numbering for words to land on the right parameter.
 */
using System;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    public class Assem100101 : EtherNetSection
    {
        /// <summary>
        /// Encoding reads only Value and uses it both for the words and for the used-size count.
        /// Decoding writes both attributes, and validation compares only CustomProfile.
        /// </summary>
        private const string CustomProfile = "CustomProfile";
        private const string Value = "Value";

        public Assem100101(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        #region data
        protected override byte[] Data
        {
            get
            {
                if (data == null)
                {
                    // 130 bytes = 1 output-size byte + 1 input-size byte + 128 bytes of mapping
                    // (64 two-byte words).
                    data = new byte[130];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.Assembly100101_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.Assembly100101_Advanced_DataIndex; }
        }

        #endregion // end data

        /// <summary>
        /// Any exception is passed on to the caller, and base.EncodeData is then skipped, so this
        /// section does not reach the block.
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            int index = 0;
            byte[] inputSize = new byte[1];
            byte[] outputSize = new byte[1];
            // Holds 32 input words followed by 32 output words. A parameter that is missing leaves
            // its word at zero.
            byte[] ioScanParam = new byte[128];

            IGroup groupInput = GetGroup("Input");

            //Assignment 
            ushort extraOutput = 50;
            // Embedded boards map inputs P001–P032 and outputs P051–P082. Option boards shift both
            // ranges by 100, giving P101–P132 and P151–P182.
            ushort startIndex = 1;
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                startIndex = 101;
                extraOutput = 150;
            }

            int inPutMaxUsedIndex = 0;
            // With no input group, nothing is written into Data and the output side is skipped
            // too. base.EncodeData still runs on whatever Data already holds.
            if (groupInput != null)
            {
                int i = 0;
                byte inputSizeBytevalue;
                for (int j = startIndex; j <= startIndex + 31; j++)
                {
                    // Uses a three-digit zero-padded name, e.g. j = 7 gives "P007" and j = 151
                    // gives "P151".
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput != null ? groupInput.GetParameter(paramInputName) : null;
                    if (paramInput != null)
                    {
                        // Keeps the offset of the last parameter whose value is not "0", which is
                        // not a count. With P001–P005 set and P006–P032 at "0" on an Embedded
                        // board it ends at 4, so the size byte becomes 5. A zero between used
                        // entries does not lower it, and an all-zero group still yields a size of
                        // 1.
                        if (!paramInput.GetAttribute(Value).AsString().Equals("0"))
                            inPutMaxUsedIndex = j-startIndex;
                        byte[] ioScanInputParamValue = paramInput.GetAttribute(Value).AsBytes();
                        // The two bytes from AsBytes are stored in reverse order in this slot.
                        // SwapAlternateBytes then runs over the whole array once both loops are
                        // done.
                        ioScanParam[i] = ioScanInputParamValue[1];
                        ioScanParam[i + 1] = ioScanInputParamValue[0];
                    }
                    // The slot advances even for a missing parameter, so each word keeps a fixed
                    // position: input j sits at byte (j - startIndex) * 2 of ioScanParam.
                    i = i + 2;
                }
                inputSizeBytevalue = Convert.ToByte((inPutMaxUsedIndex + 1));
                inputSize[0] = inputSizeBytevalue;

                //output
                IGroup groupOutput = GetGroup("Output");
                // Reused as the output counter and reset here, so input entries cannot raise the
                // output size.
                inPutMaxUsedIndex = 0;
                int outPutEmbededStartIndex = extraOutput + 1;
                for (int j = outPutEmbededStartIndex; j <= outPutEmbededStartIndex + 31; j++)
                {
                    string paramInputName = "P" + j.ToString("000");
                    IParameter param = groupOutput != null ? groupOutput.GetParameter(paramInputName) : null;
                    if (param != null)
                    {
                        if (!param.GetAttribute(Value).AsString().Equals("0"))
                            inPutMaxUsedIndex = j - outPutEmbededStartIndex;
                        byte[] ioScanOutputParamValue = param.GetAttribute(Value).AsBytes();
                        ioScanParam[i] = ioScanOutputParamValue[1];
                        ioScanParam[i + 1] = ioScanOutputParamValue[0];
                    }
                    i = i + 2;
                }
                SwapAlternateBytes(ioScanParam);
                inputSizeBytevalue = Convert.ToByte((inPutMaxUsedIndex + 1));
                outputSize[0] = inputSizeBytevalue;

                int index1 = 0;
                // Layout written into Data: byte 0 is the output size, byte 1 the input size,
                // bytes 2–65 the input words and bytes 66–129 the output words.
                Array.Copy(outputSize, 0, Data, index1, outputSize.Length);
                index1 += outputSize.Length;
                Array.Copy(inputSize, 0, Data, index1, inputSize.Length);
                index1 += inputSize.Length;

                //copy ioscan data
                Array.Copy(ioScanParam, 0, Data, index1, ioScanParam.Length);
            }
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Everything below reads Data only after this base call has run.
            base.DecodeData(ref uploadedData, currentUsecase);
            int index = 0;
            // Bytes 0 and 1 are the two size bytes, so the mapping words start at offset 2.
            byte inputSize = Data[index];
            index++;
            byte outputSize = Data[index];
            index++;
            byte[] ioScanParam = new byte[128];
            IGroup groupInput = GetGroup("Input");

            //Assignment 
            ushort extraOutput = 50;
            // Uses the same Embedded/Option numbering as EncodeData, so each word decodes back
            // onto the parameter it came from.
            ushort startIndex = 1;
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                startIndex = 101;
                extraOutput = 150;
            }

            if (groupInput != null)
            {
                Array.Copy(Data, index, ioScanParam, 0, ioScanParam.Length);
                //input
                for (int j = startIndex; j <= startIndex + 31; j++)
                {
                    // Each word is taken with its two bytes reversed and passed through
                    // SwapAlternateBytes before BitConverter reads it as a ushort.
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index + 1], Data[index]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput.GetParameter(paramInputName);
                    // A missing parameter is ignored, but index has already moved on, so later
                    // words keep their positions.
                    DecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                }
                //output
                groupInput = GetGroup("Output");
                int outPutEmbededStartIndex = extraOutput + 1;
                for (int j = outPutEmbededStartIndex; j <= outPutEmbededStartIndex + 31; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index + 1],Data[index]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput != null ? groupInput.GetParameter(paramInputName) : null;
                    DecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                }
            }
        }

        public override KernelInterfaces.Techno.TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            // The base result is returned unchanged unless a mapping word differs below.
            KernelInterfaces.Techno.TypeOfDatasetChange datasetChangeType =
                base.ValidateDecodeData(ref uploadedData);
            int index = 0;
            byte inputSize = Data[index];
            index++;
            byte outputSize = Data[index];
            index++;
            byte[] ioScanParam = new byte[128];
            IGroup groupInput = GetGroup("Input");
            //Assignment 
            ushort extraOutput = 50;
            ushort startIndex = 1;
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                startIndex = 101;
                extraOutput = 150;
            }
            if (groupInput != null)
            {
                Array.Copy(Data, index, ioScanParam, 0, ioScanParam.Length);

                //input
                bool isValueChange = false;
                // Walks the same 64 words as DecodeData but only compares them. The first mismatch
                // ends this loop, and the output loop then does not run because its condition also
                // tests isValueChange.
                for (int j = startIndex; j <= startIndex + 31; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index + 1], Data[index]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput.GetParameter(paramInputName);
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                //output
                groupInput = GetGroup("Output");
                int outPutEmbededStartIndex = extraOutput + 1;
                for (int j = outPutEmbededStartIndex; !isValueChange && j <= outPutEmbededStartIndex + 31; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index + 1],Data[index]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput != null ? groupInput.GetParameter(paramInputName) : null;
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                if (isValueChange)
                {
                    // A mapping difference overrides whatever change type the base reported.
                    datasetChangeType = KernelInterfaces.Techno.TypeOfDatasetChange.AssemblyMappingChange;
                }
            }
            return datasetChangeType;
        }

        /// <summary>
        /// Any name other than "Input" returns an output group. Option boards use the Advance
        /// groups; Embedded and any other board type use the Embbeded groups.
        /// </summary>
        protected IGroup GetGroup(string groupName)
        {
            if (groupName.Equals("Input"))
            {
                if (AdvancedBoardType == AdvancedBoardType.Option)
                {
                    return deviceParametersModel.GetGroup("InPutAdvanceScanningParameters");
                }
                return deviceParametersModel.GetGroup("InPutEmbbededScanningParameters");
            }
            if (AdvancedBoardType == AdvancedBoardType.Option)
            {
                return deviceParametersModel.GetGroup("OutPutAdvanceScanningParameters");
            }
            return deviceParametersModel.GetGroup("OutPutEmbbededScanningParameters");
        }

        /// <summary>
        /// Writes the decoded ushort into Value and CustomProfile, each only if present. This way a
        /// later encode (which reads Value) and a validation (which reads CustomProfile) both see
        /// the uploaded word.
        /// </summary>
        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            if (parameter != null)
            {
                IExtendedAttribute valueAttr = parameter.GetAttribute(Value);
                IExtendedAttribute valueAttr1 = parameter.GetAttribute(CustomProfile);
                if (valueAttr != null)
                {
                    UpdateAttributeValue(valueAttr, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
                if (valueAttr1 != null)
                {
                    UpdateAttributeValue(valueAttr1, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
            }
        }

        /// <summary>
        /// Returns true only when the parameter has a CustomProfile attribute whose string differs
        /// from the decoded number in invariant culture. For example, attribute "258" against a
        /// decoded 259 is a change. A missing parameter or attribute counts as unchanged.
        /// </summary>
        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            bool changed = false;
            if (parameter != null)
            {
                IExtendedAttribute valueAttr = parameter.GetAttribute(CustomProfile);
                ushort val = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (valueAttr != null)
                {
                    changed = !(valueAttr.AsString().Equals(val.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return changed;
        }
    }
}
