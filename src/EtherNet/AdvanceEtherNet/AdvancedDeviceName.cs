/*
 * Encodes and decodes a 64-byte device-name block whose first 16 bytes carry eight 16-bit values
 * held in the RAM configuration parameters PAN0 to PAN7. On encode, EncodeDeviceName packs each
 * value byte-reversed into a 16-byte array, the result goes through SwapAlternateBytes and is
 * copied over Data, and then the base encode runs. On decode, the base decode runs first and the
 * PAN values are then read back from Data two bytes at a time, except in the OnlineCompare use
 * case. Both directions swallow failures, so the surrounding base call still runs.
 */
namespace EtherNet.AdvanceEtherNet
{
    using System;
    using ParametersManager.Valorizations.Attributes;    
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// This class handle the Advanced Device Name data
    /// </summary>
    public class AdvancedDeviceName : EtherNetSection
    {
        /// <summary>
        /// Initializes new instance of Advanced Device Name section
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        public AdvancedDeviceName(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
        }

        /// <summary>
        /// Gets Data
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                // Allocates the 64-byte buffer once, on first use; later calls return the same
                // array, so encode and decode share its contents.
                if (this._data == null)
                {
                    this._data = new byte[64];
                }

                return this._data;
            }
        }

        /// <summary>
        /// Gets header index
        /// </summary>
        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.DeviceName_Advanced_HeaderIndex; }
        }

        /// <summary>
        /// Gets data index
        /// </summary>
        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.DeviceName_Advanced_DataIndex; }
        }

        /// <summary>
        /// Encode data
        /// </summary>
        /// <param name="datatoEncode">Encoded data</param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            try
            {
                // Starts zero-filled, so when the RAM configuration is missing a zeroed name area
                // is swapped and copied into Data; bytes 16 to 63 are never filled here.
                byte[] dataToCopy = new byte[64];

                // Get the instance of the ram Configuration
                IConfiguration ramConfiguration = this.deviceParametersModel.GetConfiguration("RAM");
                
                this.EncodeDeviceName(ref dataToCopy, ramConfiguration);

                SwapAlternateBytes(dataToCopy);
                Array.Copy(dataToCopy, 0, this.Data, 0, dataToCopy.Length);
            }
            catch (Exception)
            {
            }

            // Runs even when the block above threw, in which case Data keeps whatever it held
            // before.
            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Decodes the device data
        /// </summary>
        /// <param name="uploadedData">Device Upload Data</param>
        /// <param name="currentUsecase">Upload or OnlineCompare</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            try
            {
                int arrayToCopyIndex = 0;
                byte[] arrayToCopy = new byte[64];

                // Works on a 64-byte copy of Data taken after the base decode, so the attribute
                // updates below never alter Data itself.
                Array.Copy(this.Data, arrayToCopyIndex, arrayToCopy, 0, arrayToCopy.Length);
                
                // Get the instance of the ram Configuration
                if (!"OnlineCompare".Equals(currentUsecase))
                {
                    // OnlineCompare skips this block and leaves the PAN attributes untouched.
                    IConfiguration ramConfiguration = this.deviceParametersModel.GetConfiguration("RAM");

                    if (ramConfiguration != null)
                    {
                        // Advances only when a PAN attribute is found, so a missing PAN parameter
                        // does not consume a pair: with PAN3 absent, PAN4 reads bytes 6 and 7.
                        int IPIndex = 0;

                        for (int i = 0; i < 8; i++)
                        {
                            IParameter panNamebyteNbyte_Param = ramConfiguration.GetParameter("PAN" + i);

                            if (panNamebyteNbyte_Param != null)
                            {
                                IExtendedAttribute panNameAttr = panNamebyteNbyte_Param.GetAttribute("Value");
                                if (panNameAttr != null)
                                {
                                    // Reads the pair in BitConverter's machine byte order; no
                                    // reversal is applied on this side.
                                    var Rcard_PanNameB0B1 = BitConverter.ToUInt16(arrayToCopy, IPIndex);
                                    IPIndex = IPIndex + 2;
                                    this.UpdateAttributeValue(panNameAttr, Rcard_PanNameB0B1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets Advanced General Configuration object
        /// </summary>
        /// <returns>Returns IConfiguration</returns>
        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformationAdvanced");
        }

        private void EncodeDeviceName(ref byte[] deviceName, IConfiguration ramConfiguration)
        {
            if (ramConfiguration != null)
            {
                byte[] arrayTocopy = new byte[16];
                // Counts bytes written. It moves only for parameters that exist, so later PAN
                // values pack forward over any gap.
                int iDataCurrentIndex = 0;
                for (int u16Index = 0; u16Index < 8; u16Index++)
                {
                    var panParameter = ramConfiguration.GetParameter("PAN" + u16Index);
                    if (panParameter != null)
                    {
                        var panName16Bit = panParameter.GetAttribute("Value");
                        if (panName16Bit != null)
                        {
                            // Fetch 2 Bytes at a time, and reverse them.                            
                            byte[] panName16BitArray = panName16Bit.AsBytes();
                            // Copies the attribute bytes last to first, e.g. {0x41, 0x42} lands as
                            // 0x42, 0x41. A value longer than two bytes can push the index past
                            // the 16-byte array and throw, and EncodeData catches that.
                            for (int i = panName16BitArray.Length - 1; i >= 0; i--)
                            {
                                arrayTocopy[iDataCurrentIndex] = panName16BitArray[i];
                                iDataCurrentIndex++;
                            }
                        }
                    }
                }

                // Only the first 16 bytes of the caller's buffer are replaced.
                Array.Copy(arrayTocopy, 0, deviceName, 0, arrayTocopy.Length);
            }
        }
    }
}
