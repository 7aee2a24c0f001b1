/*
 * Reads a drive's stored fault records through the parent device's communication channel and
 * copies decoded fields from each record into per-slot parameters of the owning device's parameter
 * manager. DoExecute issues ReadObjects requests for object ids 0x1202 to 0x121E in steps of two,
 * paired with slot suffixes 1 to F. UpdateFaults and UpdateFault check each reply and pass every
 * non-null byte payload to UpdateFaultData. UpdateFaultData takes fixed byte offsets from the
 * record, combines higher and lower bytes into 16-bit values, and writes each value to a parameter
 * named by a prefix plus the slot suffix. Slot 0 is handled separately, depending on the two
 * argument strings.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ValriZo.Common;
using FortisParameterEnums = BelroRa.Connect.LanratraParameterEnums;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Convert = System.Convert;
using System.Collections;


namespace ValriZo.Fault
{
    /// <summary>
    /// Runs synchronously as the FaultContextData service. Each execution reads the fault slots
    /// again and overwrites their parameters, keeping no record state between calls.
    /// </summary>
    public class FortisFaultInformation : SynchronousService
    {
        private IDeviceBrick _deviceBrick;
        /// <summary>
        /// Parent of the owning device. Its protocols manager carries every ReadObjects request,
        /// while decoded values go to the owning device's own parameter manager, devicePm.
        /// </summary>
        private IDeviceBrick _systemDeviceBrick;
        private IParametersManagerPort devicePm;

        /// <summary>
        /// Communication service name passed to ExecuteCommunicationService for every fault read.
        /// </summary>
        const string ReadObjectsActionID = "ReadObjects";
        private const string SERVICE_ID = "FaultContextData";

        /// <summary>
        /// Byte offsets into a fault record. For each two-byte field, UpdateFaultData places the
        /// lower byte first, so BitConverter on a little-endian host yields higher * 256 + lower.
        /// </summary>
        private const ushort FaultCodeBytePositon = 0;

        private const ushort TimeHigherBytePosition = 8;
        private const ushort TimeLowerBytePosition = 9;

        private const ushort DateHigherBytePosition = 3;
        private const ushort DateLowerBytePosition = 4;

        private const ushort HMISStatusBytePosition = 14;

        private const ushort EtaHigherBytePosition = 16;
        private const ushort EtaLowerBytePosition = 17;

        private const ushort EtiHigherBytePosition = 19;
        private const ushort EtiLowerBytePosition = 20;

        private const ushort CmdHigherBytePosition = 22;
        private const ushort CmdLowerBytePosition = 23;

        private const ushort InstCurrentHigherBytePosition = 25;
        private const ushort InstCurrentLowerBytePosition = 26;

        private const ushort DCBusVoltageHigherBytePosition = 31;
        private const ushort DCBusVoltageLowerBytePosition = 32;

        private const ushort InstSpeedHigherBytePosition = 37;
        private const ushort InstSpeedLowerBytePosition = 38;

        private const ushort InstTorqueHigherBytePosition = 44;
        private const ushort InstTorqueLowerBytePosition = 45;

        private const ushort DriveThermalHigherBytePosition = 50;
        private const ushort DriveThermalLowerBytePosition = 51;

        private const ushort TJPHigherBytePosition = 56;
        private const ushort TJPLowerBytePosition = 57;

        private const ushort SwitchFreqHigherBytePosition = 63;
        private const ushort SwitchFreqLowerBytePosition = 64;

        private const ushort RunElapsedTimeHigherBytePosition = 70;
        private const ushort RunElapsedTimeLowerBytePosition = 71;

        private const ushort MotorThermalHigherBytePosition = 76;
        private const ushort MotorThermalLowerBytePosition = 77;

        private const ushort CmdRefHigherBytePosition = 82;
        private const ushort CmdRefLowerBytePosition = 83;

        /// <summary>
        /// Base object id. Numbered slots use Fault0 + 2 * n (0x1202 for slot 1 up to 0x121E for
        /// slot F), and slot 0 uses Fault0 itself.
        /// </summary>
        private const ushort Fault0 = 0x1200;

        /// <summary>
        /// The owner is dereferenced at once, so it must be non-null; its parent device is captured
        /// here and used for every later read.
        /// </summary>
        public FortisFaultInformation(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            devicePm = _deviceBrick.ParametersManager;
            _systemDeviceBrick = _deviceBrick.ParentDevice;
        }

        #region Service Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            // Returned unchanged when the argument count is not two, so such a call reports true
            // without reading anything.
            object[] result = new object[] { true };
            bool isFaultInfoUpdated = true;

            if (arguments != null && arguments.Length == 2)
            {
                // Only the second argument is tested here. When it is TUN, the three-second pause
                // comes before any read.
                if (arguments[1] != null && arguments[1].ToString() == "TUN")
                {
                    // Delay if the drive power is cycled to allow it to boot up.
                    System.Threading.Thread.Sleep(3000);
                }

                // Each pair of objects is requested in one ReadObjects call. The &= keeps the flag
                // true only while every call got a non-null reply, and later calls still run after
                // an earlier failure because & on bools does not short-circuit.
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 2), (short)(Fault0 + 4) }, new string[] { "1", "2" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 6), (short)(Fault0 + 8) }, new string[] { "3", "4" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 10), (short)(Fault0 + 12) }, new string[] { "5", "6" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 14), (short)(Fault0 + 16) }, new string[] { "7", "8" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 18), (short)(Fault0 + 20) }, new string[] { "9", "A" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 22), (short)(Fault0 + 24) }, new string[] { "B", "C" });
                isFaultInfoUpdated &= UpdateFaults(new object[] { (short)(Fault0 + 26), (short)(Fault0 + 28) }, new string[] { "D", "E" });
                // Slot F has no partner object, so it is read alone.
                isFaultInfoUpdated &= UpdateFault(Fault0 + 30, "F");

                // Both arguments are cast to string here, so a non-string argument throws
                // InvalidCastException. A null stays null and fails both comparisons.
                if ((string)arguments[0] == "PS30" && ((string)arguments[1] != "RDY"))
                {
                    // This is a plain assignment, so slot 0's read result replaces the flag
                    // accumulated from slots 1 to F.
                    isFaultInfoUpdated = UpdateFault(Fault0, "0");
                }
                else if ((string)arguments[0] == "HMIS" && ((string)arguments[1] == "RDY"))
                {
                    // DP0 is set to 0 before the slot 0 record is rewritten.
                    IAttribute attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "DP0" + "|ATB#" + "Value") as IAttribute;
                    if (attribute != null)
                    {
                        attribute.ChangeFrom(this, 0);
                    }

                    // A 90-byte array of zeros passes the 84-byte length check in UpdateFaultData.
                    // Every slot 0 field is therefore written from zero bytes: numeric values
                    // become 0, the time 00:00 and the date 00/00/00.
                    byte[] faultBytes = new byte[90];

                    UpdateFaultData(faultBytes, "0");
                }
            result[0] = isFaultInfoUpdated;

            }
            return result;
        }

        /// <summary>
        /// Reads two fault objects in one request and writes each payload to the slot named by the
        /// matching entry of faultObjectIndex. Returns false only when no reply was obtained (no
        /// protocols manager, a timeout, or a null reply). An unsuccessful or differently shaped
        /// reply still returns true but writes nothing.
        /// </summary>
        private bool UpdateFaults(object[] faultObjectIds, string[] faultObjectIndex)
        {
            object[] result = null;
            int faultObjectCount = 0;
            bool isResultUpdated = true;
            // Skipping the request during a timeout leaves result null, which the caller sees as a
            // failed read.
            if (_systemDeviceBrick.ProtocolsManager != null && !(_systemDeviceBrick.ProtocolsManager.IsInTimeout()))
            {
                result = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, faultObjectIds);
            }

            if (result == null)
            {
                isResultUpdated = false;
            }

            // A usable reply is a two-element array: a success flag in [0] and the
            // ReadObjectResult array in [1]. The casts throw if those elements hold other types.
            if (result != null && result.Length == 2 && (bool)result[0])
            {
                DriveTransportServices.DriveTransportTypes.ReadObjectResult[] readObjectresult = ((DriveTransportServices.DriveTransportTypes.ReadObjectResult[])result[1]);


                // faultObjectCount is still 0 here, so this requires exactly two results, one per
                // requested object.
                if (readObjectresult != null && readObjectresult.Length == (faultObjectCount + 2))
                {
                    foreach (string paramId in faultObjectIndex)
                    {
                        // faultObjectCount selects the result for the current slot suffix. It
                        // advances only after a non-null payload has been written.
                        byte[] faultBytes = readObjectresult[faultObjectCount].value;
                        if (faultBytes != null)
                        {
                            UpdateFaultData(faultBytes, paramId);
                            faultObjectCount++;
                        }

                    }
            }
            }

            return isResultUpdated;
        }


        /// <summary>
        /// Single-object form of UpdateFaults. It requests one object id and accepts the reply only
        /// if it holds exactly one result. The return rule is the same: false only when no reply
        /// was obtained.
        /// </summary>
        private bool UpdateFault(ushort FaultId, string parameterIndex)
        {
            //Fault is an array having one client server objects hence the below check is not done.
            object[] result = null;
          
            bool isResultUpdated = true;

            object[] faultObjectId = new object[] {FaultId};

            if (_systemDeviceBrick.ProtocolsManager != null && !(_systemDeviceBrick.ProtocolsManager.IsInTimeout()))
            {
                result = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionID, faultObjectId);
            }

            if (result == null)
            {
                isResultUpdated = false;
            }

            if (result != null && result.Length == 2 && (bool)result[0])
            {
                DriveTransportServices.DriveTransportTypes.ReadObjectResult[] readObjectresult = ((DriveTransportServices.DriveTransportTypes.ReadObjectResult[])result[1]);


                if (readObjectresult != null && readObjectresult.Length ==1)
                {

                        byte[] faultBytes = readObjectresult[0].value;
                        if (faultBytes != null)
                        {
                            UpdateFaultData(faultBytes, parameterIndex);
                        }

                    
                }
            }

            return isResultUpdated;

        }



        #endregion Service Methods

        #region Private Methods

       /// <summary>
       /// Decodes one fault record and writes each field to
       /// MDL#DeviceParameters|CFG#RAM|PRM#&lt;prefix&gt;&lt;index&gt;|ATB#Value; the time stamp
       /// goes under CFG#FaultTimestamp, PRM#FaultTime&lt;index&gt;. A parameter that isn't found
       /// is skipped. For example, index 3 with prefix EP gives PRM#EP3. Callers must pass a
       /// non-null array.
       /// </summary>
       private void UpdateFaultData(byte[] faultBytes, string index)
        {
            // The highest offset read is 83, so a record shorter than 84 bytes is ignored and
            // nothing is written.
            if (faultBytes.Length >= 84)
            {

                #region Update Fault Time and Date

                // Bytes 9 and 8 are passed in that order, so GetFaultTime uses byte 8 as the hour
                // and byte 9 as the minute.
                string time = GetFaultTime(new byte[] { faultBytes[TimeLowerBytePosition], faultBytes[TimeHigherBytePosition] });

                IAttribute attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "FaultTimestamp" + "|PRM#" + "FaultTime" + index + "|ATB#" + "Value") as IAttribute;
                // The date comes from bytes 4 and 3. The stored stamp is time, a space, then date,
                // e.g. 14:05 03/07/12.
                string date = GetFaultDate(new byte[] { faultBytes[DateLowerBytePosition], faultBytes[DateHigherBytePosition] });

                string timeStamp = time + " " + date;

                if (attribute != null)
                {
                    attribute.ChangeFrom(this, timeStamp);
                }

                #endregion

                #region Update LFT Code 
                // Byte 0 is cast straight to the enum. C# does not check that the value is a
                // defined member, so an unknown code is stored as an unnamed enum value.
                FortisParameterEnums.LFT_PARAMETER_VALUES currentFaultCode = (FortisParameterEnums.LFT_PARAMETER_VALUES)(GetCurrentFaultValue(faultBytes[FaultCodeBytePositon]));

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "DP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, currentFaultCode);
                }
                #endregion

                #region Update HMIS Status

                // Byte 14 alone holds this status. It is cast to the enum without a range check.
                FortisParameterEnums.HMIS_PARAMETER_VALUES hmisResult = GetHMISCode(faultBytes[HMISStatusBytePosition]);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "HS" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, hmisResult);
                }
                #endregion

                #region Update Eta
                // Unsigned word from higher byte 16 and lower byte 17; e.g. 0x01 and 0x2C give
                // 300.
                ushort eta = BitConverter.ToUInt16(new byte[] { faultBytes[EtaLowerBytePosition], faultBytes[EtaHigherBytePosition] }, 0);
                
                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "EP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, eta);
                }
                #endregion

                #region Update Eti
                ushort eti = BitConverter.ToUInt16(new byte[] { faultBytes[EtiLowerBytePosition], faultBytes[EtiHigherBytePosition] }, 0);
                
                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "IP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, eti);
                }
                #endregion

                #region Update Command 
                ushort commandWord = BitConverter.ToUInt16(new byte[] { faultBytes[CmdLowerBytePosition], faultBytes[CmdHigherBytePosition]}, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "CMP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, commandWord);
                }
                #endregion

                #region Update Current
                // Signed word from bytes 25 and 26, written to LCP; e.g. higher 0xFF and lower
                // 0xFE give -2.
                short currentSpeed = BitConverter.ToInt16(new byte[] { faultBytes[InstCurrentLowerBytePosition], faultBytes[InstCurrentHigherBytePosition] }, 0);
                
                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "LCP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, currentSpeed);
                }
                #endregion

                #region Update DC Bus Voltage

                short dcBusVoltage = BitConverter.ToInt16(new byte[] { faultBytes[DCBusVoltageLowerBytePosition], faultBytes[DCBusVoltageHigherBytePosition] }, 0);
                
                // Only this field is clamped. A negative reading is stored as 0, while the other
                // signed fields keep their sign.
                if (dcBusVoltage < 0)
                {
                    dcBusVoltage = 0;
                }

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "ULP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, dcBusVoltage);
                }
                #endregion

                #region Update Inst Speed

                short speed = BitConverter.ToInt16(new byte[] { faultBytes[InstSpeedLowerBytePosition], faultBytes[InstSpeedHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "RFP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, speed);
                }

                #endregion

                #region Update Inst Torque

                short torque = BitConverter.ToInt16(new byte[] { faultBytes[InstTorqueLowerBytePosition], faultBytes[InstTorqueHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "OTP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, torque);
                }

                #endregion

                #region Update Drive Thermal

                short driveThermal = BitConverter.ToInt16(new byte[] { faultBytes[DriveThermalLowerBytePosition], faultBytes[DriveThermalHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "TDP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, driveThermal);
                }

                #endregion

                #region Update TJP

                short tjp = BitConverter.ToInt16(new byte[] { faultBytes[TJPLowerBytePosition], faultBytes[TJPHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "TJP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, tjp);
                }

                #endregion

                #region Update Switching Frequency

                short sfr = BitConverter.ToInt16(new byte[] { faultBytes[SwitchFreqLowerBytePosition], faultBytes[SwitchFreqHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "SFP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, sfr);
                }

                #endregion

                #region Update Run Time

                short runTime = BitConverter.ToInt16(new byte[] { faultBytes[RunElapsedTimeLowerBytePosition], faultBytes[RunElapsedTimeHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "RTP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, runTime);
                }

                #endregion

                #region Update Motor Thermal

                short motorThermal = BitConverter.ToInt16(new byte[] { faultBytes[MotorThermalLowerBytePosition], faultBytes[MotorThermalHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "THP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, motorThermal);
                }

                #endregion

                #region

                // Signed word from bytes 82 and 83, written to CRP. The DCC value below reuses
                // byte 83 only.
                short currentRef = BitConverter.ToInt16(new byte[] { faultBytes[CmdRefLowerBytePosition], faultBytes[CmdRefHigherBytePosition] }, 0);

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "CRP" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, currentRef);
                }

                // The high byte is forced to 0, so onlyBoost is byte 83 alone, in the range 0 to
                // 255. E.g. bytes 0x12 and 0x34 give 4660 for CRP but 52 here.
                short onlyBoost = BitConverter.ToInt16(new byte[] { faultBytes[CmdRefLowerBytePosition], 0 }, 0);

                //This conversion to handle parameter dispay issues with parameter id DCC. Since this parameter is hardcoded to show CFG Values, 
                //the last character is changed to Z from C while updating the value.
                if(index == "C")
                {
                    index = "Z";
                }

                attribute = devicePm.GetElement("MDL#DeviceParameters" + "|CFG#" + "RAM" + "|PRM#" + "DCC" + index + "|ATB#" + "Value") as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, onlyBoost);
                }

                if (index == "Z")
                {
                    index = "C";
                }

                #endregion

            }
            
        }

        /// <summary>
        /// Treats the two bytes as a 16-bit word with element 0 as the low byte, since BitArray
        /// numbers bits from the least significant bit of the first byte. Bits 0-4 (0 to 31) are
        /// printed first, bits 5-8 (0 to 15) second and bits 9-15 (0 to 127) third, each padded to
        /// two digits. E.g. elements 0xE3 and 0x18 (word 0x18E3) give 03/07/12.
        /// </summary>
        private string GetFaultDate(byte[] dateBytes)
        {
            // Whatever the names say, these six values are the bit bounds 0-4, 5-8 and 9-15 of the
            // word.
            ushort faultMinuteHighPos = 0;
            ushort faultMinuteLowPos = (ushort)(faultMinuteHighPos + 4);

            ushort faultHourHighPos = (ushort)(faultMinuteLowPos + 1);
            ushort faultHourLowPos = (ushort)(faultHourHighPos + 3);

            ushort faultDayHighPos = (ushort)(faultHourLowPos + 1);
            ushort faultDayLowPos = (ushort)(faultDayHighPos + 6);

            BitArray faultDate = new BitArray(dateBytes);

            // Each field is copied into a fresh 16-bit array, with source bit i going to bit j.
            // The field's lowest bit therefore lands at position 0 before ToInt runs.
            BitArray dayBit = new BitArray(new byte[2]);
            dayBit.SetAll(false);

            short days;
            for (int i = faultDayHighPos, j = 0; i <= faultDayLowPos; i++, j++)
            {
                dayBit[j] = faultDate[i];
            }
            days = (short)ToInt(ref dayBit);


            BitArray monthBit = new BitArray(new byte[2]);
            monthBit.SetAll(false);
            short months;
            for (int i = faultHourHighPos, j = 0; i <= faultHourLowPos; i++, j++)
            {
                monthBit[j] = faultDate[i];
            }
            months = (short)ToInt(ref monthBit);

            BitArray yearBit = new BitArray(new byte[2]);
            yearBit.SetAll(false);
            short years;
            for (int i = faultMinuteHighPos, j = 0; i <= faultMinuteLowPos; i++, j++)
            {
                yearBit[j] = faultDate[i];
            }
            years = (short)ToInt(ref yearBit);

            return (string.Format("{0:00}/{1:00}/{2:00}", years, months, days));

        }

        /// <summary>
        /// Copies the bits into one int, with array bit j becoming bit j of the result. Arrays
        /// longer than 32 bits are rejected, and a full 32-bit array with bit 31 set yields a
        /// negative number.
        /// </summary>
        public static int ToInt(ref BitArray binary)
        {
            if (binary == null)
                throw new ArgumentNullException("binary");
            if (binary.Length > 32)
                throw new ArgumentException("must be at most 32 bits long");

            var result = new int[1];
            binary.CopyTo(result, 0);

            return result[0];
        }

        /// <summary>
        /// Formats element 1 as the hour and element 0 as the minute, two digits each; e.g. element
        /// 1 = 14 and element 0 = 5 give 14:05. A null array, or one that is not two bytes long,
        /// gives an empty string. Values above 99 print in full.
        /// </summary>
        private string GetFaultTime(byte[] timeBytes)
        {
            string timeString = string.Empty;
            if ((timeBytes != null) && (timeBytes.Length == 2))
            {
                // Going through a decimal string leaves the byte's numeric value unchanged (0 to
                // 255).
                ushort FaultMinuteLowPos = Convert.ToUInt16(timeBytes[0].ToString(), 10);
                ushort FaultHourHighPos = Convert.ToUInt16(timeBytes[1].ToString(), 10);

                timeString = string.Format("{0:00}:{1:00}", FaultHourHighPos, FaultMinuteLowPos);
            }

            return timeString;
        }

        private FortisParameterEnums.LFT_PARAMETER_VALUES GetCurrentFaultValue(byte currentFault)
        {
            return (FortisParameterEnums.LFT_PARAMETER_VALUES)(currentFault);
        }

        private FortisParameterEnums.HMIS_PARAMETER_VALUES GetHMISCode(byte hmisStatus)
        {
            return (FortisParameterEnums.HMIS_PARAMETER_VALUES)(hmisStatus);
        }
        #endregion


    }
}
