/*
 * Converts SNTP settings between the "SNTP" configuration of a device model and a 144-byte block
 * held in the inherited Data buffer. EncodeData fetches the configuration once and uses BitArray
 * to pack its parameters into a control word, a GMT offset word, DST start and end words and an
 * 8-byte user-set time, alongside two server texts. It then swaps byte pairs, copies the pieces
 * into Data at running offsets and finally calls the base encoder. DecodeData lets the base
 * decoder fill Data first, slices it at the same offsets and unpacks each field back into
 * parameter attributes. In every bit field, BitArray numbers bits from the lowest bit of byte 0.
 */
using System;
using System.Text;
using System.Collections;
using System.Net;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using EtherNet;
using ParametersManager.Valorizations.Model;

namespace EtherNet.EtherNet
{
    /// <summary>
    /// Adds the SNTP block layout to EtherNetSection. Data, SwapAlternateBytes, ToInt,
    /// UpdateAttributeValue and the server-detail encoders and decoders come from the base type, so
    /// both entry points rely on Data being at least 144 bytes long.
    /// </summary>
    public class SNTP : EtherNetSection
    {
        #region Constructors

        /// <summary>
        /// Holds no SNTP-specific state. The model, constants and board type all go to the base,
        /// and deviceParametersModel is later read back through GetConfiguration.
        /// </summary>
        public SNTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called once near the start of EncodeData and once after slicing in DecodeData. Because
        /// it is virtual, a derived type can supply a different configuration. A null result makes
        /// EncodeData write zeros and makes DecodeData change no attribute.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            // Every parameter name used below is looked up inside this one configuration object.
            return deviceParametersModel.GetConfiguration("SNTP");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the 144-byte block from the "SNTP" configuration and then hands off to the base
        /// encoder. The layout is: control word at 0, primary server text at 2, secondary server
        /// text at 66, GMT offset at 130, DST start at 132, DST end at 134, and user-set time at
        /// 136, ending at 144.
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            // Each buffer starts zeroed. If the configuration is null, every section is written to
            // Data as zeros.
            byte[] control = new byte[2];
            // The seven buffer sizes, 2 + 64 + 64 + 2 + 2 + 2 + 8, add up to the 144 bytes that
            // the copies below write into Data.
            byte[] primaryServerDetails = new byte[64];
            byte[] secondaryServerDetails = new byte[64];
            byte[] timeDifferenceFromGMT = new byte[2];
            byte[] startOfDST = new byte[2];
            byte[] endOfDST = new byte[2];
            // EncodeUserSetTime reads bytes 0-5 of this buffer as three bit words and writes bytes
            // 6-7 from the milliseconds value, so the buffer must stay 8 bytes long.
            byte[] userSetTime = new byte[8];

            // Fetched once; the same object is passed to every helper below.
            IConfiguration sntpConfiguration = GetConfiguration();

            if (sntpConfiguration != null)
            {
                // A missing "ControlEnable" parameter leaves control zeroed. Bits that
                // EncodeControlData does not set, including bit 7 when "EnableSNTP" is absent,
                // then go out as 0.
                IParameter enableSntpParameter = sntpConfiguration.GetParameter("ControlEnable");
                if (enableSntpParameter != null)
                {
                    // The raw "ControlEnable" word seeds the control bits. It is taken only when
                    // it is exactly 2 bytes long, otherwise the zeroed buffer is kept. Bits whose
                    // parameter is missing therefore keep their seeded value.
                    byte[] currentEnableSntpParameter = enableSntpParameter.GetAttribute("Value").AsBytes();
                    // For example, a 4-byte value is ignored and the two zero bytes are kept. When
                    // the lengths match, control refers to the array returned by AsBytes.
                    // EncodeControlData only reads that array into a BitArray and then assigns a
                    // new array to control.
                    if (control.Length == currentEnableSntpParameter.Length)
                    {
                        control = currentEnableSntpParameter;
                    }
                }

                // The control bits are set first so that the "ControlEnable" seed above is the
                // starting point that the named parameters overwrite.
                EncodeControlData(ref control, sntpConfiguration);

                // The server helpers take their buffers by ref. A helper that replaces a buffer
                // must keep its length, because the offsets below are sums of the actual buffer
                // lengths and a different length would shift every later field in Data.
                EncodeServerDetails(ref primaryServerDetails, sntpConfiguration, "SntpPrimaryServer");

                EncodeServerDetails(ref secondaryServerDetails, sntpConfiguration, "SntpSecondaryServer");

                // Runs on the zeroed 2-byte buffer, so bits 13-14 of the offset word go out as 0.
                EncodeTimeDifferenceFromGMT(ref timeDifferenceFromGMT, sntpConfiguration);

                // This pair of calls has no catch of its own. An attribute whose bytes supply
                // fewer bits than its field width throws out of EncodeData before anything is
                // copied into Data.
                EncodeStartOfDST(ref startOfDST, sntpConfiguration);

                // Each call in this pair returns a new 2-byte array, high byte first, and the next
                // pair of calls reads that array exactly as returned.
                EncodeEndOfDST(ref endOfDST, sntpConfiguration);

                // With a non-null configuration, this overwrites bytes 0-5 with the packed year,
                // day-and-month and minutes-and-hour words. Bytes 6-7 get the milliseconds bytes,
                // or zeros when that parameter is missing.
                EncodeUserSetTime(ref userSetTime, sntpConfiguration);

                // The DST start and end words are re-encoded here from the buffers the earlier
                // pair of calls produced. These calls leave bit 0 as it came from that earlier
                // output.
                EncodeStartOfDst(ref startOfDST, sntpConfiguration);

                // Here an exception from any field is caught inside the call, and endOfDST then
                // keeps the output of EncodeEndOfDST unchanged.
                EncodeEndOfDst(ref endOfDST, sntpConfiguration);

                // The byte-pair swap runs after every section is encoded and before the copy into
                // Data. The user-set time is not passed through it.
                SwapAlternateBytes(control);

                SwapAlternateBytes(primaryServerDetails);

                SwapAlternateBytes(secondaryServerDetails);

                SwapAlternateBytes(timeDifferenceFromGMT);

                SwapAlternateBytes(startOfDST);

                SwapAlternateBytes(endOfDST);
            }

            // objectId is a running byte offset into Data. After control it is 2, then 66, 130,
            // 132, 134, 136, and finally 144.
            int objectId = 0;

            // Data must hold at least 144 bytes or Array.Copy throws. Each buffer is copied
            // exactly as the helpers left it.
            Array.Copy(control, 0, Data, 0, control.Length);

            // Assigned rather than added because objectId starts at 0. Every later step adds the
            // length of the buffer just copied.
            objectId = control.Length;

            Array.Copy(primaryServerDetails, 0, Data, objectId, primaryServerDetails.Length);

            objectId += primaryServerDetails.Length;

            Array.Copy(secondaryServerDetails, 0, Data, objectId, secondaryServerDetails.Length);

            objectId += secondaryServerDetails.Length;

            Array.Copy(timeDifferenceFromGMT, 0, Data, objectId, timeDifferenceFromGMT.Length);

            objectId += timeDifferenceFromGMT.Length;

            Array.Copy(startOfDST, 0, Data, objectId, startOfDST.Length);

            objectId += startOfDST.Length;

            Array.Copy(endOfDST, 0, Data, objectId, endOfDST.Length);

            objectId += endOfDST.Length;

            Array.Copy(userSetTime, 0, Data, objectId, userSetTime.Length);

            objectId += userSetTime.Length;

            // Data is fully filled before the base encoder runs.
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Reverses EncodeData. The uploaded block is sliced at the same offsets (0, 2, 66, 130,
        /// 132, 134, 136) and the fields are written back into the "SNTP" configuration.
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base decoder runs before Data is sliced below, so the slices see whatever it
            // leaves in Data.
            base.DecodeData(ref uploadedData, currentUsecase);


            // These fresh buffers are filled only from Data. Nothing from the configuration enters
            // them before the decoders run.
            byte[] control = new byte[2];
            byte[] primaryServerDetails = new byte[64];
            byte[] secondaryServerDetails = new byte[64];
            byte[] timeDifferenceFromGMT = new byte[2];
            byte[] startOfDST = new byte[2];
            byte[] endOfDST = new byte[2];
            byte[] userSetTime = new byte[8];

            int objectId = 0;

            // Data must still hold at least 144 bytes after the base decoder, otherwise these
            // copies throw before any attribute changes.
            Array.Copy(Data, objectId, control, 0, control.Length);
            objectId += control.Length;

            Array.Copy(Data, objectId, primaryServerDetails, 0, primaryServerDetails.Length);
            objectId += primaryServerDetails.Length;

            Array.Copy(Data, objectId, secondaryServerDetails, 0, secondaryServerDetails.Length);
            objectId += secondaryServerDetails.Length;

            Array.Copy(Data, objectId, timeDifferenceFromGMT, 0, timeDifferenceFromGMT.Length);
            // Only the GMT offset is byte-reversed at this stage. The DST words and the user-set
            // time are read in the order they were uploaded.
            Array.Reverse(timeDifferenceFromGMT);
            objectId += timeDifferenceFromGMT.Length;

            // The DST words are passed on in their sliced order, so DecodeStartOfDST and
            // DecodeEndOfDST treat byte 0 of each as bits 0-7.
            Array.Copy(Data, objectId, startOfDST, 0, startOfDST.Length);
            objectId += startOfDST.Length;

            Array.Copy(Data, objectId, endOfDST, 0, endOfDST.Length);
            objectId += endOfDST.Length;

            // Bytes 136-143 go to DecodeUserSetTime, which splits them into four 2-byte slices.
            Array.Copy(Data, objectId, userSetTime, 0, userSetTime.Length);
            objectId += userSetTime.Length;

            // If this is null, the slices are dropped and no attribute changes, although the base
            // decoder has already run.
            IConfiguration sntpConfiguration = GetConfiguration();

            if (sntpConfiguration != null)
            {
                // Only a missing parameter or a missing "Value" attribute skips this store. The
                // per-field decoding below still runs either way.
                IParameter enabletSntpControl = sntpConfiguration.GetParameter("ControlEnable");
                if (enabletSntpControl != null)
                {
                    IExtendedAttribute controlAttribute = enabletSntpControl.GetAttribute("Value");
                    if (controlAttribute != null)
                    {
                        // The raw control word is stored into "ControlEnable" as a host-order
                        // UInt16. The per-field parameters are decoded from the same bytes further
                        // down.
                        UInt16 currentSntpControl = BitConverter.ToUInt16(control, 0);
                        // For example, on a little-endian host the bytes [0x05, 0x40] are stored
                        // as 0x4005.
                        UpdateAttributeValue(controlAttribute, currentSntpControl);
                    }
                }

                // The server texts are swapped back in pairs before being read. The control word
                // is not swapped here.
                SwapAlternateBytes(primaryServerDetails);

                SwapAlternateBytes(secondaryServerDetails);

                // The control word is read unswapped, with byte 0 as bits 0-7. For example, bytes
                // [0x05, 0x40] give time-zone selection 5, polling interval 0, SNTP enabled and
                // DST disabled.
                DecodeControlData(ref control, sntpConfiguration);

                DecodeServerDetails(ref primaryServerDetails, sntpConfiguration, "SntpPrimaryServer");

                DecodeServerDetails(ref secondaryServerDetails, sntpConfiguration, "SntpSecondaryServer");

                // The buffer was reversed during slicing, so byte 0 here is the second uploaded
                // byte of the offset word.
                DecodeTimeDifferenceFromGMT(ref timeDifferenceFromGMT, sntpConfiguration);

                DecodeStartOfDST(ref startOfDST, sntpConfiguration);

                DecodeEndOfDST(ref endOfDST, sntpConfiguration);

                // The user-set time is decoded last, with no swap or reversal applied to its
                // bytes.
                DecodeUserSetTime(ref userSetTime, sntpConfiguration);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits a 16-bit DST start word into hour (bits 1-5, 0-31), day (bits 6-8, 0-7), week
        /// (bits 9-11, 0-7) and month (bits 12-15, 0-15). Bit 0 is not read. For example, word
        /// 0x3A04 gives hour 2, day 0, week 5 and month 3.
        /// </summary>
        private void DecodeStartOfDST(ref byte[] startOfDST, IConfiguration sntpConfiguration)
        {
            // The caller has already checked the configuration. This check makes a direct call
            // with null a no-op.
            if (sntpConfiguration != null)
            {
                UInt16 startOfHoursStartBitOfDst = 1;
                UInt16 endOfHoursStartBitOfDst = 5;
                UInt16 startOfDaysStartBitOfDst = 6;
                UInt16 endOfDaysStartBitOfDst = 8;
                UInt16 startOfWeekStartBitOfDst = 9;
                UInt16 endOfWeekStartBitOfDst = 11;
                UInt16 startOfMonthStartBitOfDst = 12;
                UInt16 endOfMonthStartBitOfDst = 15;

                // Each of the four fields is skipped on its own when its parameter or "Value"
                // attribute is missing, so one absent field does not block the others.
                IParameter hourOfDST = sntpConfiguration.GetParameter("DSTStartDateHour");
                IParameter dayOfDST = sntpConfiguration.GetParameter("DSTStartDateDay");
                IParameter weekOfDST = sntpConfiguration.GetParameter("DSTStartDateWeek");
                IParameter monthOfDST = sntpConfiguration.GetParameter("DSTStartDateMonth");

                // BitArray numbers bits from the least significant bit of byte 0, so bit 8 is the
                // lowest bit of byte 1.
                BitArray startOfDSTBitArray = new BitArray(startOfDST);

                if (hourOfDST != null)
                {
                    IExtendedAttribute hourValue = hourOfDST.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        // The target is sized from the attribute's current bytes and then cleared,
                        // so only the extracted field bits can be set. The attribute must be at
                        // least 5 bits wide.
                        BitArray currentHourDST = new BitArray(hourValue.AsBytes());
                        currentHourDST.SetAll(false);
                        // j counts target bits from 0 while i walks the field's positions inside
                        // the DST word.
                        int j = 0;
                        // With bytes [0x04, 0x3A], bits 1-5 read 0, 1, 0, 0, 0 in order, which
                        // gives hour 2.
                        for (int i = startOfHoursStartBitOfDst; i <= endOfHoursStartBitOfDst; i++)
                        {
                            currentHourDST[j] = startOfDSTBitArray[i];
                            j = j + 1;
                        }

                        // Only the low 5 bits are filled, so the value is in the range 0-31 before
                        // the cast to short.
                        short newValue = (short)ToInt(ref currentHourDST);
                        UpdateAttributeValue(hourValue, newValue);
                    }
                }

                if (dayOfDST != null)
                {
                    IExtendedAttribute dayValue = dayOfDST.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfDST = new BitArray(dayValue.AsBytes());
                        currentDayOfDST.SetAll(false);
                        int j = 0;
                        // Bits 6-8 span the byte boundary: bits 6 and 7 come from byte 0 and bit 8
                        // from byte 1. With [0x04, 0x3A] all three are 0, giving day 0.
                        for (int i = startOfDaysStartBitOfDst; i <= endOfDaysStartBitOfDst; i++)
                        {
                            currentDayOfDST[j] = startOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentDayOfDST);
                        UpdateAttributeValue(dayValue, newValue);
                    }
                }

                if (weekOfDST != null)
                {
                    IExtendedAttribute weekValue = weekOfDST.GetAttribute("Value");
                    if (weekValue != null)
                    {
                        BitArray currentWeekOfDST = new BitArray(weekValue.AsBytes());
                        currentWeekOfDST.SetAll(false);
                        int j = 0;
                        // Bits 9-11 are bits 1-3 of byte 1. With byte 1 equal to 0x3A they read 1,
                        // 0, 1, giving week 5.
                        for (int i = startOfWeekStartBitOfDst; i <= endOfWeekStartBitOfDst; i++)
                        {
                            currentWeekOfDST[j] = startOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentWeekOfDST);
                        UpdateAttributeValue(weekValue, newValue);
                    }
                }

                if (monthOfDST != null)
                {
                    IExtendedAttribute monthValue = monthOfDST.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfDST = new BitArray(monthValue.AsBytes());
                        currentMonthOfDST.SetAll(false);
                        int j = 0;
                        // Bits 12-15 are the high four bits of byte 1. With 0x3A they read 1, 1,
                        // 0, 0 from the lowest, giving month 3.
                        for (int i = startOfMonthStartBitOfDst; i <= endOfMonthStartBitOfDst; i++)
                        {
                            currentMonthOfDST[j] = startOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentMonthOfDST);
                        UpdateAttributeValue(monthValue, newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Same bit layout as DecodeStartOfDST, applied to the DST end word and the "DSTEndDate*"
        /// parameters.
        /// </summary>
        private void DecodeEndOfDST(ref byte[] endOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                UInt16 startOfHoursStartBitOfDst = 1;
                UInt16 endOfHoursStartBitOfDst = 5;
                UInt16 startOfDaysStartBitOfDst = 6;
                UInt16 endOfDaysStartBitOfDst = 8;
                UInt16 startOfWeekStartBitOfDst = 9;
                UInt16 endOfWeekStartBitOfDst = 11;
                UInt16 startOfMonthStartBitOfDst = 12;
                UInt16 endOfMonthStartBitOfDst = 15;

                IParameter hourOfDST = sntpConfiguration.GetParameter("DSTEndDateHour");
                IParameter dayOfDST = sntpConfiguration.GetParameter("DSTEndDateDay");
                IParameter weekOfDST = sntpConfiguration.GetParameter("DSTEndDateWeek");
                IParameter monthOfDST = sntpConfiguration.GetParameter("DSTEndDateMonth");

                // The end word is read in the order it was sliced, with byte 0 as bits 0-7,
                // exactly as the start word is.
                BitArray endOfDSTBitArray = new BitArray(endOfDST);

                if (hourOfDST != null)
                {
                    IExtendedAttribute hourValue = hourOfDST.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        BitArray currentHourDST = new BitArray(hourValue.AsBytes());
                        currentHourDST.SetAll(false);
                        int j = 0;
                        // Bit 0 of the end word is skipped here too, so whatever it holds never
                        // reaches any parameter.
                        for (int i = startOfHoursStartBitOfDst; i <= endOfHoursStartBitOfDst; i++)
                        {
                            currentHourDST[j] = endOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentHourDST);
                        UpdateAttributeValue(hourValue, newValue);
                    }
                }

                if (dayOfDST != null)
                {
                    IExtendedAttribute dayValue = dayOfDST.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfDST = new BitArray(dayValue.AsBytes());
                        currentDayOfDST.SetAll(false);
                        int j = 0;
                        // Day is 3 bits wide, so only values 0-7 can pass through this word
                        // unchanged.
                        for (int i = startOfDaysStartBitOfDst; i <= endOfDaysStartBitOfDst; i++)
                        {
                            currentDayOfDST[j] = endOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentDayOfDST);
                        UpdateAttributeValue(dayValue, newValue);
                    }
                }

                if (weekOfDST != null)
                {
                    IExtendedAttribute weekValue = weekOfDST.GetAttribute("Value");
                    if (weekValue != null)
                    {
                        BitArray currentWeekOfDST = new BitArray(weekValue.AsBytes());
                        currentWeekOfDST.SetAll(false);
                        int j = 0;
                        for (int i = startOfWeekStartBitOfDst; i <= endOfWeekStartBitOfDst; i++)
                        {
                            currentWeekOfDST[j] = endOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentWeekOfDST);
                        UpdateAttributeValue(weekValue, newValue);
                    }
                }

                if (monthOfDST != null)
                {
                    IExtendedAttribute monthValue = monthOfDST.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfDST = new BitArray(monthValue.AsBytes());
                        currentMonthOfDST.SetAll(false);
                        int j = 0;
                        // Month takes the top 4 bits, so bytes [0x00, 0xA0] give month 10.
                        for (int i = startOfMonthStartBitOfDst; i <= endOfMonthStartBitOfDst; i++)
                        {
                            currentMonthOfDST[j] = endOfDSTBitArray[i];
                            j = j + 1;
                        }

                        short newValue = (short)ToInt(ref currentMonthOfDST);
                        UpdateAttributeValue(monthValue, newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the 8-byte user-set time into three 2-byte words and a trailing 2-byte
        /// milliseconds value. Word 0 holds the year in bits 0-6 (0-127). Word 1 holds the day in
        /// bits 0-4 and the month in bits 8-11.
        /// </summary>
        private void DecodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // startOfYear, startOfDay and startOfMinutes all equal 0 because each field starts
                // at the bottom of its own 2-byte word.
                UInt16 startOfYearBitOfUserSetTime = 0;
                UInt16 endOfYearBitOfUserSetTime = 6;
                UInt16 startOfDayBitOfUserSetTime = 0;
                UInt16 endOfDayBitOfUserSetTime = 4;
                UInt16 endOfMonthBitOfUserSetTime = 11;
                UInt16 startOfMinutesBitOfUserSetTime = 0;
                UInt16 endOfMinutesBitOfUserSetTime = 5;
                UInt16 startOfMonthBitOfUserSetTime = 8;
                UInt16 endOfHourBitOfUserSetTime = 12;

                // Each of the six parameters is optional. A missing parameter or a missing "Value"
                // attribute leaves that field's attribute untouched.
                IParameter yearOfUserSetTime = sntpConfiguration.GetParameter("CurrentYYYY");
                IParameter dayOfUserSetTime = sntpConfiguration.GetParameter("CurrentDD");
                IParameter monthOfUserSetTime = sntpConfiguration.GetParameter("CurrentMM");
                IParameter minutesOfUserSetTime = sntpConfiguration.GetParameter("CurrentMinutes");
                IParameter hourOfUserSetTime = sntpConfiguration.GetParameter("CurrentHour");
                IParameter millisecondsOfUserSetTime = sntpConfiguration.GetParameter("CurrentMilliSeconds");

                int j = 0;
                // yearAndDay receives bytes 0-1. monthAndHour receives bytes 2-3, which hold day
                // and month. minutesAndMilliseconds receives bytes 4-5, which hold minutes and
                // hour. milliseconds receives bytes 6-7.
                byte[] yearAndDay = new byte[2];
                byte[] monthAndHour = new byte[2];
                byte[] minutesAndMilliseconds = new byte[2];
                byte[] milliseconds = new byte[2];
                // j steps through 0, 2, 4 and 6, one 2-byte slice each.
                Array.Copy(userSetTime, j, yearAndDay, 0, yearAndDay.Length);

                j = j + yearAndDay.Length;
                Array.Copy(userSetTime, j, monthAndHour, 0, monthAndHour.Length);

                j = j + monthAndHour.Length;
                Array.Copy(userSetTime, j, minutesAndMilliseconds, 0, minutesAndMilliseconds.Length);

                j = j + minutesAndMilliseconds.Length;
                Array.Copy(userSetTime, j, milliseconds, 0, milliseconds.Length);

                // For example, year bytes [0x19, 0x00] give bits 0-6 = 25.
                BitArray yearAndDayBitArray = new BitArray(yearAndDay);

                if (yearOfUserSetTime != null)
                {
                    IExtendedAttribute yearValue = yearOfUserSetTime.GetAttribute("Value");
                    if (yearValue != null)
                    {
                        // Only the 7 copied bits can be non-zero, which limits the stored year
                        // value to 0-127.
                        BitArray currentYearOfUserSetTime = new BitArray(yearValue.AsBytes());
                        currentYearOfUserSetTime.SetAll(false);
                        int k = 0;
                        for (int i = startOfYearBitOfUserSetTime; i <= endOfYearBitOfUserSetTime; i++)
                        {
                            currentYearOfUserSetTime[k] = yearAndDayBitArray[i];
                            k = k + 1;
                        }

                        short newValue = (short)ToInt(ref currentYearOfUserSetTime);
                        UpdateAttributeValue(yearValue, newValue);
                    }
                }

                // Day and month both come from bytes 2-3.
                BitArray monthAndHourBitArray = new BitArray(monthAndHour);
                if (dayOfUserSetTime != null)
                {
                    IExtendedAttribute dayValue = dayOfUserSetTime.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfUserSetTime = new BitArray(dayValue.AsBytes());
                        currentDayOfUserSetTime.SetAll(false);
                        int k = 0;
                        // Day is bits 0-4 of bytes 2-3, range 0-31. With [0x0F, 0x03] the day is
                        // 15.
                        for (int i = startOfDayBitOfUserSetTime; i <= endOfDayBitOfUserSetTime; i++)
                        {
                            currentDayOfUserSetTime[k] = monthAndHourBitArray[i];
                            k = k + 1;
                        }

                        short newValue = (short)ToInt(ref currentDayOfUserSetTime);
                        UpdateAttributeValue(dayValue, newValue);
                    }
                }

                if (monthOfUserSetTime != null)
                {
                    IExtendedAttribute monthValue = monthOfUserSetTime.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfUserSetTime = new BitArray(monthValue.AsBytes());
                        currentMonthOfUserSetTime.SetAll(false);
                        int k = 0;
                        // Month is bits 8-11, the low nibble of byte 3. With [0x0F, 0x03] the
                        // month is 3. Bits 5-7 of byte 2 and the high nibble of byte 3 are never
                        // read.
                        for (int i = startOfMonthBitOfUserSetTime; i <= endOfMonthBitOfUserSetTime; i++)
                        {
                            currentMonthOfUserSetTime[k] = monthAndHourBitArray[i];
                            k = k + 1;
                        }

                        short newValue = (short)ToInt(ref currentMonthOfUserSetTime);
                        UpdateAttributeValue(monthValue, newValue);
                    }
                }

                // Minutes come from bits 0-5 of bytes 4-5 (0-63).
                BitArray minutesAndMillisecondsBitArray = new BitArray(minutesAndMilliseconds);
                if (minutesOfUserSetTime != null)
                {
                    IExtendedAttribute minutesValue = minutesOfUserSetTime.GetAttribute("Value");
                    if (minutesValue != null)
                    {
                        BitArray currentMinutesOfUserSetTime = new BitArray(minutesValue.AsBytes());
                        currentMinutesOfUserSetTime.SetAll(false);
                        int k = 0;
                        // With bytes [0x1E, 0x0A], bits 0-5 give minutes 30. Bits 6-7 of byte 4
                        // are ignored.
                        for (int i = startOfMinutesBitOfUserSetTime; i <= endOfMinutesBitOfUserSetTime; i++)
                        {
                            currentMinutesOfUserSetTime[k] = minutesAndMillisecondsBitArray[i];
                            k = k + 1;
                        }

                        short newValue = (short)ToInt(ref currentMinutesOfUserSetTime);
                        UpdateAttributeValue(minutesValue, newValue);
                    }
                }

                if (hourOfUserSetTime != null)
                {
                    IExtendedAttribute hourValue = hourOfUserSetTime.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        // With bytes [0x1E, 0x0A], hour bits 8-12 are the low five bits of 0x0A,
                        // giving hour 10.
                        BitArray currentHourOfUserSetTime = new BitArray(hourValue.AsBytes());
                        currentHourOfUserSetTime.SetAll(false);
                        int k = 0;
                        // The loop starts at bit 8 of bytes 4-5 and runs to bit 12, taking 5 bits
                        // (0-31).
                        for (int i = startOfMonthBitOfUserSetTime; i <= endOfHourBitOfUserSetTime; i++)
                        {
                            currentHourOfUserSetTime[k] = minutesAndMillisecondsBitArray[i];
                            k = k + 1;
                        }

                        short newValue = (short)ToInt(ref currentHourOfUserSetTime);
                        UpdateAttributeValue(hourValue, newValue);
                    }
                }

                if (millisecondsOfUserSetTime != null)
                {
                    IExtendedAttribute milisecondsValue = millisecondsOfUserSetTime.GetAttribute
                    ("Value");
                    if (milisecondsValue != null)
                    {
                        // For example, on a little-endian host the bytes [0xE8, 0x03] give 1000.
                        UInt16 currentMillisecondsOfUserSetTime = 0;
                        // Milliseconds are read as a whole host-order UInt16 with no bit masking,
                        // so the range is 0-65535.
                        currentMillisecondsOfUserSetTime = BitConverter.ToUInt16(milliseconds, 0);

                        UpdateAttributeValue(milisecondsValue, currentMillisecondsOfUserSetTime);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the "DSTEndDate*" hour, day, week and month into bits 1-5, 6-8, 9-11 and 12-15 of
        /// the end word. Only the low bits of each value are kept: hour 33 becomes 1, and week 9
        /// becomes 1.
        /// </summary>
        private void EncodeEndOfDST(ref byte[] endOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // With hour 2, day 0, week 5 and month 3, the fields combine as 3<<12 | 5<<9 |
                // 0<<6 | 2<<1 = 0x3A04.
                UInt16 startOfHoursStartBitOfDst = 1;
                UInt16 endOfHoursStartBitOfDst = 5;
                UInt16 startOfDaysStartBitOfDst = 6;
                UInt16 endOfDaysStartBitOfDst = 8;
                UInt16 startOfWeekStartBitOfDst = 9;
                UInt16 endOfWeekStartBitOfDst = 11;
                UInt16 startOfMonthStartBitOfDst = 12;
                UInt16 endOfMonthStartBitOfDst = 15;

                // A missing parameter or attribute leaves that field's bits as they arrived, which
                // is 0 when EncodeData passes its zeroed buffer.
                IParameter hourOfDST = sntpConfiguration.GetParameter("DSTEndDateHour");
                IParameter dayOfDST = sntpConfiguration.GetParameter("DSTEndDateDay");
                IParameter weekOfDST = sntpConfiguration.GetParameter("DSTEndDateWeek");
                IParameter monthOfDST = sntpConfiguration.GetParameter("DSTEndDateMonth");

                // Bits that no field loop touches, such as bit 0, keep their incoming value.
                BitArray endOfDSTBitArray = new BitArray(endOfDST);

                if (hourOfDST != null)
                {
                    IExtendedAttribute hourValue = hourOfDST.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        // The attribute bytes must supply at least as many bits as the field
                        // width, otherwise the indexer throws.
                        BitArray currentHourDST = new BitArray(hourValue.AsBytes());
                        int j = 0;
                        // Bit j of the attribute comes from its first AsBytes byte, least
                        // significant bit first, so the field value must sit in the low bits of
                        // that byte.
                        for (int i = startOfHoursStartBitOfDst; i <= endOfHoursStartBitOfDst; i++)
                        {
                            endOfDSTBitArray[i] = currentHourDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (dayOfDST != null)
                {
                    IExtendedAttribute dayValue = dayOfDST.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfDST = new BitArray(dayValue.AsBytes());
                        int j = 0;
                        // Day keeps 3 bits, so a day value of 9 (1001b) is written as 1.
                        for (int i = startOfDaysStartBitOfDst; i <= endOfDaysStartBitOfDst; i++)
                        {
                            endOfDSTBitArray[i] = currentDayOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (weekOfDST != null)
                {
                    IExtendedAttribute weekValue = weekOfDST.GetAttribute("Value");
                    if (weekValue != null)
                    {
                        BitArray currentWeekOfDST = new BitArray(weekValue.AsBytes());
                        int j = 0;
                        // Week takes bits 0-2 of the attribute and lands at bits 9-11, which are
                        // bits 1-3 of the high byte.
                        for (int i = startOfWeekStartBitOfDst; i <= endOfWeekStartBitOfDst; i++)
                        {
                            endOfDSTBitArray[i] = currentWeekOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (monthOfDST != null)
                {
                    IExtendedAttribute monthValue = monthOfDST.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfDST = new BitArray(monthValue.AsBytes());
                        int j = 0;
                        // Month fills bits 12-15, which are the high nibble of the high byte.
                        for (int i = startOfMonthStartBitOfDst; i <= endOfMonthStartBitOfDst; i++)
                        {
                            endOfDSTBitArray[i] = currentMonthOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                // The 16 bits are packed least significant bit first, then the two bytes are
                // reversed so the high byte comes first. For example, 0x3A04 becomes [0x3A, 0x04].
                endOfDST = BitArrayToByteArray(endOfDSTBitArray, 0, endOfDSTBitArray.Length);
                Array.Reverse(endOfDST);
            }
        }

        /// <summary>
        /// Same as EncodeEndOfDST, using the "DSTStartDate*" parameters.
        /// </summary>
        private void EncodeStartOfDST(ref byte[] startOfDST, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                UInt16 startOfHoursStartBitOfDst = 1;
                UInt16 endOfHoursStartBitOfDst = 5;
                UInt16 startOfDaysStartBitOfDst = 6;
                UInt16 endOfDaysStartBitOfDst = 8;
                UInt16 startOfWeekStartBitOfDst = 9;
                UInt16 endOfWeekStartBitOfDst = 11;
                UInt16 startOfMonthStartBitOfDst = 12;
                UInt16 endOfMonthStartBitOfDst = 15;

                IParameter hourOfDST = sntpConfiguration.GetParameter("DSTStartDateHour");
                IParameter dayOfDST = sntpConfiguration.GetParameter("DSTStartDateDay");
                IParameter weekOfDST = sntpConfiguration.GetParameter("DSTStartDateWeek");
                IParameter monthOfDST = sntpConfiguration.GetParameter("DSTStartDateMonth");

                // When EncodeData calls this, the BitArray is built from a zeroed buffer, so bit 0
                // and any missing field start as 0.
                BitArray startOfDSTBitArray = new BitArray(startOfDST);
                if (hourOfDST != null)
                {
                    IExtendedAttribute hourValue = hourOfDST.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        BitArray currentHourDST = new BitArray(hourValue.AsBytes());
                        int j = 0;
                        for (int i = startOfHoursStartBitOfDst; i <= endOfHoursStartBitOfDst; i++)
                        {
                            startOfDSTBitArray[i] = currentHourDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (dayOfDST != null)
                {
                    IExtendedAttribute dayValue = dayOfDST.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfDST = new BitArray(dayValue.AsBytes());
                        int j = 0;
                        for (int i = startOfDaysStartBitOfDst; i <= endOfDaysStartBitOfDst; i++)
                        {
                            startOfDSTBitArray[i] = currentDayOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (weekOfDST != null)
                {
                    IExtendedAttribute weekValue = weekOfDST.GetAttribute("Value");
                    if (weekValue != null)
                    {
                        BitArray currentWeekOfDST = new BitArray(weekValue.AsBytes());
                        int j = 0;
                        for (int i = startOfWeekStartBitOfDst; i <= endOfWeekStartBitOfDst; i++)
                        {
                            startOfDSTBitArray[i] = currentWeekOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                if (monthOfDST != null)
                {
                    IExtendedAttribute monthValue = monthOfDST.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfDST = new BitArray(monthValue.AsBytes());
                        int j = 0;
                        for (int i = startOfMonthStartBitOfDst; i <= endOfMonthStartBitOfDst; i++)
                        {
                            startOfDSTBitArray[i] = currentMonthOfDST[j];
                            j = j + 1;
                        }
                    }
                }

                // The BitArray holds 16 bits here, so the packed result is exactly 2 bytes and the
                // offsets in EncodeData stay fixed.
                startOfDST = BitArrayToByteArray(startOfDSTBitArray, 0, startOfDSTBitArray.Length);
                Array.Reverse(startOfDST);
            }
        }

        /// <summary>
        /// Reads the GMT offset word, which was byte-reversed in DecodeData. Minutes are bits 0-7
        /// (0-255), hours are bits 8-12 (0-31) and the PM flag is bit 15. Bits 13-14 are not read.
        /// </summary>
        private void DecodeTimeDifferenceFromGMT(ref byte[] timeDifferenceFromGMT, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // The 2-byte slice from DecodeData yields 16 bits, so the Length check below
                // passes and bit 15 exists.
                BitArray currentTimeDifferenceFromGMT = new BitArray(timeDifferenceFromGMT);
                IParameter timeZone = sntpConfiguration.GetParameter("TimeZone");

                if (timeZone != null)
                {
                    UInt16 startOfTimeZoneMinutesBit = 0;
                    UInt16 endOfTimeZoneMinutesBit = 7;
                    UInt16 startOfTimeZoneHourBit = 8;
                    UInt16 endOfTimeZoneHourBit = 12;
                    UInt16 tzPmBit = 15;

                    // All three values belong to the single "TimeZone" parameter, as separate
                    // attributes rather than separate parameters.
                    IExtendedAttribute pmValue = timeZone.GetAttribute("PM");
                    IExtendedAttribute hourValue = timeZone.GetAttribute("Hour");
                    IExtendedAttribute minutesValue = timeZone.GetAttribute("Minutes");

                    // The attribute values are updated only when all three attributes are present.
                    // If any one is missing, none of them changes.
                    if (pmValue != null && hourValue != null && minutesValue != null &&
                        currentTimeDifferenceFromGMT.Length > 0)
                    {
                        // The PM attribute receives the raw bit as a bool.
                        UpdateAttributeValue(pmValue, currentTimeDifferenceFromGMT[tzPmBit]);
                        byte[] minutesArray = minutesValue.AsBytes();
                        BitArray minutesBits = new BitArray(minutesArray);
                        minutesBits.SetAll(false);
                        byte[] hourArray = hourValue.AsBytes();
                        BitArray hourBits = new BitArray(hourArray);
                        hourBits.SetAll(false);

                        int j = 0;
                        // Minutes take the whole low byte, range 0-255. For example, bytes [0x1E,
                        // 0x85] give minutes 30.
                        for (int i = startOfTimeZoneMinutesBit; i <= endOfTimeZoneMinutesBit; i++)
                        {
                            minutesBits[j] = currentTimeDifferenceFromGMT[i];
                            j = j + 1;
                        }

                        j = 0;
                        // With [0x1E, 0x85], bits 8-12 are the low five bits of 0x85, giving hour
                        // 5, and bit 15 sets PM to true.
                        for (int i = startOfTimeZoneHourBit; i <= endOfTimeZoneHourBit; i++)
                        {
                            hourBits[j] = currentTimeDifferenceFromGMT[i];
                            j = j + 1;
                        }

                        // The packed bytes are read back as a UInt16, so both arrays must hold at
                        // least 2 bytes. This means the attributes must be 16 bits or wider.
                        minutesArray = BitArrayToByteArray(minutesBits, 0, minutesBits.Length);
                        hourArray = BitArrayToByteArray(hourBits, 0, hourBits.Length);

                        // BitConverter reads host order. On a little-endian host the example above
                        // stores minutes 30 and hour 5.
                        UpdateAttributeValue(minutesValue, BitConverter.ToUInt16(minutesArray, 0));

                        UpdateAttributeValue(hourValue, BitConverter.ToUInt16(hourArray, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the PM flag at bit 15, the minutes at bits 0-7 and the hours at bits 8-12 of the
        /// GMT offset bits. Both fields take the low bits of their attribute's bytes in AsBytes order,
        /// as DecodeTimeDifferenceFromGMT reads them back.
        /// </summary>
        private void EncodeTimeDifferenceFromGMT(ref byte[] timeDifferenceFromGMT, IConfiguration sntpConfiguration)
        {
            if (sntpConfiguration != null)
            {
                // Starts from the incoming buffer, which is zeroed when EncodeData calls this.
                BitArray currentTimeDifferenceFromGMT = new BitArray(timeDifferenceFromGMT);
                IParameter timeZone = sntpConfiguration.GetParameter("TimeZone");

                if (timeZone != null)
                {
                    UInt16 startOfTimeZoneMinutesBit = 0;
                    UInt16 endOfTimeZoneMinutesBit = 7;
                    UInt16 startOfTimeZoneHourBit = 8;
                    UInt16 endOfTimeZoneHourBit = 12;
                    UInt16 tzPmBit = 15;

                    IExtendedAttribute pmValue = timeZone.GetAttribute("PM");
                    IExtendedAttribute hourValue = timeZone.GetAttribute("Hour");
                    IExtendedAttribute minutesValue = timeZone.GetAttribute("Minutes");

                    // If any of the three attributes is missing, the method returns with the
                    // buffer unchanged and not reversed, so EncodeData copies the zero word.
                    if (pmValue != null && hourValue != null && minutesValue != null &&
                        currentTimeDifferenceFromGMT.Length > 0)
                    {
                        // Bits 13-14 are left as they were in the incoming buffer.
                        currentTimeDifferenceFromGMT[tzPmBit] = pmValue.AsBoolean();
                        byte[] minutesArray = minutesValue.AsBytes();
                        BitArray minutesBits = new BitArray(minutesArray);

                        byte[] hourArray = hourValue.AsBytes();
                        BitArray hourBits = new BitArray(hourArray);

                        int j = 0;
                        // Minutes fill all 8 bits of the low byte, so the attribute's first byte
                        // is copied whole.
                        for (int i = startOfTimeZoneMinutesBit; i <= endOfTimeZoneMinutesBit; i++)
                        {
                            currentTimeDifferenceFromGMT[i] = minutesBits[j];
                            j = j + 1;
                        }

                        j = 0;
                        // Hour keeps 5 bits, so 37 (100101b) is written as 5.
                        for (int i = startOfTimeZoneHourBit; i <= endOfTimeZoneHourBit; i++)
                        {
                            currentTimeDifferenceFromGMT[i] = hourBits[j];
                            j = j + 1;
                        }

                        // For PM true, minutes 30 and hour 5, the bits pack to [0x1E, 0x85], and
                        // the reversal turns that into [0x85, 0x1E].
                        timeDifferenceFromGMT = BitArrayToByteArray(currentTimeDifferenceFromGMT, 0,
                                                                    currentTimeDifferenceFromGMT.Length);
                        Array.Reverse(timeDifferenceFromGMT);
                    }
                }
            }
        }

        /// <summary>
        /// Control word layout: time-zone selection in bits 0-6 (0-127), bit 7 ignored, polling
        /// interval in bits 8-13 (0-63), SNTP enable in bit 14 and DST enable in bit 15.
        /// </summary>
        private void DecodeControlData(ref byte[] control, IConfiguration sntpConfiguration)
        {
            UInt16 startOfTimeZoneOffsetBit = 0;
            UInt16 endOfTimeZoneOffsetBit = 6;
            UInt16 startOfPollingIntervalBit = 8;
            UInt16 endOfPollingIntervalBit = 13;
            UInt16 sntpEnableBit = 14;
            UInt16 dstEnableBit = 15;

            BitArray controlBitArray = new BitArray(control);

            if (sntpConfiguration != null)
            {
                // Each of the four control fields is decoded independently. A missing "EnableSNTP"
                // does not stop the DST flag, the polling interval or the selection from being
                // decoded.
                IParameter enableSntpControl = sntpConfiguration.GetParameter("EnableSNTP");
                if (enableSntpControl != null)
                {
                    IExtendedAttribute enableSnpValue = enableSntpControl.GetAttribute("Value");
                    if (enableSnpValue != null)
                    {
                        // The enable flags are stored as 1 or 0 of type short.
                        UpdateAttributeValue(enableSnpValue, controlBitArray[sntpEnableBit] ? (short)1 : (short)0);
                    }
                }

                IParameter enableDSTControl = sntpConfiguration.GetParameter("EnableDayLightSaving");
                if (enableDSTControl != null)
                {
                    IExtendedAttribute enableDSTValue = enableDSTControl.GetAttribute("Value");
                    if (enableDSTValue != null)
                    {
                        UpdateAttributeValue(enableDSTValue, controlBitArray[dstEnableBit] ? (short)1 : (short)0);
                    }
                }

                IParameter pollingIntervalParameter = sntpConfiguration.GetParameter("PollingInterval");
                if (pollingIntervalParameter != null)
                {
                    IExtendedAttribute pollingIntervalValue =
                        pollingIntervalParameter.GetAttribute("Value");
                    if (pollingIntervalValue != null)
                    {
                        // The target is sized from the attribute's current bytes, so the
                        // attribute's width decides how many bytes the packing below returns.
                        byte[] currentPollingInterval = pollingIntervalValue.AsBytes();
                        BitArray currentPollingIntervalBitArray = new BitArray(currentPollingInterval);
                        // Clearing first means that bits above the 6 copied ones end up as 0. For
                        // example, control bits 8-13 = 000101 give polling interval 5.
                        currentPollingIntervalBitArray.SetAll(false);
                        int j = 0;
                        for (int i = startOfPollingIntervalBit; i <= endOfPollingIntervalBit; i++)
                        {
                            currentPollingIntervalBitArray[j] = controlBitArray[i];
                            j = j + 1;
                        }

                        // BitConverter.ToUInt16 needs at least 2 packed bytes, so the
                        // "PollingInterval" attribute must be 16 bits or wider. A 1-byte attribute
                        // makes that call throw.
                        currentPollingInterval = BitArrayToByteArray(currentPollingIntervalBitArray, 0,
                                                                     currentPollingIntervalBitArray.Length);
                        UpdateAttributeValue(pollingIntervalValue,
                                             BitConverter.ToUInt16(currentPollingInterval, 0));
                    }
                }

                IParameter timezoneSelectionParameter = sntpConfiguration.GetParameter("TimezoneSelection");
                if (timezoneSelectionParameter != null)
                {
                    IExtendedAttribute timezoneSelectionValue =
                        timezoneSelectionParameter.GetAttribute("Value");
                    if (timezoneSelectionValue != null)
                    {
                        // Follows the same steps as the polling interval, but takes control bits
                        // 0-6 instead of 8-13.
                        byte[] currentTimezoneSelection = timezoneSelectionValue.AsBytes();
                        BitArray currentTimezoneSelectionBitArray = new BitArray(currentTimezoneSelection);
                        // Seven bits are copied, so selection values run from 0 to 127.
                        currentTimezoneSelectionBitArray.SetAll(false);
                        int j = 0;
                        for (int i = startOfTimeZoneOffsetBit; i <= endOfTimeZoneOffsetBit; i++)
                        {
                            currentTimezoneSelectionBitArray[j] = controlBitArray[i];
                            j = j + 1;
                        }

                        currentTimezoneSelection = BitArrayToByteArray(currentTimezoneSelectionBitArray, 0,
                                                                       currentTimezoneSelectionBitArray.Length);
                        // On a little-endian host, a control byte 0 of 0x05 stores selection 5.
                        UpdateAttributeValue(timezoneSelectionValue,
                                             BitConverter.ToUInt16(currentTimezoneSelection, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Packs enables, polling interval and time-zone selection into the 16-bit control word,
        /// then swaps it into high-byte-first order.
        /// </summary>
        private void EncodeControlData(ref byte[] control, IConfiguration sntpConfiguration)
        {
            UInt16 startOfTimeZoneOffsetBit = 0;
            UInt16 endOfTimeZoneOffsetBit = 6;
            // Bit 7 has no parameter of its own. It keeps its seeded value unless the "EnableSNTP"
            // value is present.
            UInt16 StratumSelect = 7;
            UInt16 startOfPollingIntervalBit = 8;
            UInt16 endOfPollingIntervalBit = 13;
            UInt16 sntpEnableBit = 14;
            UInt16 dstEnableBit = 15;

            // Starts from control as EncodeData left it: zeroed, or the "ControlEnable" bytes when
            // they are exactly 2 long, read with byte 0 as bits 0-7.
            BitArray controlBitArray = new BitArray(control);

            if (sntpConfiguration != null)
            {
                IParameter enableSntpControl = sntpConfiguration.GetParameter("EnableSNTP");
                if (enableSntpControl != null)
                {
                    IExtendedAttribute enableSnpValue = enableSntpControl.GetAttribute("Value");
                    if (enableSnpValue != null)
                    {
                        // Only the exact text "1" sets the bit. Any other value, such as "True",
                        // clears it.
                        bool enable = (enableSnpValue.AsObject().ToString() == "1");
                        controlBitArray[sntpEnableBit] = enable;
                        // Bit 7 is forced to 0 whenever the EnableSNTP value is present.
                        controlBitArray[StratumSelect] = false;
                    }
                }

                IParameter enableDSTControl = sntpConfiguration.GetParameter("EnableDayLightSaving");
                if (enableDSTControl != null)
                {
                    IExtendedAttribute enableDSTValue = enableDSTControl.GetAttribute("Value");
                    if (enableDSTValue != null)
                    {
                        // The same exact-text "1" rule applies to the DST flag. A missing
                        // attribute leaves bit 15 at its seeded value.
                        bool enable = (enableDSTValue.AsObject().ToString() == "1");
                        controlBitArray[dstEnableBit] = enable;
                    }
                }

                IParameter pollingIntervalParameter = sntpConfiguration.GetParameter("PollingInterval");
                if (pollingIntervalParameter != null)
                {
                    IExtendedAttribute pollingIntervalValue =
                        pollingIntervalParameter.GetAttribute("Value");
                    if (pollingIntervalValue != null)
                    {
                        // Only bits 0-5 of the polling value are used. For example, 70 (1000110b)
                        // is written as 6.
                        BitArray currentPollingIntervalBitArray = new BitArray(pollingIntervalValue.AsBytes());
                        // Bits 0-5 of the attribute's first byte land at bits 8-13, the low six
                        // bits of the high byte.
                        int j = 0;
                        for (int i = startOfPollingIntervalBit; i <= endOfPollingIntervalBit; i++)
                        {
                            controlBitArray[i] = currentPollingIntervalBitArray[j];
                            j = j + 1;
                        }
                    }
                }

                IParameter timezoneSelectionParameter = sntpConfiguration.GetParameter("TimezoneSelection");
                if (timezoneSelectionParameter != null)
                {
                    IExtendedAttribute timezoneSelectionValue =
                        timezoneSelectionParameter.GetAttribute("Value");
                    if (timezoneSelectionValue != null)
                    {
                        // Seven bits are taken from the attribute, so 130 (10000010b) is written
                        // as 2.
                        BitArray currentTimezoneSelectionBitArray = new BitArray(timezoneSelectionValue.AsBytes());
                        int j = 0;
                        for (int i = startOfTimeZoneOffsetBit; i <= endOfTimeZoneOffsetBit; i++)
                        {
                            controlBitArray[i] = currentTimezoneSelectionBitArray[j];
                            j = j + 1;
                        }
                    }
                }

                // If the configuration is null, control is returned unchanged and not reversed.
                control = BitArrayToByteArray(controlBitArray, 0, controlBitArray.Length);
                // For selection 5, polling 6, SNTP on and DST off, the word is 0x4605. It packs as
                // [0x05, 0x46] and the reversal turns that into [0x46, 0x05].
                Array.Reverse(control);
            }
        }

        /// <summary>
        /// Writes the user-set time into the 8-byte buffer: bytes 0-1 hold the year, bytes 2-3 the
        /// day and month, bytes 4-5 the minutes and hour, and bytes 6-7 the raw milliseconds bytes.
        /// Bits outside the fields keep their incoming values.
        /// </summary>
        private void EncodeUserSetTime(ref byte[] userSetTime, IConfiguration sntpConfiguration)
        {
            // Stays zero unless "CurrentMilliSeconds" supplies a value, so bytes 6-7 are cleared
            // whenever that parameter or attribute is missing or the configuration is null.
            byte[] milliSeconds = new byte[2];

            // The ranges match DecodeUserSetTime. For year 25, day 15, month 3, minutes 30 and
            // hour 10 on a zeroed buffer, bytes 0-5 become [0x19, 0x00, 0x0F, 0x03, 0x1E, 0x0A].
            UInt16 startOfYearBitOfUserSetTime = 0;
            UInt16 endOfYearBitOfUserSetTime = 6;
            UInt16 startOfDayBitOfUserSetTime = 0;
            UInt16 endOfDayBitOfUserSetTime = 4;
            UInt16 startOfMonthBitOfUserSetTime = 8;
            UInt16 endOfMonthBitOfUserSetTime = 11;
            UInt16 startOfMinutesBitOfUserSetTime = 0;
            UInt16 endOfMinutesBitOfUserSetTime = 5;
            UInt16 startOfHourBitOfUserSetTime = 8;
            UInt16 endOfHourBitOfUserSetTime = 12;

            // The buffer must have at least 6 bytes, and the word copies below need 8.
            BitArray yearAndDayBitArray = new BitArray(new[] { userSetTime[0], userSetTime[1] });
            BitArray monthAndHourBitArray = new BitArray(new[] { userSetTime[2], userSetTime[3] });
            BitArray minutesAndMillisecondsBitArray = new BitArray(new[] { userSetTime[4], userSetTime[5] });

            if (sntpConfiguration != null)
            {
                // A missing parameter or "Value" attribute leaves that field's bits as they came
                // in.
                IParameter yearOfUserSetTime = sntpConfiguration.GetParameter("CurrentYYYY");
                IParameter monthOfUserSetTime = sntpConfiguration.GetParameter("CurrentMM");
                IParameter dayOfUserSetTime = sntpConfiguration.GetParameter("CurrentDD");
                IParameter hourOfUserSetTime = sntpConfiguration.GetParameter("CurrentHour");
                IParameter minutesOfUserSetTime = sntpConfiguration.GetParameter("CurrentMinutes");
                IParameter millisecondsOfUserSetTime = sntpConfiguration.GetParameter("CurrentMilliSeconds");

                if (yearOfUserSetTime != null)
                {
                    IExtendedAttribute yearValue = yearOfUserSetTime.GetAttribute("Value");
                    if (yearValue != null)
                    {
                        BitArray currentYearOfUserSetTime = new BitArray(yearValue.AsBytes());
                        int j = 0;
                        // Year keeps 7 bits, so 130 is written as 2. Bit 7 of byte 0 and all of
                        // byte 1 keep their incoming values.
                        for (int i = startOfYearBitOfUserSetTime; i <= endOfYearBitOfUserSetTime; i++)
                        {
                            yearAndDayBitArray[i] = currentYearOfUserSetTime[j];
                            j = j + 1;
                        }
                    }
                }

                if (dayOfUserSetTime != null)
                {
                    IExtendedAttribute dayValue = dayOfUserSetTime.GetAttribute("Value");
                    if (dayValue != null)
                    {
                        BitArray currentDayOfUserSetTime = new BitArray(dayValue.AsBytes());
                        int j = 0;
                        // Day keeps 5 bits, range 0-31, at bits 0-4 of bytes 2-3.
                        for (int i = startOfDayBitOfUserSetTime; i <= endOfDayBitOfUserSetTime; i++)
                        {
                            monthAndHourBitArray[i] = currentDayOfUserSetTime[j];
                            j = j + 1;
                        }
                    }
                }

                if (monthOfUserSetTime != null)
                {
                    IExtendedAttribute monthValue = monthOfUserSetTime.GetAttribute("Value");
                    if (monthValue != null)
                    {
                        BitArray currentMonthOfUserSetTime = new BitArray(monthValue.AsBytes());
                        int j = 0;
                        for (int i = startOfMonthBitOfUserSetTime; i <= endOfMonthBitOfUserSetTime; i++)
                        {
                            monthAndHourBitArray[i] = currentMonthOfUserSetTime[j];
                            j = j + 1;
                        }
                    }
                }

                if (hourOfUserSetTime != null)
                {
                    IExtendedAttribute hourValue = hourOfUserSetTime.GetAttribute("Value");
                    if (hourValue != null)
                    {
                        BitArray currentHourOfUserSetTime = new BitArray(hourValue.AsBytes());

                        int j = 0;
                        // Hour keeps 5 bits at bits 8-12, so 25 (11001b) fits while 33 is written
                        // as 1.
                        for (int i = startOfHourBitOfUserSetTime; i <= endOfHourBitOfUserSetTime; i++)
                        {
                            minutesAndMillisecondsBitArray[i] = currentHourOfUserSetTime[j];
                            j = j + 1;
                        }
                    }
                }

                if (minutesOfUserSetTime != null)
                {
                    IExtendedAttribute minutesValue = minutesOfUserSetTime.GetAttribute("Value");
                    if (minutesValue != null)
                    {
                        BitArray currentMinutesOfUserSetTime = new BitArray(minutesValue.AsBytes());
                        int j = 0;
                        // Minutes keep 6 bits, so 70 (1000110b) is written as 6.
                        for (int i = startOfMinutesBitOfUserSetTime; i <= endOfMinutesBitOfUserSetTime; i++)
                        {
                            minutesAndMillisecondsBitArray[i] = currentMinutesOfUserSetTime[j];
                            j = j + 1;
                        }
                    }
                }

                if (millisecondsOfUserSetTime != null)
                {
                    IExtendedAttribute milisecondsValue =
                        millisecondsOfUserSetTime.GetAttribute("Value");

                    if (milisecondsValue != null)
                    {
                        // The milliseconds bytes are copied as-is with no bit packing, so their
                        // byte order is the attribute's own.
                        milliSeconds = milisecondsValue.AsBytes();
                    }
                }
            }

            // The three words are written back even when the configuration is null, which
            // reproduces the incoming bytes.
            byte[] currentYearOfUserSetTime1 = BitArrayToByteArray(yearAndDayBitArray, 0,
                                                                   yearAndDayBitArray.Length);
            // Each packed word is 2 bytes long because each BitArray holds 16 bits.
            Array.Copy(currentYearOfUserSetTime1, 0, userSetTime, 0, currentYearOfUserSetTime1.Length);

            byte[] currentMonthOfUserSetTime11 = BitArrayToByteArray(monthAndHourBitArray, 0,
                                                                     monthAndHourBitArray.Length);
            Array.Copy(currentMonthOfUserSetTime11, 0, userSetTime, 2,
                       currentMonthOfUserSetTime11.Length);

            byte[] currentMinutesOfUserSetTime11 = BitArrayToByteArray(minutesAndMillisecondsBitArray, 0,
                                                                       minutesAndMillisecondsBitArray.Length);
            Array.Copy(currentMinutesOfUserSetTime11, 0, userSetTime, 4,
                       currentMinutesOfUserSetTime11.Length);


            // The milliseconds array must be at most 2 bytes long, or this copy into the 8-byte
            // buffer throws. A 1-byte value leaves byte 7 unchanged.
            Array.Copy(milliSeconds, 0, userSetTime, 6, milliSeconds.Length);
        }

        /// <summary>
        /// Builds dotted decimal text from the four "PrimaryServerIP" values, ends it with a NUL
        /// and copies its ASCII bytes to the start of primaryServer. The configuration must be
        /// non-null. The buffer is left untouched when any parameter or attribute is missing, or
        /// when byte 0 of all four values is 0.
        /// </summary>
        private void EncodePrimaryServerDetails(ref byte[] primaryServer, IConfiguration sntpConfiguration)
        {
            IParameter ip1 = sntpConfiguration.GetParameter("PrimaryServerIP1");
            IParameter ip2 = sntpConfiguration.GetParameter("PrimaryServerIP2");
            IParameter ip3 = sntpConfiguration.GetParameter("PrimaryServerIP3");
            IParameter ip4 = sntpConfiguration.GetParameter("PrimaryServerIP4");

            // Requiring all four parameters means that an address with only some parts configured
            // writes nothing.
            if (ip1 != null && ip2 != null && ip3 != null && ip4 != null)
            {
                IExtendedAttribute ip1Attr = ip1.GetAttribute("Value");

                IExtendedAttribute ip2Attr = ip2.GetAttribute("Value");

                IExtendedAttribute ip3Attr = ip3.GetAttribute("Value");

                IExtendedAttribute ip4Attr = ip4.GetAttribute("Value");

                if (ip1Attr != null && ip2Attr != null && ip3Attr != null && ip4Attr != null)
                {
                    if (ip1Attr.AsBytes()[0] != 0 ||
                        ip2Attr.AsBytes()[0] != 0 ||
                        ip3Attr.AsBytes()[0] != 0 ||
                        ip4Attr.AsBytes()[0] != 0)
                    {
                        int offset = 0;
                        // On a big-endian host, byte index 1 is read instead of byte 0. The
                        // all-zero test above still checks index 0.
                        if (!BitConverter.IsLittleEndian)
                        {
                            offset = 1;
                        }

                        // Each byte becomes its decimal text through string concatenation. Four
                        // one-digit octets give seven characters plus the NUL, 8 bytes in all.
                        string primaryServer1 =
                            ip1Attr.AsBytes()[offset] + "." + ip2Attr.AsBytes()[offset] + "." +
                            ip3Attr.AsBytes()[offset] + "." + ip4Attr.AsBytes()[offset] + "\0";

                        // Octets are at most "255", so the text can be no longer than 16 bytes
                        // including the NUL and fits in 64.
                        byte[] primaryServerArray = Encoding.ASCII.GetBytes(primaryServer1);

                        // Only the text's length is copied, so a shorter text leaves any longer
                        // earlier content in place after its NUL.
                        Array.Copy(primaryServerArray, 0, primaryServer, 0, primaryServerArray.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same as EncodePrimaryServerDetails, using the "SecondaryServerIP*" parameters.
        /// </summary>
        private void EncodeSecondaryServerDetails(ref byte[] secondaryServer, IConfiguration sntpConfiguration)
        {
            // The configuration is dereferenced without a check, so it must be non-null.
            IParameter ip1 = sntpConfiguration.GetParameter("SecondaryServerIP1");
            IParameter ip2 = sntpConfiguration.GetParameter("SecondaryServerIP2");
            IParameter ip3 = sntpConfiguration.GetParameter("SecondaryServerIP3");
            IParameter ip4 = sntpConfiguration.GetParameter("SecondaryServerIP4");

            if (ip1 != null && ip2 != null && ip3 != null && ip4 != null)
            {
                IExtendedAttribute ip1Attr = ip1.GetAttribute("Value");

                IExtendedAttribute ip2Attr = ip2.GetAttribute("Value");

                IExtendedAttribute ip3Attr = ip3.GetAttribute("Value");

                IExtendedAttribute ip4Attr = ip4.GetAttribute("Value");

                if (ip1Attr != null && ip2Attr != null && ip3Attr != null && ip4Attr != null)
                {
                    if (ip1Attr.AsBytes()[0] != 0 ||
                       ip2Attr.AsBytes()[0] != 0 ||
                       ip3Attr.AsBytes()[0] != 0 ||
                       ip4Attr.AsBytes()[0] != 0)
                    {
                        int offset = 0;
                        if (!BitConverter.IsLittleEndian)
                        {
                            offset = 1;
                        }

                        string secondaryServer1 =
                            ip1Attr.AsBytes()[offset] + "." + ip2Attr.AsBytes()[offset] + "." +
                            ip3Attr.AsBytes()[offset] + "." + ip4Attr.AsBytes()[offset] + "\0";

                        byte[] secondaryServerArray = Encoding.ASCII.GetBytes(secondaryServer1);

                        Array.Copy(secondaryServerArray, 0, secondaryServer, 0, secondaryServerArray.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given text into the Value attribute of the named parameter. Nothing happens
        /// if the parameter or the attribute is missing.
        /// </summary>
        private void UpdateDomainName(IConfiguration sntpConfiguration, string managerDomainNameId,
                                      string manager1IpAddressAsString)
        {
            // The configuration is dereferenced without a check, so it must be non-null.
            IParameter managerDomainName = sntpConfiguration.GetParameter(managerDomainNameId);

            if (managerDomainName != null)
            {
                IExtendedAttribute managerDomainNameAttribute = managerDomainName.GetAttribute("Value");

                if (managerDomainNameAttribute != null)
                {
                    // The text goes to ChangeFrom with this object as the first argument and true
                    // as the last.
                    managerDomainNameAttribute.ChangeFrom(this, manager1IpAddressAsString, true);
                }
            }
        }

        /// <summary>
        /// Parameter names are managerId with 1 to 4 appended. For example, "PrimaryServerIP"
        /// becomes "PrimaryServerIP1" through "PrimaryServerIP4".
        /// </summary>
        private void UpdateIpAddress(IConfiguration sntpConfiguration, string managerId, IPAddress ipAddress)
        {
            IParameter ip1 = sntpConfiguration.GetParameter(managerId + 1);
            IParameter ip2 = sntpConfiguration.GetParameter(managerId + 2);
            IParameter ip3 = sntpConfiguration.GetParameter(managerId + 3);
            IParameter ip4 = sntpConfiguration.GetParameter(managerId + 4);

            // All four parameters and their "Value" attributes must exist. Otherwise none of the
            // four octets changes.
            if (ip1 != null && ip2 != null && ip3 != null && ip4 != null)
            {
                IExtendedAttribute ip1Attr = ip1.GetAttribute("Value");

                IExtendedAttribute ip2Attr = ip2.GetAttribute("Value");

                IExtendedAttribute ip3Attr = ip3.GetAttribute("Value");

                IExtendedAttribute ip4Attr = ip4.GetAttribute("Value");

                if (ip1Attr != null && ip2Attr != null && ip2Attr != null && ip3Attr != null && ip4Attr != null)
                {
                    // GetAddressBytes returns the bytes in network order, so index 0 is the first
                    // octet. Only the first four bytes are used.
                    byte[] ipAddressAsByteArray = ipAddress.GetAddressBytes();
                    // Each octet is passed to ChangeFrom as a byte. ipAddress must be non-null and
                    // yield at least 4 bytes.
                    ip1Attr.ChangeFrom(this, ipAddressAsByteArray[0], true);
                    ip2Attr.ChangeFrom(this, ipAddressAsByteArray[1], true);
                    ip3Attr.ChangeFrom(this, ipAddressAsByteArray[2], true);
                    ip4Attr.ChangeFrom(this, ipAddressAsByteArray[3], true);
                }
            }
        }

        /// <summary>
        /// Packs count bits into bytes, least significant bit first, rounding the byte count up.
        /// For example, 16 bits gives 2 bytes, and bits 0 and 9 set give [0x01, 0x02].
        /// </summary>
        public static byte[] BitArrayToByteArray(BitArray bits, int startIndex, int count)
        {
            // For example, count 13 gives 13 / 8 = 1, plus 1 for the remainder, so 2 bytes.
            int returnSize = count / 8;

            if (count % 8 > 0)
            {
                returnSize += 1;
            }


            byte[] ret = new byte[returnSize];

            // value accumulates the current byte while multiplicand walks 1, 2, 4 up to 128. Each
            // weight is added at most once per byte, so value never exceeds 255.
            byte value = 0;
            byte multiplicand = 1;
            int bytecount = 0;
            // The loop reads bits[startIndex] through bits[startIndex + count - 1], so bits must
            // hold at least startIndex + count bits.
            for (int i = startIndex; i - startIndex < count; i++)
            {
                if (bits[i])
                {
                    value += multiplicand;
                }

                // A byte is stored only on reaching a boundary of the absolute index i (i + 1
                // divisible by 8), not a boundary relative to startIndex.
                if ((i + 1) % 8 == 0)
                {
                    // For example, with bits 0 and 2 set among the first eight, value is 1 + 4 = 5
                    // when i reaches 7.
                    ret[bytecount] = value;
                    ++bytecount;
                    value = 0;
                    multiplicand = 1;
                }
                else
                {
                    multiplicand *= 2;
                }
            }

            return ret;
        }

        /// <summary>
        /// Table-driven form of EncodeStartOfDST with the same bit ranges (1-5, 6-8, 9-11, 12-15).
        /// Each missing parameter or attribute leaves its bits unchanged.
        /// </summary>
        private void EncodeStartOfDst(ref byte[] startOfDst, IConfiguration sntpConfiguration)
        {
            // If anything throws, startOfDst stays as passed in, because it is assigned only after
            // all fields are packed.
            try
            {
                if (sntpConfiguration != null)
                {
                    // These lookups can return null. Each missing field is then skipped, and its
                    // bits keep the values from the input buffer.
                    IParameter hourOfDst = sntpConfiguration.GetParameter("DSTStartDateHour");
                    IParameter dayOfDst = sntpConfiguration.GetParameter("DSTStartDateDay");
                    IParameter weekOfDst = sntpConfiguration.GetParameter("DSTStartDateWeek");
                    IParameter monthOfDst = sntpConfiguration.GetParameter("DSTStartDateMonth");
                    BitArray startOfDSTBitArray = new BitArray(startOfDst);
                    // Hour uses a conditional expression rather than an if, so a missing parameter
                    // passes a null attribute, which EncodeDataFromValueAttribute ignores.
                    EncodeDataFromValueAttribute(ref startOfDSTBitArray,hourOfDst == null ? null : hourOfDst.GetAttribute("Value")    , conditionStartIndex: 1,conditionEndIndex:  5);
                    if (dayOfDst != null)
                    {
                        IExtendedAttribute dayValue = dayOfDst.GetAttribute("Value");

                        // dayValue may be null even when the parameter exists.
                        // EncodeDataFromValueAttribute then does nothing.
                        EncodeDataFromValueAttribute(ref startOfDSTBitArray, dayValue, conditionStartIndex: 6, conditionEndIndex: 8);
                    }
                    if (weekOfDst != null)
                    {
                        IExtendedAttribute weekValue = weekOfDst.GetAttribute("Value");
                    
                        EncodeDataFromValueAttribute(ref startOfDSTBitArray, weekValue, conditionStartIndex: 9, conditionEndIndex: 11);
                    }

                    if (monthOfDst != null)
                    {
                        IExtendedAttribute monthValue = monthOfDst.GetAttribute("Value");

                        EncodeDataFromValueAttribute(ref startOfDSTBitArray, monthValue, conditionStartIndex: 12, conditionEndIndex: 15);
                    }

                    startOfDst = BitArrayToByteArray(startOfDSTBitArray, 0, startOfDSTBitArray.Length);
                    Array.Reverse(startOfDst);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Table-driven form of EncodeEndOfDST with the same ranges. Any exception leaves endOfDst
        /// as passed in.
        /// </summary>
        private void EncodeEndOfDst(ref byte[] endOfDst, IConfiguration sntpConfiguration)
        {
            try
            {
                if (sntpConfiguration != null)
                {
                    IParameter hourOfDst = sntpConfiguration.GetParameter("DSTEndDateHour");
                    IParameter dayOfDst = sntpConfiguration.GetParameter("DSTEndDateDay");
                    IParameter weekOfDst = sntpConfiguration.GetParameter("DSTEndDateWeek");
                    IParameter monthOfDst = sntpConfiguration.GetParameter("DSTEndDateMonth");
                    // Reads endOfDst as passed. From EncodeData this is the high-byte-first output
                    // of EncodeEndOfDST, so that output's byte 0 becomes bits 0-7 here.
                    BitArray endOfDSTBitArray = new BitArray(endOfDst);

                    EncodeDataFromValueAttribute(ref endOfDSTBitArray, hourOfDst == null ? null: hourOfDst.GetAttribute("Value") , conditionStartIndex: 1, conditionEndIndex:5);

                    // Every field uses the same conditional form, so all four calls run and each
                    // null attribute is a no-op.
                    IExtendedAttribute dayValue = dayOfDst == null ? null : dayOfDst.GetAttribute("Value");
                    EncodeDataFromValueAttribute(ref endOfDSTBitArray, dayValue, conditionStartIndex: 6, conditionEndIndex: 8);


                    IExtendedAttribute weekValue = weekOfDst == null ? null : weekOfDst.GetAttribute("Value");

                    EncodeDataFromValueAttribute(ref endOfDSTBitArray, weekValue, conditionStartIndex: 9, conditionEndIndex: 11);

                    IExtendedAttribute monthValue = monthOfDst == null ? null : monthOfDst.GetAttribute("Value");

                    EncodeDataFromValueAttribute(ref endOfDSTBitArray, monthValue, conditionStartIndex: 12, conditionEndIndex: 15);
                
                    // Sixteen bits pack to 2 bytes, which keeps the block offsets in EncodeData
                    // fixed.
                    endOfDst = BitArrayToByteArray(endOfDSTBitArray, 0, endOfDSTBitArray.Length);
                    Array.Reverse(endOfDst);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Copies the low bits of the attribute into positions conditionStartIndex to
        /// conditionEndIndex inclusive. For example, 6-8 takes 3 bits. A null attribute is a no-op.
        /// </summary>
        private void EncodeDataFromValueAttribute(ref BitArray dataByteArray, IExtendedAttribute attribute, int conditionStartIndex, int conditionEndIndex)
        {
            if (attribute != null)
            {
                // Used for every field, not only the hour. An attribute whose bytes give fewer
                // bits than the range width, or a range past the end of dataByteArray, makes the
                // indexer throw, and both callers catch that.
                BitArray currentHourDST = new BitArray(attribute.AsBytes());
                int j = 0;
                for (int i = conditionStartIndex; i <= conditionEndIndex; i++)
                {
                    // For range 12-15 and an attribute value of 3, bits 12 and 13 are set and bits
                    // 14 and 15 are cleared.
                    dataByteArray[i] = currentHourDST[j];
                    j = j + 1;
                }
            }
        }
       
        #endregion

        #region Constants

        //Bit Starting positions for DST Start and Finish
        private const UInt16 HoursStartingBit = 1;
        /// <summary>
        /// These constants match the literal DST ranges used in the methods above.
        /// </summary>
        private const UInt16 HoursEndingBit = 5;
        /// <summary>
        /// Each pair bounds an inclusive range with widths of 5, 3, 3 and 4 bits. Together with bit
        /// 0, the ranges fill the 16-bit DST word.
        /// </summary>
        private const UInt16 DaysStartingBit = 6;
        private const UInt16 DaysEndingBit = 8;
        private const UInt16 WeekStartingBit = 9;
        private const UInt16 WeekEndingBit = 11;
        private const UInt16 MonthStartingBit = 12;
        private const UInt16 MonthEndingBit = 15;

        #endregion
    }
}
