/*
 * Encodes the port rate setting held in parameter RDS2 of GenericInformationAdvanced as
 * auto-negotiation, speed and duplex bits in the 16-bit word at bytes 12 and 13 of a 14-byte
 * section buffer, and decodes that word back into a rate string. EncodeData first loads the
 * section from the outgoing buffer at DataIndex, so every other byte passes through unchanged. It
 * then sets bits 9 to 13 and calls the base EncodeData. DecodeData calls the base DecodeData and
 * turns the same bits back into AUTO or a string such as 100F or 10H.
 */
using System;
using System.Collections;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedSwitchControl : EtherNetSection
    {
        #region Constructor
        public AdvancedSwitchControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) :
            base(deviceParametersModel, etherNetConfConstants)
        {

        }
        #endregion

        #region Abstract Method Implementation

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[14]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.SwitchControl_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.SwitchControl_Advanced_DataIndex; }
        }

        #endregion


        #region OverRidden Methods

        /// <summary>
        /// Encode data to be downloaded to the device
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            try
            {
                // Seeds Data from the outgoing buffer at this section's DataIndex so that only the
                // port control bits change. This needs datatoEncode to hold at least DataIndex +
                // 14 bytes.
                Array.Copy(datatoEncode, (int)DataIndex, Data, 0, Data.Length);
                byte[] portControl = new byte[2];
                Array.Copy(Data, 12, portControl, 0, portControl.Length);
                // BitArray index 0 is bit 0 of Data[12], so bits 9 to 13 are bits 1 to 5 of
                // Data[13].
                var srtArray = new BitArray(portControl);
                var rateSetting = GetConfiguration();
                string rateSetting2 = null;
                if (null != rateSetting)
                {
                    var portSetting = GetPortSettingParam();
                    var rateSettingParam = rateSetting.GetParameter(portSetting);
                    if (null != rateSettingParam)
                    {
                        var rateSettingAttribute = rateSettingParam.GetAttribute("Value");
                        if (null != rateSettingAttribute)
                        {
                            rateSetting2 = rateSettingAttribute.AsString();
                        }
                    }
                }

                // When the configuration, parameter or attribute is missing, the port word is
                // written back as loaded.
                if (null != rateSetting2)
                {
                    bool sDuplexSieExtr;
                    bool sDuplexNieExtr;
                    bool sSpeedSieExtr;
                    bool sSpeedNieExtr;
                    // AUTO sets the auto-negotiation bit and all four speed and duplex bits. Any
                    // other string clears bit 9 and is matched by substring: containing 100 picks
                    // bit 13 over bit 12, and containing F picks bit 11 over bit 10. So 100F sets
                    // bits 11 and 13 (0x28 in Data[13]) and 10H sets bits 10 and 12 (0x14),
                    // keeping Data[13]'s other bits.
                    if (rateSetting2 == "AUTO")
                    {
                        srtArray[AutoNegotiationBit] = true;
                        sSpeedSieExtr = true;
                        sSpeedNieExtr = true;
                        sDuplexSieExtr = true;
                        sDuplexNieExtr = true;
                    }
                    else
                    {
                        srtArray[AutoNegotiationBit] = false;
                        if (rateSetting2.Contains("100"))
                        {
                            sSpeedSieExtr = false;
                            sSpeedNieExtr = true;
                        }
                        else
                        {
                            sSpeedSieExtr = true;
                            sSpeedNieExtr = false;
                        }
                        if (rateSetting2.Contains("F"))
                        {
                            sDuplexSieExtr = false;
                            sDuplexNieExtr = true;
                        }
                        else
                        {
                            sDuplexSieExtr = true;
                            sDuplexNieExtr = false;
                        }
                    }
                    srtArray[SpeedSrtBit] = sSpeedSieExtr;
                    srtArray[SpeedEndBit] = sSpeedNieExtr;
                    srtArray[DuplexSrtBit] = sDuplexSieExtr;
                    srtArray[DuplesEndBit] = sDuplexNieExtr;
                }
                srtArray.CopyTo(portControl, 0);
                Array.Copy(portControl, 0, Data, 12, portControl.Length);
            }
            catch (Exception ex)
            {
            }
            // Runs after the copy even when an exception was swallowed above.
            base.EncodeData(ref datatoEncode);
        }
        /// <summary>
        /// Decode data uploaded by the device
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that bytes 12 and 13 of Data hold the uploaded port word.
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] portControl = new byte[2];
            try
            {
                Array.Copy(Data, 12, portControl, 0, portControl.Length);
                string rateSetting = GetRateSettings(portControl);
                var configuration = GetConfiguration();
                if (null != configuration)
                {
                    var rateSettingParameterId = GetPortSettingParam();
                    var ratesetting = configuration.GetParameter(rateSettingParameterId);
                    if (null != ratesetting)
                    {
                        var rateSettingAttribute = ratesetting.GetAttribute("Value");
                        if (null != rateSettingAttribute)
                        {
                            UpdateAttributeStringValue(rateSettingAttribute, rateSetting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private string GetRateSettings(byte[] portControl)
        {
            var rateSetting = string.Empty;
            BitArray srtArray = new(portControl);
            // The auto-negotiation bit takes precedence over the speed and duplex bits, whatever
            // they hold.
            if (srtArray[AutoNegotiationBit])
            {
                rateSetting = "AUTO";
            }
            else
            {

                // Each pair contributes only when exactly one of its bits is set; with both or
                // neither set that part is omitted, so bits 10 to 13 all clear give an empty
                // string. Speed is inserted in front of duplex, so bits 11 and 13 give 100F, one
                // of the strings EncodeData accepts.
                if (srtArray[DuplesEndBit] && !srtArray[DuplexSrtBit]){
                    rateSetting = "F";
                }
                else if (!srtArray[DuplesEndBit] && srtArray[DuplexSrtBit])
                {
                    rateSetting = "H";
                }
                if (srtArray[SpeedEndBit] && !srtArray[SpeedSrtBit])
                {
                    rateSetting = rateSetting.Insert(0, "100");
                }
                else if (!srtArray[SpeedEndBit] && srtArray[SpeedSrtBit])
                {
                    rateSetting = rateSetting.Insert(0, "10");
                }
            }
            return rateSetting;
        }
        #endregion
        #region Private Methods

        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }

        /// <summary>
        /// Fixed parameter id used in both directions, so encode and decode address the same
        /// parameter.
        /// </summary>
        private string GetPortSettingParam()
        {
            return "RDS2";
        }
        #endregion

        /// <summary>
        /// Bit indices into the 16-bit BitArray built from Data bytes 12 and 13. Each speed and
        /// duplex option uses a pair, with exactly one bit set for a fixed choice.
        /// </summary>
        protected ushort AutoNegotiationBit = 9;
        protected ushort DuplexSrtBit = 10;
        protected ushort DuplesEndBit = 11;
        protected ushort SpeedSrtBit = 12;
        protected ushort SpeedEndBit = 13;
        protected ushort RateSettingBytePosition = 11;

    }
}
