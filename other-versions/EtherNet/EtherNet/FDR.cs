/*
 * Maps the "FDR" configuration onto a 16-bit control word at the start of the section's Data and a
 * two-byte automatic synchro cycle value at offset 130, leaving the 128 bytes between untouched.
 * EncodeData reads the current bytes first and overwrites only the bits and value the configured
 * parameters supply. It writes the result into this.data before the base EncodeData runs.
 * DecodeData calls the base DecodeData, then reads the same offsets and pushes each bit or value
 * into the matching parameter's Value attribute. Synchronization mode spans two bits and is
 * handled by a pair of virtual helpers that a subclass can override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Enumerations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.OsiHelper;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;

namespace EtherNet.EtherNet
{
    public class FDR : EtherNetSection
    {
        public FDR(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType)
            : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
        }
        /// <summary>
        /// A subclass can override this. A null result makes DecodeData update no parameters.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("FDR");
        }
        /// <summary>
        /// The returned array is discarded here; EncodeData() has already written into this.data
        /// before the base EncodeData is called.
        /// </summary>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            EncodeData();
            base.EncodeData(ref datatoEncode);
        }
        /// <summary>
        /// Works as read-modify-write, starting from the bytes already in Data. Bits the
        /// configuration never touches (0, 1, 7 and 9-14) keep their stored values, as does any bit
        /// whose parameter is missing.
        /// </summary>
        public byte[] EncodeData()
        {
            int remainingStorageLength = 0;

            byte[] data = new byte[2];
            byte[] tempData= new byte[2];
            remainingStorageLength = 0;
            // Bytes 0-1 hold the control word.
            Array.Copy(Data, remainingStorageLength, data, 0, data.Length);
            remainingStorageLength += 2;

            // Two 64-byte blocks are skipped, putting the cycle value at offset 130.
            remainingStorageLength += 64;
            remainingStorageLength += 64;
            BitArray bitArray = new BitArray(data);

          // tempData starts as the stored cycle bytes reversed. If no valid cycle value is parsed
          // below, these bytes are what get written back.
          Array.Copy(Data, remainingStorageLength, tempData, 0, tempData.Length);
          Array.Reverse(tempData);
          // This initial read is replaced by the TryParse below, which sets it to 0 on failure.
          // tempData, not this variable, is what gets written.
          ushort TempData1Value = BitConverter.ToUInt16(Data, remainingStorageLength);
            //MSB To LSB
            ushort TransferConfigurationBit = 4;
            ushort DTSBit = 5;
            // Encode uses bit 4 for the transfer configuration and bit 5 for the direction, the
            // bits DecodeData reads them from, and bit 6 for the fixed STD bit.
            ushort STDBit = 6;
            // BitArray index 8 is the lowest bit of byte 1 and index 15 its highest bit.
            ushort EnableDisableFaultBreakDownBit = 8;
            ushort ForwardReverseBit = 15;
            IConfiguration fdrConfiguration = GetConfiguration();        
            if (fdrConfiguration != null)
            {
                //MSB To LSB
                IParameter enableDisableFDRParameter = fdrConfiguration.GetParameter("EnableFDR");
                IParameter synchroModeParameter = fdrConfiguration.GetParameter("SynchroMode");
                IParameter synchroDirectionParameter = fdrConfiguration.GetParameter("SynchroDirection");
                IParameter transferConfigurationParameter = fdrConfiguration.GetParameter("TransferConfiguration");
                IParameter faultBreakDownParameter = fdrConfiguration.GetParameter("FaultBreakDown");
                IParameter automaticSynchroCycleParameter = fdrConfiguration.GetParameter("AutomaticSynchroCycle");

                // Set whenever the configuration exists, whatever the parameter values.
                bitArray[STDBit] = true;// Internally fixed to True
                if (enableDisableFDRParameter != null)
                {
                    IExtendedAttribute enableDisableFDRParameterAttribute1 = enableDisableFDRParameter.GetAttribute("Value");
                    if (enableDisableFDRParameterAttribute1 != null)
                    {
                        // Any string other than "DISABLE" or "ENABLE" leaves bit 15 as it was read
                        // from Data.
                        if (enableDisableFDRParameterAttribute1.AsString() == "DISABLE")
                        {
                            bitArray[ForwardReverseBit] = false;//  false = Disable
                        }
                        else if (enableDisableFDRParameterAttribute1.AsString() == "ENABLE")
                        {
                            bitArray[ForwardReverseBit] = true;// true = Enabled
                        }
                    }
                }
                // Bits 2 and 3 are written by the virtual helper, which a subclass can override to
                // change that encoding.
                EncodeSynchrnizationMode(synchroModeParameter, ref bitArray);

                //Syncho Direction
                if (synchroDirectionParameter != null)
                {
                    IExtendedAttribute synchroDirectionParameterAttribute = synchroDirectionParameter.GetAttribute("Value");
                    if (synchroDirectionParameterAttribute != null)
                    {
                        // Other strings leave bit 5 unchanged.
                        if (synchroDirectionParameterAttribute.AsString() == "STD")
                        {
                            bitArray[DTSBit] = false;//  false = STD
                        }
                        else if (synchroDirectionParameterAttribute.AsString() == "DTS")
                        {
                            bitArray[DTSBit] = true;// true = DTS
                        }
                    }
                }

                //TransferConfiguration
                if (transferConfigurationParameter != null)
                {
                    IExtendedAttribute transferConfigurationParameterAttribute = transferConfigurationParameter.GetAttribute("Value");
                    if (transferConfigurationParameterAttribute != null)
                    {
                        // Only a value converting to 1 sets bit 4; 0 or any other number clears
                        // it.
                        bitArray[TransferConfigurationBit] = Convert.ToInt16(transferConfigurationParameterAttribute.AsObject()) == 1;
                    }
                }

                //Fault Breakdown
                if (faultBreakDownParameter != null)
                {
                    IExtendedAttribute faultBreakDownParameterAttribute = faultBreakDownParameter.GetAttribute("Value");
                    if (faultBreakDownParameterAttribute != null)
                    {
                        bitArray[EnableDisableFaultBreakDownBit] = faultBreakDownParameterAttribute.AsBoolean();
                    }
                }

                //Automatic Synchro Cylcke
                if (automaticSynchroCycleParameter != null)
                {
                    IExtendedAttribute automaticSynchroCycleParameterAttribute = automaticSynchroCycleParameter.GetAttribute("Value");
                    if (automaticSynchroCycleParameterAttribute != null)
                    {
                        // For example, "300" gives bytes 0x2C 0x01 on a little-endian host. They
                        // are reversed to 0x01 0x2C and then passed through SwapAlternateBytes
                        // after this branch.
                        if (UInt16.TryParse(automaticSynchroCycleParameterAttribute.AsString(), out TempData1Value))
                        {
                            // Reached only for text in the UInt16 range 0 to 65535. Otherwise
                            // tempData keeps the stored bytes read earlier.
                            tempData = BitConverter.GetBytes(TempData1Value);
                            if (BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(tempData);
                            }
                        }
                    }
                }

                // Without an "FDR" configuration, none of this branch runs. The control word is
                // then written back as read.
                bitArray.CopyTo(data, 0);
            }
            // The swap undoes the reversal at the start, so stored bytes are written back as they were.
            SwapAlternateBytes(tempData);
            // Offsets are recomputed so the cycle bytes land at 130 again, matching DecodeData.
            remainingStorageLength = 0;
            Array.Copy(data, 0, this.data, remainingStorageLength, data.Length);
            remainingStorageLength += data.Length;
            remainingStorageLength += 64;
            remainingStorageLength += 64;
            Array.Copy(tempData, 0, this.data, remainingStorageLength, tempData.Length);
            return this.data;
        }

        /// <summary>
        /// true sets bit 2 and clears bit 3; false clears bit 2 and sets bit 3. Once the attribute
        /// exists, exactly one of the two bits is set.
        /// </summary>
        protected virtual void EncodeSynchrnizationMode(IParameter synchroModeParameter, ref BitArray confControlBitArray)
        {
            ushort synchroModeBitIndex1 = 2;
            ushort synchroModeBitIndex2 = 3;
            if (synchroModeParameter != null)
            {
                IExtendedAttribute synchroModeParameterAttribute = synchroModeParameter.GetAttribute("Value");
                if (synchroModeParameterAttribute != null)
                {
                    bool synchroModeBitValue1 = false;
                    bool synchroModeBitValue2 = false;
                    if (synchroModeParameterAttribute.AsBoolean())
                    {
                        synchroModeBitValue1 = true;
                        synchroModeBitValue2 = false;
                    }
                    else
                    {
                        synchroModeBitValue1 = false;
                        synchroModeBitValue2 = true;
                    }
                    confControlBitArray[synchroModeBitIndex1] = synchroModeBitValue1;
                    confControlBitArray[synchroModeBitIndex2] = synchroModeBitValue2;
                }
            }
        }

        /// <summary>
        /// Reads the control word and the cycle value at offset 130 after the base DecodeData has
        /// run. Each parameter is updated only if it and its Value attribute exist.
        /// </summary>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            byte[] data1 = new byte[2];
            byte[] data2 = new byte[2];
            int startOffset;
            ushort bitArrayData;

            startOffset = 0;
            Array.Copy(Data, startOffset, data1, 0, data1.Length);
            startOffset += 2;

            startOffset += 64;
            startOffset += 64;
            BitArray bitArray = new BitArray(data1);
            Array.Copy(Data, startOffset, data2, 0, data2.Length);
            // Read straight from Data in host byte order, with no reversal or swap. On a
            // little-endian host, bytes 0x2C 0x01 give 300.
            bitArrayData = BitConverter.ToUInt16(Data, startOffset);

            //MSB To LSB
            ushort DTSBit = 4;
            ushort STDBit = 5;
            ushort EnableDisableFaultBreakDownBit = 8;
            ushort ForwardReverseBit = 15;
            
            IConfiguration fdrConfiguration = GetConfiguration();
            //MSB To LSB
            if (fdrConfiguration != null)
            {
                IParameter enableDisableFDRParameter = fdrConfiguration.GetParameter("EnableFDR");
                IParameter synchroModeParameter = fdrConfiguration.GetParameter("SynchroMode");
                IParameter synchroDirectionParameter = fdrConfiguration.GetParameter("SynchroDirection");
                IParameter transferConfigurationParameter = fdrConfiguration.GetParameter("TransferConfiguration");
                IParameter faultBreakDownParameter = fdrConfiguration.GetParameter("FaultBreakDown");
                IParameter automaticSynchroCycleParameter = fdrConfiguration.GetParameter("AutomaticSynchroCycle");

                if (enableDisableFDRParameter != null)
                {
                    IExtendedAttribute enableDisableFDRParameterAttribute = enableDisableFDRParameter.GetAttribute("Value");
                    if (enableDisableFDRParameterAttribute != null)
                    {
                        // Bit 15 becomes a short 1 when set, else 0.
                        UpdateAttributeValue(enableDisableFDRParameterAttribute, bitArray[ForwardReverseBit] == true ? (short)1 : (short)0);
                    }
                }
                DecodeSynchronizationMode(synchroModeParameter, ref bitArray);
                //Syncho Direction
                if (synchroDirectionParameter != null)
                {
                    IExtendedAttribute synchroDirectionParameterAttribute = synchroDirectionParameter.GetAttribute("Value");
                    if (synchroDirectionParameterAttribute != null)
                    {
                        // Bit 5 is the bit EncodeData sets for "DTS" and clears for "STD", so 1
                        // here corresponds to DTS.
                        short synvalue = bitArray[STDBit] == true ? (short)1 : (short)0;
                        UpdateAttributeValue(synchroDirectionParameterAttribute, synvalue);
                    }
                }

                //TransferConfiguration
                if (transferConfigurationParameter != null)
                {
                    IExtendedAttribute transferConfigurationParameterAttribute = transferConfigurationParameter.GetAttribute("Value");
                    if (transferConfigurationParameterAttribute != null)
                    {
                        // TransferConfiguration is read from bit 4, the bit EncodeData sets for 1.
                        bool temp = bitArray[DTSBit];
                        short tempvalue = 0;
                        if (temp == true)
                        {
                            tempvalue = 1;
                        }
                        UpdateAttributeValue(transferConfigurationParameterAttribute, tempvalue);
                    }
                }

                //Fault Breakdown
                if (faultBreakDownParameter != null)
                {
                    IExtendedAttribute faultBreakDownParameterAttribute = faultBreakDownParameter.GetAttribute("Value");
                    if (faultBreakDownParameterAttribute != null)
                    {
                        // Bit 8, the same bit EncodeData sets from FaultBreakDown.
                        bool temp = bitArray[EnableDisableFaultBreakDownBit];
                        UpdateAttributeValue(faultBreakDownParameterAttribute, temp);
                    }
                }

                //Automatic Synchro Cylcke
                if (automaticSynchroCycleParameter != null)
                {
                    IExtendedAttribute automaticSynchroCycleParameterAttribute = automaticSynchroCycleParameter.GetAttribute("Value");
                    if (automaticSynchroCycleParameterAttribute != null)
                    {
                        // The raw ushort read at offset 130 is passed on as is.
                        UpdateAttributeValue(automaticSynchroCycleParameterAttribute, bitArrayData);
                    }
                }
            }
        }

        /// <summary>
        /// Yields true only for bit 2 set with bit 3 clear, the pattern EncodeSynchrnizationMode
        /// writes for true. The other three combinations, including both bits clear, decode as
        /// false.
        /// </summary>
        protected virtual void DecodeSynchronizationMode(IParameter synchroModeParameter, ref BitArray confControlBitArray)
        {
            ushort synchroModeBitIndex1 = 2;
            ushort synchroModeBitIndex2 = 3;
            if (synchroModeParameter != null)
            {
                IExtendedAttribute synchroModeParameterAttribute = synchroModeParameter.GetAttribute("Value");
                if (synchroModeParameterAttribute != null)
                {
                    var synchroModeBitValue1 = confControlBitArray[synchroModeBitIndex1];
                    var synchroModeBitValue2 = confControlBitArray[synchroModeBitIndex2];
                    var synchroModeValue = synchroModeBitValue1 && !synchroModeBitValue2;
                    
                    UpdateAttributeValue(synchroModeParameterAttribute, synchroModeValue);
                }
            }
        }
    }
}
