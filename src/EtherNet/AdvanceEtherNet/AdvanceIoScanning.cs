/*
 * Maps 64 sixteen-bit IO scanning words between the device parameter model and a 130-byte section
 * buffer: two row-count bytes, then 32 input-group words (P101–P132) and 32 output-group words
 * (P151–P182). EncodeData reads each parameter's Value attribute and finds the last non-zero row
 * in each group to derive the count bytes. It writes everything into Data and then hands off to
 * the base encoder. DecodeData lets the base class run first, then walks Data from offset 2 in the
 * same order, writes each word back into Value and CustomProfile, and finally marks the advanced
 * profile as Custom. ValidateDecodeData walks the same layout but only compares, reporting a
 * communication-configuration change at the first word that differs from the model. Each of the
 * three passes calls GetCorrectInputAndOutputAddress before its loops so the shared start-number
 * fields are set.
 */
using System;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using System.Globalization;
using KernelInterfaces.Techno;

namespace EtherNet.AdvanceEtherNet
{
    /// <summary>
    /// Section which will help to encode and decode the IO Scanning parameter values
    /// </summary>
    public class AdvanceIoScanning:EtherNetSection
    {
        /// <summary>
        /// First parameter number of the output group; it stays zero until
        /// GetCorrectInputAndOutputAddress runs, which is why every method that loops over it calls
        /// that method first.
        /// </summary>
        private int StartOutputParamNumber;
        /// <summary>
        /// First parameter number of the input group, set together with StartOutputParamNumber; the
        /// 32 input rows run from this number through this number plus 31.
        /// </summary>
        private int StartInputParamNumber;

        public AdvanceIoScanning(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {

        }

        /// <summary>
        /// Define the Header and the data buffer
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                if (_data == null)
                {
                    // 130 bytes: output count at byte 0, input count at byte 1, then 64 two-byte
                    // words (input rows at offsets 2–65, output rows at 66–129). The buffer is
                    // allocated once and reused, so bytes from an earlier encode or decode stay
                    // until overwritten.
                    _data = new byte[130];
                }
                return _data;
            }
        }
        /// <summary>
        /// Overriding base class getter property HeaderIndex
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return EtherNetConfConstants.IoScanParam_Advanced_HeaderIndex;
            }
        }

        /// <summary>
        /// Overriding base class getter property Data Index
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return EtherNetConfConstants.IoScanParam_Advanced_DataIndex;
            }
        }

        /// <summary>
        /// Data Encoding method
        /// </summary>
        /// <param name="datatoEncode"></param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            // Single-byte holders for the two row counts; IOScanArray32 holds all 64 words (32
            // input then 32 output) in 128 bytes.
            byte[] IOOutputSizeRow = new byte[1];
            byte[] IOInputSizeRow = new byte[1];
            byte[] IOScanArray32 = new byte[128];

            try
            {
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                GetCorrectInputAndOutputAddress();
                // When the input group is absent nothing is written into Data, but base.EncodeData
                // below still runs.
                if (ioScanningInputOuputGroup != null)
                {
                    int j = 0;
                    int maxFilledDataRowNumber = 0;
                    int rowNumber = 0;
                    // j is the byte offset into IOScanArray32 and rowNumber the zero-based row.
                    // Both advance on every row, even when the parameter is missing, so a missing
                    // row leaves its two bytes zero and later rows keep their places; input rows
                    // fill offsets 0–63.
                    for (int i = StartInputParamNumber; i <= (StartInputParamNumber + 31); i++)
                    {
                        maxFilledDataRowNumber = MaxFilledDataRowNumber(i, ioScanningInputOuputGroup, maxFilledDataRowNumber, rowNumber, IOScanArray32, j);
                        j = j + 2;
                        rowNumber++;
                    }
                    // The count is the last non-zero row plus one, so trailing zero rows are
                    // dropped but gaps are kept: non-zero values only at rows 0 and 5 give 6. An
                    // all-zero group still yields 1.
                    IOInputSizeRow[0] = Convert.ToByte((maxFilledDataRowNumber + 1));

                    // j is not reset, so the output rows continue at byte 64 of IOScanArray32 and
                    // end at byte 127.
                    maxFilledDataRowNumber = 0;
                    rowNumber = 0;
                    ioScanningInputOuputGroup = GetGroup("Output");
                    for (int i = StartOutputParamNumber; i <= (StartOutputParamNumber + 31); i++)
                    {
                        maxFilledDataRowNumber = MaxFilledDataRowNumber(i, ioScanningInputOuputGroup, maxFilledDataRowNumber, rowNumber, IOScanArray32, j);
                        j = j + 2;
                        rowNumber++;
                    }
                    IOOutputSizeRow[0] = Convert.ToByte((maxFilledDataRowNumber + 1));

                    // Applied once over the whole 128-byte block after the per-value byte reversal
                    // in MaxFilledDataRowNumber; together the two steps decide the byte order of
                    // each word in Data.
                    SwapAlternateBytes(IOScanArray32);

                    int index = 0;
                    // The output count goes to byte 0 and the input count to byte 1, the reverse
                    // of the order in which they were computed; the block of words follows at
                    // offset 2.
                    Array.Copy(IOOutputSizeRow, 0, Data, 0, IOOutputSizeRow.Length);
                    index += IOOutputSizeRow.Length;
                    Array.Copy(IOInputSizeRow, 0, Data, index, IOInputSizeRow.Length);
                    index += IOInputSizeRow.Length;
                    Array.Copy(IOScanArray32, 0, Data, index, IOScanArray32.Length);

                }
            }
            catch (Exception )
            {

            }
            // Runs whether or not the try block completed or the input group existed, so it
            // receives Data in whatever state the steps above left it.
            base.EncodeData(ref datatoEncode);
        }


        /// <summary>
        /// Returning the count of total filled data rows of IO scanning input/output for encoding the data
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ioScanningInputOuputGroup"></param>
        /// <param name="maxFilledDataRowNumber"> count of total filled data rows of IO scanning input.output</param>
        /// <param name="rowNumber"></param>
        /// <param name="inputOutputBytesIoScanningValues"></param>
        /// <param name="j"></param>
        private int MaxFilledDataRowNumber(int i, IGroup ioScanningInputOuputGroup, int maxFilledDataRowNumber,
            int rowNumber, byte[] inputOutputBytesIoScanningValues, int j)
        {
            // Keys are zero-padded to three digits, so 101 becomes "P101"; with the fixed start
            // numbers every key here already has three digits.
            string parameterNumberKey = "P" + i.ToString("000");
            IParameter ioScanParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey);
            // A missing parameter leaves its two bytes at zero in the fresh array and returns the
            // incoming maximum unchanged.
            if (ioScanParameter != null)
            {
                var value = ioScanParameter.GetAttribute("Value") as IAttribute;
                // Only a value whose text is exactly "0" counts as empty; rows arrive in ascending
                // order, so the last non-zero row seen wins.
                if (!value.AsString().Equals("0"))
                {
                    maxFilledDataRowNumber = rowNumber;
                }
                // Needs at least two bytes from AsBytes; bytes 1 and 0 are stored in that order,
                // and a shorter array throws out to EncodeData's catch.
                Byte[] localValueArray = value.AsBytes();
                inputOutputBytesIoScanningValues[j] = localValueArray[1];
                inputOutputBytesIoScanningValues[j + 1] = localValueArray[0];
            }
            return maxFilledDataRowNumber;
        }


        /// <summary>
        /// Deserializes the received data from slave provided
        /// </summary>
        /// <param name="uploadedData"></param>
        /// <param name="currentUsecase"></param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base call runs before any reading; all offsets below index into Data, not into
            // uploadedData.
            base.DecodeData(ref uploadedData, currentUsecase);
            try
            {
                // The two count bytes are only stepped over; decoding always processes all 32 rows
                // of each group, whatever the counts say.
                int index = 0;
                byte IOOutputSizeRowData = Data[index];
                index++;
                byte IOInputSizeRowData = Data[index];
                index++;
                byte[] ioscanArray128 = new byte[128];
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                GetCorrectInputAndOutputAddress();
                if (ioScanningInputOuputGroup != null)
                {
                    #region Decoding InputSizeRowParameters
                    Array.Copy(Data, index, ioscanArray128, 0, ioscanArray128.Length);

                    for (int i = StartInputParamNumber; i <= (StartInputParamNumber + 31); i++)
                    {
                        // Builds the pair reversed and then passes it through SwapAlternateBytes,
                        // mirroring the encode path, before BitConverter reads it as a UInt16.
                        // Over the input rows, index moves from 2 to 66.
                        Byte[] ioScanInputParamValue = new byte[] { Data[index + 1], Data[index] };
                        index = index + 2;
                        SwapAlternateBytes(ioScanInputParamValue);

                        string parameterNumberKey = "P" + i.ToString("000");
                        IParameter ioScanParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey);

                        // A null parameter is ignored, but index has already advanced, so later
                        // rows stay aligned.
                        DecodeIoScanParamValue(ioScanParameter, ioScanInputParamValue);
                    }


                    #endregion Decoding InputSizeRowParameters

                    ioScanningInputOuputGroup = GetGroup("Output");

                    #region Decoding Output Parameters...

                    for (int i = StartOutputParamNumber; i <= (StartOutputParamNumber + 31); i++)
                    {
                        Byte[] ioScanOutputParamValue = new byte[] { Data[index + 1], Data[index] };
                        index = index + 2;
                        SwapAlternateBytes(ioScanOutputParamValue);

                        string parameterNumberKey = "P" + i.ToString("000");
                        // If the output group is missing, every output parameter is left unset
                        // while its bytes are still consumed.
                        IParameter ioScanParameter = (ioScanningInputOuputGroup != null) ? ioScanningInputOuputGroup.GetParameter(parameterNumberKey) : null;

                        DecodeIoScanParamValue(ioScanParameter, ioScanOutputParamValue);
                    }

                    #endregion Decoding Output Parameters...

                    // Reached only when the input group exists and nothing above threw; it marks
                    // the advanced profile as Custom after every such decode, whatever values
                    // arrived.
                    ChangeIoScanProfile();
                }
                
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Compares the decoded buffer with the model without changing it. It starts from the base
        /// class result and overrides that only when an IO scanning word differs.
        /// </summary>
        public override TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            TypeOfDatasetChange datasetChange = base.ValidateDecodeData(ref uploadedData);

            try
            {
                int index = 0;
                byte IOOutputSizeRowUpdate = Data[index];
                index++;
                byte IOInputSizeRowUpdate = Data[index];
                index++;

                byte[] ioscanArray128 = new byte[128];
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                GetCorrectInputAndOutputAddress();
                if (ioScanningInputOuputGroup != null)
                {
                    #region Decoding InputSizeRowParameters
                    Array.Copy(Data, index, ioscanArray128, 0, ioscanArray128.Length);

                    // Shared across both loops: a mismatch in the input rows stops that loop and
                    // skips the output rows entirely.
                    bool statusChange = false;
                    for (int i = StartInputParamNumber; i <= (StartInputParamNumber + 31); i++)
                    {
                        // index is passed by ref, so each call consumes two bytes; when no input
                        // row differs, the output loop starts at offset 66.
                        if (UpdateIoScanningVariables(i, ioScanningInputOuputGroup, ref index, out statusChange))
                        {
                            break;
                        }
                    }


                    #endregion Decoding InputSizeRowParameters

                    ioScanningInputOuputGroup = GetGroup("Output");

                    #region Decoding Output Parameters...

                    if (!statusChange)
                    {
                        for (int i = StartOutputParamNumber; i <= (StartOutputParamNumber + 31); i++)
                        {
                            if (UpdateIoScanningVariables(i, ioScanningInputOuputGroup, ref index, out statusChange))
                            {
                                break;
                            }
                        }
                    }

                    #endregion Decoding Output Parameters...
                    // Only a detected difference changes the result; an exception in the loops
                    // returns the base result as it was.
                    if (statusChange)
                    {
                        datasetChange = TypeOfDatasetChange.CommunicationParameterConfiguration;
                    }
                }

            }
            catch (Exception)
            {

            }
            return datasetChange;
        }

        /// <summary>
        /// Reads the word at index and advances index by two. It returns true when the model's
        /// Value text differs from the decoded number, and also hands that back through status so
        /// the caller can test it after the loop.
        /// </summary>
        private bool UpdateIoScanningVariables(int i, IGroup IoScanningInputOuputGroup, ref int index, out bool status)
        {
            Byte[] ioScanParamValue = new byte[] { Data[index + 1], Data[index] };
            index = index + 2;
            SwapAlternateBytes(ioScanParamValue);

            string parameterNumberKey = "P" + i.ToString("000");
            IParameter ioScanParameter = IoScanningInputOuputGroup.GetParameter(parameterNumberKey);

            status = ValidateDecodeIoScanParamValue(ioScanParameter, ioScanParamValue);
            return status;

        }

        /// <summary>
        /// Any name other than "Input" selects the output group.
        /// </summary>
        private IGroup GetGroup(string groupName)
        {
            return deviceParametersModel.GetGroup(groupName.Equals("Input") ? "InPutAdvanceScanningParameters" : "OutPutAdvanceScanningParameters");
        }


        private void GetCorrectInputAndOutputAddress()
        {
            // The input rows are P101–P132 and the output rows are P151–P182.
            StartInputParamNumber = 101;
            StartOutputParamNumber = 151;
        }


        private void ChangeIoScanProfile()
        {
            // A missing configuration or parameter in this chain throws, and DecodeData's catch
            // absorbs it after all values were already written.
            IExtendedAttribute ioScanningProfileAttribute = deviceParametersModel.GetConfiguration("IOScanningConfiguration").GetParameter("ModbusTCPIOAdvanceProfile").GetAttribute("Value") as IExtendedAttribute;
            UpdateAttributeStringValue(ioScanningProfileAttribute, "Custom");
        }

        /// <summary>
        /// Parsing the IO scan configuration data
        /// </summary>
        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {

            if (parameter != null)
            {
                // Both attributes receive the same decoded UInt16; each is written only if it is
                // present as an IExtendedAttribute.
                IExtendedAttribute attributeValue = parameter.GetAttribute("Value") as IExtendedAttribute;
                IExtendedAttribute attributeCustomProfile = parameter.GetAttribute("CustomProfile") as IExtendedAttribute;
                if (attributeValue!=null)
                {
                    UpdateAttributeValue(attributeValue, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
                if (attributeCustomProfile != null)
                {
                    UpdateAttributeValue(attributeCustomProfile, BitConverter.ToUInt16(ioScanInputParamValue, 0));
                }
            }
        }

        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            var status = false;
            if (parameter != null)
            {
                IExtendedAttribute attributeValue = parameter.GetAttribute("Value") as IExtendedAttribute;
                UInt16 value = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (attributeValue != null)
                {
                    // Compares text forms: the attribute's AsString against the number formatted
                    // in invariant culture, so "300" matches a decoded 300. A missing parameter or
                    // attribute counts as unchanged.
                    status = !(attributeValue.AsString().Equals(value.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return status;
        }

    }
}
