/*
 * Maps a port speed/duplex setting string held in a configuration parameter onto bits of a
 * two-byte control word at offset 10 of the section buffer, and back again. EncodeData reads the
 * port parameter's "Value" attribute, sets the auto-negotiation, duplex and speed bits, and writes
 * the word back before calling the base encoder. DecodeData calls the base decoder first, rebuilds
 * the string with GetRateSettings and stores it in the same attribute. The configuration name and
 * parameter names come from virtual methods, so a subclass can redirect them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.EtherNet
{
    public class SwitchControl : EtherNetSection
    {
        // protected bits
        protected ushort AutoNegotiationBit = 9;
        protected ushort DuplexSrtBit = 10;
        protected ushort DuplesEndBit = 11;
        protected ushort SpeedSrtBit = 12;
        protected ushort SpeedEndBit = 13;
        // protected bytes
        protected ushort RateSettingBytePosition = 11;

        public SwitchControl(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants,
            AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            //build data. Data has always 2bytes
            byte[] switchControl = new byte[2];
            // Starts from the current bytes, so bits outside 9–13 keep their values.
            Array.Copy(Data, 10, switchControl, 0, switchControl.Length);
            BitArray switchControlBits = new BitArray(switchControl);
            // Data to Encode

            IConfiguration myconfig = GetConfiguration();

            string portSetting = null;
            if (myconfig != null)
            {
                string param = GetPort1SettingParam();
                IParameter paramRDS1Port1Setting = myconfig.GetParameter(param);
                if (paramRDS1Port1Setting != null)
                {
                    IExtendedAttribute attV = paramRDS1Port1Setting.GetAttribute("Value");
                    if (attV != null)
                    {
                        portSetting = attV.AsString();
                    }
                }
            }
            // With no configuration, parameter or attribute, the bits are left untouched. The word
            // is still copied back and the base encoder still runs.
            if (portSetting != null)
            {
                bool end;
                bool st;
                bool end1;
                bool st1;
                // Only the exact string "AUTO" sets auto-negotiation, and it also sets all four
                // speed and duplex bits.
                if (portSetting == "AUTO")
                {
                    switchControlBits[AutoNegotiationBit] = true;
                    end1 = true;
                    st1 = true;
                    end = true;
                    st = true;
                }
                else
                {
                    switchControlBits[AutoNegotiationBit] = false;

                    // Any other string is classified by substring: containing "100" means 100
                    // speed, otherwise 10, and containing "F" means full duplex, otherwise half.
                    // For example, "100F" clears SpeedSrtBit and DuplexSrtBit and sets SpeedEndBit
                    // and DuplesEndBit; "10H" does the opposite.
                    if (portSetting.Contains("100"))
                    {
                        end1 = false;
                        st1 = true;
                    }
                    else
                    {
                        end1 = true;
                        st1 = false;
                    }
                    if (portSetting.Contains("F"))
                    {
                        end = false;
                        st = true;
                    }
                    else
                    {
                        end = true;
                        st = false;
                    }
                }
                // end1 and end go to the Srt bits and st1 and st go to the End bits. This is the
                // pairing GetRateSettings decodes.
                switchControlBits[SpeedSrtBit] = end1;
                switchControlBits[SpeedEndBit] = st1;
                switchControlBits[DuplexSrtBit] = end;
                switchControlBits[DuplesEndBit] = st;
            }

            //copy back to Data
            switchControlBits.CopyTo(switchControl, 0);
            Array.Copy(switchControl, 0, Data, 10, switchControl.Length);

            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The word is read only after this base call has run.
            base.DecodeData(ref uploadedData, currentUsecase);
            //get binary config
            byte[] switchControl = new byte[2];
            Array.Copy(Data, 10, switchControl, 0, switchControl.Length);
            string rateSet = GetRateSettings(switchControl);

            IConfiguration myconfig = GetConfiguration();
            // Data to Decode
            if (myconfig != null)
            {
                string param = GetPort1SettingParam();
                IParameter paramRDS1Port1Setting = myconfig.GetParameter(param);
                if (paramRDS1Port1Setting != null)
                {
                    IExtendedAttribute attV = paramRDS1Port1Setting.GetAttribute("Value");
                    if (attV != null)
                    {
                        // The rebuilt string may be empty and is stored as it is.
                        UpdateAttributeStringValue(attV, rateSet);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "AUTO" whenever bit 9 is set, ignoring the other bits. Otherwise the duplex
        /// letter is chosen first and the speed is inserted in front of it: End set with Srt clear
        /// on both pairs gives "100F", and Srt set with End clear gives "10H". A pair whose two
        /// bits are equal adds nothing, so a word with bits 9–13 all clear yields an empty string.
        /// </summary>
        protected string GetRateSettings(byte[] portControl)
        {
            string rateMode = string.Empty;
            BitArray portControlbits = new BitArray(portControl);
            if (portControlbits[AutoNegotiationBit])
            {
                rateMode = "AUTO";
            }
            else
            {
                if (portControlbits[DuplesEndBit] && !portControlbits[DuplexSrtBit])
                    rateMode = "F";
                else if (!portControlbits[DuplesEndBit] && portControlbits[DuplexSrtBit])
                    rateMode = "H";
                if (portControlbits[SpeedEndBit] && !portControlbits[SpeedSrtBit])
                    rateMode = rateMode.Insert(0, "100");
                else if (!portControlbits[SpeedEndBit] && portControlbits[SpeedSrtBit])
                    rateMode = rateMode.Insert(0, "10");
            }
            return rateMode;
        }

        /// <summary>
        /// Defaults to "GenericInformationAdvanced"; override it to read the port settings from
        /// another configuration.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }

        /// <summary>
        /// Port parameter name used by both EncodeData and DecodeData; virtual so a subclass can
        /// point at another parameter.
        /// </summary>
        protected virtual string GetPort1SettingParam()
        {
            return "RDS1";
        }

        protected virtual string GetPort2SettingParam()
        {
            return "RDS2";
        }
    }
}
