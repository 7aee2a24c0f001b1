/*
 * Maps the low three bits of a two-byte storm protection control word to the StormProtection
 * parameter in the GenericInformation configuration. Encode copies bits 0 to 2 of the parameter's
 * value into the word and leaves bits 3 to 15 as they were in Data. Decode copies the same three
 * bits back into the value and keeps its other bits. Both directions swallow exceptions, and
 * encode still runs the base encode afterward.
 */
namespace EtherNet.BasicEtherNet
{
    using System;
    using System.Collections;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// This class handle the Storm Protection data
    /// </summary>
    public class StormProtection : EtherNetSection
    {
        /// <summary>
        /// Creates a instance of StormProtection  
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        public StormProtection(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets data
        /// </summary>
        protected override byte[] Data
        {
            // The two bytes form one 16-bit word; as BitArray reads them, bits 0 to 7 are the
            // first byte.
            get { return this._data ?? (this._data = new byte[2]); }
        }

        /// <summary>
        /// Gets HeaderIndex
        /// </summary>
        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.StormProtection_Basic_HeaderIndex; }
        }

        /// <summary>
        /// Gets DataIndex
        /// </summary>
        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.StormProtection_Basic_DataIndex; }
        }

        /// <summary>
        /// Encode the given data which is to be dumped to device
        /// </summary>        
        /// <param name="dataToEncode">Data to Encode</param>       
        public override void EncodeData(ref byte[] dataToEncode)
        {
            ushort iStormProtectionBeginBit = 0;
            // The bound is inclusive, so three bits (0, 1 and 2) are transferred.
            ushort iStormProtectionEndBit = 2;
            byte[] arrayToCopy = new byte[2];
            var dataCurrentIndex = 0;
            try
            {
                // Starts from the current word, so bits outside 0 to 2 survive the encode.
                var controlStormProtectionArr = new BitArray(new[] { this.Data[dataCurrentIndex], this.Data[dataCurrentIndex + 1] });

                IConfiguration ethernetGenInfoConfig = this.GetConfiguration();
                if (ethernetGenInfoConfig != null)
                {
                    IParameter stormProtectionValueparam = ethernetGenInfoConfig.GetParameter("StormProtection");
                    if (stormProtectionValueparam != null)
                    {
                        IExtendedAttribute paramAttr = stormProtectionValueparam.GetAttribute("Value");

                        if (paramAttr != null)
                        {
                            var binaryRepresentation = new BitArray(paramAttr.AsBytes());
                            // Example: value 5 (bytes 0x05, 0x00) with Data 0xF8, 0x01 sets bits 0
                            // and 2 and clears bit 1, giving 0xFD, 0x01.
                            for (int i = iStormProtectionBeginBit, j = 0; i <= iStormProtectionEndBit; i++, j++)
                            {
                                controlStormProtectionArr[i] = binaryRepresentation[j];
                            }
                        }
                    }
                }

                // Also runs when the configuration or parameter is missing, and then the word is
                // written back unchanged.
                controlStormProtectionArr.CopyTo(arrayToCopy, 0);
                Array.Copy(arrayToCopy, 0, this.Data, dataCurrentIndex, arrayToCopy.Length);
            }
            catch (Exception)
            {
            }

            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="uploadedData">Uploaded data from device</param>        
        /// <param name="currentUsecase">Usecase: Upload or OnlineCompare</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            ushort iStormProtectionBeginBit = 0;
            ushort iStormProtectionEndBit = 2;
            var dataCurrentIndex = 0;
            try
            {
                // Snapshot of the word as it stands after the base decode.
                BitArray controlStormProtectionArr = new BitArray(new[] { this.Data[dataCurrentIndex], this.Data[dataCurrentIndex + 1] });
                IConfiguration ethernetGenInfoConfig = this.GetConfiguration();
                if (ethernetGenInfoConfig != null)
                {
                    IParameter stormProtectionValueparam = ethernetGenInfoConfig.GetParameter("StormProtection");
                    if (stormProtectionValueparam != null)
                    {
                        IExtendedAttribute extAttribute = stormProtectionValueparam.GetAttribute("Value");
                        if (extAttribute != null)
                        {
                            var byteArray = extAttribute.AsBytes();
                            // Bits 0 to 2 are merged into the first byte of the value, the low
                            // byte that the encode reads them from.
                            var bitArrayStormProtection = new BitArray(byteArray);

                            for (int i = iStormProtectionBeginBit, j = 0; i <= iStormProtectionEndBit; i++, j++)
                            {
                                // Only bits 0 to 2 of the attribute change. Example: value 0x0010
                                // with Data byte 0x06 becomes 0x0016, i.e. 22.
                                bitArrayStormProtection[j] = controlStormProtectionArr[i];
                            }

                            bitArrayStormProtection.CopyTo(byteArray, 0);
                            // Needs at least two bytes from AsBytes; a shorter value makes
                            // ToUInt16 throw, the catch swallows it, and the attribute keeps its
                            // old value. The cast to short turns values above 32767 negative.
                            this.UpdateAttributeValue(extAttribute, (short)BitConverter.ToUInt16(byteArray, 0));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Encode and decode both read the StormProtection parameter from this configuration.
        /// </summary>
        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformation");
        }
    }
}
