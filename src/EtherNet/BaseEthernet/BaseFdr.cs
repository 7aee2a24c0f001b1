/*
 * Packs fault device replacement settings into a 132-byte block: a 16-bit control word at offset
 * 0, two skipped 64-byte areas, and a two-byte synchronization cycle period at offset 130.
 * Subclasses supply the configuration and the name of the cycle-period parameter through the two
 * virtual hooks. With the default null configuration, encode writes back the bytes it read and
 * decode updates nothing. Encode reads the current control word into a BitArray, overwrites single
 * bits from parameters and writes it back with the period; decode reads the same bits into
 * parameter attributes. Both paths swallow exceptions.
 */
namespace EtherNet.BaseEthernet
{
    using System;
    using System.Collections;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Fault device replacement data
    /// </summary>
    public class BaseFdr : EtherNetSection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseFdr" /> class.
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        protected BaseFdr(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {          
        }

        /// <summary>
        /// Gets configuration from Device Parameter Model
        /// </summary>
        /// <returns>IConfiguration</returns>
        protected virtual IConfiguration GetConfiguration()
        {
            // Returning null makes encode and decode skip all parameter handling; subclasses
            // override this to point at their configuration.
            return null;
        }

        /// <summary>
        /// Name of the parameter mapped to the two bytes at offset 130; the empty default is passed
        /// to GetParameter as it stands.
        /// </summary>
        protected virtual string GetAutomaticSynchroCycleParameterName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets data
        /// </summary>
        protected override byte[] Data
        {
            // 132 bytes = 2 control + 64 + 64 + 2 period, matching the offsets that encode and
            // decode walk.
            get { return this._data ?? (this._data = new byte[132]); }
        }

        /// <summary>
        /// Gets HeaderIndex
        /// </summary>
        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.FDR_Advanced_HeaderIndex; }
        } 

        /// <summary>
        /// Gets DataIndex
        /// </summary>
        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.FDR_Advanced_DataIndex; }
        }

        /// <summary>
        /// Encode the given data which is to be dumped to device
        /// </summary>        
        /// <param name="dataToEncode">Data to Encode</param>        
        public override void EncodeData(ref byte[] dataToEncode)
        {
            try
            {
                // Updates _data in place; the returned array is that same buffer, so the result is
                // not needed here.
                this.EncodeData();
            }
            catch (Exception)
            {
            }

            // Runs even after a failure above, so the base encode then sees Data as it was last
            // left.
            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="uploadedData">Uploaded data from device</param>        
        /// <param name="currentUsecase">Upload or OnlineCompare</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);
            var controlConfiguration = new byte[2];
            var tsSynchroCycleDateLSB = new byte[2];

            // After the three skips below the index is 2 + 64 + 64 = 130, the offset of the
            // period.
            var arrayToCopyIndex = 0;
            try
            {
                Array.Copy(this.Data, arrayToCopyIndex, controlConfiguration, 0, controlConfiguration.Length);
                arrayToCopyIndex += 2; // Skip Redundant Address IP
                arrayToCopyIndex += 64; // Skip Redundant Device Name 
                arrayToCopyIndex += 64; // Skip Default Gateway                
                // A 2-byte array becomes 16 bits: bits 0 to 7 come from byte 0 and bits 8 to 15
                // from byte 1, so bit 15 is the top bit of the second byte.
                var confControlBitArray = new BitArray(controlConfiguration);
                
                Array.Copy(this.Data, arrayToCopyIndex, tsSynchroCycleDateLSB, 0, tsSynchroCycleDateLSB.Length);
                // Read in BitConverter's machine byte order with no swap; e.g. bytes 0x3C, 0x00
                // give 60 on a little-endian machine.
                uint Rcard_tsSynchroCycleDateLSB = BitConverter.ToUInt16(this.Data, arrayToCopyIndex);                
                // Bit positions within the control word; EncodeData uses the same positions and
                // also sets the fixed bit 6.
                const ushort FdrControlTransferConfig = 4;
                const ushort FdrSynchroDirection = 5;
                const ushort FaultBreakDown = 8;
                const ushort FdrFunctionEnable = 15;

                IConfiguration configGenInfo = this.GetConfiguration();
                if (configGenInfo != null)
                {
                    var enableFdrParameter = configGenInfo.GetParameter("EnableFDR");
                    var synchroModeParameter = configGenInfo.GetParameter("SynchroMode");
                    var synchroDirectionParameter = configGenInfo.GetParameter("SynchroDirection");
                    var transferModeTypeparameter = configGenInfo.GetParameter("TransferConfiguration");
                    var faultBreakDownParameter = configGenInfo.GetParameter("FaultBreakDown");

                    var automaticSynchroCyclePeriodParameterName = this.GetAutomaticSynchroCycleParameterName();
                    var automaticSynchroCyclePeriodParameter = configGenInfo.GetParameter(automaticSynchroCyclePeriodParameterName);

                    if (enableFdrParameter != null)
                    {
                        IExtendedAttribute enableFdrParameterAttr = enableFdrParameter.GetAttribute("Value");
                        if (enableFdrParameterAttr != null)
                        {                            
                            // Bit 15 is stored as the short 1 or 0. Encode, by contrast, compares
                            // the attribute's string form with ENABLE and DISABLE.
                            this.UpdateAttributeValue(enableFdrParameterAttr, confControlBitArray[FdrFunctionEnable] ? (short)1 : (short)0);
                        }
                    }

                    // Handles bits 2 and 3; DecodeSynchronizationMode decides which combinations
                    // change the attribute.
                    this.DecodeSynchronizationMode(synchroModeParameter, ref confControlBitArray);

                    if (synchroDirectionParameter != null)
                    {
                        IExtendedAttribute synchroFdrParameterAttr = synchroDirectionParameter.GetAttribute("Value");
                        if (synchroFdrParameterAttr != null)
                        {
                            short synchroModeDirection = confControlBitArray[FdrSynchroDirection] ? (short)1 : (short)0;
                            this.UpdateAttributeValue(synchroFdrParameterAttr, synchroModeDirection);
                        }
                    }

                    if (transferModeTypeparameter != null)
                    {
                        IExtendedAttribute transferModeTypeparameterAttr = transferModeTypeparameter.GetAttribute("Value");
                        if (transferModeTypeparameterAttr != null)
                        {
                            bool b_CIP = confControlBitArray[FdrControlTransferConfig];
                            bool sw = confControlBitArray[FdrSynchroDirection];
                            short Rc_transferModeTypeparameter = 0;
                            // Bit 5 takes priority: when it is set the transfer value is 0
                            // whatever bit 4 holds. Otherwise bit 4 set gives 1 and clear gives 0,
                            // so bits 4 and 5 both set decode to 0.
                            if (sw)
                            {
                                Rc_transferModeTypeparameter = 0;
                            }
                            else if (b_CIP)
                            {
                                Rc_transferModeTypeparameter = 1;
                            }

                            this.UpdateAttributeValue(transferModeTypeparameterAttr, Rc_transferModeTypeparameter);
                        }
                    }

                    // A missing parameter or attribute leaves FaultBreakDown untouched; bit 8 is
                    // the lowest bit of the second control byte.
                    IExtendedAttribute faultBreakDownExtdAttr = faultBreakDownParameter != null ? faultBreakDownParameter.GetAttribute("Value") : null;
                    if (faultBreakDownExtdAttr != null)
                    {
                        bool faultBreakDown = confControlBitArray[FaultBreakDown];
                        this.UpdateAttributeValue(faultBreakDownExtdAttr, faultBreakDown);
                    }

                    IExtendedAttribute synchroCyclePeriodExtdAttr = automaticSynchroCyclePeriodParameter != null ? automaticSynchroCyclePeriodParameter.GetAttribute("Value") : null;
                    if (synchroCyclePeriodExtdAttr != null)
                    {
                        // The period attribute receives the uint read above unchanged.
                        this.UpdateAttributeValue(synchroCyclePeriodExtdAttr, Rcard_tsSynchroCycleDateLSB);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Encode Data
        /// </summary>
        /// <returns>Returns byte array</returns>
        private byte[] EncodeData()
        {
            var controlConfiguration = new byte[2];
            var synchroCycleDateLSB = new byte[2];

            var arrayToCopyIndex = 0;
            // Reads the current control word and period out of Data first, so bits and bytes with
            // no matching parameter are written back as they were. Going through Data also
            // allocates _data, which the direct _data writes at the end rely on.
            Array.Copy(this.Data, arrayToCopyIndex, controlConfiguration, 0, controlConfiguration.Length);
            arrayToCopyIndex += 2; // Skip Redundant Address IP
            arrayToCopyIndex += 64; // Skip Redundant Device Name 
            arrayToCopyIndex += 64; // Skip Default Gateway

            BitArray confControlBitArray = new BitArray(controlConfiguration);
            Array.Copy(this.Data, arrayToCopyIndex, synchroCycleDateLSB, 0, synchroCycleDateLSB.Length);
            // If no period is parsed below, this reversed pair is what gets written back.
            Array.Reverse(synchroCycleDateLSB);
            
            const ushort FdrControlTransferConfig = 4;
            const ushort FdrSynchroDirection = 5;
            const ushort FdrFixedBit = 6;
            const ushort FaultBreakDown = 8;
            const ushort FdrFunctionEnable = 15;

            IConfiguration configGenInfo = this.GetConfiguration();
            if (configGenInfo != null)
            {
                IParameter enableFdrparameter = configGenInfo.GetParameter("EnableFDR");
                IParameter synchroModeParameter = configGenInfo.GetParameter("SynchroMode");
                IParameter synchroDirectionparameter = configGenInfo.GetParameter("SynchroDirection");
                IParameter transferModeTypeparameter = configGenInfo.GetParameter("TransferConfiguration");
                IParameter faultBreakDownParameter = configGenInfo.GetParameter("FaultBreakDown");
                var automaticSynchroCyclePeriodParameterName = this.GetAutomaticSynchroCycleParameterName();
                var automaticSynchroCyclePeriodParameter = configGenInfo.GetParameter(automaticSynchroCyclePeriodParameterName);

                // Bit 6 is forced on at every encode that has a configuration, whatever its
                // previous value.
                confControlBitArray[FdrFixedBit] = true;
                IExtendedAttribute enableFdrparameterAttr;
                if (enableFdrparameter != null)
                {
                    enableFdrparameterAttr = enableFdrparameter.GetAttribute("Value");
                    // Any string other than DISABLE or ENABLE leaves bit 15 as it was read from
                    // Data.
                    if (enableFdrparameterAttr != null && enableFdrparameterAttr.AsString() == "DISABLE")
                    {
                        confControlBitArray[FdrFunctionEnable] = false;
                    }
                    else if (enableFdrparameterAttr != null && enableFdrparameterAttr.AsString() == "ENABLE")
                    {
                        confControlBitArray[FdrFunctionEnable] = true;
                    }
                }

                this.EncodeSynchronizationMode(synchroModeParameter, ref confControlBitArray);

                IExtendedAttribute synchroDirectionFdrparameterAttr;
                if (synchroDirectionparameter != null)
                {
                    synchroDirectionFdrparameterAttr = synchroDirectionparameter.GetAttribute("Value");
                    if (synchroDirectionFdrparameterAttr != null)
                    {
                        // STD clears bit 5 and DTS sets it; any other string keeps the stored bit.
                        if (synchroDirectionFdrparameterAttr.AsString() == "STD")
                        {
                            confControlBitArray[FdrSynchroDirection] = false;
                        }
                        else if (synchroDirectionFdrparameterAttr.AsString() == "DTS")
                        {
                            confControlBitArray[FdrSynchroDirection] = true;
                        }
                    }
                }

                IExtendedAttribute transferModeTypeparameterAttr = transferModeTypeparameter != null ? transferModeTypeparameter.GetAttribute("Value") : null;
                if (transferModeTypeparameterAttr != null)
                {
                    // Bit 4 holds the transfer configuration value 1, as the decode side reads it.
                    confControlBitArray[FdrControlTransferConfig] = Convert.ToInt16(transferModeTypeparameterAttr.AsObject()) == 1;
                }

                IExtendedAttribute faultBreakDownAttr;
                if (faultBreakDownParameter != null)
                {
                    faultBreakDownAttr = faultBreakDownParameter.GetAttribute("Value");
                    if (faultBreakDownAttr != null)
                    {
                        confControlBitArray[FaultBreakDown] = faultBreakDownAttr.AsBoolean();
                    }
                }

                IExtendedAttribute synchroCyclePeriodExtdAttr = automaticSynchroCyclePeriodParameter != null ? automaticSynchroCyclePeriodParameter.GetAttribute("Value") : null;
                // An empty or unparsable string, or a value outside 0 to 65535, keeps the reversed
                // bytes read from Data.
                if (synchroCyclePeriodExtdAttr != null && ushort.TryParse(synchroCyclePeriodExtdAttr.AsString(), out ushort Rcard_tsSynchroCycleDateLSB))
                {
                    synchroCycleDateLSB = BitConverter.GetBytes(Rcard_tsSynchroCycleDateLSB);
                    // Example: 60 gives bytes 0x3C, 0x00 on a little-endian machine, which are
                    // reversed here to 0x00, 0x3C.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(synchroCycleDateLSB);
                    }
                }

                // The edited bits reach the two-byte buffer only when a configuration exists;
                // otherwise the buffer keeps the bytes read from Data.
                confControlBitArray.CopyTo(controlConfiguration, 0);
            }

            // The swap undoes the reversal above, so stored bytes are written back as they were.
            this.SwapAlternateBytes(synchroCycleDateLSB);

            // Uses the same offsets as the read: control word at 0 and period at 2 + 64 + 64 =
            // 130. The 128 bytes in between are never written.
            arrayToCopyIndex = 0;
            Array.Copy(controlConfiguration, 0, this._data, arrayToCopyIndex, controlConfiguration.Length);
            arrayToCopyIndex += controlConfiguration.Length;
            arrayToCopyIndex += 64; // Skip Redundant Device Name 
            arrayToCopyIndex += 64; // Skip Default Gateway

            Array.Copy(synchroCycleDateLSB, 0, this._data, arrayToCopyIndex, synchroCycleDateLSB.Length);

            // Returns the shared buffer itself, not a copy.
            return this._data;
        }                     

        /// <summary>
        /// Maps the bit pair back to a boolean. Bit 2 set with bit 3 clear gives true, and both
        /// clear give false. Any combination with bit 3 set leaves the attribute as it was.
        /// </summary>
        private void DecodeSynchronizationMode(IParameter synchroModeParameter, ref BitArray confControlBitArray)
        {
            const ushort BYTE_INDEX_PRIMARY_ADDRESS = 2;
            const ushort BYTE_INDEX_SECONDARY_ADDRESS = 3;

            if (synchroModeParameter != null)
            {
                IExtendedAttribute synchroModeParameterAttr = synchroModeParameter.GetAttribute("Value");
                if (synchroModeParameterAttr != null)
                {
                    var secondaryAddress = confControlBitArray[BYTE_INDEX_PRIMARY_ADDRESS];
                    var primaryAddress = confControlBitArray[BYTE_INDEX_SECONDARY_ADDRESS];
                    if (!primaryAddress && secondaryAddress)
                    {
                        this.UpdateAttributeValue(synchroModeParameterAttr, true);
                    }
                    else if (!primaryAddress && !secondaryAddress)
                    {
                        this.UpdateAttributeValue(synchroModeParameterAttr, false);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of DecodeSynchronizationMode: true sets bit 2 and clears bit 3, and false clears
        /// both. Encode never sets bit 3, so a stored bit 3 is cleared whenever the attribute
        /// exists.
        /// </summary>
        private void EncodeSynchronizationMode(IParameter synchroModeParameter, ref BitArray confControlBitArray)
        {
            const ushort BYTE_INDEX_PRIMARY_ADDRESS = 2;
            const ushort BYTE_INDEX_SECONDARY_ADDRESS = 3;

            if (synchroModeParameter != null)
            {
                var synchroModeParameterAttr = synchroModeParameter.GetAttribute("Value");
                if (synchroModeParameterAttr != null)
                {
                    bool secondaryAddress = false;
                    bool primaryAddress = false;
                    if (synchroModeParameterAttr.AsBoolean())
                    {
                        secondaryAddress = true;
                        primaryAddress = false;
                    }
                    else
                    {
                        secondaryAddress = false;
                        primaryAddress = false;
                    }

                    confControlBitArray[BYTE_INDEX_PRIMARY_ADDRESS] = secondaryAddress;
                    confControlBitArray[BYTE_INDEX_SECONDARY_ADDRESS] = primaryAddress;
                }
            }
        }
    }
}
