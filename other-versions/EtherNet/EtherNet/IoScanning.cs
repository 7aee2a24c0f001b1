/*
 * Transfers the IO scanning table, 32 input and 32 output 16-bit parameter values, between the
 * model's two scanning groups and this section's Data. EncodeData writes two count bytes followed
 * by 128 bytes of parameter values, inputs first. DecodeData and ValidateDecodeData both read the
 * 64 values from offset 2 in the same order. Decoding stores each value in the Value and
 * CustomProfile attributes and then switches the advanced profile to "Custom", while validation
 * only compares the uploaded values with CustomProfile to report whether the dataset changed.
 * Parameter names are built from StartInputParamNumber and StartOutputParamNumber, and the virtual
 * GetCorrectInputAndOutputAddress hook is called before each pass so an override can adjust them.
 */
using System;
using System.Collections;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using KernelInterfaces.Techno;

namespace EtherNet.EtherNet
{
    public class IoScanning : EtherNetSection
    {
        private const string CustomProfile = "CustomProfile";
        private const string Value = "Value";
        private const string Input = "Input";
        private const string Output = "Output";

        /// <summary>
        /// First output parameter number; with the default 51 the outputs are P051…P082.
        /// </summary>
        public int StartOutputParamNumber = 51;

        /// <summary>
        /// First input parameter number; with the default 1 the inputs are P001…P032.
        /// </summary>
        public int StartInputParamNumber = 1;

        /// <summary>
        /// Constructor for parameter that takes IModel and EtherNetConfConstants as parameter.
        /// </summary>
        /// <param name="deviceParametersModel"></param>
        /// <param name="etherNetConfConstants"></param>
        /// <param name="advancedBoardType"></param>
        public IoScanning(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType) : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        protected virtual IGroup GetGroup(string groupName)
        {
            if (groupName.Equals(Input))
            {
                return deviceParametersModel.GetGroup("InPutEmbbededScanningParameters");
            }
            return deviceParametersModel.GetGroup("OutPutEmbbededScanningParameters");
        }

        /// <summary>
        /// Method to Encode the Ethernet Configuration IO Scanning Parameter Data.
        /// </summary>
        /// <param name="datatoEncode"></param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            try
            {
                // Number of input
                byte[] numberOfInput = new byte[1];

                // Number of output
                byte[] numberOfOutput = new byte[1];

                byte[] writeParameter = new byte[128];
                IGroup ioScanInputInputparameters = GetGroup(Input);
                // Called after the input group is fetched but before any parameter name is built,
                // so an override that changes the start numbers takes effect for both loops.
                GetCorrectInputAndOutputAddress();

                if (ioScanInputInputparameters != null)
                {
                    int index = 0, actualUsedParameterCount = 0, paramNumber = StartInputParamNumber, paramCount = 0, outputUsedParameterCount = 0;
                    string paramName;
                    IParameter parameterHexSelection;

                    // Runs exactly 32 times; a missing parameter leaves its two bytes at zero but
                    // still advances index, so every value keeps its fixed slot.
                    while (paramNumber <= StartInputParamNumber + 31)
                    {
                        paramName = "P" + paramNumber.ToString("000");
                        parameterHexSelection = ioScanInputInputparameters.GetParameter(paramName);
                        if (parameterHexSelection != null)
                        {
                            if (!parameterHexSelection.GetAttribute(Value).AsString().Equals("0"))
                            {
                                // Records the zero-based slot of the last parameter whose value is
                                // not "0"; zeros before it do not shorten the count.
                                actualUsedParameterCount = paramCount;
                            }

                            byte[] hexSelectionValue = parameterHexSelection.GetAttribute(Value).AsBytes();

                            // Because device is accepting in Big Endian format so need to change from Little Endian.
                            writeParameter[index] = hexSelectionValue[1];
                            writeParameter[index + 1] = hexSelectionValue[0];
                        }

                        paramNumber++;
                        index = index + 2;
                        paramCount++;
                    }

                    // Count = last used slot + 1; for example, only P001 and P005 set gives 4 + 1
                    // = 5, and all zero gives 1.
                    numberOfInput[0] = Convert.ToByte(actualUsedParameterCount + 1);
                    actualUsedParameterCount = 0;

                    //// For Write Output parameter.
                    IGroup ioScanOutputInputparameters = GetGroup(Output);

                    int writeOutputParamNumber = StartOutputParamNumber;
                    int writeOutputParamCount = 0;

                    // Continues at index 64, so output values occupy bytes 64–127 of
                    // writeParameter, after the 32 inputs.
                    while (writeOutputParamNumber <= StartOutputParamNumber + 31)
                    {
                        string paramName1 = "P" + writeOutputParamNumber.ToString("000");
                        IParameter parameterHexSelection1 = ioScanOutputInputparameters.GetParameter(paramName1);
                        if (parameterHexSelection1 != null)
                        {
                            if (!parameterHexSelection1.GetAttribute(Value).AsString().Equals("0"))
                            {
                                actualUsedParameterCount = writeOutputParamCount;
                            }

                            byte[] hexSelectionValue = parameterHexSelection1.GetAttribute(Value).AsBytes();

                            // Because device is accepting in big indean format so need to change from little indean.
                            writeParameter[index] = hexSelectionValue[1];
                            writeParameter[index + 1] = hexSelectionValue[0];
                        }

                        writeOutputParamNumber++;
                        index = index + 2;
                        writeOutputParamCount++;
                    }

                    numberOfOutput[0] = Convert.ToByte(actualUsedParameterCount + 1);

                    // Applied once over the whole 128-byte buffer, after each value's two bytes
                    // were already written in reverse order.
                    this.SwapAlternateBytes(writeParameter);

                    int position = 0;
                    // Layout in Data: byte 0 is the output count, byte 1 the input count, and
                    // bytes 2–129 are the parameter values.
                    Array.Copy(numberOfOutput, 0, this.Data, 0, numberOfOutput.Length);
                    position = position + numberOfOutput.Length;
                    Array.Copy(numberOfInput, 0, this.Data, position, numberOfInput.Length);
                    position = position + numberOfInput.Length;
                    Array.Copy(writeParameter, 0, this.Data, position, writeParameter.Length);
                }

                // Reached even when the input group is null, in which case Data is not updated
                // here.
                base.EncodeData(ref datatoEncode);
            }
            catch (Exception)
            {
                ////Don't do anything we have ignore this exception
            }
        }

        /// <summary>
        /// Encode parameter values in the given bit location
        /// </summary>
        /// <param name="parameter">Param object.</param>
        /// <param name="controlBitArray">Bit array.</param>
        /// <param name="bitLocation">Bit location.</param>
        private void EncodeParameter(IParameter parameter, BitArray controlBitArray, ushort bitLocation)
        {
            if (parameter != null)
            {
                IExtendedAttribute value = parameter.GetAttribute(Value);
                if (value != null)
                {
                    bool parameterValue;
                    bool.TryParse(value.AsString(), out parameterValue);
                    controlBitArray[bitLocation] = parameterValue;
                }
            }
        }

        /// <summary>
        /// Method to Decode the Ethernet IO Scanning Parameter Data from Drive.
        /// </summary>
        /// <param name="uploadedData"></param>
        /// <param name="currentUsecase"></param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that Data holds the uploaded bytes before the counts and values are
            // read.
            base.DecodeData(ref uploadedData, currentUsecase);
            int index = 0;

            // Number of Input
            byte noOfInput = this.Data[index];
            index++;

            // Number of Output
            byte noOfOutput = this.Data[index];
            index++;

            // 32 input and 32 output parameter
            byte[] uploadedParameterValues = new byte[128];

            // Total 32 input parameters.
            IGroup ioScanInputInputparameters = GetGroup(Input);
            // Called before the loops so an override can set the start numbers they use.
            GetCorrectInputAndOutputAddress();

            if (ioScanInputInputparameters != null)
            {
                Array.Copy(this.Data, index, uploadedParameterValues, 0, uploadedParameterValues.Length);
                for (int i = StartInputParamNumber; i <= StartInputParamNumber + 31; i++)
                {
                    // Reverses the two bytes of each slot, then applies SwapAlternateBytes, before
                    // BitConverter turns them into one 16-bit value.
                    byte[] data = new byte[] { this.Data[index + 1], this.Data[index] };
                    index = index + 2;
                    this.SwapAlternateBytes(data);
                    string paramName1 = "P" + i.ToString("000");
                    IParameter parameterHexSelection = ioScanInputInputparameters.GetParameter(paramName1);

                    this.DecodeIoScanParamValue(parameterHexSelection, data);
                }

                // Total 32 Output parameters.
                ioScanInputInputparameters = GetGroup(Output);

                for (int i = StartOutputParamNumber; i <= StartOutputParamNumber + 31; i++)
                {
                    byte[] data = new byte[] { this.Data[index + 1], this.Data[index] };
                    index = index + 2;
                    this.SwapAlternateBytes(data);
                    string paramName1 = "P" + i.ToString("000");
                    IParameter parameterHexSelection = ioScanInputInputparameters.GetParameter(paramName1);

                    this.DecodeIoScanParamValue(parameterHexSelection, data);
                }

                // At the time of drive upload, need to change the profile to custom
                // Change profile to custom
                if (string.IsNullOrEmpty(currentUsecase) || currentUsecase != "dPAC_Download")
                {
                    this.ChangeIoScanProfile();
                }
            }
        }

        /// <summary>
        /// Method to decode IO Scan parameter value.
        /// </summary>
        /// <param name="parameter">Parameter definition.</param>
        /// <param name="ioScanInputParamValue">IO scan param value.</param>
        private void DecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            if (parameter != null)
            {
                IExtendedAttribute attributeHexSelection = parameter.GetAttribute(Value);
                if (attributeHexSelection != null)
                {
                    attributeHexSelection.ChangeFrom(this, BitConverter.ToUInt16(ioScanInputParamValue, 0), true);
                }

                IExtendedAttribute customProfileAttribute = parameter.GetAttribute(CustomProfile);
                if (customProfileAttribute != null)
                {
                    customProfileAttribute.ChangeFrom(this, BitConverter.ToUInt16(ioScanInputParamValue, 0), true);
                }
            }
        }

        /// <summary>
        /// Gets the input and output start address.
        /// </summary>
        public virtual void GetCorrectInputAndOutputAddress()
        {
            // Do nothing
        }

        /// <summary>
        /// Changes the IO scan profile selection to Custom.
        /// </summary>
        public virtual void ChangeIoScanProfile()
        {
            // Change it to Custom.
            IExtendedAttribute valueAttribute = deviceParametersModel.GetConfiguration("IOScanningConfiguration").GetParameter("ModbusTCPIOAdvanceProfile").GetAttribute(Value);
            UpdateAttributeStringValue(valueAttribute, "Custom");
        }

        /// <summary>
        /// Validates the decode data.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <returns></returns>
        public override TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            TypeOfDatasetChange datasetChanged = base.ValidateDecodeData(ref uploadedData);
            int index = 0;

            // Number of Input
            byte noOfInput = this.Data[index];
            index++;

            // Number of Output
            byte noOfOutput = this.Data[index];
            index++;

            // 32 input and 32 output parameter
            byte[] uploadedParameterValues = new byte[128];

            // Total 32 input parameters.
            IGroup ioScanInputInputparameters = GetGroup(Input);
            GetCorrectInputAndOutputAddress();
            if (ioScanInputInputparameters != null)
            {
                Array.Copy(this.Data, index, uploadedParameterValues, 0, uploadedParameterValues.Length);
                bool isDifferenceExists = false;
                for (int i = StartInputParamNumber; i <= StartInputParamNumber + 31; i++)
                {
                    // Reads each value exactly as DecodeData does, so both compare or store the
                    // same numbers.
                    byte[] data = new byte[] { this.Data[index + 1], this.Data[index] };
                    index = index + 2;
                    this.SwapAlternateBytes(data);
                    string paramName1 = "P" + i.ToString("000");
                    IParameter parameterHexSelection = ioScanInputInputparameters.GetParameter(paramName1);
                    isDifferenceExists = ValidateDecodeIoScanParamValue(parameterHexSelection, data);
                    if (isDifferenceExists)
                    {
                        // Stops at the first difference among the inputs. The output loop then
                        // keeps the flag set and stops at once.
                        break;
                    }
                }

                // Total 32 Output parameters.
                ioScanInputInputparameters = GetGroup(Output);

                for (int i = StartOutputParamNumber; i <= StartOutputParamNumber + 31; i++)
                {
                    byte[] data = new byte[] { this.Data[index + 1], this.Data[index] };
                    index = index + 2;
                    this.SwapAlternateBytes(data);
                    string paramName1 = "P" + i.ToString("000");
                    IParameter parameterHexSelection = ioScanInputInputparameters.GetParameter(paramName1);
                    isDifferenceExists = isDifferenceExists || ValidateDecodeIoScanParamValue(parameterHexSelection, data);
                    if (isDifferenceExists)
                    {
                        break;
                    }
                }

                if (isDifferenceExists)
                {
                    // Replaces whatever change type the base validation reported.
                    datasetChanged = TypeOfDatasetChange.IO_SCAN_CUSTOM_CHANGED;
                }
            }

            return datasetChanged;
        }

        /// <summary>
        /// Method to Validates the IO scan parameter value.
        /// </summary>
        /// <param name="parameter">Parameter definition.</param>
        /// <param name="ioScanInputParamValue">IO scan param value.</param>
        private bool ValidateDecodeIoScanParamValue(IParameter parameter, byte[] ioScanInputParamValue)
        {
            bool difference = false;
            if (parameter != null)
            {
                IExtendedAttribute customProfileAttribute = parameter.GetAttribute(CustomProfile);
                UInt16 paramValue = BitConverter.ToUInt16(ioScanInputParamValue, 0);
                if (customProfileAttribute != null)
                {
                    difference = !(customProfileAttribute.AsString()).Equals(paramValue.ToString(CultureInfo.InvariantCulture));
                }
            }
            return difference;
        }
    }
}
