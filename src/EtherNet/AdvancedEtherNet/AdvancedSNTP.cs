/*
 * Packs and unpacks the 144-byte advanced SNTP block of an EtherNet device configuration, mapping
 * it to and from the parameters of the "SNTPAdvanced" configuration in the device model.
 * EncodeData reads parameters and builds each field in its own buffer: the control word, two
 * 64-byte server fields, the GMT offset, DST start, DST end and the user-set time. It passes every
 * field except the user-set time through SwapAlternateBytes, lays them end to end in Data and then
 * hands off to the base class. DecodeData runs the base decode first, slices Data at the same
 * offsets and writes each field back into its parameters, mostly by moving bit ranges through
 * BitArray. A zero GMT offset on upload sets a flag that makes DecodeData take the offset from a
 * time-zone table instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using CommonDtmShared.Ethernet;
using static CommonDtmShared.Ethernet.SntpInfo;

namespace EtherNet.AdvancedEtherNet
{
    /*
     * Purpose: Section is used to set Advanced SNTP configuration data
     */
    public class AdvancedSNTP : EtherNetSection
    {
        #region Local variables

        /// <summary>
        /// Bit width of the hour part of the GMT-offset byte: the hour is the top five of its eight
        /// bits, and encoding pads the hour to this many binary digits.
        /// </summary>
        private ushort _hourBitSize = 5;
        /// <summary>
        /// Eight binary digits: the pad width for the minutes byte when encoding and for the
        /// hour/PM byte when decoding, so in both directions a full byte is rendered as a
        /// fixed-width binary string.
        /// </summary>
        private ushort _minutesBitSize = 8;
        /// <summary>
        /// Set by DecodeTimeDifferenceFromGMT when both uploaded offset bytes are zero, read by
        /// DecodeData to decide whether to run the time-zone lookup, and cleared only when that
        /// lookup finds a zone; as instance state, a value left by an unmatched lookup persists
        /// until DecodeTimeDifferenceFromGMT next rewrites it.
        /// </summary>
        private bool isTimeZoneSelectionLogicRequired = false;

        #endregion

        #region Constructor 

        /// <summary>
        /// Constructor to initialize the model 
        /// </summary>
        /// <param name="deviceParametersModel">The model of the configuration data</param>
        /// <param name="etherNetConfConstants">Configuration parameters </param>
        public AdvancedSNTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) : base(deviceParametersModel, etherNetConfConstants)
        { }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Data is of size 144 bytes.
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // Created lazily on first access and reused afterwards, so encode and decode share
                // one buffer. The layout is control word 0–1, primary server 2–65, secondary
                // server 66–129, GMT offset 130–131, DST start 132–133, DST end 134–135 and
                // user-set time 136–143.
                if (_data == null)
                {
                    _data = new byte[144];
                }
                return _data;
            }
        }

        /// <summary>
        /// Header index of the advanced SNTP section
        /// </summary>
        protected override ushort HeaderIndex
        {
            get
            {
                return EtherNetConfConstants.SNTP_Advanced_HeaderIndex;
            }
        }

        /// <summary>
        /// Data index of the advanced SNTP section
        /// </summary>
        protected override ushort DataIndex
        {
            get
            {
                return EtherNetConfConstants.SNTP_Advanced_DataIndex;
            }
        }


        /// <summary>
        /// Encodes the data to be downloaded
        /// </summary>
        /// <param name="datatoEncode">The data to be downloaded</param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            // Each field gets its own zero-filled buffer sized to its slot in Data; if there is no
            // SNTPAdvanced configuration they stay zero and the copies below write an all-zero
            // 144-byte block.
            byte[] smtpAdvancedControlEnableBytes = new byte[2];
            byte[] sntpPrimServerURL = new byte[64];
            byte[] sntpSecServerURL = new byte[64];
            byte[] timeDifferenceFromGMT = new byte[2];
            byte[] startOfDST = new byte[2];
            byte[] endOfDST = new byte[2];
            byte[] userSetTime = new byte[8];

            IConfiguration sntpAdvConfiguration = GetConfiguration();

            if (sntpAdvConfiguration != null)
            {
                // The stored ControlEnable value seeds the control word, so bits that
                // EncodeControlData does not set keep their stored state; a value whose byte
                // length is not 2 is ignored and the word starts from zero.
                var sntpAdvConfigurationParameter = sntpAdvConfiguration.GetParameter("ControlEnable");
                if (sntpAdvConfigurationParameter != null)
                {
                    byte[] configurationParameterValue = sntpAdvConfigurationParameter.GetAttribute("Value").AsBytes();
                    if (smtpAdvancedControlEnableBytes.Length == configurationParameterValue.Length)
                    {
                        smtpAdvancedControlEnableBytes = configurationParameterValue;
                    }
                }

                // The control and DST encoders replace their buffer through ref with a newly built
                // array, while EncodeTimeDifferenceFromGMT and EncodeUserSetTime write into the
                // array they are given.
                EncodeControlData(ref smtpAdvancedControlEnableBytes, sntpAdvConfiguration);
                EncodeServerDetails(ref sntpPrimServerURL, sntpAdvConfiguration, "SntpPrimaryServer");
                EncodeServerDetails(ref sntpSecServerURL, sntpAdvConfiguration, "SntpSecondaryServer");
                EncodeTimeDifferenceFromGMT(ref timeDifferenceFromGMT, sntpAdvConfiguration);
                EncodeStartOfDST(ref startOfDST, sntpAdvConfiguration);
                EncodeEndOfDST(ref endOfDST, sntpAdvConfiguration);
                EncodeUserSetTime(ref userSetTime, sntpAdvConfiguration);

                // The user-set time is the only field left out of SwapAlternateBytes; it goes into
                // Data in the byte order EncodeUserSetTime produced.
                SwapAlternateBytes(smtpAdvancedControlEnableBytes);
                SwapAlternateBytes(sntpPrimServerURL);
                SwapAlternateBytes(sntpSecServerURL);
                SwapAlternateBytes(timeDifferenceFromGMT);
                SwapAlternateBytes(startOfDST);
                SwapAlternateBytes(endOfDST);
            }

            // Fields are copied back to back at a running offset, reproducing the layout described
            // on Data; changing any buffer size moves every later field and must be mirrored in
            // DecodeData.
            int copyIndex = 0;

            Array.Copy(smtpAdvancedControlEnableBytes, 0, Data, 0, smtpAdvancedControlEnableBytes.Length);
            copyIndex += smtpAdvancedControlEnableBytes.Length;

            Array.Copy(sntpPrimServerURL, 0, Data, copyIndex, sntpPrimServerURL.Length);
            copyIndex += sntpPrimServerURL.Length;

            Array.Copy(sntpSecServerURL, 0, Data, copyIndex, sntpSecServerURL.Length);
            copyIndex += sntpSecServerURL.Length;

            Array.Copy(timeDifferenceFromGMT, 0, Data, copyIndex, timeDifferenceFromGMT.Length);
            copyIndex += timeDifferenceFromGMT.Length;

            Array.Copy(startOfDST, 0, Data, copyIndex, startOfDST.Length);
            copyIndex += startOfDST.Length;

            Array.Copy(endOfDST, 0, Data, copyIndex, endOfDST.Length);
            copyIndex += endOfDST.Length;

            Array.Copy(userSetTime, 0, Data, copyIndex, userSetTime.Length);
            copyIndex += userSetTime.Length;

            // Data is completely rebuilt before the base call, which receives the caller's buffer
            // by ref.
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Decodes the data after getting uploaded from the device for its corresponding usecase
        /// </summary>
        /// <param name="uploadedData">The data to be uploaded</param>
        /// <param name="currentUsecase">The Usecase</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base decode runs first, and every slice below is read from Data as it stands
            // after that call.
            base.DecodeData(ref uploadedData, currentUsecase);

            byte[] smtpAdvancedControlEnableBytes = new byte[2];
            byte[] sntpPrimServerURL = new byte[64];
            byte[] sntpSecServerURL = new byte[64];
            byte[] timeDifferenceFromGMT = new byte[2];
            byte[] timeDifferenceFromGMTForTimeZone = new byte[2];
            byte[] startOfDST = new byte[2];
            byte[] endOfDST = new byte[2];
            byte[] userSetTime = new byte[8];

            int copyIndex = 0;

            // Slices are taken at the same running offsets EncodeData uses, so the two methods
            // must keep identical sizes and order.
            Array.Copy(Data, copyIndex, smtpAdvancedControlEnableBytes, 0, smtpAdvancedControlEnableBytes.Length);
            copyIndex += smtpAdvancedControlEnableBytes.Length;

            Array.Copy(Data, copyIndex, sntpPrimServerURL, 0, sntpPrimServerURL.Length);
            copyIndex += sntpPrimServerURL.Length;

            Array.Copy(Data, copyIndex, sntpSecServerURL, 0, sntpSecServerURL.Length);
            copyIndex += sntpSecServerURL.Length;

            Array.Copy(Data, copyIndex, timeDifferenceFromGMT, 0, timeDifferenceFromGMT.Length);
            // This copy reads from offset 0, not copyIndex, so timeDifferenceFromGMTForTimeZone
            // holds the first two bytes of Data, the same bytes as the control word; its first
            // byte is what DecodeTimeDifferenceFromGMTTimeZoneLogic uses as a zone id.
            Array.Copy(Data, 0, timeDifferenceFromGMTForTimeZone, 0, timeDifferenceFromGMTForTimeZone.Length);
            copyIndex += timeDifferenceFromGMT.Length;

            Array.Copy(Data, copyIndex, startOfDST, 0, startOfDST.Length);
            copyIndex += startOfDST.Length;

            Array.Copy(Data, copyIndex, endOfDST, 0, endOfDST.Length);
            copyIndex += endOfDST.Length;

            Array.Copy(Data, copyIndex, userSetTime, 0, userSetTime.Length);
            copyIndex += userSetTime.Length;

            var sntpAdvConfiguration = GetConfiguration();
            if (sntpAdvConfiguration != null)
            {
                // ControlEnable receives the whole control word before the individual bits are
                // split out into their own parameters.
                var attrib = sntpAdvConfiguration.GetParameter("ControlEnable")?.GetAttribute("Value");
                if (attrib != null)
                {
                    // BitConverter builds the UInt16 in machine byte order; on a little-endian
                    // machine bytes {0x85, 0x4A} give 0x4A85.
                    UInt16 value = BitConverter.ToUInt16(smtpAdvancedControlEnableBytes, 0);
                    UpdateAttributeValue(attrib, value);
                }

                // Only the two server fields go through SwapAlternateBytes before decoding; the
                // control word, offset, DST and time fields are decoded in the byte order they
                // have in Data.
                SwapAlternateBytes(sntpPrimServerURL);
                SwapAlternateBytes(sntpSecServerURL);

                DecodeControlData(ref smtpAdvancedControlEnableBytes, sntpAdvConfiguration, currentUsecase);
                DecodeServerDetails(ref sntpPrimServerURL, sntpAdvConfiguration, "SntpPrimaryServer");
                DecodeServerDetails(ref sntpSecServerURL, sntpAdvConfiguration, "SntpSecondaryServer");
                // Must run before the flag check below, because it sets
                // isTimeZoneSelectionLogicRequired for this upload; it also reverses this local
                // array in place.
                DecodeTimeDifferenceFromGMT(ref timeDifferenceFromGMT, sntpAdvConfiguration);
                DecodeStartOfDST(ref startOfDST, sntpAdvConfiguration);
                DecodeEndOfDST(ref endOfDST, sntpAdvConfiguration);
                DecodeUserSetTime(ref userSetTime, sntpAdvConfiguration);
                // Runs only when the uploaded offset was zero, and then overwrites PM, Hour and
                // Minutes with values taken from the time-zone table.
                if (isTimeZoneSelectionLogicRequired)
                {
                    DecodeTimeDifferenceFromGMTTimeZoneLogic(ref timeDifferenceFromGMTForTimeZone, sntpAdvConfiguration);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the active Configuration
        /// </summary>
        /// <returns>The active configuration</returns>
        private IConfiguration GetConfiguration()
        {
            // Returns whatever the model holds under "SNTPAdvanced"; both EncodeData and
            // DecodeData check the result for null and skip all parameter work when it is missing.
            return deviceParametersModel.GetConfiguration("SNTPAdvanced");
        }

        /// <summary>
        /// Splits the 16-bit DST start word into hour, day, week and month and writes each into its
        /// DSTStartDate parameter. BitArray numbers bits from the least significant bit of byte 0,
        /// so positions 8–15 come from byte 1, and bit 0 is not read. Each field is copied into the
        /// low bits of a cleared BitArray sized to the attribute and turned into a number by ToInt.
        /// For bytes {0x5A, 0x3C}, least significant first, hour is 1,0,1,1,0, day 1,0,0, week
        /// 0,1,1 and month 1,1,0,0.
        /// </summary>
        protected void DecodeStartOfDST(ref byte[] startOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // Inclusive bit ranges: hour 1–5 (five bits), day 6–8 and week 9–11 (three bits
                // each), month 12–15 (four bits); they must match EncodeStartOfDST or a round trip
                // shifts fields.
                ushort startOfDST_DSTHourMinIndex = 1;
                ushort startOfDST_DSTHourMaxIndex = 5;
                ushort startOfDST_DSTDayMinIndex = 6;
                ushort startOfDST_DSTDayMaxIndex = 8;
                ushort startOfDST_DSTWeekMinIndex = 9;
                ushort startOfDST_DSTWeekMaxIndex = 11;
                ushort startOfDST_DSTMonthMinIndex = 12;
                ushort startOfDST_DSTMonthMaxIndex = 15;

                IParameter configurationParameterDstStartDateHour = sntpConfiguration.GetParameter("DSTStartDateHour");
                IParameter configurationParameterDstStartDateDay = sntpConfiguration.GetParameter("DSTStartDateDay");
                IParameter configurationParameterDstStartDateWeek = sntpConfiguration.GetParameter("DSTStartDateWeek");
                IParameter configurationParameterDstStartDateMonth = sntpConfiguration.GetParameter("DSTStartDateMonth");

                // startOfDST must hold at least 16 bits, or reading bit 15 throws
                // ArgumentOutOfRangeException.
                BitArray startOfDSTBits = new BitArray(startOfDST);

                IExtendedAttribute configurationAttributeDSTHour = configurationParameterDstStartDateHour?.GetAttribute("Value");
                if (configurationAttributeDSTHour != null)
                {
                    // The attribute's current bytes only size the target, so the attribute must
                    // provide at least as many bits as the field; SetAll(false) discards the old
                    // value so that only the uploaded bits remain.
                    BitArray DSTHourBits = new BitArray(configurationAttributeDSTHour.AsBytes());
                    DSTHourBits.SetAll(false);

                    for (int index = startOfDST_DSTHourMinIndex, hourBit = 0; index <= startOfDST_DSTHourMaxIndex; index++, hourBit++)
                    {
                        DSTHourBits[hourBit] = startOfDSTBits[index];
                    }

                    Int16 uiDSTHour = (Int16)ToInt(ref DSTHourBits);
                    UpdateAttributeValue(configurationAttributeDSTHour, uiDSTHour);
                }

                IExtendedAttribute configurationAttributeDSTDay = configurationParameterDstStartDateDay?.GetAttribute("Value");
                if (configurationAttributeDSTDay != null)
                {
                    BitArray DSTDayBits = new BitArray(configurationAttributeDSTDay.AsBytes());
                    DSTDayBits.SetAll(false);

                    for (int index = startOfDST_DSTDayMinIndex, dayBit = 0; index <= startOfDST_DSTDayMaxIndex; index++, dayBit++)
                    {
                        DSTDayBits[dayBit] = startOfDSTBits[index];
                    }

                    Int16 uiDSTDay = (Int16)ToInt(ref DSTDayBits);
                    UpdateAttributeValue(configurationAttributeDSTDay, uiDSTDay);
                }

                // Week and month check the parameter before asking for its attribute, while hour
                // and day use the null-conditional operator; either way an absent parameter is
                // skipped and keeps its value.
                if (configurationParameterDstStartDateWeek != null)
                {
                    IExtendedAttribute configurationAttributeDSTWeek = configurationParameterDstStartDateWeek.GetAttribute("Value");
                    if (configurationAttributeDSTWeek != null)
                    {
                        BitArray DSTWeekBits = new BitArray(configurationAttributeDSTWeek.AsBytes());
                        DSTWeekBits.SetAll(false);

                        for (int index = startOfDST_DSTWeekMinIndex, weekBit = 0; index <= startOfDST_DSTWeekMaxIndex; index++, weekBit++)
                        {
                            DSTWeekBits[weekBit] = startOfDSTBits[index];
                        }

                        Int16 uiDSTWeek = (Int16)ToInt(ref DSTWeekBits);
                        UpdateAttributeValue(configurationAttributeDSTWeek, uiDSTWeek);
                    }
                }

                if (configurationParameterDstStartDateMonth != null)
                {
                    IExtendedAttribute configurationAttributeDSTMonth = configurationParameterDstStartDateMonth.GetAttribute("Value");
                    if (configurationAttributeDSTMonth != null)
                    {
                        BitArray DSTMonthBits = new BitArray(configurationAttributeDSTMonth.AsBytes());
                        DSTMonthBits.SetAll(false);

                        for (int index = startOfDST_DSTMonthMinIndex, monthBit = 0; index <= startOfDST_DSTMonthMaxIndex; index++, monthBit++)
                        {
                            DSTMonthBits[monthBit] = startOfDSTBits[index];
                        }

                        Int16 uiDSTMonth = (Int16)ToInt(ref DSTMonthBits);
                        UpdateAttributeValue(configurationAttributeDSTMonth, uiDSTMonth);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of DecodeStartOfDST for the DST end word, using the same bit ranges and writing
        /// the DSTEndDate parameters; the ranges must stay aligned with EncodeEndOfDST.
        /// </summary>
        protected void DecodeEndOfDST(ref byte[] endOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                ushort endOfDST_DSTHourMinIndex = 1;
                ushort endOfDST_DSTHourMaxIndex = 5;
                ushort endOfDST_DSTDayMinIndex = 6;
                ushort endOfDST_DSTDayMaxIndex = 8;
                ushort endOfDST_DSTWeekMinIndex = 9;
                ushort endOfDST_DSTWeekMaxIndex = 11;
                ushort endOfDST_DSTMonthMinIndex = 12;
                ushort endOfDST_DSTMonthMaxIndex = 15;

                IParameter configurationParameterDstEndDateHour = sntpConfiguration.GetParameter("DSTEndDateHour");
                IParameter configurationParameterDstEndDateDay = sntpConfiguration.GetParameter("DSTEndDateDay");
                IParameter configurationParameterDstEndDateWeek = sntpConfiguration.GetParameter("DSTEndDateWeek");
                IParameter configurationParameterDstEndDateMonth = sntpConfiguration.GetParameter("DSTEndDateMonth");

                // endOfDST must hold at least 16 bits; bit 0 is never read.
                BitArray endOfDSTBits = new BitArray(endOfDST);

                IExtendedAttribute configurationAttributeDSTHour = configurationParameterDstEndDateHour?.GetAttribute("Value");
                if (configurationAttributeDSTHour != null)
                {
                    // Cleared after sizing so that bits beyond the five-bit field end up zero
                    // instead of carrying the previous value.
                    BitArray DSTHourBits = new BitArray(configurationAttributeDSTHour.AsBytes());
                    DSTHourBits.SetAll(false);

                    for (int index = endOfDST_DSTHourMinIndex, hourBit = 0; index <= endOfDST_DSTHourMaxIndex; index++, hourBit++)
                    {
                        DSTHourBits[hourBit] = endOfDSTBits[index];
                    }

                    Int16 uiDSTHour = (Int16)ToInt(ref DSTHourBits);
                    UpdateAttributeValue(configurationAttributeDSTHour, uiDSTHour);
                }

                IExtendedAttribute configurationAttributeDSTDay = configurationParameterDstEndDateDay?.GetAttribute("Value");
                if (configurationAttributeDSTDay != null)
                {
                    BitArray DSTDayBits = new BitArray(configurationAttributeDSTDay.AsBytes());
                    DSTDayBits.SetAll(false);

                    for (int index = endOfDST_DSTDayMinIndex, dayBit = 0; index <= endOfDST_DSTDayMaxIndex; index++, dayBit++)
                    {
                        DSTDayBits[dayBit] = endOfDSTBits[index];
                    }

                    Int16 uiDSTDay = (Int16)ToInt(ref DSTDayBits);
                    UpdateAttributeValue(configurationAttributeDSTDay, uiDSTDay);
                }

                IExtendedAttribute configurationAttributeDSTWeek = configurationParameterDstEndDateWeek?.GetAttribute("Value");
                if (configurationAttributeDSTWeek != null)
                {
                    BitArray DSTWeekBits = new BitArray(configurationAttributeDSTWeek.AsBytes());
                    DSTWeekBits.SetAll(false);

                    for (int index = endOfDST_DSTWeekMinIndex, weekBit = 0; index <= endOfDST_DSTWeekMaxIndex; index++, weekBit++)
                    {
                        DSTWeekBits[weekBit] = endOfDSTBits[index];
                    }

                    Int16 uiDSTWeek = (Int16)ToInt(ref DSTWeekBits);
                    UpdateAttributeValue(configurationAttributeDSTWeek, uiDSTWeek);
                }

                IExtendedAttribute configurationAttributeDSTMonth = configurationParameterDstEndDateMonth?.GetAttribute("Value");
                if (configurationAttributeDSTMonth != null)
                {
                    BitArray DSTMonthBits = new BitArray(configurationAttributeDSTMonth.AsBytes());
                    DSTMonthBits.SetAll(false);

                    for (int index = endOfDST_DSTMonthMinIndex, monthBit = 0; index <= endOfDST_DSTMonthMaxIndex; index++, monthBit++)
                    {
                        DSTMonthBits[monthBit] = endOfDSTBits[index];
                    }

                    Int16 uiDSTMonth = (Int16)ToInt(ref DSTMonthBits);
                    UpdateAttributeValue(configurationAttributeDSTMonth, uiDSTMonth);
                }
            }
        }

        /// <summary>
        /// Unpacks the 8-byte user-set time as four two-byte words. Word 0 carries the year in bits
        /// 0–6, word 1 the day in bits 0–4 and the month in bits 8–11, and word 2 the minutes in
        /// bits 0–5 and the hour in bits 8–12. Word 3 holds the milliseconds as a whole UInt16.
        /// Each bit field is moved into a cleared BitArray sized to its attribute and converted
        /// with ToInt. Any field whose parameter or attribute is missing is skipped and keeps its
        /// value.
        /// </summary>
        protected void DecodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // Month and hour ranges start at 8, so they address the second byte of their word;
                // the year field is seven bits wide, so only 0–127 can be represented.
                ushort USER_YEAR_MIN_INDEX = 0;
                ushort USER_YEAR_MAX_INDEX = 6;
                ushort USER_MONTH_MIN_INDEX = 8;
                ushort USER_MONTH_MAX_INDEX = 11;
                ushort USER_DAY_MIN_INDEX = 0;
                ushort USER_DAY_MAX_INDEX = 4;
                ushort USER_HOUR_MIN_INDEX = 8;
                ushort USER_HOUR_MAX_INDEX = 12;
                ushort USER_MINUTES_MIN_INDEX = 0;
                ushort USER_MINUTES_MAX_INDEX = 5;

                IParameter configurationParameterCurrentYYYY = sntpConfiguration.GetParameter("CurrentYYYY");
                IParameter configurationParameterCurrentMM = sntpConfiguration.GetParameter("CurrentMM");
                IParameter configurationParameterCurrentDD = sntpConfiguration.GetParameter("CurrentDD");
                IParameter configurationParameterCurrentHour = sntpConfiguration.GetParameter("CurrentHour");
                IParameter configurationParameterCurrentMinutes = sntpConfiguration.GetParameter("CurrentMinutes");
                IParameter configurationParameterCurrentMilliSeconds = sntpConfiguration.GetParameter("CurrentMilliSeconds");

                int offset = 0;
                byte[] userSetYearMonthDay = new byte[2];
                byte[] userSetDateHour = new byte[2];
                byte[] userSetHoursMinSeconds = new byte[2];
                byte[] userSetMilliSeconds = new byte[2];

                // userSetTime must be at least 8 bytes; the four copies split it at offsets 0, 2,
                // 4 and 6.
                Array.Copy(userSetTime, offset, userSetYearMonthDay, 0, userSetYearMonthDay.Length);
                offset += userSetYearMonthDay.Length;
                Array.Copy(userSetTime, offset, userSetDateHour, 0, userSetDateHour.Length);
                offset += userSetDateHour.Length;
                Array.Copy(userSetTime, offset, userSetHoursMinSeconds, 0, userSetHoursMinSeconds.Length);
                offset += userSetHoursMinSeconds.Length;
                Array.Copy(userSetTime, offset, userSetMilliSeconds, 0, userSetMilliSeconds.Length);

                // Word 0 carries only the year; its bits 7–15 are not read.
                BitArray userSetYearMonthDayBits = new BitArray(userSetYearMonthDay);

                IExtendedAttribute configurationAttributeCurrentYYYY = configurationParameterCurrentYYYY?.GetAttribute("Value");
                if (configurationAttributeCurrentYYYY != null)
                {
                    BitArray currentYYYYBits = new BitArray(configurationAttributeCurrentYYYY.AsBytes());
                    currentYYYYBits.SetAll(false);

                    for (int index = USER_YEAR_MIN_INDEX, yyyyBit = 0; index <= USER_YEAR_MAX_INDEX; index++, yyyyBit++)
                    {
                        currentYYYYBits[yyyyBit] = userSetYearMonthDayBits[index];
                    }

                    Int16 currentYYYY = (Int16)ToInt(ref currentYYYYBits);
                    UpdateAttributeValue(configurationAttributeCurrentYYYY, currentYYYY);
                }

                // Day and month share word 1, with day in the low byte's first five bits and month
                // in the high byte's first four.
                BitArray userSetDateHourBits = new BitArray(userSetDateHour);

                IExtendedAttribute configurationAttributeCurrentDD = configurationParameterCurrentDD?.GetAttribute("Value");
                if (configurationAttributeCurrentDD != null)
                {
                    BitArray currentDDBits = new BitArray(configurationAttributeCurrentDD.AsBytes());
                    currentDDBits.SetAll(false);

                    for (int index = USER_DAY_MIN_INDEX, ddBit = 0; index <= USER_DAY_MAX_INDEX; index++, ddBit++)
                    {
                        currentDDBits[ddBit] = userSetDateHourBits[index];
                    }

                    Int16 currentDD = (Int16)ToInt(ref currentDDBits);
                    UpdateAttributeValue(configurationAttributeCurrentDD, currentDD);
                }

                IExtendedAttribute configurationAttributeCurrentMM = configurationParameterCurrentMM?.GetAttribute("Value");
                if (configurationAttributeCurrentMM != null)
                {
                    BitArray currentMMBits = new BitArray(configurationAttributeCurrentMM.AsBytes());
                    currentMMBits.SetAll(false);

                    for (int index = USER_MONTH_MIN_INDEX, mmBit = 0; index <= USER_MONTH_MAX_INDEX; index++, mmBit++)
                    {
                        currentMMBits[mmBit] = userSetDateHourBits[index];
                    }

                    Int16 currentMM = (Int16)ToInt(ref currentMMBits);
                    UpdateAttributeValue(configurationAttributeCurrentMM, currentMM);
                }

                // Minutes and hour share word 2: minutes in bits 0–5 and hour in bits 8–12.
                BitArray userSetHoursMinSecondsBits = new BitArray(userSetHoursMinSeconds);

                IExtendedAttribute configurationAttributeCurrentMinutes = configurationParameterCurrentMinutes?.GetAttribute("Value");
                if (configurationAttributeCurrentMinutes != null)
                {
                    BitArray currentMinutesBits = new BitArray(configurationAttributeCurrentMinutes.AsBytes());
                    currentMinutesBits.SetAll(false);

                    for (int index = USER_MINUTES_MIN_INDEX, minuteBit = 0; index <= USER_MINUTES_MAX_INDEX; index++, minuteBit++)
                    {
                        currentMinutesBits[minuteBit] = userSetHoursMinSecondsBits[index];
                    }

                    Int16 currentMinutes = (Int16)ToInt(ref currentMinutesBits);
                    UpdateAttributeValue(configurationAttributeCurrentMinutes, currentMinutes);
                }

                IExtendedAttribute configurationAttributeCurrentHour = configurationParameterCurrentHour?.GetAttribute("Value");
                if (configurationAttributeCurrentHour != null)
                {
                    BitArray currentHourBits = new BitArray(configurationAttributeCurrentHour.AsBytes());
                    currentHourBits.SetAll(false);

                    for (int index = USER_HOUR_MIN_INDEX, hourBit = 0; index <= USER_HOUR_MAX_INDEX; index++, hourBit++)
                    {
                        currentHourBits[hourBit] = userSetHoursMinSecondsBits[index];
                    }

                    Int16 currentHour = (Int16)ToInt(ref currentHourBits);
                    UpdateAttributeValue(configurationAttributeCurrentHour, currentHour);
                }

                IExtendedAttribute configurationAttributeCurrentMilliSeconds = configurationParameterCurrentMilliSeconds?.GetAttribute("Value");
                if (configurationAttributeCurrentMilliSeconds != null)
                {
                    // Read in machine byte order, so bytes {0xE8, 0x03} give 1000 on a
                    // little-endian machine.
                    UInt16 currentMilliSeconds = 0;
                    currentMilliSeconds = BitConverter.ToUInt16(userSetMilliSeconds, 0);
                    UpdateAttributeValue(configurationAttributeCurrentMilliSeconds, currentMilliSeconds);
                }
            }
        }

        /// <summary>
        /// Builds the DST end word. Starting from the bits already in endOfDST, it overwrites hour
        /// (bits 1–5), day (6–8), week (9–11) and month (12–15) with the low bits of each
        /// DSTEndDate attribute. It then packs the 16 bits into two bytes and reverses them, so the
        /// byte holding bits 8–15 comes first. Bit 0 keeps whatever the incoming array had, which
        /// is zero when called from EncodeData. Bits above a field's width are dropped, so an hour
        /// attribute whose first bits read 40 (101000) keeps 01000, which is 8.
        /// </summary>
        protected void EncodeEndOfDST(ref byte[] endOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                ushort endOfDST_DSTHourMinIndex = 1;
                ushort endOfDST_DSTHourMaxIndex = 5;
                ushort endOfDST_DSTDayMinIndex = 6;
                ushort endOfDST_DSTDayMaxIndex = 8;
                ushort endOfDST_DSTWeekMinIndex = 9;
                ushort endOfDST_DSTWeekMaxIndex = 11;
                ushort endOfDST_DSTMonthMinIndex = 12;
                ushort endOfDST_DSTMonthMaxIndex = 15;

                IParameter configurationParameterDstEndDateHour = sntpConfiguration.GetParameter("DSTEndDateHour");
                IParameter configurationParameterDstEndDateDay = sntpConfiguration.GetParameter("DSTEndDateDay");
                IParameter configurationParameterDstEndDateWeek = sntpConfiguration.GetParameter("DSTEndDateWeek");
                IParameter configurationParameterDstEndDateMonth = sntpConfiguration.GetParameter("DSTEndDateMonth");

                BitArray endOfDSTBits = new BitArray(endOfDST);

                IExtendedAttribute configurationAttributeDSTEndDateHour = configurationParameterDstEndDateHour?.GetAttribute("Value");
                if (configurationAttributeDSTEndDateHour != null)
                {
                    // No SetAll here, because the attribute's bits are only read; the attribute
                    // must provide at least five bits.
                    BitArray DSTEndHourBits = new BitArray(configurationAttributeDSTEndDateHour.AsBytes());

                    for (int index = endOfDST_DSTHourMinIndex, hourBit = 0; index <= endOfDST_DSTHourMaxIndex; index++, hourBit++)
                    {
                        endOfDSTBits[index] = DSTEndHourBits[hourBit];
                    }
                }

                IExtendedAttribute configurationAttributeDSTEndDateDay = configurationParameterDstEndDateDay?.GetAttribute("Value");
                if (configurationAttributeDSTEndDateDay != null)
                {
                    BitArray DSTEndDayBits = new BitArray(configurationAttributeDSTEndDateDay.AsBytes());

                    for (int index = endOfDST_DSTDayMinIndex, dayBit = 0; index <= endOfDST_DSTDayMaxIndex; index++, dayBit++)
                    {
                        endOfDSTBits[index] = DSTEndDayBits[dayBit];
                    }
                }

                IExtendedAttribute configurationAttributeDSTEndDateWeek = configurationParameterDstEndDateWeek?.GetAttribute("Value");
                if (configurationAttributeDSTEndDateWeek != null)
                {
                    BitArray DSTEndWeekBits = new BitArray(configurationAttributeDSTEndDateWeek.AsBytes());

                    for (int index = endOfDST_DSTWeekMinIndex, weekBit = 0; index <= endOfDST_DSTWeekMaxIndex; index++, weekBit++)
                    {
                        endOfDSTBits[index] = DSTEndWeekBits[weekBit];
                    }
                }

                IExtendedAttribute configurationAttributeDSTEndDateMonth = configurationParameterDstEndDateMonth?.GetAttribute("Value");
                if (configurationAttributeDSTEndDateMonth != null)
                {
                    BitArray DSTEndMonthBits = new BitArray(configurationAttributeDSTEndDateMonth.AsBytes());

                    for (int index = endOfDST_DSTMonthMinIndex, monthBit = 0; index <= endOfDST_DSTMonthMaxIndex; index++, monthBit++)
                    {
                        endOfDSTBits[index] = DSTEndMonthBits[monthBit];
                    }
                }

                // The ref parameter is replaced by a new two-byte array, and Array.Reverse then
                // swaps its bytes, so packed {0x5A, 0x3C} becomes {0x3C, 0x5A}.
                endOfDST = BitArrayToByteArray(endOfDSTBits, 0, endOfDSTBits.Length);
                Array.Reverse(endOfDST);
            }
        }

        /// <summary>
        /// Same packing as EncodeEndOfDST, applied to the DSTStartDate parameters; DecodeStartOfDST
        /// reads the identical bit ranges.
        /// </summary>
        protected void EncodeStartOfDST(ref byte[] startOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                ushort startOfDST_DSTHourMinIndex = 1;
                ushort startOfDST_DSTHourMaxIndex = 5;
                ushort startOfDST_DSTDayMinIndex = 6;
                ushort startOfDST_DSTDayMaxIndex = 8;
                ushort startOfDST_DSTWeekMinIndex = 9;
                ushort startOfDST_DSTWeekMaxIndex = 11;
                ushort startOfDST_DSTMonthMinIndex = 12;
                ushort startOfDST_DSTMonthMaxIndex = 15;

                IParameter configurationParameterDstStartDateHour = sntpConfiguration.GetParameter("DSTStartDateHour");
                IParameter configurationParameterDstStartDateDay = sntpConfiguration.GetParameter("DSTStartDateDay");
                IParameter configurationParameterDstStartDateWeek = sntpConfiguration.GetParameter("DSTStartDateWeek");
                IParameter configurationParameterDstStartDateMonth = sntpConfiguration.GetParameter("DSTStartDateMonth");

                BitArray startOfDSTBits = new BitArray(startOfDST);

                IExtendedAttribute configurationAttributeDSTStartDateHour = configurationParameterDstStartDateHour?.GetAttribute("Value");
                if (configurationAttributeDSTStartDateHour != null)
                {
                    BitArray DSTStartHourBits = new BitArray(configurationAttributeDSTStartDateHour.AsBytes());

                    for (int index = startOfDST_DSTHourMinIndex, hourBit = 0; index <= startOfDST_DSTHourMaxIndex; index++, hourBit++)
                    {
                        startOfDSTBits[index] = DSTStartHourBits[hourBit];
                    }
                }

                // Day, week and month check the parameter before its attribute, and hour uses the
                // null-conditional operator; a missing one leaves its bits as they were in
                // startOfDST.
                if (configurationParameterDstStartDateDay != null)
                {
                    IExtendedAttribute configurationAttributeDSTStartDateDay = configurationParameterDstStartDateDay.GetAttribute("Value");
                    if (configurationAttributeDSTStartDateDay != null)
                    {
                        BitArray DSTStartDayBits = new BitArray(configurationAttributeDSTStartDateDay.AsBytes());

                        for (int index = startOfDST_DSTDayMinIndex, dayBit = 0; index <= startOfDST_DSTDayMaxIndex; index++, dayBit++)
                        {
                            startOfDSTBits[index] = DSTStartDayBits[dayBit];
                        }
                    }
                }

                if (configurationParameterDstStartDateWeek != null)
                {
                    IExtendedAttribute configurationAttributeDSTStartDateWeek = configurationParameterDstStartDateWeek.GetAttribute("Value");
                    if (configurationAttributeDSTStartDateWeek != null)
                    {
                        BitArray DSTStartWeekBits = new BitArray(configurationAttributeDSTStartDateWeek.AsBytes());

                        for (int index = startOfDST_DSTWeekMinIndex, weekBit = 0; index <= startOfDST_DSTWeekMaxIndex; index++, weekBit++)
                        {
                            startOfDSTBits[index] = DSTStartWeekBits[weekBit];
                        }
                    }
                }

                if (configurationParameterDstStartDateMonth != null)
                {
                    IExtendedAttribute configurationAttributeDSTStartDateMonth = configurationParameterDstStartDateMonth.GetAttribute("Value");
                    if (configurationAttributeDSTStartDateMonth != null)
                    {
                        BitArray DSTStartMonthBits = new BitArray(configurationAttributeDSTStartDateMonth.AsBytes());

                        for (int index = startOfDST_DSTMonthMinIndex, monthBit = 0; index <= startOfDST_DSTMonthMaxIndex; index++, monthBit++)
                        {
                            startOfDSTBits[index] = DSTStartMonthBits[monthBit];
                        }
                    }
                }
                // Replaced and byte-reversed exactly as in EncodeEndOfDST; without a configuration
                // the incoming array is left unchanged.
                startOfDST = BitArrayToByteArray(startOfDSTBits, 0, startOfDSTBits.Length);
                Array.Reverse(startOfDST);
            }
        }

        /// <summary>
        /// Reads the two-byte GMT offset into the PM, Hour and Minutes parameters, or flags the
        /// time-zone path when both bytes are zero. After the reversal, byte 0 is the minutes and
        /// byte 1 packs the hour in its top five bits and PM in its lowest bit, with bits 1–2
        /// unused. Uploaded {0x29, 0x1E} reverses to {0x1E, 0x29}, giving minutes 30, and 0x29 = 41
        /// = 00101001 gives hour 00101 = 5 and PM true.
        /// </summary>
        private void DecodeTimeDifferenceFromGMT(ref byte[] timeDifferenceFromGMT, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null && timeDifferenceFromGMT != null && timeDifferenceFromGMT.Length >= 2)
            {
                // Both bytes zero means no explicit offset: the parameters are left untouched here
                // and the flag tells DecodeData to derive them from the time-zone selection
                // instead. A null configuration or a short array leaves the flag as it was.
                isTimeZoneSelectionLogicRequired = timeDifferenceFromGMT[0] == 0 && timeDifferenceFromGMT[1] == 0;
                if (!isTimeZoneSelectionLogicRequired)
                {
                    // Reverses the caller's array in place, so the local in DecodeData also ends
                    // up reversed.
                    Array.Reverse(timeDifferenceFromGMT);

                    int timeDifferenceMinutes = timeDifferenceFromGMT[0];

                    // The byte's value becomes an eight-digit binary string; the hour is the first
                    // five characters and PM the last, so hours range 0–31 and minutes 0–255.
                    string sign = Convert.ToString(Convert.ToInt16(timeDifferenceFromGMT[1].ToString()), 2).PadLeft(_minutesBitSize, '0');

                    int timeDifferenceHours = Convert.ToUInt16(sign.Substring(0, _hourBitSize), 2);
                    var pmValue = sign.Substring(sign.Length - 1, 1).Equals("1") ? true : false;

                    IExtendedAttribute PMattrib = sntpConfiguration?.GetParameter("PM")?.GetAttribute("Value");
                    IExtendedAttribute hourAttrib = sntpConfiguration?.GetParameter("Hour")?.GetAttribute("Value");
                    IExtendedAttribute minutesAttrib = sntpConfiguration?.GetParameter("Minutes")?.GetAttribute("Value");

                    UpdateAttributeValue(PMattrib, pmValue);
                    UpdateAttributeValue(hourAttrib, timeDifferenceHours);
                    UpdateAttributeValue(minutesAttrib, timeDifferenceMinutes);
                }
            }
        }

        /// <summary>
        /// Derives the offset from a zone table when the uploaded offset was zero. The first byte
        /// of the given array, as a decimal string, is looked up among the keys of
        /// SntpInfo.dictTimeZone, whose keys are themselves key/value pairs, and the matching
        /// pair's Value is used as a system time-zone id. The zone's BaseUtcOffset, which excludes
        /// daylight saving, supplies the values. For +05:30, Hours is 5 and Minutes 30, so PM is
        /// true; for −03:30 both parts are negative, PM is false and the stored values are 3 and
        /// 30.
        /// </summary>
        private void DecodeTimeDifferenceFromGMTTimeZoneLogic(ref byte[] timeDifferenceFromGMT, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null && timeDifferenceFromGMT != null && timeDifferenceFromGMT.Length != 0 && isTimeZoneSelectionLogicRequired)
            {
                string zoneId = timeDifferenceFromGMT[0].ToString();
                // FirstOrDefault yields a default pair with a null Value when nothing matches,
                // which the next check treats as not found.
                KeyValuePair<string, string> timeZoneKeyValuePair = SntpInfo.dictTimeZone.Keys.FirstOrDefault(i => i.Key == zoneId);

                if (timeZoneKeyValuePair.Value != null)
                {
                    // FindSystemTimeZoneById throws TimeZoneNotFoundException if the id is not
                    // known to the system; it is looked up once for each part.
                    var timeDiffInHr = TimeZoneInfo.FindSystemTimeZoneById(timeZoneKeyValuePair.Value).BaseUtcOffset.Hours;
                    var timeDiffInMin = TimeZoneInfo.FindSystemTimeZoneById(timeZoneKeyValuePair.Value).BaseUtcOffset.Minutes;

                    // PM reflects only a positive whole-hour part, so an offset such as +00:30 has
                    // Hours 0 and gives PM false.
                    bool pmValue = timeDiffInHr > 0;

                    IExtendedAttribute PMattrib = sntpConfiguration?.GetParameter("PM")?.GetAttribute("Value");
                    IExtendedAttribute HOURattrib = sntpConfiguration?.GetParameter("Hour")?.GetAttribute("Value");
                    IExtendedAttribute MINUTESattrib = sntpConfiguration?.GetParameter("Minutes")?.GetAttribute("Value");
                    
                    UpdateAttributeValue(PMattrib, pmValue);
                    UpdateAttributeValue(HOURattrib, Math.Abs(timeDiffInHr));
                    UpdateAttributeValue(MINUTESattrib, Math.Abs(timeDiffInMin));

                    // Cleared only after a match, so an unmatched id leaves the flag true until
                    // DecodeTimeDifferenceFromGMT next runs.
                    isTimeZoneSelectionLogicRequired = false;
                }
            }
        }

        /// <summary>
        /// Packs Minutes, Hour and PM into the two-byte GMT offset by building a 16-character
        /// binary string. The string is minutes as 8 digits, hour as 5, two zero digits, then the
        /// PM digit. Convert.ToInt64 reads it as a decimal number, and BinaryToDecimal turns those
        /// digits back into their binary value. For minutes 30, hour 5 and PM true, the string is
        /// 0001111000101001, the value is 0x1E29 (7721), and the offset bytes become {0x1E, 0x29}
        /// on a little-endian machine.
        /// </summary>
        private void EncodeTimeDifferenceFromGMT(ref byte[] timeDifferenceFromGMT, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                IExtendedAttribute PMattrib = sntpConfiguration?.GetParameter("PM")?.GetAttribute("Value");
                IExtendedAttribute hourAttrib = sntpConfiguration?.GetParameter("Hour")?.GetAttribute("Value");
                IExtendedAttribute minutesAttrib = sntpConfiguration?.GetParameter("Minutes")?.GetAttribute("Value");

                // Nothing is written unless all three attributes exist; the buffer then stays
                // zero, the same value DecodeTimeDifferenceFromGMT treats as a request for the
                // time-zone path.
                if (PMattrib != null && hourAttrib != null && minutesAttrib != null && timeDifferenceFromGMT != null && timeDifferenceFromGMT.Length >= 2)
                {
                    StringBuilder result = new StringBuilder();
                    // Convert.ToInt16 throws FormatException for non-numeric text. Values above
                    // 255 for minutes or 31 for hours give longer strings that shift the later
                    // fields, and a negative Int16 renders as sixteen two's-complement digits.
                    string sign = Convert.ToString(Convert.ToInt16(minutesAttrib.AsString()), 2).PadLeft(_minutesBitSize, '0');
                    result.Append(sign);

                    string timeDifferenceHours = Convert.ToString(Convert.ToInt16(hourAttrib.AsString()), 2).PadLeft(_hourBitSize, '0');
                    result.Append(timeDifferenceHours);

                    result.Append("00");
                    string PMvalue = PMattrib.AsBoolean() ? "1" : "0";
                    result.Append(PMvalue);

                    // GetByteArray returns the eight bytes of the long, and only the first two are
                    // used.
                    byte[] data = GetByteArray(Convert.ToInt64(result.ToString()));
                    if (data != null && data.Length >= 2)
                    {
                        // Writing data[1] first puts the minutes byte at index 0 and the hour/PM
                        // byte at index 1 when BitConverter is little-endian.
                        timeDifferenceFromGMT[0] = data[1];
                        timeDifferenceFromGMT[1] = data[0];
                    }
                }
            }
        }

        /// <summary>
        /// Splits the 16-bit control word into its parameters: bits 0–6 are the time-zone
        /// selection, bits 8–13 the polling interval, bit 14 EnableSNTP and bit 15
        /// EnableDayLightSaving, and bit 7 is not read. The two flags become short 1 or 0. For
        /// bytes {0x85, 0x4A}, the time-zone bits 1,0,1,0,0,0,0 give 5, the polling bits
        /// 0,1,0,1,0,0 give 10, EnableSNTP is 1 and EnableDayLightSaving is 0.
        /// </summary>
        protected void DecodeControlData(ref byte[] control, IConfiguration sntpConfiguration, string currentUsecase)
        {
            ushort dayLightSavingMaxIndex = 15;
            ushort enableServiceIndex = 14;
            ushort pollingIntervalMinIndex = 8;
            ushort pollingIntervalMaxIndex = 13;
            ushort timeZoneSelectionMinIndex = 0;
            ushort timeZoneSelectionMaxIndex = 6;

            // control must hold at least 16 bits; this BitArray is built before the configuration
            // null check.
            BitArray sntpControlBits = new BitArray(control);

            if (sntpConfiguration != null)
            {
                IParameter configurationParameterSntpEnable = sntpConfiguration.GetParameter("EnableSNTP");
                if (configurationParameterSntpEnable != null)
                {
                    var configurationAttributeSntpEnable = configurationParameterSntpEnable.GetAttribute("Value");
                    UpdateAttributeValue(configurationAttributeSntpEnable, sntpControlBits[enableServiceIndex] ? (short)1 : (short)0);
                }

                IParameter configurationParameterDayLightSaving = sntpConfiguration.GetParameter("EnableDayLightSaving");
                if (configurationParameterDayLightSaving != null)
                {
                    var configurationAttributeDayLightSaving = configurationParameterDayLightSaving.GetAttribute("Value");
                    UpdateAttributeValue(configurationAttributeDayLightSaving, sntpControlBits[dayLightSavingMaxIndex] ? (short)1 : (short)0);
                }

                IExtendedAttribute configurationAttributePollingInterval = sntpConfiguration.GetParameter("PollingInterval")?.GetAttribute("Value");
                if (configurationAttributePollingInterval != null)
                {
                    // The attribute's current bytes only size the BitArray. After clearing, bits
                    // 8–13 land in bits 0–5, so the result is 0–63. BitConverter.ToUInt16 then
                    // needs at least two bytes, so a one-byte attribute throws ArgumentException.
                    byte[] configurationByte = configurationAttributePollingInterval.AsBytes();
                    BitArray confBits = new BitArray(configurationByte);
                    confBits.SetAll(false);

                    for (int index = pollingIntervalMinIndex, byteIndex = 0; index <= pollingIntervalMaxIndex; index++, byteIndex++)
                    {
                        confBits[byteIndex] = sntpControlBits[index];
                    }
                    configurationByte = BitArrayToByteArray(confBits, 0, confBits.Length);

                    UpdateAttributeValue(configurationAttributePollingInterval, BitConverter.ToUInt16(configurationByte, 0));
                }

                IExtendedAttribute configurationAttributeTimeZone = sntpConfiguration.GetParameter("TimezoneSelection")?.GetAttribute("Value");
                if (configurationAttributeTimeZone != null)
                {
                    // Same conversion with seven bits, giving 0–127, and the same two-byte minimum
                    // for the attribute.
                    byte[] configurationByte = configurationAttributeTimeZone.AsBytes();
                    BitArray confBits = new BitArray(configurationByte);
                    confBits.SetAll(false);

                    for (int index = timeZoneSelectionMinIndex, byteIndex = 0; index <= timeZoneSelectionMaxIndex; index++, byteIndex++)
                    {
                        confBits[byteIndex] = sntpControlBits[index];
                    }
                    configurationByte = BitArrayToByteArray(confBits, 0, confBits.Length);
                    UpdateAttributeValue(configurationAttributeTimeZone, BitConverter.ToUInt16(configurationByte, 0));
                }
            }
        }

        /// <summary>
        /// Writes the control parameters into the control word that EncodeData seeded from
        /// ControlEnable. EnableSNTP goes to bit 14, EnableDayLightSaving to bit 15, the first six
        /// bits of PollingInterval to bits 8–13 and the first seven of TimezoneSelection to bits
        /// 0–6. Bit 7 is cleared whenever the EnableSNTP attribute exists. A field whose attribute
        /// is missing keeps its seeded bits. The 16 bits are then packed into two bytes and
        /// reversed, so bits 8–15 come first.
        /// </summary>
        protected void EncodeControlData(ref byte[] control, IConfiguration sntpConfiguration)
        {
            ushort timeZoneSelectionMinIndex = 0;
            ushort timeZoneSelectionMaxIndex = 6;
            ushort manualSetRequestIndex = 7;
            ushort pollingIntervalMinIndex = 8;
            ushort pollingIntervalMaxIndex = 13;
            ushort enableServiceIndex = 14;
            ushort dayLightSavingMaxIndex = 15;

            BitArray sntpControlBits = new BitArray(control);
            if (sntpConfiguration != null)
            {
                IExtendedAttribute configurationAttributeSntpEnable = sntpConfiguration?.GetParameter("EnableSNTP")?.GetAttribute("Value");
                if (configurationAttributeSntpEnable != null)
                {
                    // Only a value whose text is exactly "1" sets the bit; text such as "True" or
                    // "01" clears it.
                    var value = ((configurationAttributeSntpEnable.AsObject()).ToString() == "1");
                    sntpControlBits[enableServiceIndex] = value;
                    sntpControlBits[manualSetRequestIndex] = false;
                }

                IExtendedAttribute configurationAttributeDayLightSaving = sntpConfiguration?.GetParameter("EnableDayLightSaving")?.GetAttribute("Value");
                if (configurationAttributeDayLightSaving != null)
                {
                    var value = ((configurationAttributeDayLightSaving.AsObject()).ToString() == "1");
                    sntpControlBits[dayLightSavingMaxIndex] = value;
                }

                IExtendedAttribute confPollingIntervalAttrib = sntpConfiguration?.GetParameter("PollingInterval")?.GetAttribute("Value");
                if (confPollingIntervalAttrib != null)
                {
                    // Attribute bits past the field width are ignored; with the low byte first, a
                    // polling value of 70 (1000110) keeps 000110, which is 6.
                    BitArray pollingIntervalConfBits = new BitArray(confPollingIntervalAttrib.AsBytes());
                    for (int index = pollingIntervalMinIndex, byteIndex = 0; index <= pollingIntervalMaxIndex; index++, byteIndex++)
                    {
                        sntpControlBits[index] = pollingIntervalConfBits[byteIndex];
                    }
                }

                IExtendedAttribute confTimeZoneAttrib = sntpConfiguration?.GetParameter("TimezoneSelection")?.GetAttribute("Value");
                if (confTimeZoneAttrib != null)
                {
                    BitArray timeZoneConfBits = new BitArray(confTimeZoneAttrib.AsBytes());
                    for (int index = timeZoneSelectionMinIndex, byteIndex = 0; index <= timeZoneSelectionMaxIndex; index++, byteIndex++)
                    {
                        sntpControlBits[index] = timeZoneConfBits[byteIndex];
                    }
                }

                // control is replaced through ref by a new two-byte array; without a configuration
                // it is returned unchanged and not reversed.
                control = BitArrayToByteArray(sntpControlBits, 0, sntpControlBits.Length);
                Array.Reverse(control);
            }
        }

        /// <summary>
        /// Fills the 8-byte user-set time in place, using the word and bit layout DecodeUserSetTime
        /// reads. The year goes to bits 0–6 of word 0, day and month to bits 0–4 and 8–11 of word
        /// 1, and minutes and hour to bits 0–5 and 8–12 of word 2. The milliseconds attribute's
        /// bytes go in from offset 6. Each word starts from the bytes already in userSetTime, so
        /// other bits, and fields with no attribute, keep their prior values. Unlike the control
        /// and DST encoders, no byte reversal is applied.
        /// </summary>
        protected void EncodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            ushort USER_YEAR_MIN_INDEX = 0;
            ushort USER_YEAR_MAX_INDEX = 6;
            ushort USER_MONTH_MIN_INDEX = 8;
            ushort USER_MONTH_MAX_INDEX = 11;
            ushort USER_DAY_MIN_INDEX = 0;
            ushort USER_DAY_MAX_INDEX = 4;
            ushort USER_HOUR_MIN_INDEX = 8;
            ushort USER_HOUR_MAX_INDEX = 12;
            ushort USER_MINUTES_MIN_INDEX = 0;
            ushort USER_MINUTES_MAX_INDEX = 5;

            // Stays two zero bytes unless a milliseconds attribute exists.
            byte[] millsecondsBytes = new byte[2];
            // These reads happen before any null check, so userSetTime needs at least six bytes
            // even when there is no configuration.
            BitArray userSetYearMonthDayBits = new BitArray(new byte[] { userSetTime[0], userSetTime[1] });
            BitArray userSetDateHourBits = new BitArray(new byte[] { userSetTime[2], userSetTime[3] });
            BitArray userSetHourMinSecondsBits = new BitArray(new byte[] { userSetTime[4], userSetTime[5] });

            if (sntpConfiguration != null)
            {
                IParameter configurationParameterCurrentYYYY = sntpConfiguration.GetParameter("CurrentYYYY");
                IParameter configurationParameterCurrentMM = sntpConfiguration.GetParameter("CurrentMM");
                IParameter configurationParameterCurrentDD = sntpConfiguration.GetParameter("CurrentDD");
                IParameter configurationParameterCurrentHour = sntpConfiguration.GetParameter("CurrentHour");
                IParameter configurationParameterCurrentMinutes = sntpConfiguration.GetParameter("CurrentMinutes");
                IParameter configurationParameterCurrentMilliSeconds = sntpConfiguration.GetParameter("CurrentMilliSeconds");

                IExtendedAttribute configurationAttributeCurrentYYYY = configurationParameterCurrentYYYY?.GetAttribute("Value");
                if (configurationAttributeCurrentYYYY != null)
                {
                    BitArray currentYYYYBits = new BitArray(configurationAttributeCurrentYYYY.AsBytes());

                    // Only seven year bits are stored; with the low byte first, a year attribute
                    // of 300 keeps 300 mod 128, which is 44.
                    for (int index = USER_YEAR_MIN_INDEX, yyyyBit = 0; index <= USER_YEAR_MAX_INDEX; index++, yyyyBit++)
                    {
                        userSetYearMonthDayBits[index] = currentYYYYBits[yyyyBit];
                    }
                }

                IExtendedAttribute configurationAttributeCurrentDD = configurationParameterCurrentDD?.GetAttribute("Value");
                if (configurationAttributeCurrentDD != null)
                {
                    BitArray currentDDBits = new BitArray(configurationAttributeCurrentDD.AsBytes());

                    for (int index = USER_DAY_MIN_INDEX, ddBit = 0; index <= USER_DAY_MAX_INDEX; index++, ddBit++)
                    {
                        userSetDateHourBits[index] = currentDDBits[ddBit];
                    }
                }

                IExtendedAttribute configurationAttributeCurrentMM = configurationParameterCurrentMM?.GetAttribute("Value");
                if (configurationAttributeCurrentMM != null)
                {
                    BitArray currentMMBits = new BitArray(configurationAttributeCurrentMM.AsBytes());

                    for (int index = USER_MONTH_MIN_INDEX, mmBit = 0; index <= USER_MONTH_MAX_INDEX; index++, mmBit++)
                    {
                        userSetDateHourBits[index] = currentMMBits[mmBit];
                    }
                }

                IExtendedAttribute configurationAttributeCurrentMinutes = configurationParameterCurrentMinutes?.GetAttribute("Value");
                if (configurationAttributeCurrentMinutes != null)
                {
                    BitArray currentMinutesBits = new BitArray(configurationAttributeCurrentMinutes.AsBytes());

                    for (int index = USER_MINUTES_MIN_INDEX, minutesBit = 0; index <= USER_MINUTES_MAX_INDEX; index++, minutesBit++)
                    {
                        userSetHourMinSecondsBits[index] = currentMinutesBits[minutesBit];
                    }
                }

                IExtendedAttribute configurationAttributeCurrentHour = configurationParameterCurrentHour?.GetAttribute("Value");
                if (configurationAttributeCurrentHour != null)
                {
                    BitArray currentHourBits = new BitArray(configurationAttributeCurrentHour.AsBytes());

                    for (int index = USER_HOUR_MIN_INDEX, hourBit = 0; index <= USER_HOUR_MAX_INDEX; index++, hourBit++)
                    {
                        userSetHourMinSecondsBits[index] = currentHourBits[hourBit];
                    }
                }

                IExtendedAttribute configurationAttributeCurrentMilliSeconds = configurationParameterCurrentMilliSeconds?.GetAttribute("Value");
                if (configurationAttributeCurrentMilliSeconds != null)
                {
                    // Copied whole below, so the attribute must yield at most two bytes, or
                    // Array.Copy throws ArgumentException for lack of room after offset 6.
                    millsecondsBytes = configurationAttributeCurrentMilliSeconds.AsBytes();
                }
            }

            // Repacking and copying back is what makes the writes visible to the caller, whose
            // array is modified in place rather than replaced.
            byte[] userSetYearMonthDay = BitArrayToByteArray(userSetYearMonthDayBits, 0, userSetYearMonthDayBits.Length);
            Array.Copy(userSetYearMonthDay, 0, userSetTime, 0, userSetYearMonthDay.Length);

            byte[] userSetDateHour = BitArrayToByteArray(userSetDateHourBits, 0, userSetDateHourBits.Length);
            Array.Copy(userSetDateHour, 0, userSetTime, 2, userSetDateHour.Length);

            byte[] userSetHourMinSeconds = BitArrayToByteArray(userSetHourMinSecondsBits, 0, userSetHourMinSecondsBits.Length);
            Array.Copy(userSetHourMinSeconds, 0, userSetTime, 4, userSetHourMinSeconds.Length);

            Array.Copy(millsecondsBytes, 0, userSetTime, 6, millsecondsBytes.Length);
        }

        /// <summary>
        /// Packs count bits into bytes, least significant bit first, the inverse of the
        /// BitArray(byte[]) constructor; bits 1,0,1,0,0,0,0,0 become 5. A byte is stored only when
        /// the absolute bitIndex reaches a multiple of 8, so startIndex and count must be multiples
        /// of 8 for every byte to be written. Every caller here passes 0 and the full length of a
        /// BitArray built from bytes.
        /// </summary>
        private byte[] BitArrayToByteArray(BitArray bits, int startIndex, int count)
        {
            // Rounds the byte count up, so 12 bits need 2 bytes.
            int totalBits = count / 8;
            if (count % 8 > 0)
            {
                totalBits++;
            }

            byte[] result = new byte[totalBits];
            byte sumOfBinaryValues = 0;
            byte binaryValue = 1;

            int resultIndex = 0;
            for (int bitIndex = startIndex; bitIndex - startIndex < count;)
            {
                if (bits[bitIndex])
                {
                    sumOfBinaryValues += binaryValue;
                }

                bitIndex++;
                // Flushes the running sum into the next result byte and restarts the weight at 1
                // for the following byte.
                if ((bitIndex % 8) == 0)
                {
                    result[resultIndex] = sumOfBinaryValues;
                    resultIndex++;
                    sumOfBinaryValues = 0;
                    binaryValue = 1;
                }
                else
                {
                    // Doubles the weight for the next bit; a byte's sum reaches at most 255, so
                    // the byte arithmetic does not overflow.
                    binaryValue *= 2;
                }
            }
            return result;
        }

        /// <summary>
        /// Treats the decimal digits of binaryValue as binary digits and returns their value, so
        /// 1011 gives 11. Digits are not checked, so a 2 adds twice its place weight, and zero or
        /// negative input returns 0.
        /// </summary>
        private long BinaryToDecimal(long binaryValue)
        {
            long decimalValue = 0;
            int i = 1;

            while (binaryValue > 0)
            {
                long remainder = binaryValue % 10;
                binaryValue = binaryValue / 10;
                decimalValue = decimalValue + remainder * i;
                i *= 2;
            }
            return decimalValue;
        }

        /// <summary>
        /// Returns the eight bytes of the converted value in BitConverter's machine byte order;
        /// EncodeTimeDifferenceFromGMT uses only the first two.
        /// </summary>
        private byte[] GetByteArray(long binaryValue)
        {
            return BitConverter.GetBytes(BinaryToDecimal(binaryValue));
        }

        #endregion
    }
}
