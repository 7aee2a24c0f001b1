using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using DriveTransportServices.DriveTransportTypes;
using System;
using System.Collections;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;

namespace CommonDtmServices.Fault
{
    /// <summary>
    /// The class to update the Fault Contexts.
    /// </summary>
    public class FaultContextDataService : SynchronousService
    {
        private readonly IModel _deviceModel;
        private readonly IConfiguration _ramConfiguration;
        private readonly IDeviceBrick _systemDeviceBrick;
        public const string FaultContextDataServiceId = "FaultContextDataService";

        /// <summary>
        /// The Command reference byte position.
        /// </summary>
        protected virtual ushort CmdRefLowerBytePosition { get { return 50; } }

        /// <summary>
        /// The  Drive Thermal parameter.
        /// </summary>
        protected virtual string DriveThermalStateParameter { get { return "TSP"; } }

        /// <summary>
        /// The Higher byte position of Drive Thermal
        /// </summary>
        protected virtual ushort DriveThermalHigherBytePosition { get { return 52; } }

        /// <summary>
        /// The Lower byte position of Drive Thermal
        /// </summary>
        protected virtual ushort DriveThermalLowerBytePosition { get { return 53; } }

        /// <summary>
        /// The Higher byte position of Instant Torque
        /// </summary>
        protected virtual ushort InstTorqueHigherBytePosition { get { return 31; } }

        /// <summary>
        /// The Lower byte position of Instant Torque
        /// </summary>
        protected virtual ushort InstTorqueLowerBytePosition { get { return 32; } }

        /// <summary>
        /// The Higher byte position of Motor Thermal
        /// </summary>
        protected virtual ushort MotorThermalHigherBytePosition { get { return 43; } }

        /// <summary>
        /// The Lower byte position of Motor Thermal
        /// </summary>
        protected virtual ushort MotorThermalLowerBytePosition { get { return 44; } }

        /// <summary>
        /// The Higher byte position of Run Elapsed Time
        /// </summary>
        protected virtual ushort RunElapsedTimeHigherBytePosition { get { return 37; } }

        /// <summary>
        /// The Lower byte position of Run Elapsed Time
        /// </summary>
        protected virtual ushort RunElapsedTimeLowerBytePosition { get { return 38; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="FaultContextDataService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public FaultContextDataService(IDeviceBrick serviceOwner)
            : base(FaultContextDataServiceId, serviceOwner)
        {
            var deviceBrick = (DeviceBrick)serviceOwner;
            if (deviceBrick != null)
            {
                _deviceModel = deviceBrick.ParametersManager?.GetModel("DeviceParameters");
                _ramConfiguration = _deviceModel?.GetConfiguration("RAM");
                _systemDeviceBrick = deviceBrick.ParentDevice;
            }
        }

        /// <summary>
        /// The do execute implementation.
        /// </summary>
        /// <param name="arguments">The Arguments</param>
        /// <returns>The Status of the Execution</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new object[] { false };
            const int argumentsMinLength = 2;
            try
            {

                if (arguments != null && arguments.Length >= argumentsMinLength)
                {
                    // Each read asks for two fault records and fills parameters whose names end in
                    // the given suffix, in the same order as the ids; the history covers suffixes
                    // 1 to F, and F is read alone.
                    var status = UpdateFaults(new object[] { (short)4610, (short)4612 }, new[] { "1", "2" });
                    status &= UpdateFaults(new object[] { (short)4614, (short)4616 }, new[] { "3", "4" });
                    status &= UpdateFaults(new object[] { (short)4618, (short)4620 }, new[] { "5", "6" });
                    status &= UpdateFaults(new object[] { (short)4622, (short)4624 }, new[] { "7", "8" });
                    status &= UpdateFaults(new object[] { (short)4626, (short)4628 }, new[] { "9", "A" });
                    status &= UpdateFaults(new object[] { (short)4630, (short)4632 }, new[] { "B", "C" });
                    status &= UpdateFaults(new object[] { (short)4634, (short)4636 }, new[] { "D", "E" });
                    status &= UpdateFault(4638, "F");

                    // The result is true only when every record read and the command update report
                    // success; a single failure makes it false.
                    status &= UpdateFaultInformation(arguments);
                    result[0] = status;
                }
            }
            catch (Exception)
            { 
                //Ignore
            }
            return result;
        }

        /// <summary>
        /// The method to update fault information.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The boolean value</returns>
        private bool UpdateFaultInformation(object[] arguments)
        {
            bool isStatus = false;
            // if the Command and it's reference both are PS30 and RDY then don't do anything.
            if (arguments[0] is string && ((string)arguments[0]).Equals("PS30", StringComparison.InvariantCultureIgnoreCase))
            {
                if ((arguments[1] is string) && !((string)arguments[1]).Equals("RDY", StringComparison.InvariantCultureIgnoreCase))
                {
                    isStatus = UpdateFault(4608, "0");
                }
            }
            else if (arguments[0] is string && ((string)arguments[0]).Equals("HMIS", StringComparison.InvariantCultureIgnoreCase))
            {
                // When the command is HMIS and the reference is RDY, the current fault is cleared:
                // DP0 is set to 0 and a 60 byte zeroed record is decoded into the suffix 0
                // parameters.
                if ((arguments[1] is string) && ((string)arguments[1]).Equals("RDY", StringComparison.InvariantCultureIgnoreCase))
                {
                    var dp0 = _ramConfiguration?.GetParameter("DP0")?.GetAttribute("Value");
                    dp0?.ChangeFrom(this, 0, true);
                    var faultBytes = new byte[60];
                    UpdateFaultData(faultBytes, "0");
                    isStatus = true;
                }
            }
            // Any other command values return false, so the overall status is false in those
            // cases.
            return isStatus;
        }

        /// <summary>
        /// Method to update the faults.
        /// </summary>
        /// <param name="faultObjectIds">The fault Object Ids.</param>
        /// <param name="faultObjectIndex">The fault Object Index.</param>
        /// <returns>The boolean value</returns>
        protected virtual bool UpdateFaults(object[] faultObjectIds, string[] faultObjectIndex)
        {
            var count = 0;
            var status = false;
            if (_systemDeviceBrick?.ProtocolsManager != null && !_systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                var protocolsResult = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", faultObjectIds);
                if (protocolsResult != null && protocolsResult.Length >= 2 && protocolsResult[0] is bool)
                {
                    var readObjectValues = protocolsResult[1] as ReadObjectResult[];
                    // This checks for at least two results but uses only as many as there are
                    // suffixes; count moves on for every suffix, so a null entry is skipped and the
                    // next suffix uses the next entry.
                    if (readObjectValues != null && readObjectValues.Length >= 2)
                    {
                        foreach (string faultIndex in faultObjectIndex)
                        {
                            var value = readObjectValues[count].value;
                            if (value != null)
                            {
                                UpdateFaultData(value, faultIndex);
                            }
                            count++;
                        }
                        // Success is reported once the read returns at least two results, even if
                        // some values were null and skipped.
                        status = true;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Method to update the fault data.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        protected virtual void UpdateFaultData(byte[] faultBytes, string index)
        {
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

        /// <summary>
        /// Method to update Alarm Group.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateAlarmGroupStatus(byte[] faultBytes, string index)
        {
            // The drive sends the high byte first; the bytes are swapped so that BitConverter,
            // which is little endian on Windows, reads them in the right order. For example, bytes
            // 58 = 0x01 and 59 = 0x02 give 0x0102 = 258.
            var statusBits = new[]
            {
                faultBytes[59],
                faultBytes[58]
            };
            var value = BitConverter.ToUInt16(statusBits, 0);
            var parameter = _ramConfiguration.GetParameter("AGP" + index);
            var attribute = parameter?.GetAttribute("Value");
            if (attribute == null)
            {
                return;
            }
            attribute.ChangeFrom(this, value, true);
        }

        /// <summary>
        /// Method to update drive Thermal State
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateDriveThermalState(byte[] faultBytes, string index)
        {
            var driveThermalStateBits = new[]
            {
                faultBytes[DriveThermalLowerBytePosition],
                faultBytes[DriveThermalHigherBytePosition]
            };
            var driveThermalStateData = BitConverter.ToInt16(driveThermalStateBits, 0);
            _ramConfiguration.GetParameter(DriveThermalStateParameter + index).GetAttribute("Value")?.ChangeFrom(this, driveThermalStateData, true);
        }

        /// <summary> 
        ///Method to update command channels.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateCommandChannel(byte[] faultBytes, string index)
        {
            // Only the low command reference byte is used, with a zero high byte, so the value
            // stays within 0 to 255.
            var dCCBits = new byte[]
            {
                faultBytes[CmdRefLowerBytePosition],
                0
            };
            var dccData = BitConverter.ToInt16(dCCBits, 0);
            // For suffix C the parameter is written as DCCZ instead of DCCC; the check ignores
            // case.
            if(index.Equals("C", StringComparison.CurrentCultureIgnoreCase))
            {
                index = "Z";
            }
            _ramConfiguration.GetParameter("DCC" + index).GetAttribute("Value")?.ChangeFrom(this, dccData, true);
           
        }

        /// <summary>
        /// Method to update the motor Thermal State.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateMotorThermalState(byte[] faultBytes, string index)
        {
            var motorThermalStateBits = new[] { faultBytes[MotorThermalLowerBytePosition], faultBytes[MotorThermalHigherBytePosition] };
            var motorThermalStateData = BitConverter.ToInt16(motorThermalStateBits, 0);
            _ramConfiguration.GetParameter("THP" + index).GetAttribute("Value")?.ChangeFrom(this, motorThermalStateData, true);
        }

        /// <summary>
        /// Method to update the run elapsed time at fault.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateRunElapsedTimeAtFault(byte[] faultBytes, string index)
        {
            var runElapsedTimeBits = new[] { faultBytes[RunElapsedTimeLowerBytePosition], faultBytes[RunElapsedTimeHigherBytePosition] };
            var runElapsedTimeData = BitConverter.ToInt16(runElapsedTimeBits, 0);
            _ramConfiguration.GetParameter("RTP" + index).GetAttribute("Value")?.ChangeFrom(this, runElapsedTimeData, true);
        }

        /// <summary>
        /// Method to update the Inst motor torque  at fault.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateInstMotorTorqueAtFault(byte[] faultBytes, string index)
        {
            var torqueStateBits = new[] { faultBytes[InstTorqueLowerBytePosition], faultBytes[InstTorqueHigherBytePosition] };
            var instTorqueAtFaultData = BitConverter.ToInt16(torqueStateBits, 0);
            _ramConfiguration.GetParameter("OTP" + index).GetAttribute("Value")?.ChangeFrom(this, instTorqueAtFaultData, true);
        }

        /// <summary>
        /// Method to update the Inst Current State at fault.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateInstCurrentAtFault(byte[] faultBytes, string index)
        {
            var currentStateBits = new[] { faultBytes[26], faultBytes[25] };
            var instCurrentAtFault = BitConverter.ToInt16(currentStateBits, 0);
            _ramConfiguration.GetParameter("LCP" + index).GetAttribute("Value")?.ChangeFrom(this, instCurrentAtFault, true);
        }

        /// <summary>
        /// Method to update the command Register.
        /// </summary>
        /// <param name="faultBytes">The faultBytes</param>
        /// <param name="index">The Index</param>
        private void UpdateCommandRegister(byte[] faultBytes, string index)
        {
            var commandStateBits = new[] { faultBytes[23], faultBytes[22] };
            var commandState = BitConverter.ToInt16(commandStateBits, 0);
            _ramConfiguration.GetParameter("CMP" + index).GetAttribute("Value")?.ChangeFrom(this, commandState, true);
        }

        /// <summary>
        /// Method to update the internal state register.
        /// </summary>
        /// <param name="faultBytes">the faultBytes</param>
        /// <param name="index">the index</param>
        private void UpdateInternalStatusRegister(byte[] faultBytes, string index)
        {
            var internalState = new[] { faultBytes[20], faultBytes[19] };
            var internalStateData = BitConverter.ToInt16(internalState, 0);
            _ramConfiguration.GetParameter("IP" + index).GetAttribute("Value")?.ChangeFrom(this, internalStateData, true);
        }

        /// <summary>
        /// Method to update the Current Drive status.
        /// </summary>
        /// <param name="faultBytes">the faultBytes</param>
        /// <param name="index">the index</param>
        private void UpdateDriveStatus(byte[] faultBytes, string index)
        {
            var driveStateBits = new[] { faultBytes[17], faultBytes[16] };
            var driveStateData = BitConverter.ToInt16(driveStateBits, 0);
            _ramConfiguration.GetParameter("EP" + index).GetAttribute("Value")?.ChangeFrom(this, driveStateData, true);
        }

        /// <summary>
        /// Method to update the HMIS Status.
        /// </summary>
        /// <param name="faultBytes">the faultBytes</param>
        /// <param name="index">the index</param>
        private void UpdateHmisStatus(byte[] faultBytes, string index)
        {
            var value = GetHMISCode(faultBytes[14]);
            _ramConfiguration.GetParameter("HS" + index).GetAttribute("Value")?.ChangeFrom(this, value, true);
        }

        /// <summary>
        /// Method to Update the Fault code.
        /// </summary>
        /// <param name="faultBytes">the faultBytes</param>
        /// <param name="index">the index</param>
        private void UpdateFaultCode(byte[] faultBytes, string index)
        {
            var code = GetCurrentFaultValue(faultBytes[0]);
            _ramConfiguration.GetParameter("DP" + index).GetAttribute("Value")?.ChangeFrom(this, code, true);
        }

        /// <summary>
        /// Method to update fault timestamp.
        /// </summary>
        /// <param name="faultBytes">the faultBytes</param>
        /// <param name="index">the index</param>
        private void UpdateFaultTimeAndDate(byte[] faultBytes, string index)
        {
            var faultTimeBytes = new[] { faultBytes[9], faultBytes[8] };
            // These calls are not null-conditional, so a missing FaultTimestamp configuration or
            // FaultTime parameter throws, and DoExecute catches it.
            IExtendedAttribute timestampDp = _deviceModel.GetConfiguration("FaultTimestamp").GetParameter("FaultTime" + index).GetAttribute("Value");
            var time = GetFaultTime(faultTimeBytes);
            var faultDateBytes = new[] { faultBytes[4], faultBytes[3] };
            var date = GetFaultDate(faultDateBytes);
            // Gives the time followed by the date, for example "14:05 23/07/21".
            var timeStr = time + " " + date;
            if (timestampDp != null)
            {
                timestampDp.ChangeFrom(this, timeStr, true);
            }
        }

        /// <summary>
        /// Method to convert date bytes to string.
        /// </summary>
        /// <param name="dateBytes">date bytes</param>
        /// <returns>string format</returns>
        private string GetFaultDate(byte[] dateBytes)
        {
            // Bytes 4 and 3 are swapped, so BitArray bit n is bit n of the 16-bit big endian word:
            // bits 0 to 4 are the day, 5 to 8 the month and 9 to 15 the year. For example, 0x2AF7
            // gives day 23, month 7 and year 21.
            var binaryCompleteData = new BitArray(dateBytes);
            var input = new BitArray(new byte[2]);
            input.SetAll(false);

            var startIndex = 9;
            var arrayCounter = 0;
            while (startIndex <= 15)
            {
                input[arrayCounter] = binaryCompleteData[startIndex];
                startIndex++;
                arrayCounter++;
            }
            var year = (short)ToInt(ref input);

            var monthDecimal = new BitArray(new byte[2]);
            monthDecimal.SetAll(false);
            var tempMonthIndex = 5;
            var counter = 0;
            while (tempMonthIndex <= 8)
            {
                monthDecimal[counter] = binaryCompleteData[tempMonthIndex];
                tempMonthIndex++;
                counter++;
            }
            var month = (short)ToInt(ref monthDecimal);
            var dates = new BitArray(new byte[2]);
            dates.SetAll(false);
            var datesIndex = 0;
            var date = 0;
            while (datesIndex <= 4)
            {
                dates[date] = binaryCompleteData[datesIndex];
                datesIndex++;
                date++;
            }
            var dateInString = (short)ToInt(ref dates);
            var faultDate = $"{dateInString:00}/{month:00}/{year:00}";
            return faultDate;
        }


        /// <summary>
        /// Method to convert time bytes to string.
        /// </summary>
        /// <param name="timeBytes">time bytes</param>
        /// <returns>string format</returns>
        private string GetFaultTime(byte[] timeBytes)
        {
            string faultTime = string.Empty;
            var arguments = 2;
            if (timeBytes != null && timeBytes.Length >= arguments)
            {
                // Each byte is read as a plain decimal number, so byte 9 gives the minutes and
                // byte 8 the hours; for example, 5 and 14 give "14:05".
                var minutes = Convert.ToUInt16(timeBytes[0].ToString(), 10);
                var hours = Convert.ToUInt16(timeBytes[1].ToString(), 10);
                faultTime = $"{hours:00}:{minutes:00}";
            }
            return faultTime;
        }

        /// <summary>
        /// Method to get the enum value of current fault.
        /// </summary>
        /// <param name="currentFault">the code of currentFault</param>
        /// <returns>enum value</returns>
        protected virtual object GetCurrentFaultValue(byte currentFault)
        {
            return null;
        }

        /// <summary>
        /// Method to get the enum value of HMIS status.
        /// </summary>
        /// <param name="hmisStatus">the code of HMIS status</param>
        /// <returns>enum value</returns>
        protected virtual object GetHMISCode(byte hmisStatus)
        {
            return null;
        }

        /// <summary>
        /// Method to update the fault data.
        /// </summary>
        /// <param name="faultId">The fault Id's.</param>
        /// <param name="parameterIndex">The Parameter Indices.</param>
        /// <returns>The Status of the Execution</returns>
        private bool UpdateFault(ushort faultId, string parameterIndex)
        {
            object[] result = null;
            var status = true;
            object[] argument = { faultId };
            if (_systemDeviceBrick?.ProtocolsManager != null && !_systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                result = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", argument);
                // If the read fails or returns an unexpected shape, the result is false; if the
                // protocol manager is missing or in timeout, no read is made and the result stays
                // true.
                if (result != null && result.Length >= 2 && result[0] is bool && result[1] is ReadObjectResult[])
                {
                    var serviceResult = result[1] as ReadObjectResult[];
                    if (serviceResult != null && serviceResult.Length >= 1)
                    {
                        var value = serviceResult[0].value;
                        if (value != null)
                        {
                            UpdateFaultData(value, parameterIndex);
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
        /// Method to convert binary data into deciminal.
        /// </summary>
        /// <param name="binary">binary complete data</param>
        private int ToInt(ref BitArray binary)
        {
            // BitArray.CopyTo into an int array needs no more than 32 bits; a longer array leaves
            // packedValue[0] at 0. The 16-bit arrays used here fit.
            var maxBits = 32;
            var packedValue = new int[1];
            if (binary != null && binary.Length <= maxBits)
            {
                binary.CopyTo(packedValue, 0);
            }
            return packedValue[0];
        }
    }
}
