/*
 * Carries the "StormProtection" value of the "GenericInformation" configuration in bits 0 to 2 of
 * the first two bytes of the section's Data. EncodeData starts from the bytes already in Data and
 * replaces only those three bits with the low three bits of the value. It then calls the base
 * EncodeData. DecodeData calls the base DecodeData first, copies the three received bits into the
 * low bits of the attribute's current value, and stores the result as a short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.OsiHelper;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Enumerations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.EtherNet
{
    //Added for Ethernet Storm protection feature - START
    public class StormProtection : EtherNetSection
    {
        public StormProtection(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }

        /// <summary>
        /// A null configuration makes EncodeData write bytes 0-1 back unchanged and DecodeData skip
        /// the update.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformation");
        }

        public override void EncodeData(ref Byte[] datatoEncode)
        {
            // Bits 0 to 2 inclusive make three bits, so values 0 to 7 fit; higher bits of the
            // value are not encoded.
            ushort numStormControlStartBit = 0;
            ushort numStormControlEndBit = 2;
            byte[] stormControl = new byte[2];
            int startOffset = 0;
            // Starting from the stored bytes keeps bits 3-15 as they are.
            BitArray encodedBitArray = new BitArray(new byte[] { Data[startOffset], Data[startOffset + 1] });
            IConfiguration configuration = GetConfiguration();
            if (configuration != null)
            {
                IParameter parameterStormProtection = configuration.GetParameter("StormProtection");

                if (parameterStormProtection != null)
                {
                    IExtendedAttribute attributeStormProtectionValue = parameterStormProtection.GetAttribute("Value");
                    if (attributeStormProtectionValue != null)
                    {
                        // The value bytes are reversed as in DecodeData, so bit tempindex 0 is the
                        // lowest bit of the low-order byte of the value.
                        Byte[] tempData = attributeStormProtectionValue.AsBytes();
                        Array.Reverse(tempData);
                        BitArray tempBitArray = new BitArray(tempData);
                        for (int index = numStormControlStartBit, tempindex = 0; index <= numStormControlEndBit; index++, tempindex++)
                        {
                            // Example: a value of 5 (binary 101) sets bits 0 and 2 and clears bit
                            // 1.
                            encodedBitArray[index] = tempBitArray[tempindex];
                        }
                    }
                }
            }
            encodedBitArray.CopyTo(stormControl, 0);
            Array.Copy(stormControl, 0, Data, startOffset, stormControl.Length);
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref Byte[] uploadedData, string currentUsecase)
        {
            ushort numStormControlStartBit = 0;
            ushort numStormControlEndBit = 2;
            byte[] tempStormControl = new byte[2];

            base.DecodeData(ref uploadedData, currentUsecase);

            int startOffset = 0;
            // The same two bytes EncodeData writes; only bits 0 to 2 are read.
            BitArray receivedBits = new BitArray(new byte[] { Data[startOffset], Data[startOffset + 1] });
            IConfiguration configuration = GetConfiguration();

            if (configuration != null)
            {
                IParameter parameterStormProtection = configuration.GetParameter("StormProtection");

                if (parameterStormProtection != null)
                {
                    IExtendedAttribute attributeStormProtectionValue = parameterStormProtection.GetAttribute("Value");
                    if (attributeStormProtectionValue != null)
                    {
                        Byte[] tempData = attributeStormProtectionValue.AsBytes();
                        Array.Reverse(tempData);
                        BitArray tempBitArray = new BitArray(tempData);
                        // Bits above 2 of tempBitArray keep the attribute's current value; only
                        // the three low bits come from the upload.
                        for (int index = numStormControlStartBit, tempindex = 0; index <= numStormControlEndBit; index++, tempindex++)
                        {
                            tempBitArray[tempindex] = receivedBits[index];
                        }
                        tempBitArray.CopyTo(tempData, 0);
                        // The first two bytes of tempData are read in host order and cast to
                        // short.
                        UpdateAttributeValue(attributeStormProtectionValue, (short)BitConverter.ToUInt16(tempData, 0));
                    }
                }
            }
        }
    }
    //Added for Ethernet Storm protection feature - END
}
