/*
 * Reads fault records from the parent device through its protocols manager and spreads each
 * record's bytes over suffixed RAM parameters of the device model and a timestamp parameter.
 * DoExecute sends seven two-object reads and one single-object read, each tagged with a
 * one-character suffix from "1" to "F" that picks the parameter set receiving the decoded fields.
 * UpdateFaults and UpdateFault do the reads and pass each non-null value buffer to
 * UpdateFaultData, which calls one decoder per field. Every decoder takes fixed offsets from a
 * buffer of at least 60 bytes and writes with ChangeFrom, using this service as the source. Slot
 * "0" is filled either from the device or from a zero-filled buffer, depending on the two string
 * arguments.
 */
using System;
using System.Collections;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon.Utilities;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace Ats48PlusDtmServices.Fault
{
    /// <summary>
    /// This class provides a service to update local values for faults data register.
    /// </summary>
    public class FaultContextDataService : SynchronousService
    {
        /// <summary>
        /// Null when the owner has no parameters manager; the constructor then also leaves the RAM
        /// configuration null.
        /// </summary>
        private readonly IModel _deviceModel;
        /// <summary>
        /// Holds the suffixed parameters (DP, HS, EP, IP, CMP, LCP, OTP, RTP, THP, DCC, TSP, AGP)
        /// that the decoders write.
        /// </summary>
        private readonly IConfiguration _ramConfiguration;
        /// <summary>
        /// The parent device, not the owner, carries the protocols manager used for every read.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;
        private const string ServiceId = "FaultContextDataService";

        /// <summary>
        /// The fault context data service constructor.
        /// </summary>
        /// <param name="serviceOwner">The device brick object.</param>
        public FaultContextDataService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            var deviceBrick = serviceOwner;
            _deviceModel = deviceBrick.ParametersManager?.GetModel("DeviceParameters");
            _ramConfiguration = _deviceModel?.GetConfiguration("RAM");
            _systemDeviceBrick = deviceBrick.ParentDevice;
        }

        /// <summary>
        /// Performs the specific treatment of the service.
        /// </summary>
        /// <param name="arguments">List of parameters after synchronous service launched .</param>
        /// <returns>
        /// The number of returned parameter depends of specific service.
        /// [0] : true if the fault objects were read and updated, false otherwise.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The default result is true, so a call without exactly two arguments reports success
            // without reading anything.
            object[] returnValues = { true };
            // Both arguments are cast to string below, so any other element type throws there.
            if (arguments != null && arguments.Length == 2)
            {
                // Object ids go up by two per slot, and each id is paired with the suffix at the
                // same position in the second array.
                var status = UpdateFaults(
                    new object[]
                    {
                        (short) 4610,
                        (short) 4612
                    }, new[] {"1", "2"});


                // Compound &= on bool does not short-circuit, so every later read still runs after
                // an earlier failure; status ends true only if all of them succeeded.
                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4614,
                        (short) 4616
                    }, new[] {"3", "4"});


                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4618,
                        (short) 4620
                    }, new[] {"5", "6"});

                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4622,
                        (short) 4624
                    }, new[] {"7", "8"});

                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4626,
                        (short) 4628
                    }, new[] {"9", "A"});

                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4630,
                        (short) 4632
                    }, new[] {"B", "C"});

                status &= UpdateFaults(
                    new object[]
                    {
                        (short) 4634,
                        (short) 4636
                    }, new[] {"D", "E"});

                // The last slot is read alone because it has no partner id.
                status &= UpdateFault(4638, "F");

                // Slot "0" is read from the device only when the first argument is "PS30" and the
                // second is not "RDY".
                if (((string)arguments[0] == "PS30") && ((string)arguments[1] != "RDY"))
                {
                    status = UpdateFault(4608, "0");
                }
                else
                {
                    // With "HMIS" and "RDY", slot "0" is not read; it is set from a zero buffer
                    // instead. Any other combination leaves slot "0" unchanged.
                    if ((string)arguments[0] == "HMIS" && (string)arguments[1] == "RDY")
                    {
                        // DP0 is first set to the integer 0, then rewritten below with byte 0 of
                        // the zero buffer cast to the fault enum.
                        var faultContextNumber = _ramConfiguration?.GetParameter("DP0")?.GetAttribute("Value");
                        faultContextNumber?.ChangeFrom(this, 0);

                        // Sixty bytes is the smallest size the decoders accept, because the alarm
                        // group reads offset 59. With all zeros, every 16-bit field decodes to 0
                        // and the timestamp becomes "00:00 00/00/00".
                        var dataRegister = new byte[60];
                        UpdateFaultData(dataRegister, "0");
                    }
                }
                // Written only in the two-argument path, so the reported flag reflects the reads
                // done above.
                returnValues[0] = status;
            }

            return returnValues;
        }
        

        /// <summary>
        /// Fault data service will read the fault objects and update the fault data register in RAM.
        /// </summary>
        /// <param name="faultObjectIds">The fault data register values.</param>
        /// <param name="faultObjectIndex">The index to write the values to in RAM.</param>
        /// <returns>Return true if the objects and updated to RAM else false.</returns>
        private bool UpdateFaults(object[] faultObjectIds, string[] faultObjectIndex)
        {
            var i = 0;
            var status = false;
            // The null-conditional chain yields null when the parent or its manager is missing,
            // and null is not equal to false, so no read is attempted and false is returned.
            if (_systemDeviceBrick?.ProtocolsManager?.IsInTimeout() == false)
            {
                // Both ids go out in one request, and the result must hold a success flag plus an
                // array of per-object results.
                var exchangeResult = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", faultObjectIds);
                if (exchangeResult != null && exchangeResult.Length == 2 && ((bool) exchangeResult[0]))
                {
                    var readObjectResultMultipleResult = (ReadObjectResult[]) exchangeResult[1];
                    // Exactly two results are required to match the two ids; any other count skips
                    // all updates and returns false.
                    if (readObjectResultMultipleResult != null && readObjectResultMultipleResult.Length == 2)
                    {
                        foreach (var index in faultObjectIndex)
                        {
                            // The counter advances for every slot, so a null value is skipped and
                            // the next slot index is paired with the next result.
                            var objectValueBytes = readObjectResultMultipleResult[i].value;
                            if (objectValueBytes != null)
                            {
                                UpdateFaultData(objectValueBytes, index);
                            }
                            i += 1;
                        }

                        // Success means the exchange worked, even when a slot was skipped because
                        // its value was null.
                        status = true;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Fault data service will read the fault objects and update the fault data register in RAM.
        /// </summary>
        /// <param name="faultId">The fault data register value.</param>
        /// <param name="parameterIndex">The index to write the values to in RAM.</param>
        /// <returns>Return true if the objects and updated to RAM else false.</returns>
        private bool UpdateFault(ushort faultId, string parameterIndex)
        {
            object[] exchangeResult = null;
            // Unlike UpdateFaults, this starts as true, so a missing manager or a timeout yields
            // true; only a failed or malformed exchange sets false.
            var status = true;
            var faultObject = new object[] { faultId };
            if (_systemDeviceBrick?.ProtocolsManager?.IsInTimeout() == false)
            {
                exchangeResult = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", faultObject);
                if (exchangeResult != null && exchangeResult.Length == 2 && (bool)exchangeResult[0])
                {
                    var readObjectResult = (ReadObjectResult[])exchangeResult[1];
                    // A result count other than one writes nothing but leaves status true.
                    if (readObjectResult != null && readObjectResult.Length == 1)
                    {
                        var objectValueBytes = readObjectResult[0].value;
                        if (objectValueBytes != null)
                        {
                            UpdateFaultData(objectValueBytes, parameterIndex);
                        }
                    }
                }
                else
                {
                    status = false;
                }
            }

            return status;
        }

        /// <summary>
        /// Updates the fault parameter values and display in the get data values during Online Mode
        /// </summary>
        /// <param name="faultBytes">A collection of byte which represents the data received from the Drive</param>
        private void UpdateFaultData(byte[] faultBytes, string index)
        {
            // Each decoder looks up its parameter by prefix plus index, so the index string must
            // match an existing parameter name suffix.
            UpdateFaultTimeAndDate(faultBytes, index);
            UpdateFaultCode(faultBytes, index);
            UpdateHmisStatus(faultBytes, index);
            UpdateDriveStatus(faultBytes, index);
            UpdateInternalStatusRegister(faultBytes, index);
            UpdateCommandRegister(faultBytes, index);
            UpdateInstCurrentAtFault(faultBytes, index);
            UpdateInstMotorTorqueAtFault(faultBytes, index);
            UpdateRunElapsedTimeAtFault(faultBytes, index);
            UpdateMotorThermalState(faultBytes, index);
            UpdateCommandChannel(faultBytes, index);
            UpdateDriveThermalState(faultBytes, index);
            UpdateAlarmGroupStatus(faultBytes, index);
        }

        private void UpdateAlarmGroupStatus(byte[] faultBytes, string index)
        {
            // The byte at the higher offset goes first, so on a little-endian host BitConverter
            // treats offset 58 as the high byte; for example, 58=0x01 and 59=0x02 give
            // {0x02,0x01}, which is 0x0102 = 258.
            var msbAlarmGroupBits = new[] { faultBytes[59], faultBytes[58] };
            var alarmGroup = BitConverter.ToInt16(msbAlarmGroupBits, 0);

            var agpAttribute = _ramConfiguration.GetParameter($"AGP{index}").GetAttribute("Value");
            agpAttribute?.ChangeFrom(this, alarmGroup);
        }

        private void UpdateDriveThermalState(byte[] faultBytes, string index)
        {
            var msbSiliconThermBits = new[] { faultBytes[53], faultBytes[52] };
            var driveThermState = BitConverter.ToInt16(msbSiliconThermBits, 0);

            var tspAttribute = _ramConfiguration.GetParameter($"TSP{index}").GetAttribute("Value");
            tspAttribute?.ChangeFrom(this, driveThermState);
        }

        private void UpdateCommandChannel(byte[] faultBytes, string index)
        {
            // Only byte 50 is used, with a zero high byte, so the value stays between 0 and 255.
            var msbCommandChannelBits = new[] { faultBytes[50], ((byte)0) };
            var cmdChannel = BitConverter.ToInt16(msbCommandChannelBits, 0);

            // For slot "C", the command-channel parameter is looked up under suffix "Z"; all other
            // suffixes are used unchanged.
            if (index=="C")
                index = "Z";

            var dccAttribute = _ramConfiguration.GetParameter($"DCC{index}").GetAttribute("Value");
            dccAttribute?.ChangeFrom(this, cmdChannel);
        }

        private void UpdateMotorThermalState(byte[] faultBytes, string index)
        {
            var msbMotorThermal = new[] { faultBytes[44], faultBytes[43] };
            var motorThermalState = BitConverter.ToInt16(msbMotorThermal, 0);

            var thpAttribute = _ramConfiguration.GetParameter($"THP{index}").GetAttribute("Value");
            thpAttribute?.ChangeFrom(this, motorThermalState);
        }

        private void UpdateRunElapsedTimeAtFault(byte[] faultBytes, string index)
        {
            var msbRunElapsedTime = new[] { faultBytes[38], faultBytes[37] };
            var runElapsedTime = BitConverter.ToInt16(msbRunElapsedTime, 0);

            var rtpAttribute = _ramConfiguration.GetParameter($"RTP{index}").GetAttribute("Value");
            rtpAttribute?.ChangeFrom(this, runElapsedTime);
        }

        private void UpdateInstMotorTorqueAtFault(byte[] faultBytes, string index)
        {
            var msbInstMotorTorque = new[] { faultBytes[32], faultBytes[31] };
            var instMotorTorque = BitConverter.ToInt16(msbInstMotorTorque, 0);

            var otpAttribute = _ramConfiguration.GetParameter($"OTP{index}").GetAttribute("Value");
            otpAttribute?.ChangeFrom(this, instMotorTorque);
        }

        private void UpdateInstCurrentAtFault(byte[] faultBytes, string index)
        {
            var msbInstCurrent = new[] { faultBytes[26], faultBytes[25] };
            var instCurrent = BitConverter.ToInt16(msbInstCurrent, 0);

            var lcpAttribute = _ramConfiguration.GetParameter($"LCP{index}").GetAttribute("Value");
            lcpAttribute?.ChangeFrom(this, instCurrent);
        }

        private void  UpdateCommandRegister(byte[] faultBytes, string index)
        {
            var msbCmdRegister = new[] { faultBytes[23], faultBytes[22] };
            var cmdRegisterValue = BitConverter.ToInt16(msbCmdRegister, 0);

            var cmpAttribute = _ramConfiguration.GetParameter($"CMP{index}").GetAttribute("Value");
            cmpAttribute?.ChangeFrom(this, cmdRegisterValue);
        }

        private void UpdateInternalStatusRegister(byte[] faultBytes, string index)
        {
            var msbInternalStatus = new[] { faultBytes[20], faultBytes[19] };
            var internalStatus = BitConverter.ToInt16(msbInternalStatus, 0);

            var ipAttribute = _ramConfiguration.GetParameter($"IP{index}").GetAttribute("Value");
            ipAttribute?.ChangeFrom(this, internalStatus);
        }

        private void UpdateDriveStatus(byte[] faultBytes, string index)
        {
            var msbDriveStatus = new[] {faultBytes[17], faultBytes[16]};
            var driveStatus = BitConverter.ToInt16(msbDriveStatus, 0);

            var epAttribute = _ramConfiguration.GetParameter($"EP{index}").GetAttribute("Value");
            epAttribute?.ChangeFrom(this, driveStatus);
        }

        private void UpdateHmisStatus(byte[] faultBytes, string index)
        {
            // Casting a byte to an enum never throws, so codes with no named member are written as
            // their raw numeric value.
            var remoteTerminalScreen = GetHMISCode(faultBytes[14]);

            var hsAttribute = _ramConfiguration.GetParameter($"HS{index}").GetAttribute("Value");
            hsAttribute?.ChangeFrom(this, remoteTerminalScreen);
        }

        private void UpdateFaultCode(byte[] faultBytes, string index)
        {
            var faultValue = GetCurrentFaultValue(faultBytes[0]);

            var dpAttribute = _ramConfiguration.GetParameter($"DP{index}").GetAttribute("Value");
            dpAttribute?.ChangeFrom(this, faultValue);
        }

        private void UpdateFaultTimeAndDate(byte[] faultBytes, string index)
        {
            // The pair is reversed into {9, 8}, but GetFaultTime prints its second element first,
            // so the text reads byte 8, then byte 9.
            var faultTimeBytes = new[] { faultBytes[9], faultBytes[8] };
            var faultTime = GetFaultTime(faultTimeBytes);
            var paramFaultTime = _deviceModel.GetConfiguration("FaultTimestamp").GetParameter($"FaultTime{index}").GetAttribute("Value");

            // Reversed to {4, 3} so that in the BitArray, bits 0–7 come from byte 4 and bits 8–15
            // from byte 3.
            var faultDateBytes = new[] { faultBytes[4], faultBytes[3] };
            var faultDate = GetFaultDate(faultDateBytes);

            // Time comes first, then date, separated by one space; for example, "12:05 03/01/01".
            var formattedFaultDateTime = faultTime + " " + faultDate;

            if (paramFaultTime != null)
            {
                paramFaultTime.ChangeFrom(this, formattedFaultDateTime);
            }
        }

        /// <summary>
        /// Method to get the fault date.
        /// </summary>
        /// <param name="dateBytes">Bytes to be converted into date value.</param>
        /// <returns>The fault date</returns>
        private static string GetFaultDate(byte[] dateBytes)
        {
            // BitArray numbers bits from the least significant bit of the first byte, so the 16
            // bits form byte3×256 + byte4.
            var dataRegisterBit = new BitArray(dateBytes);
            var year = new BitArray(new byte[2]);
            year.SetAll(false);

            var j = 0;
            // Bits 9–15 give a 7-bit year (0–127), bits 5–8 a month (0–15), and bits 0–4 a day
            // (0–31). For example, byte 3=0x02 and byte 4=0x23 give 547, so day 547&31=3, month
            // (547>>5)&15=1, year 547>>9=1, printed as "03/01/01".
            for (var i = 9; i <= 15; i++)
            {
                year[j] = dataRegisterBit[i];
                j += 1;
            }
            var yearInt = (short)ToInt(ref year);

            var month = new BitArray(new byte[2]);
            month.SetAll(false);

            j = 0;
            for (var i = 5; i <= 8; i++)
            {
                month[j] = dataRegisterBit[i];
                j += 1;
            }
            var monthInt = (short)ToInt(ref month);

            var day = new BitArray(new byte[2]);
            day.SetAll(false);

            j = 0;

            for (var i = 0; i <= 4; i++)
            {
                day[j] = dataRegisterBit[i];
                j += 1;
            }
            var dayInt = (short)ToInt(ref day);

            // The 00 format pads to two digits but does not truncate, so a year field of 100 or
            // more prints three digits.
            return string.Format("{0:00}/{1:00}/{2:00}", dayInt, monthInt, yearInt);
        }

        /// <summary>
        /// Method to convert from binary value to integer.
        /// </summary>
        /// <param name="binary">Binary value.</param>
        /// <returns>Returns integer value.</returns>
        private static int ToInt(ref BitArray binary)
        {
            var packedValue = new int[1];
            // Bits are packed into one int with bit 0 as the least significant; arrays longer than
            // 32 bits are not copied and yield 0. The 16-bit arrays used here always fit.
            if (binary != null && binary.Length <= 32)
                binary.CopyTo(packedValue, 0);
            return packedValue[0];
        }

        /// <summary>
        /// Method to get the fault time from time bytes.
        /// </summary>
        /// <param name="timeBytes">Time bytes.</param>
        /// <returns>The time string.</returns>
        private static string GetFaultTime(byte[] timeBytes)
        {
            var faultTime = string.Empty;
            if (timeBytes != null && timeBytes.Length == 2)
            {
                // Converting the byte to text and back returns the same value, from 0 to 255.
                var numberOfMinutes = Convert.ToUInt16(timeBytes[0].ToString(), 10);
                var fractionalMinutesInUnitsOf100ms = Convert.ToUInt16(timeBytes[1].ToString(), 10);

                // Argument 0 is the second input byte; for example, timeBytes {5, 12} prints
                // "12:05". Values above 99 print three digits.
                faultTime = string.Format("{0:00}:{1:00}", fractionalMinutesInUnitsOf100ms, numberOfMinutes);
            }

            return faultTime;
        }

        /// <summary>
        /// Method to get the current fault enum value.
        /// </summary>
        /// <param name="currentFault">The current fault value.</param>
        /// <returns>The fault enum value.</returns>
        private Ats48PlusParameterEnums.LftParameterEnumValues GetCurrentFaultValue(byte currentFault)
        {
            // As with the HMIS code, any byte value is accepted without range checking.
            return (Ats48PlusParameterEnums.LftParameterEnumValues)currentFault;
        }

        /// <summary>
        /// Method to get the hmis code value.
        /// </summary>
        /// <param name="hmisStatus">Status of the hmis code value.</param>
        /// <returns>The hmis enum value.</returns>
        private Ats48PlusParameterEnums.HmisParameterEnumValues GetHMISCode(byte hmisStatus)
        {
            return (Ats48PlusParameterEnums.HmisParameterEnumValues)hmisStatus;
        }
    }
}
