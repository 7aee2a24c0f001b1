/*
 * Moves 64 sixteen-bit words between the 100/101 assembly profile attribute of the advanced IO
 * scanning parameters and a 130-byte section buffer. EncodeData walks the input group (P101–P132)
 * and then the output group (P151–P182), packing each attribute value into a 128-byte block and
 * deriving a row count per group from its last non-zero entry. It then writes two count bytes and
 * the block into Data and calls the base encoder. DecodeData runs the base decoder and reads the
 * words back from offset 2 into the same attribute. ValidateDecodeData walks the same layout but
 * compares instead of writing, and stops at the first difference.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using System.Globalization;
using KernelInterfaces.Techno;

namespace EtherNet.AdvanceEtherNet
{
    public class Assem100101 : EtherNetSection
    {
        /// <summary>
        /// Name of the attribute that every read and write in this class goes through, in place of
        /// Value.
        /// </summary>
        private string AssemblyProfile100_101 = "100/101AssemblyProfile";
        public Assem100101(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        { 

        }
        /// <summary>
        /// Any name other than "Input" selects the output group; the group names are the same as
        /// those used by the IO scanning section.
        /// </summary>
        protected IGroup GetGroup(string groupName)
        {
            return deviceParametersModel.GetGroup(groupName.Equals("Input") ? "InPutAdvanceScanningParameters" : "OutPutAdvanceScanningParameters");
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
                    // 130 bytes: two count bytes, then 32 input words and 32 output words.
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
                return EtherNetConfConstants.Assembly100101_Advanced_HeaderIndex;
            }
        }

        /// <summary>
        /// Overriding base class getter property Data Index
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return EtherNetConfConstants.Assembly100101_Advanced_DataIndex;
            }
        }
        /// <summary>
        /// Data Encoding method
        /// </summary>
        /// <param name="datatoEncode"></param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            byte[] IOOutputSizeRow = new byte[1];
            byte[] IOInputSizeRow = new byte[1];
            // 64 words of two bytes each: input rows at 0–63 and output rows at 64–127.
            byte[] IOScanArray32 = new byte[128]; 
            string parameterNumberKey = "";

            try
            {
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                // Fixed row numbers; each loop covers 32 parameters from its start.
                ushort startAddressOutput = 151;
                ushort startAddressInput = 101;

                int j = 0;
                int maxOfFilledDataRowNumber = 0;

                if (ioScanningInputOuputGroup != null)
                {
                    int rowNumber = 0;
                    
                    // Keys come from the plain number, so 101 becomes "P101". j and rowNumber
                    // advance on every row, so a missing parameter or attribute leaves a zero gap
                    // and later rows keep their offsets.
                    for (int i = startAddressInput; i <= (startAddressInput + 31); i++)
                    {
                        parameterNumberKey = "P" + i.ToString();
                        IParameter ioScanningParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey) as IParameter;
                        if (ioScanningParameter != null)
                        {
                            var valueAP = ioScanningParameter.GetAttribute(AssemblyProfile100_101) as IAttribute;
                            if (valueAP != null)
                            {
                                // Only text exactly "0" counts as empty; rows are visited in
                                // ascending order, so the last non-zero row wins.
                                if (!valueAP.AsString().Equals("0"))
                                {
                                    maxOfFilledDataRowNumber = rowNumber;
                                }
                                // Bytes 1 and 0 of AsBytes are stored in that order; fewer than
                                // two bytes throws into the catch below.
                                Byte[] localValueArray = valueAP.AsBytes();
                                IOScanArray32[j] = localValueArray[1];
                                IOScanArray32[j + 1] = localValueArray[0];
                            }
                        }
                        j = j + 2;
                        rowNumber++;
                    }
                    
                    // The count is the last non-zero row plus one, so non-zero rows 0 and 7 give 8
                    // and an all-zero group gives 1. This input-group count is kept in
                    // IOOutputSizeRow.
                    Byte size = Convert.ToByte((maxOfFilledDataRowNumber + 1));
                    IOOutputSizeRow[0] = size;

                    ioScanningInputOuputGroup = GetGroup("Output");
                    // j is not reset, so output rows continue at byte 64. If the output group is
                    // absent the loop is skipped, its half of the block stays zero, and its count
                    // becomes 1.
                    maxOfFilledDataRowNumber = 0;

                    if (ioScanningInputOuputGroup != null)
                    {
                        rowNumber = 0;

                        for (int i = startAddressOutput; i <= (startAddressOutput + 31); i++)
                        {
                            var parameternumber = "";
                            if (i < 10)
                            {
                                parameternumber = "00" + i.ToString();
                                parameterNumberKey = "P" + parameternumber;
                            }
                            else
                            {
                                parameterNumberKey = "P" + i.ToString();

                            }
                            IParameter ioScanningParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey) as IParameter;
                            if (ioScanningParameter != null)
                            {
                                var value = ioScanningParameter.GetAttribute(AssemblyProfile100_101) as IAttribute;
                                if (value != null)
                                {
                                    if (!value.AsString().Equals("0"))
                                    {
                                        maxOfFilledDataRowNumber = rowNumber;
                                    }
                                    Byte[] localValueArray = value.AsBytes();
                                    IOScanArray32[j] = localValueArray[1];
                                    IOScanArray32[j + 1] = localValueArray[0];
                                }
                            }
                            j = j + 2;
                            rowNumber++;
                        }
                        
                    }

                    // One pass over the whole 128-byte block after the per-word reversal above;
                    // together the two steps fix each word's byte order in Data.
                    SwapAlternateBytes(IOScanArray32);
                   
                    // This output-group count is kept in IOInputSizeRow.
                    size = Convert.ToByte((maxOfFilledDataRowNumber + 1));
                    IOInputSizeRow[0] = size;

                    int index = 0;
                    // Byte 0 gets IOInputSizeRow (the output-group count) and byte 1 gets
                    // IOOutputSizeRow (the input-group count). Data therefore holds the output
                    // count first, the same layout as the IO scanning section.
                    Array.Copy(IOInputSizeRow, 0, Data, index, IOInputSizeRow.Length);
                    index += IOInputSizeRow.Length;
                    Array.Copy(IOOutputSizeRow, 0, Data, index, IOOutputSizeRow.Length);
                    index += IOOutputSizeRow.Length;
                    Array.Copy(IOScanArray32, 0, Data, index, IOScanArray32.Length);

                }
            }
            catch (Exception )
            {

            }
            // Runs even when the input group was absent or the try failed, with Data as earlier
            // writes left it.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Base decoding runs first; the reads below come from Data.
            base.DecodeData(ref uploadedData, currentUsecase);
            
            // The two count bytes are read outside the try and then only stepped over; all 32 rows
            // per group are decoded regardless of them.
            int index = 0;
            byte IOInputSizeRowData = Data[index];
            index++;
            byte IOOutputSizeRowData = Data[index];
            index++;

            byte[] ioScanArray128 = new byte[128];
            try
            {
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                ushort startAddressOutput = 151;
                ushort startAddressInput = 101;

                if (ioScanningInputOuputGroup != null)
                {
                    #region Decoding InputSizeRowParameters
                    Array.Copy(Data, index, ioScanArray128, 0, ioScanArray128.Length);

                    for (int i = startAddressInput; i <= (startAddressInput + 31); i++)
                    {
                        // The pair is reversed and then passed through SwapAlternateBytes,
                        // matching the encode path, before BitConverter reads it. Over the input
                        // rows, index runs from 2 to 66.
                        Byte[] ioScanInputParamValue = new byte[] { Data[index + 1], Data[index] };
                        index = index + 2;
                        SwapAlternateBytes(ioScanInputParamValue);

                        string parameterNumberKey = "P" + i.ToString();
                        IParameter ioScanParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey);
                        // Null parameters are skipped, but their bytes are still consumed, which
                        // keeps later rows aligned.
                        DecodeIoScanParamValue(ioScanParameter, ioScanInputParamValue);

                    }


                    #endregion Decoding InputSizeRowParameters

                    ioScanningInputOuputGroup = GetGroup("Output");


                    #region Decoding InputSizeRowParameters

                    // Continues from offset 66 through 129 for P151–P182.
                    for (int i = startAddressOutput; i <= (startAddressOutput + 31); i++)
                    {
                        Byte[] ioScanOutputParamValue = new byte[] { Data[index + 1], Data[index] };
                        index = index + 2;
                        SwapAlternateBytes(ioScanOutputParamValue);

                        IParameter ioScanParameter = null;
                        if (i < 10)
                        {
                            ioScanParameter = ioScanningInputOuputGroup.GetParameter("P00" + i.ToString());
                        }
                        else
                        {
                            ioScanParameter = ioScanningInputOuputGroup.GetParameter("P" + i.ToString());
                        }
                        DecodeIoScanParamValue(ioScanParameter, ioScanOutputParamValue);

                    }

                    #endregion Decoding InputSizeRowParameters
                }
                
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Starts from the base result and replaces it with CommunicationParameterConfiguration
        /// only if a decoded word differs from the model.
        /// </summary>
        public override TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            TypeOfDatasetChange datasetChange=base.ValidateDecodeData(ref uploadedData);
            try
            {
                int index = 0;
                byte IOOutputSizeRowUpdate = Data[index];
                index++;
                byte IOInputSizeRowUpdate = Data[index];
                index++;

                byte[] IOScanArray32 = new byte[128];
                IGroup ioScanningInputOuputGroup = GetGroup("Input");
                ushort startAddressOutput = 151;
                ushort startAddressInput = 101;

                if (ioScanningInputOuputGroup != null)
                {
                    #region Decoding IOScanning Input Parameters
                    Array.Copy(Data, index, IOScanArray32, 0, IOScanArray32.Length);
                    // Shared by both loops: once an input row differs, the input loop stops and
                    // the output loop is skipped.
                    bool status=false;
                    for (int i = startAddressInput; i <= (startAddressInput + 31); i++)
                    {
                        Byte[] ioScanInputParamValue = new byte[] { Data[index + 1], Data[index] };
                        index = index + 2;
                        SwapAlternateBytes(ioScanInputParamValue);
                        string parameterNumberKey = "P" + i.ToString();
                        IParameter ioScanParameter = ioScanningInputOuputGroup.GetParameter(parameterNumberKey);
                        // A missing parameter or attribute counts as unchanged, and the walk
                        // continues to the next row.
                        status = ValidateDecodeIoScanParamValue(ioScanParameter, ioScanInputParamValue);
                        if (status)
                        {
                            break;
                        }

                    }


                    #endregion IOScanning Input Parameters

                    ioScanningInputOuputGroup = GetGroup("Output");


                    #region Decoding IoScanning Output Parameters...

                    if (!status)
                    {
                        // Reached, with index at 66, only after all 32 input rows matched.
                        for (int i = startAddressOutput; i <= (startAddressOutput + 31); i++)
                        {
                            Byte[] ioScanOutputParamValue = new byte[] { Data[index + 1], Data[index] };
                            index = index + 2;
                            SwapAlternateBytes(ioScanOutputParamValue);

                            IParameter ioScanParameter = null;
                            if (i < 10)
                            {
                                ioScanParameter = ioScanningInputOuputGroup.GetParameter("P00" + i.ToString());
                            }
                            else
                            {
                                ioScanParameter = ioScanningInputOuputGroup.GetParameter("P" + i.ToString());
                            }
                            status = ValidateDecodeIoScanParamValue(ioScanParameter, ioScanOutputParamValue);
                            if (status)
                            {
                                break;
                            }
                        }
                    }

                    #endregion Decoding InputSizeRowParameters
                    // An exception anywhere above leaves the base result unchanged.
                    if (status)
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

        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {

            if (parameter != null)
            {
                // Writes only the assembly profile attribute; a null parameter, or one without
                // that attribute, is left alone.
                IExtendedAttribute attributeValue = parameter.GetAttribute(AssemblyProfile100_101) as IExtendedAttribute;
                UInt16 uintValue = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (attributeValue != null)
                {
                    UpdateAttributeValue(attributeValue, uintValue);
                }
            }
        }

        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            var status = false;
            if (parameter != null)
            {
                IExtendedAttribute attributeValue = parameter.GetAttribute(AssemblyProfile100_101) as IExtendedAttribute;
                UInt16 uintValue = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (attributeValue != null)
                {
                    // Text comparison: the attribute's AsString against the decoded number
                    // formatted in invariant culture, so "300" matches a decoded 300.
                    status = !(attributeValue.AsString().Equals(uintValue.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return status;
        }

    }
}
