/*
 * Lays out SNTP settings in Data as control (2 bytes), primary server (64), secondary server (64),
 * a two-byte gap, start of DST (2), end of DST (2) and user set time (8), ending at byte 144. Each
 * encode and decode first replaces the six buffers with fresh zeroed arrays. Encode fills them
 * from the subclass's configuration through SntpDataHandler and the server helpers and then copies
 * them into Data. Decode slices Data into them and hands them to the matching decode helpers.
 * Subclasses choose the configuration by overriding GetConfiguration.
 */
namespace EtherNet.BaseEthernet
{
    using System;
    using EtherNet.Handlers;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// Base SNTP:- Holds the common parameters for Control
    /// </summary>
    public class BaseSNTP : EtherNetSection
    {
        /// <summary>
        /// Working buffers for one encode or decode pass; they are reallocated at the start of each
        /// pass, so nothing carries over between calls.
        /// </summary>
        private byte[] _control;
        private byte[] _primaryServer;
        private byte[] _secondaryServer;
        private byte[] _startOfDst;
        private byte[] _endOfDst;
        private byte[] _userSetTime;

        /// <summary>
        /// Sntp data handler
        /// </summary>
        private readonly SntpDataHandler _sntpHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSNTP" /> class.
        /// </summary>
        /// <param name="deviceParametersModel">Model to which this instance belongs</param>
        /// <param name="etherNetConfConstants">EtherNet Configuration constants</param>
        protected BaseSNTP(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
            // The handler gets the same model and constants as this section and converts the
            // control, DST and user-time fields.
            this._sntpHandler = new SntpDataHandler(deviceParametersModel, etherNetConfConstants);
        }

        /// <summary>
        /// Encode the given data which is to be dumped to device
        /// </summary>        
        /// <param name="dataToEncode">Data to Encode</param>        
        public override void EncodeData(ref byte[] dataToEncode)
        {
            // Must run before the copies below, which rely on the buffers having their fixed
            // sizes.
            this.InitiateDataByteVariables();

            try
            {
                IConfiguration ethernetGenInfoConfig = this.GetConfiguration();
                if (ethernetGenInfoConfig != null)
                {
                    var controlValueParam = ethernetGenInfoConfig.GetParameter("ControlEnable");
                    if (controlValueParam != null)
                    {
                        byte[] arrayToCopyTemp = controlValueParam.GetAttribute("Value").AsBytes();
                        // The ControlEnable bytes replace the control buffer only when they are
                        // exactly two bytes long; otherwise the zeroed buffer is kept.
                        if (this._control.Length == arrayToCopyTemp.Length)
                        {
                            this._control = arrayToCopyTemp;
                        }
                    }

                    // The handler receives the control buffer by reference after the ControlEnable
                    // bytes are in place.
                    this._sntpHandler.EncodeControlData(ref this._control, ethernetGenInfoConfig);
                    this.EncodeServerDetails(ref this._primaryServer, ethernetGenInfoConfig, "SntpPrimaryServer");
                    this.EncodeServerDetails(ref this._secondaryServer, ethernetGenInfoConfig, "SntpSecondaryServer");
                    this._sntpHandler.EncodeStartOfDst(ref this._startOfDst, ethernetGenInfoConfig);
                    this._sntpHandler.EncodeEndOfDst(ref this._endOfDst, ethernetGenInfoConfig);
                    this._sntpHandler.EncodeUserSetTime(ref this._userSetTime, ethernetGenInfoConfig);

                    // Swap bytes
                    SwapAlternateBytes(_control);
                    // The eight user set time bytes are the only field left unswapped.
                    SwapAlternateBytes(_primaryServer);
                    SwapAlternateBytes(_secondaryServer);
                    SwapAlternateBytes(_startOfDst);
                    SwapAlternateBytes(_endOfDst);
                }

                // Copy control data
                Array.Copy(this._control, 0, this.Data, 0, this._control.Length);
                // With no configuration, the zeroed buffers are still copied in, which clears
                // these fields in Data.
                var iDataCurrentIndex = this._control.Length;

                // Copy primary server data
                Array.Copy(this._primaryServer, 0, this.Data, iDataCurrentIndex, this._primaryServer.Length);
                iDataCurrentIndex += this._primaryServer.Length;

                // Copy secondary server data
                Array.Copy(this._secondaryServer, 0, this.Data, iDataCurrentIndex, this._secondaryServer.Length);
                iDataCurrentIndex += this._secondaryServer.Length;
                // Skips the two bytes at offset 130, which this section leaves as they are in
                // Data.
                iDataCurrentIndex += 2;

                // Copy start of dst data
                Array.Copy(this._startOfDst, 0, this.Data, iDataCurrentIndex, this._startOfDst.Length);
                iDataCurrentIndex += this._startOfDst.Length;

                // Copy end of dst data
                Array.Copy(this._endOfDst, 0, this.Data, iDataCurrentIndex, this._endOfDst.Length);
                iDataCurrentIndex += this._endOfDst.Length;

                // Copy user set time
                Array.Copy(this._userSetTime, 0, this.Data, iDataCurrentIndex, this._userSetTime.Length);
                iDataCurrentIndex += this._userSetTime.Length;
            }
            catch (Exception)
            {
            }

            // Runs even if a copy above threw, e.g. when Data is shorter than 144 bytes; only the
            // fields copied before the failure are then updated.
            base.EncodeData(ref dataToEncode);
        }

        /// <summary>
        /// Decodes data
        /// </summary>
        /// <param name="uploadedData">Uploaded data from device</param>        
        /// <param name="currentUsecase">Upload or OnlineCompare</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // The base decode runs before the buffers are sliced out of Data.
            base.DecodeData(ref uploadedData, currentUsecase);

            this.InitiateDataByteVariables();
            int iDataCurrentIndex = 0;
            try
            {
                // Copy Control
                Array.Copy(this.Data, iDataCurrentIndex, this._control, 0, this._control.Length);
                iDataCurrentIndex += this._control.Length;

                // Copy Primary Server
                Array.Copy(this.Data, iDataCurrentIndex, this._primaryServer, 0, this._primaryServer.Length);
                iDataCurrentIndex += this._primaryServer.Length;

                // Copy Secondary Server
                Array.Copy(this.Data, iDataCurrentIndex, this._secondaryServer, 0, this._secondaryServer.Length);
                iDataCurrentIndex += this._secondaryServer.Length;
                // Matches the two-byte gap skipped on encode, so start of DST is read from offset
                // 132.
                iDataCurrentIndex += 2;

                // Copy start of DST
                Array.Copy(this.Data, iDataCurrentIndex, this._startOfDst, 0, this._startOfDst.Length);
                iDataCurrentIndex += this._startOfDst.Length;

                // Copy End of DST
                Array.Copy(this.Data, iDataCurrentIndex, this._endOfDst, 0, this._endOfDst.Length);
                iDataCurrentIndex += this._endOfDst.Length;

                // Copy User set time
                Array.Copy(this.Data, iDataCurrentIndex, this._userSetTime, 0, this._userSetTime.Length);
                iDataCurrentIndex += this._userSetTime.Length;

                IConfiguration ethernetGenInfoConfig = this.GetConfiguration();
                if (ethernetGenInfoConfig != null)
                {
                    var controlValueParam = (ethernetGenInfoConfig.GetParameter("ControlEnable"));
                    if (controlValueParam != null)
                    {
                        var controlValueAttr = (controlValueParam.GetAttribute("Value"));
                        if (controlValueAttr != null)
                        {
                            // The raw control word goes to ControlEnable first, in BitConverter's
                            // machine byte order without a swap, before the handler decodes the
                            // same buffer.
                            ushort shControlValue = BitConverter.ToUInt16(this._control, 0);
                            this.UpdateAttributeValue(controlValueAttr, shControlValue);
                        }
                    }

                    // Only the server buffers are swapped before decoding; the control, DST and
                    // user time buffers reach the handler as stored.
                    this.SwapAlternateBytes(_primaryServer);
                    this.SwapAlternateBytes(_secondaryServer);

                    this._sntpHandler.DecodeControlData(ref this._control, ethernetGenInfoConfig, currentUsecase);
                    this.DecodeServerDetails(ref this._primaryServer, ethernetGenInfoConfig, "SntpPrimaryServer");
                    this.DecodeServerDetails(ref this._secondaryServer, ethernetGenInfoConfig, "SntpSecondaryServer");
                    this._sntpHandler.DecodeStartOfDst(ref this._startOfDst, ethernetGenInfoConfig);
                    this._sntpHandler.DecodeEndOfDst(ref this._endOfDst, ethernetGenInfoConfig);
                    this._sntpHandler.DecodeUserSetTime(ref this._userSetTime, ethernetGenInfoConfig);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets Configuration from current device parameter model
        /// </summary>
        /// <returns>IConfiguration</returns>
        protected virtual IConfiguration GetConfiguration()
        {
            // The null default makes encode write zeroed fields and makes decode update nothing.
            return null;
        }

        /// <summary>
        /// Inititates byte variables to store parameter data
        /// </summary>
        private void InitiateDataByteVariables()
        {
            // These sizes define the offsets that both encode and decode walk through Data.
            this._control = new byte[2];
            this._primaryServer = new byte[64];
            this._secondaryServer = new byte[64];
            this._startOfDst = new byte[2];
            this._endOfDst = new byte[2];
            this._userSetTime = new byte[8];
        }
    }
}
