/*
 * Maps the RDS1 rate setting in the GenericInformation configuration to and from bits 9-13 of the
 * port control word in bytes 10-11 of a 12-byte section. EncodeData first copies the section's
 * current bytes from the outgoing frame, so all other bits are kept. It then rewrites only the
 * auto-negotiation, duplex and speed bits and calls the base encoder. DecodeData lets the base
 * decoder fill Data, rebuilds a rate string such as AUTO or 100F from the same bits and stores it
 * in RDS1.
 */
using System;
using System.Collections;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.BasicEtherNet
{
    public class SwitchControl : EtherNetSection
    {
        /// <summary>
        /// These are bit indexes into a BitArray built over bytes 10-11, so bit 9 is bit 1 of byte
        /// 11 and bit 13 is bit 5 of byte 11. Speed and duplex each use a pair of bits, and
        /// decoding only recognizes a value when exactly one bit of the pair is set.
        /// </summary>
        protected ushort AutoNegotiationBit = 9;
        protected ushort DuplexSrtBit = 10;
        protected ushort DuplesEndBit = 11;
        protected ushort SpeedSrtBit = 12;
        protected ushort SpeedEndBit = 13;
        protected ushort RateSettingBytePosition = 11;

        public SwitchControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants) { }

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[12]); }
        }

        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.SwitchControl_Basic_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.SwitchControl_Basic_DataIndex; }
        }

        public override void EncodeData(ref byte[] dataToEncode)
        {
            try
            {
                // Seeds Data from dataToEncode at DataIndex, which needs at least DataIndex + 12
                // bytes there. A shorter array throws, the exception is swallowed and nothing is
                // encoded.
                Array.Copy(dataToEncode, this.DataIndex, Data, 0, Data.Length);

                byte[] portControl = new byte[2];
                Array.Copy(Data, 10, portControl, 0, portControl.Length);
                BitArray portControlBitArray = new BitArray(portControl);

                IConfiguration portSettingConfiguration = this.GetConfiguration();
                string rateSettings = null;
                if (portSettingConfiguration != null)
                {
                    string parameterName = this.GetPortSettingParam();
                    IParameter parameter = portSettingConfiguration != null ? portSettingConfiguration.GetParameter(parameterName) : null;
                    // A missing parameter or Value attribute yields null. The control bits are
                    // then left as copied and still written back.
                    rateSettings = ((IExtendedAttribute) parameter?.GetAttribute("Value"))?.AsString();
                    if (rateSettings != null)
                    {
                        bool halfPortEnd;
                        bool halfPortSrt;
                        bool is10ConfigurationEnd;
                        bool is10ConfigurationSrt;
                        // AUTO sets the auto-negotiation bit and all four speed and duplex bits.
                        // Decoding ignores those four once bit 9 is set.
                        if ("AUTO".Equals(rateSettings))
                        {
                            //Auto Negotiation ON
                                portControlBitArray[this.AutoNegotiationBit] = true;
                                is10ConfigurationEnd = true;
                                is10ConfigurationSrt = true;
                                halfPortEnd = true;
                                halfPortSrt = true;

                        }
                        else
                        {
                                portControlBitArray[this.AutoNegotiationBit] = false;
                                // Other strings are matched by substring. Containing 100 gives bit
                                // 12 clear and bit 13 set; otherwise bit 12 is set and bit 13
                                // clear. Containing F gives bit 10 clear and bit 11 set; otherwise
                                // bit 10 is set and bit 11 clear.
                                if (rateSettings.Contains("100"))
                                {
                                    is10ConfigurationEnd = false;
                                    is10ConfigurationSrt = true;
                                }
                                else
                                {
                                    is10ConfigurationEnd = true;
                                    is10ConfigurationSrt = false;
                                }
                                if (rateSettings.Contains("F"))
                                {
                                    halfPortEnd = false;
                                    halfPortSrt = true;
                                }
                                else
                                {
                                    halfPortEnd = true;
                                    halfPortSrt = false;
                                }
                        }
                        // Example: 100F clears bits 9, 10 and 12 and sets 11 and 13. That is 0x28
                        // in byte 11, combined with its untouched bits 8, 14 and 15.
                        portControlBitArray[this.SpeedSrtBit] = is10ConfigurationEnd;
                        portControlBitArray[this.SpeedEndBit] = is10ConfigurationSrt;
                        portControlBitArray[this.DuplexSrtBit] = halfPortEnd;
                        portControlBitArray[this.DuplesEndBit] = halfPortSrt;
                    }

                    portControlBitArray.CopyTo(portControl, 0);
                    Array.Copy(portControl, 0, Data, 10, portControl.Length);
                    // Reached only when the GenericInformation configuration exists. Without it,
                    // or after any exception, the base encoder is not called for this section.
                    base.EncodeData(ref dataToEncode);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);
            byte[] portControl = new byte[2];
            // Reads the same bytes 10-11 that EncodeData rewrites.
            Array.Copy(this.Data, 10, portControl, 0, portControl.Length);
            string portRateSettings = GetRateSettings(portControl);

            IConfiguration portSettingConfiguration = this.GetConfiguration();
            if (portSettingConfiguration != null)
            {
                string parameterName = this.GetPortSettingParam();
                IParameter parameter = portSettingConfiguration.GetParameter(parameterName);
                if (parameter != null)
                {
                    IExtendedAttribute attribute = (IExtendedAttribute)parameter.GetAttribute("Value");
                    if (attribute != null)
                    {
                        // There is no OnlineCompare branch here, so the decoded string always
                        // replaces the stored value.
                        this.UpdateAttributeStringValue(attribute, portRateSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the rate string. The duplex pair gives F or H, then the speed prefix 100 or 10
        /// is inserted in front, so bits 11 and 13 set with 10 and 12 clear give 100F. A pair with
        /// both bits equal adds nothing, so the result can be just 100, just F, or empty.
        /// </summary>
        private string GetRateSettings(byte[] portControl)
        {
            string rateValue = string.Empty;
            BitArray portControlBitArray = new BitArray(portControl);
            if (portControlBitArray[this.AutoNegotiationBit])
            {
                rateValue = "AUTO";
            }
            else
            {
                if (portControlBitArray[this.DuplesEndBit] && !portControlBitArray[this.DuplexSrtBit]) rateValue = "F";
                else if (!portControlBitArray[this.DuplesEndBit] && portControlBitArray[this.DuplexSrtBit]) rateValue = "H";

                if (portControlBitArray[this.SpeedEndBit] && !portControlBitArray[this.SpeedSrtBit]) rateValue = rateValue.Insert(0, "100");
                else if (!portControlBitArray[this.SpeedEndBit] && portControlBitArray[this.SpeedSrtBit]) rateValue = rateValue.Insert(0, "10");
            }
            return rateValue;
        }

        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformation");
        }

        /// <summary>
        /// The rate setting is always read from and written to RDS1.
        /// </summary>
        private string GetPortSettingParam()
        {
            return "RDS1";
        }
    }
}
