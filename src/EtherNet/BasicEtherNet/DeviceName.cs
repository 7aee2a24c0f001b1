/*
 * Packs eight values from the RAM configuration parameters PAN0 to PAN7 into a 64-byte section and
 * reads them back. EncodeData writes each value's bytes in reverse order into the first 16 bytes,
 * passes the whole buffer through SwapAlternateBytes and hands Data to the base encoder.
 * DecodeData runs the base decoder, reads eight unsigned 16-bit values from the start of Data and
 * writes them back to the same parameters, but updates nothing in OnlineCompare mode. Exceptions
 * on both paths are swallowed.
 */
using System;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.BasicEtherNet
{
    public class DeviceName : EtherNetSection
    {
        public DeviceName(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants) { }

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[64]); }
        }

        protected override ushort HeaderIndex
        {
            get { return this.EtherNetConfConstants.DeviceName_Basic_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return this.EtherNetConfConstants.DeviceName_Basic_DataIndex; }
        }

        public override void EncodeData(ref byte[] dataToEncode)
        {
            // Only the first 16 bytes receive values. The other 48 stay zero and overwrite
            // whatever Data held before.
            byte[] data = new byte[64];

            try
            {
                IConfiguration ramConfiguration = this.deviceParametersModel.GetConfiguration("RAM");
                this.EncodeDeviceName(ref data, ramConfiguration);

                SwapAlternateBytes(data);
                Array.Copy(data, 0, this.Data, 0, data.Length);
            }
            catch (Exception)
            {
            }
            // Runs even after a swallowed exception and sends whatever Data holds at that point.
            base.EncodeData(ref dataToEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);

            int decodeIndex = 0;
            byte[] deviceName = new byte[64];

            try
            {
                Array.Copy(this.Data, decodeIndex, deviceName, 0, deviceName.Length);

                if (!"OnlineCompare".Equals(currentUsecase))
                {
                    IConfiguration ramConfiguration = this.deviceParametersModel.GetConfiguration("RAM");
                    if (ramConfiguration != null)
                    {
                        int decodedIndex = 0;
                        // Values are read two bytes at a time in host byte order. The offset
                        // advances only for parameters that exist, mirroring the encoder, so a
                        // missing PANn shifts later values down one slot.
                        for (int index = 0; index < 0x8; index++)
                        {
                            IParameter parameter = ramConfiguration.GetParameter("PAN" + index);
                            if (parameter != null)
                            {
                                IExtendedAttribute attribute = (IExtendedAttribute) parameter.GetAttribute("Value");
                                if (attribute != null)
                                {
                                    ushort uintValue = BitConverter.ToUInt16(deviceName, decodedIndex);
                                    decodedIndex += 2;
                                    this.UpdateAttributeValue(attribute, uintValue);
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

        private IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("GenericInformation");
        }

        private void EncodeDeviceName(ref byte[] deviceName, IConfiguration ramConfiguration)
        {
            if (ramConfiguration != null)
            {
                // Sixteen bytes hold eight two-byte values. A longer AsBytes result would run past
                // the end and raise an exception, which EncodeData swallows.
                byte[] devicePn = new byte[16];
                int encodeIndex = 0;
                for (int index = 0; index < 0x8; index++)
                {
                    IParameter parameter = ramConfiguration.GetParameter("PAN" + index);
                    if (parameter != null)
                    {
                        IExtendedAttribute attribute = (IExtendedAttribute) parameter.GetAttribute("Value");
                        if (attribute != null)
                        {
                            byte[] value = attribute.AsBytes();
                            // Each value's bytes are reversed: a value whose bytes are 34 12 is
                            // stored as 12 34.
                            for (int valueIndex = value.Length - 1; valueIndex >= 0; valueIndex--)
                            {
                                devicePn[encodeIndex] = value[valueIndex];
                                encodeIndex++;
                            }
                        }
                    }
                }
                Array.Copy(devicePn, 0, deviceName, 0, devicePn.Length);
            }
        }
    }
}
