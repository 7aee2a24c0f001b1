/*
 * Converts an assembly profile mapping of 27 input and 20 output parameters to and from a 96-byte
 * section buffer. The value used is the 105/106UnitySolutionAssemblyProfile attribute. EncodeData
 * packs the attribute bytes after two size bytes and then calls the base encoder. DecodeData runs
 * the base decoder first and pushes each word back through ChangeFrom. ValidateDecodeData compares
 * the same words and returns AssemblyMappingChange on the first difference. Parameter numbers are
 * fixed; the board type only changes which scanning groups GetGroup returns.
 */
using System;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    public class Assem104105 : EtherNetSection
    {
        public Assem104105(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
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
                    // 96 bytes = input-size byte + output-size byte + 94 bytes of mapping (27
                    // input words and 20 output words).
                    data = new byte[96];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.Assembly104105_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.Assembly104105_Advanced_DataIndex; }
        }

        #endregion // end data

        public override void EncodeData(ref byte[] datatoEncode)
        {
            byte[] inputSize = new byte[1];
            // Both size bytes are always written as 0 by this section.
            inputSize[0] = 0;
            byte[] outputSize = new byte[1];
            outputSize[0] = 0;
            byte[] ioScanParam = new byte[94];
            IGroup groupInput = GetGroup("Input");

            //Assignment 
            ushort startIndex = 163;
            // Inputs are P106–P132 (27 words) and outputs are P163–P182 (20 words) for every board
            // type.
            ushort extraOutput = 106;
            // With no input group, Data is left as it is and only base.EncodeData runs.
            if (groupInput != null)
            {
                int i = 0;
                for (int j = extraOutput; j <= extraOutput + 26; j++)
                {
                    // Names are built without padding, e.g. j = 106 gives "P106".
                    IParameter paramInput = groupInput.GetParameter("P" + j.ToString());
                    if (paramInput != null)
                    {
                        byte[] ioScanInputParamValue =
                            paramInput.GetAttribute("105/106UnitySolutionAssemblyProfile").AsBytes();
                        // Bytes are copied in the order AsBytes returns them. Assem100101 instead
                        // reverses each pair; here SwapAlternateBytes is the only reordering,
                        // applied to the whole array after both loops.
                        ioScanParam[i] = ioScanInputParamValue[0];
                        ioScanParam[i + 1] = ioScanInputParamValue[1];
                    }
                    // Advances for missing parameters too, so input j lands at byte (j - 106) * 2
                    // and the output block starts at byte 54 of ioScanParam.
                    i = i + 2;
                }
                groupInput = GetGroup("Output");
                for (int j = startIndex; j <= startIndex + 19; j++)
                {
                    IParameter paramInput = j < 10
                        ? (groupInput != null ? groupInput.GetParameter("P00" + j.ToString()) : null)
                        : (groupInput != null ? groupInput.GetParameter("P" + j.ToString()) : null);
                    if (paramInput != null)
                    {
                        byte[] ioScanOutputParamValue =
                            paramInput.GetAttribute("105/106UnitySolutionAssemblyProfile").AsBytes();
                        ioScanParam[i] = ioScanOutputParamValue[0];
                        ioScanParam[i + 1] = ioScanOutputParamValue[1];
                    }
                    i = i + 2;
                }
                SwapAlternateBytes(ioScanParam);

                // Data layout: byte 0 is the input size, byte 1 the output size, bytes 2–55 the
                // input words and bytes 56–95 the output words.
                int index = 0;
                Array.Copy(inputSize, 0, Data, index, inputSize.Length);
                index += inputSize.Length;
                Array.Copy(outputSize, 0, Data, index, outputSize.Length);
                index += outputSize.Length;
                Array.Copy(ioScanParam, 0, Data, index, ioScanParam.Length);
            }

            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Data is parsed only after this base call has run.
            base.DecodeData(ref uploadedData, currentUsecase);
            int index = 0;
            byte inputSize = Data[index];
            index++;
            byte outputSize = Data[index];
            index++;
            byte[] ioScanParam = new byte[94];
            IGroup groupInput = GetGroup("Input");

            //Assignment 
            ushort startIndex = 163;
            ushort extraOutput = 106;
            if (groupInput != null)
            {
                Array.Copy(Data, index, ioScanParam, 0, ioScanParam.Length);
                //input
                for (int j = extraOutput; j <= extraOutput + 26; j++)
                {
                    // Each word is read in buffer order, then run through SwapAlternateBytes
                    // before BitConverter turns it into a ushort.
                    byte[] ioScanInputParamValue = new[] { Data[index], Data[index + 1] };
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    IParameter paramInput = groupInput.GetParameter("P" + j);
                    // A missing parameter or attribute leaves the model as is, but index has
                    // already advanced, so later words stay aligned.
                    DecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                }
                //output
                groupInput = GetGroup("Output");
                for (int j = startIndex; j <= startIndex + 19; j++)
                {
                    byte[] ioScanInputParamValue = new[] { Data[index], Data[index + 1] };
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    IParameter paramInput = j < 10
                        ? (groupInput != null ? groupInput.GetParameter("P00" + j) : null)
                        : (groupInput != null ? groupInput.GetParameter("P" + j) : null);
                    DecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                }
            }
        }

        public override KernelInterfaces.Techno.TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            // This result stands unless a profile word differs below.
            KernelInterfaces.Techno.TypeOfDatasetChange datasetChangeType =
                base.ValidateDecodeData(ref uploadedData);
            int index = 0;
            byte inputSize = Data[index];
            index++;
            byte outputSize = Data[index];
            index++;
            byte[] ioScanParam = new byte[94];
            IGroup groupInput = GetGroup("Input");

            //Assignment 
            ushort startIndex = 163;
            ushort extraOutput = 106;

            if (groupInput != null)
            {
                Array.Copy(Data, index, ioScanParam, 0, ioScanParam.Length);

                //input
                bool isValueChange = false;
                for (int j = extraOutput; j <= extraOutput + 26; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index], Data[index + 1]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    string paramInputName = "P" + j;
                    IParameter paramInput = groupInput.GetParameter(paramInputName);
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                //output
                groupInput = GetGroup("Output");
                // Skipped entirely once an input word has been found to differ.
                for (int j = startIndex; !isValueChange && j <= startIndex + 19; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index], Data[index + 1]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    IParameter paramInput = j < 10
                        ? (groupInput != null ? groupInput.GetParameter("P00" + j) : null)
                        : (groupInput != null ? groupInput.GetParameter("P" + j) : null);
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                if (isValueChange)
                {
                    // A profile mismatch takes precedence over the base's change type.
                    datasetChangeType = KernelInterfaces.Techno.TypeOfDatasetChange.AssemblyMappingChange;
                }
            }
            return datasetChangeType;
        }

        /// <summary>
        /// Option boards use the Advance scanning groups and every other board type uses the
        /// Embbeded ones. Any name but "Input" selects the output group.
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
        /// Pushes the decoded value into the profile attribute through ChangeFrom, with this
        /// section as the source. Nothing happens when the parameter or the attribute is missing.
        /// </summary>
        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            if (parameter != null)
            {
                IExtendedAttribute valueAttr = parameter.GetAttribute("105/106UnitySolutionAssemblyProfile");
                ushort val = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (valueAttr != null)
                {
                    valueAttr.ChangeFrom(this, val, true);
                }
            }
        }

        /// <summary>
        /// Returns true only when the profile attribute's string differs from the decoded value
        /// formatted in invariant culture. A missing parameter or attribute counts as unchanged.
        /// </summary>
        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            bool changed = false;
            if (parameter != null)
            {
                IExtendedAttribute valueAttr = parameter.GetAttribute("105/106UnitySolutionAssemblyProfile");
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
