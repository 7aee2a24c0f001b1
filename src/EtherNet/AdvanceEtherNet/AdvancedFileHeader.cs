/*
 * Writes and reads a fixed binary header held in instance fields. EncodeData copies the fields
 * into Data in order: a four-character ASCII identifier, version, date, time, product type and
 * subtype bytes, file size, section count, extension-header size and checksum. That is 28 bytes in
 * all, in host byte order through BitConverter. DecodeData reads the same offsets back into the
 * fields, so an encode after a decode writes the uploaded values rather than the defaults. SetCRC
 * has to be called before EncodeData for a new checksum to be written.
 */
using System;
using System.Text;
using ParametersManager.Valorizations.Model;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedFileHeader : EtherNetSection
    {
        /// <summary>
        /// Set from the constructor argument; Data, HeaderIndex and DataIndex read their size and
        /// indices through this property.
        /// </summary>
        private EtherNetConfConstants EtherNetConfConstants { get; set; }

        private uint checksum;
        private uint configDate;
        /// <summary>
        /// Defaults such as this size, the version and the section count of 24 are used only until
        /// DecodeData overwrites them.
        /// </summary>
        private uint configFileSize = 3046;
        private ushort configVersion = 0x12; // At present, this value is hard coded
        private uint configTIme;
        private string fieldIdentifier = "KALA";//The data to be encoded
        private ushort extHeaderSize;
        private byte[] reserved = new byte[28]; // Reserved bits for future used
        private byte productType;
        private byte pruductSubType;
        private ushort sectionCount = 24;

        public AdvancedFileHeader(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
            EtherNetConfConstants = etherNetConfConstants;
        }

        protected override byte[] Data
        {
            get { return _data ?? (_data = new byte[EtherNetConfConstants.FileHeader_DataSize]); }
        }

        protected override ushort HeaderIndex
        {
            get { return EtherNetConfConstants.FileHader_HeaderIndex; }
        }

        protected override ushort DataIndex
        {
            get { return EtherNetConfConstants.FileHeader_DataIndex; }
        }

        public override void EncodeData(ref byte[] datatoEncode)
        {
            var srCounter = 0;

            try
            {
                var byteFromString = Encoding.ASCII.GetBytes(fieldIdentifier);
                // Data must hold at least 28 bytes. If it is shorter, an exception is thrown
                // partway and the catch leaves the later fields unwritten.
                System.Array.Copy(byteFromString, 0, Data, srCounter, byteFromString.Length);
                srCounter = srCounter + byteFromString.Length;

                var configVersionByte = BitConverter.GetBytes(configVersion);
                System.Array.Copy(configVersionByte, 0, Data, srCounter, configVersionByte.Length);
                srCounter = srCounter + configVersionByte.Length;

                var configDateByte = BitConverter.GetBytes(configDate);
                System.Array.Copy(configDateByte, 0, Data, srCounter, configDateByte.Length);
                srCounter = srCounter + configDateByte.Length;

                var configTimeByte = BitConverter.GetBytes(configTIme);
                System.Array.Copy(configTimeByte, 0, Data, srCounter, configTimeByte.Length);
                srCounter = srCounter + configTimeByte.Length;

                // Offsets so far are identifier 0-3, version 4-5, date 6-9 and time 10-13; the two
                // product bytes go to 14 and 15.
                Data[srCounter++] = productType;
                Data[srCounter++] = pruductSubType;

                var configFileSizeByte = BitConverter.GetBytes(configFileSize);
                System.Array.Copy(configFileSizeByte, 0, Data, srCounter, configFileSizeByte.Length);
                srCounter = srCounter + configFileSizeByte.Length;

                var sectionCountByte = BitConverter.GetBytes(sectionCount);
                System.Array.Copy(sectionCountByte, 0, Data, srCounter, sectionCountByte.Length);
                srCounter = srCounter + sectionCountByte.Length;

                var extHeaderSizeByte = BitConverter.GetBytes(extHeaderSize);
                System.Array.Copy(extHeaderSizeByte, 0, Data, srCounter, extHeaderSizeByte.Length);
                srCounter = srCounter + extHeaderSizeByte.Length;

                // The checksum is written last, at offsets 24-27, and holds whatever SetCRC or
                // DecodeData stored most recently.
                var checkSumBytes = BitConverter.GetBytes(checksum);
                System.Array.Copy(checkSumBytes, 0, Data, srCounter, checkSumBytes.Length);
                srCounter = srCounter + checkSumBytes.Length;
            }
            catch (Exception)
            {
            }
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Reads Data after the base call, using the same offsets as EncodeData.
            base.DecodeData(ref uploadedData, currentUsecase);
            var fieldIdenitiferBuffer = new byte[4];
            var srCounter = 0;

            try
            {
                System.Array.Copy(Data, srCounter, fieldIdenitiferBuffer, 0, fieldIdenitiferBuffer.Length);
                Encoding.ASCII.GetString(fieldIdenitiferBuffer);
                srCounter = srCounter + 4;


                // BitConverter uses host byte order in both directions, so values written by
                // EncodeData read back unchanged on the same kind of host.
                configVersion = BitConverter.ToUInt16(Data, srCounter);
                srCounter = srCounter + 2;

                configDate = BitConverter.ToUInt32(Data, srCounter);
                srCounter = srCounter + 4;

                configTIme = BitConverter.ToUInt32(Data, srCounter);
                srCounter = srCounter + 4;

                productType = Data[srCounter];
                srCounter++;

                pruductSubType = Data[srCounter];
                srCounter++;

                configFileSize = BitConverter.ToUInt32(Data, srCounter);
                srCounter = srCounter + 4;

                sectionCount = BitConverter.ToUInt16(Data, srCounter);
                srCounter = srCounter + 2;

                extHeaderSize = BitConverter.ToUInt16(Data, srCounter);
                srCounter = srCounter + 2;

                checksum = BitConverter.ToUInt32(Data, srCounter);
                srCounter = srCounter + 4;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only stores the value that EncodeData writes at offsets 24-27; nothing is computed here.
        /// </summary>
        public void SetCRC(uint crc)
        {
            checksum = crc;
        }

        /// <summary>
        /// Returns the checksum last set by SetCRC or read by DecodeData, or 0 before either has
        /// happened.
        /// </summary>
        public uint CheckSum
        {
            get { return checksum; }
        }
    }
}
