/*
 * Maps bits 0 to 2 of the StormProtection parameter in GenericInformationAdvanced onto bits 0 to 2
 * of a 2-byte section buffer. EncodeData starts from the bits already in Data, so the other 13
 * bits pass through unchanged, and then calls the base EncodeData. DecodeData calls the base
 * DecodeData first and copies the same three bits back into the parameter, keeping the parameter's
 * other bits.
 */
using System;
using System.Collections;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedStormProtection : EtherNetSection
    {
        #region Constructor
        public AdvancedStormProtection(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants) :
            base(deviceParametersModel, etherNetConfConstants)
        {

        }
        #endregion

        #region Abstract Method Implementation

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[2]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.StormProtection_Advanced_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.StormProtection_Advanced_DataIndex; }
        }

        #endregion


        #region OverRidden Methods

        /// <summary>
        /// Encode data to be downloaded to the device
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            ushort stormProtectionSrt = 0;
            // Start and end bit indices, both inclusive.
            ushort stormProtectionEnd = 2;
            byte[] stormProtectionBytes = new byte[2];
            int index = 0;
            // Built from the current Data bytes before the configuration is read, so bits 3 to 15
            // keep whatever Data held. BitArray index 0 is bit 0 of Data[0].
            BitArray stormProtectionAvBitArray = new BitArray(new[] { Data[index], Data[index + 1] });
            try
            {
                IConfiguration EtherNetConfig = GetConfiguration();
                if (null != EtherNetConfig)
                {
                    var stormProtectionParameter = EtherNetConfig.GetParameter("StormProtection");
                    if (null != stormProtectionParameter)
                    {
                        var stormProtectionAttribute = stormProtectionParameter.GetAttribute("Value");
                        if (null != stormProtectionAttribute)
                        {
                            BitArray StormProtectionBitArray = new(stormProtectionAttribute.AsBytes());
                            int j = stormProtectionSrt, i = 0;
                            // The bound is inclusive, so three bits move: a value of 5 (binary
                            // 101) sets bits 0 and 2 and clears bit 1 of Data[0].
                            while (j <= stormProtectionEnd)
                            {
                                stormProtectionAvBitArray[j] = StormProtectionBitArray[i];
                                j++;
                                i++;
                            }
                        }
                    }
                }
                // Runs even when the configuration, parameter or attribute is missing, rewriting
                // Data with its own bits unchanged.
                stormProtectionAvBitArray.CopyTo(stormProtectionBytes, 0);
                Array.Copy(stormProtectionBytes, 0, Data, index, stormProtectionBytes.Length);
            }
            catch (Exception ex) { }
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Decode data uploaded by the device
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that the bits read below come from the uploaded data.
            base.DecodeData(ref uploadedData, currentUsecase);
            ushort stormProtectionSrt = 0;
            ushort stormProtectionEnd = 2;
            byte[] stormProtectionBytes = new byte[2];
            int index = 0;
            BitArray stormProtectionAvBitArray = new BitArray(new[] { Data[index], Data[index + 1] });
            try
            {
                IConfiguration EtherNetConfig = GetConfiguration();
                if (null != EtherNetConfig)
                {
                    var stormProtectionParameter = EtherNetConfig.GetParameter("StormProtection");
                    if (null != stormProtectionParameter)
                    {
                        var stormProtectionAttribute = stormProtectionParameter.GetAttribute("Value");
                        if (null != stormProtectionAttribute)
                        {
                            byte[] temp = stormProtectionAttribute.AsBytes();
                            // Bits 0 to 2 index the first byte returned by AsBytes, the low byte
                            // that the encode reads them from.
                            BitArray stormProtectionCurrentConfigBitArray = new(temp);
                            int stormProtectionIndex = stormProtectionSrt;
                            // Copies Data bits 0 to 2 into the parameter's bits 0 to 2 and leaves
                            // its higher bits alone. With Data[0] = 0b110 and a current value of
                            // 16, the result is 22.
                            for (int i = 0; stormProtectionIndex <= stormProtectionEnd; stormProtectionIndex++, i++)
                            {
                                stormProtectionCurrentConfigBitArray[i] = stormProtectionAvBitArray[stormProtectionIndex];
                            }
                            stormProtectionCurrentConfigBitArray.CopyTo(temp, 0);
                            var stormProtectionCurrentConfigValue = BitConverter.ToUInt16(temp, 0);
                            // The unsigned word is stored as a short, so a value with bit 15 set
                            // becomes negative.
                            UpdateAttributeValue(stormProtectionAttribute, (short)stormProtectionCurrentConfigValue);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// A null configuration makes EncodeData rewrite Data unchanged and DecodeData write
        /// nothing.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }
        #endregion

    }
}
