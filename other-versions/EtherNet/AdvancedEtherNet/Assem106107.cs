/*
 * Handles an assembly section whose encode and decode are passed straight to the base class, while
 * validation compares a 46-word profile mapping against the parameter model. ValidateDecodeData
 * runs the base check first. It then reads words from offset 2 of Data for inputs P007–P032 and
 * outputs P63–P82 in the embedded scanning groups. On the first word that differs from the
 * 105/106UnitySolutionAssemblyProfile attribute, it reports AssemblyMappingChange.
 */
using System;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvancedEtherNet
{
    public class Assem106107 : EtherNetSection
    {
        public Assem106107(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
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
                    // 96-byte buffer; validation reads the words in bytes 2–93 after the two
                    // leading bytes.
                    data = new byte[96];
                }
                return data;
            }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.Assembly106107_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.Assembly106107_Advanced_DataIndex; }
        }

        #endregion // end data

        /// <summary>
        /// No mapping work happens here; the buffer goes to the base encoder as it is.
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);
        }

        public override KernelInterfaces.Techno.TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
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
            ushort startIndex = 63;
            // Inputs run from 7 to 32 (26 words) and outputs from 63 to 82 (20 words). This is the
            // same on every board type.
            ushort extraOutput = 7;

            if (groupInput != null)
            {
                Array.Copy(Data, index, ioScanParam, 0, ioScanParam.Length);

                //input
                bool isValueChange = false;
                for (int j = extraOutput; j <= extraOutput + 25 ; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index], Data[index + 1]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    // Input names are zero-padded, e.g. j = 7 gives "P007".
                    string paramInputName = "P" + j.ToString("000");
                    IParameter paramInput = groupInput.GetParameter(paramInputName);
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                //output
                groupInput = GetGroup("Output");
                // Does not run once an input word has differed.
                for (int j = startIndex; !isValueChange && j <= startIndex + 19; j++)
                {
                    byte[] ioScanInputParamValue = new byte[]
                                                       {Data[index], Data[index + 1]};
                    index = index + 2;
                    SwapAlternateBytes(ioScanInputParamValue);
                    // Names for j of 10 and above are not padded, so j = 63 looks up "P63".
                    IParameter paramInput = null;
                    if (j < 10)
                    {
                        string paramInputName = "P" + j.ToString("000");
                        paramInput = groupInput != null ? groupInput.GetParameter(paramInputName) : null;
                    }
                    else
                        paramInput = groupInput != null ? groupInput.GetParameter("P" + j) : null;
                    isValueChange = ValidateDecodeIoScanParamValue(paramInput, ioScanInputParamValue);
                    if (isValueChange)
                        break;
                }
                if (isValueChange)
                {
                    // A mapping difference replaces the base's change type.
                    datasetChangeType = KernelInterfaces.Techno.TypeOfDatasetChange.AssemblyMappingChange;
                }
            }
            return datasetChangeType;
        }

        /// <summary>
        /// Always uses the embedded scanning groups, whatever the board type. Any name other than
        /// "Input" returns the output group.
        /// </summary>
        protected IGroup GetGroup(string groupName)
        {
            if (groupName.Equals("Input"))
            {
              return deviceParametersModel.GetGroup("InPutEmbbededScanningParameters");              
            }
            return deviceParametersModel.GetGroup("OutPutEmbbededScanningParameters");
        }

        /// <summary>
        /// Writes the decoded value into the profile attribute through ChangeFrom, with this
        /// section as the source, when both the parameter and the attribute exist.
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
        /// Returns true only when the profile attribute's invariant-culture string differs from the
        /// decoded ushort. A missing parameter or attribute counts as unchanged.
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
