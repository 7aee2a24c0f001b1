using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Globalization;
using KernelInterfaces.Techno;

namespace EtherNet.BasicEtherNet
{
    /// <summary>
    /// This class handles IoScan Input Output segment. It provides methodsto encode and decode technological data based.
    /// </summary>
    public class IoScanning : EtherNetSection
    {
        private int _startOutputParamNumber;
        private int _startInputParamNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoScanning"/> class.
        /// </summary>
        /// <param name="deviceParametersModel">The device parameters model.</param>
        /// <param name="etherNetConfConstants">The ether net conf constants.</param>
        public IoScanning(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        protected override byte[] Data
        {
            // The block is 130 bytes: an output row count, an input row count, then 128 bytes
            // holding 32 input words followed by 32 output words.
            get { return _data ?? (_data = new byte[130]); }
        }

        /// <summary>
        /// Gets the HeaderIndex.
        /// </summary>
        /// <value>
        /// The HeaderIndex.
        /// </value>
        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.IoScanParam_Basic_HeaderIndex; }
        }

        /// <summary>
        /// Gets the DataIndex.
        /// </summary>
        /// <value>
        /// The DataIndex.
        /// </value>
        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.IoScanParam_Basic_DataIndex; }
        }

        /// <summary>
        /// Encode data.
        /// </summary>
        /// <param name="dataToEncode">The data to encode.</param>
        public override void EncodeData(ref byte[] dataToEncode)
        {
            // The output count is written first in Data (byte 0) even though inputs are filled
            // first in the word list.
            byte[] maxOutputDataRows = new byte[1];
            byte[] maxInputDataRows = new byte[1];
            byte[] inputOutputBytesIoScanningValues = new byte[128];

            try
            {
                // Encode input data
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                // This must run before the loops, because it sets the start numbers: inputs P001
                // to P032, outputs P051 to P082.
                GetCorrectInputAndOutputAddress();

                if (null != ioScanningInputOuputGroup)
                {
                    int firstRowMaxDataFilled = 0;
                    int maxFilledDataRowNumber = 0;
                    int rowNumber = 0;

                    // Fill MW input data
                    for (int i = _startInputParamNumber; i <= _startInputParamNumber + 31; i++)
                    {
                        maxFilledDataRowNumber = MaxFilledDataRowNumber(i, ioScanningInputOuputGroup, maxFilledDataRowNumber, rowNumber, inputOutputBytesIoScanningValues
                        , firstRowMaxDataFilled);

                        rowNumber++;
                        firstRowMaxDataFilled += 2;
                    }
                    // The count is the index of the last non-zero row plus 1. For example, if P001
                    // to P003 are set, the count is 3. An all-zero list still gives 1.
                    maxInputDataRows[0] = Convert.ToByte(maxFilledDataRowNumber + 1);
                    maxFilledDataRowNumber = 0;

                    // Fill MW output data
                    ioScanningInputOuputGroup = GetGroup("Output");
                    rowNumber = 0;
                    for (int i = _startOutputParamNumber; i <= _startOutputParamNumber + 31; i++)
                    {
                        maxFilledDataRowNumber = MaxFilledDataRowNumber(i, ioScanningInputOuputGroup, maxFilledDataRowNumber, rowNumber, inputOutputBytesIoScanningValues
                        , firstRowMaxDataFilled);

                        rowNumber++;
                        firstRowMaxDataFilled += 2;
                    }
                    maxOutputDataRows[0] = Convert.ToByte(maxFilledDataRowNumber + 1);

                    // The swap applies to the whole 128-byte list at once, after both loops. This
                    // is why MaxFilledDataRowNumber writes each word high byte first.
                    SwapAlternateBytes(inputOutputBytesIoScanningValues);

                    int localIndex = 0;

                    Array.Copy(maxOutputDataRows, 0, Data, 0, maxOutputDataRows.Length);
                    localIndex += maxOutputDataRows.Length;
                    Array.Copy(maxInputDataRows, 0, Data, localIndex, maxInputDataRows.Length);

                    localIndex += maxInputDataRows.Length;
                    Array.Copy(inputOutputBytesIoScanningValues, 0, Data, localIndex, inputOutputBytesIoScanningValues.Length);
                }
            }
            catch (Exception)
            {
            }
            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decode data.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base call must run first, because the decoding below reads Data.
            base.DecodeData(ref uploadedData, currentUsecase);

            // First 2 bytes are number of output max-data row and input max-data rows.  Rows are 8 i.e Rows = numberof(par_Word).
            // Rows are sixe of MaxOutputDataRows and MaxInputDataRow
            int indexOffsetToIoScanData = 0;
            // The two row counts are skipped. Decoding always reads all 32 words in each
            // direction, whatever the counts say.
            _ = Data[indexOffsetToIoScanData];
            indexOffsetToIoScanData = indexOffsetToIoScanData + 1;
            _ = Data[indexOffsetToIoScanData];
            indexOffsetToIoScanData = indexOffsetToIoScanData + 1;

            byte[] ioScanningValues = new byte[128];

            try
            {
                // Decode input data
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                GetCorrectInputAndOutputAddress();

                if (null != ioScanningInputOuputGroup)
                {
                    Array.Copy(Data, indexOffsetToIoScanData, ioScanningValues, 0, ioScanningValues.Length);

                    for (int i = _startInputParamNumber; i <= _startInputParamNumber + 31; i++)
                    {
                        byte[] ioScanInputParamValue = new byte[2];
                        // The two bytes are read in reverse and then swapped. The result is passed
                        // to BitConverter.ToUInt16 in block order.
                        ioScanInputParamValue[0] = Data[indexOffsetToIoScanData + 1];
                        ioScanInputParamValue[1] = Data[indexOffsetToIoScanData];
                        // One offset runs across both loops, so the output words are read from
                        // block offset 66 onwards.
                        indexOffsetToIoScanData += 2;
                        
                        SwapAlternateBytes(ioScanInputParamValue);
                        string parameterIdToBeDecoded = "P" + i.ToString("000");
                        IParameter parameter = ioScanningInputOuputGroup.GetParameter(parameterIdToBeDecoded);
                        DecodeIoScanParamValue(parameter, ioScanInputParamValue);
                    }

                    // Decode output data
                    ioScanningInputOuputGroup = GetGroup("Output");

                    for (int i = _startOutputParamNumber; i <= _startOutputParamNumber + 31; i++)
                    {
                        byte[] ioScanInputParamValue = new byte[2];
                        ioScanInputParamValue[0] = Data[indexOffsetToIoScanData + 1];
                        ioScanInputParamValue[1] = Data[indexOffsetToIoScanData];
                        indexOffsetToIoScanData += 2;

                        SwapAlternateBytes(ioScanInputParamValue);
                        string parameterIdToBeDecoded = "P" + i.ToString("000");
                        IParameter parameter = ioScanningInputOuputGroup.GetParameter(parameterIdToBeDecoded);
                        DecodeIoScanParamValue(parameter, ioScanInputParamValue);
                    }

                    // The profile is set to "Custom" only after both lists decode without an
                    // exception, and only when the Input group exists.
                    ChangeIoScanProfile();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validate decode data.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <returns></returns>
        public override TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            // This reads the same layout as DecodeData but writes nothing. It only reports whether
            // a stored value differs.
            TypeOfDatasetChange validateDecodeData = base.ValidateDecodeData(ref uploadedData);
            // First 2 bytes are number of output max-data row and input max-data rows.  Rows are 8 i.e Rows = numberof(par_Word).
            // Rows are sixe of MaxOutputDataRows and MaxInputDataRow
            int indexOffsetToIoScanData = 0;
            _ = Data[indexOffsetToIoScanData];
            indexOffsetToIoScanData = indexOffsetToIoScanData + 1;
            _ = Data[indexOffsetToIoScanData];
            indexOffsetToIoScanData = indexOffsetToIoScanData + 1;

            byte[] ioScanningValues = new byte[128];

            try
            {
                // Decode input data
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                GetCorrectInputAndOutputAddress();

                if (null != ioScanningInputOuputGroup)
                {
                    Array.Copy(Data, indexOffsetToIoScanData, ioScanningValues, 0, ioScanningValues.Length);
                    bool status = false;

                    for (int i = _startInputParamNumber; i <= _startInputParamNumber + 31; i++)
                    {
                        // The loop stops at the first differing input word. The output loop then
                        // compares only when no input word differed.
                        if (UpdateIoScanningVariables(i, ioScanningInputOuputGroup, ref indexOffsetToIoScanData, out status))
                        {
                            break;
                        }
                    }

                    // Decode output data
                    ioScanningInputOuputGroup = GetGroup("Output");

                    for (int i = _startOutputParamNumber; i <= _startOutputParamNumber + 31; i++)
                    {
                        if (!status && null != ioScanningInputOuputGroup)
                        {
                            if (UpdateIoScanningVariables(i, ioScanningInputOuputGroup, ref indexOffsetToIoScanData, out status))
                            {
                                break;
                            }
                        }
                    }

                    // RampUpload is returned when the last comparison made reported a difference.
                    // Otherwise the base result is kept.
                    if (status)
                        validateDecodeData = TypeOfDatasetChange.RampUpload;
                }
            }
            catch (Exception)
            {
            }
            return validateDecodeData;
        }
        #region Private Methods
        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        private IGroup GetGroup(string groupName)
        {
            // Any name other than "Input" selects the output group.
            return deviceParametersModel.GetGroup(groupName.Equals("Input")
                ? "InPutEmbbededScanningParameters"
                : "OutPutEmbbededScanningParameters");
        }

        /// <summary>
        /// The start numbers are fixed: inputs begin at P001 and outputs at P051. Both ranges span
        /// 32 parameters.
        /// </summary>
        private void GetCorrectInputAndOutputAddress()
        {
            _startInputParamNumber = 1;
            _startOutputParamNumber = 51;
        }
        /// <summary>
        /// Changes the PCD profile.
        /// As device does not support setting of PCD profile, make it custom each time to support IoScanning.
        /// </summary>
        private void ChangeIoScanProfile()
        {
            // These chained calls throw if either parameter is missing. The exception is swallowed
            // in DecodeData, after all words have already been decoded.
            var modbusTcpIoProfileAttr = deviceParametersModel
                .GetConfiguration("IOScanningConfigurationEmb").GetParameter("ModbusTCPIOProfile")
                .GetAttribute("Value");
            UpdateAttributeStringValue(modbusTcpIoProfileAttr, "Custom");

            var etherNetProfileAttr = deviceParametersModel
               .GetConfiguration("IOScanningConfigurationEmb").GetParameter("EthernetProfilePath")
               .GetAttribute("Value");
            UpdateAttributeStringValue(etherNetProfileAttr, "Custom");
        }

        /// <summary>
        /// Decodes the io scan parameter value.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="ioScanInputParamValue">The io scan input parameter value.</param>
        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            if (null != parameter)
            {
                var valueAttribute = parameter.GetAttribute("Value");
                var customProfile = parameter.GetAttribute("CustomProfile");
                if (null != valueAttribute)
                {
                    // Both Value and CustomProfile receive the same decoded word.
                    UpdateAttributeValue(valueAttribute, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
                if(null != customProfile)
                {
                    UpdateAttributeValue(customProfile, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
            }
        }

        /// <summary>
        /// Validates the decode io scan param value.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="ioScanInputParamValue">The io scan input parameter value.</param>
        /// <returns></returns>
        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            bool status = false;
            if (null != parameter)
            {
                var valueAttribute = parameter.GetAttribute("Value");
                var decodedValue = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (null != valueAttribute)
                {
                    // Values are compared as invariant-culture decimal text, so the stored Value
                    // must read exactly like the number, for example "300".
                    status =
                        !valueAttribute.AsString().Equals(decodedValue.ToString(CultureInfo.InvariantCulture));
                }
            }
            return status;
        }

        /// <summary>
        /// Updates the io scanning variables.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <param name="IoScanningInputOuputGroup">The io scanning input ouput group.</param>
        /// <param name="index">The index.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <returns></returns>
        private bool UpdateIoScanningVariables(int i, IGroup IoScanningInputOuputGroup, ref int index, out bool status)
        {
            byte[] ioScanInputParamValue = new byte[2];
            ioScanInputParamValue[0] = Data[index + 1];
            ioScanInputParamValue[1] = Data[index];
            index = index + 2;
            SwapAlternateBytes(ioScanInputParamValue);
            string parameterIdToBeDecoded = "P" + i.ToString("000");
            IParameter parameter = IoScanningInputOuputGroup.GetParameter(parameterIdToBeDecoded);
            status = ValidateDecodeIoScanParamValue(parameter, ioScanInputParamValue);
            return status;
        }

        /// <summary>
        /// This returns rowNumber when the parameter's Value is not "0". Otherwise it returns the
        /// maximum passed in. A missing parameter leaves its two bytes zero.
        /// </summary>
        private int MaxFilledDataRowNumber(int i, IGroup ioScanningInputOuputGroup, int maxFilledDataRowNumber, int rowNumber, byte[] inputOutputBytesIoScanningValues, int j)
        {
            string parameterIdToBeEncoded = "P" + i.ToString("000");
            IParameter parameter = ioScanningInputOuputGroup.GetParameter(parameterIdToBeEncoded);
            if (null != parameter)
            {
                // The comparison is textual. A Value that reads other than "0" but means zero
                // would still count as filled.
                if (!parameter.GetAttribute("Value").AsString().Equals("0"))
                {
                    maxFilledDataRowNumber = rowNumber;
                }
                // Fill: Max Data Rows
                var valueAttribute = parameter.GetAttribute("Value");
                var ioScanValue = valueAttribute.AsBytes();
                // The high byte is written first, and the later whole-list swap restores the
                // order.
                inputOutputBytesIoScanningValues[j] = ioScanValue[1];
                inputOutputBytesIoScanningValues[j + 1] = ioScanValue[0];
            }
            return maxFilledDataRowNumber;
        }
        #endregion

    }
}
