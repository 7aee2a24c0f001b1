using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections;
using System.Collections.Generic;


namespace EtherNet.BasicEtherNet
{
    /// <summary>
    /// This class handles IPAM segment. It provides methods to encode and decode technological data.
    /// </summary>
    public class IPAM : EtherNetSection
    {
        /// <summary>
        /// These map between the mode value in the RAM parameter and the 2-bit field in the block.
        /// They are mutual inverses: RAM 0→1, 1→2, 2→0, 3→3.
        /// </summary>
        private readonly Dictionary<short, short> ipModeInIPCLAndDrive;
        private readonly Dictionary<short, short> ipModeInDriveAndIPCL;

        /// <summary>
        /// Initializes a new instance of the <see cref="IPAM"/> class.
        /// </summary>
        /// <param name="deviceParametersModel">The device parameters model.</param>
        /// <param name="etherNetConfConstants">The ether net conf constants.</param>
        public IPAM(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
            ipModeInIPCLAndDrive = new Dictionary<short, short>
                                       {
                                           {0, 2},{1, 0}, { 2, 1}, {3, 3}
                                       };
            ipModeInDriveAndIPCL = new Dictionary<short, short>
                                         {
                                             {2, 0}, {0, 1}, {1, 2}, {3, 3}
                                         };
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        protected override byte[] Data
        {
            // The block is 66 bytes: 2 bytes of flags and mode, then a 32-byte section that
            // DecodeData copies out.
            get { return _data ?? (_data = new byte[66]); }
        }

        /// <summary>
        /// Gets the HeaderIndex.
        /// </summary>
        /// <value>
        /// The HeaderIndex.
        /// </value>
        protected override ushort HeaderIndex { get { return EtherNetConfConstants.IPAM_Basic_HeaderIndex; } }

        /// <summary>
        /// Gets the DataIndex.
        /// </summary>
        /// <value>
        /// The DataIndex.
        /// </value>
        protected override ushort DataIndex { get { return EtherNetConfConstants.IPAM_Basic_DataIndex; } }

        /// <summary>
        /// Encode data.
        /// </summary>
        /// <param name="dataToEncode">The data to encode.</param>
        public override void EncodeData(ref byte[] dataToEncode)
        {
            IConfiguration ramConfigurationFolder = GetConfiguration();
            int index = 0;

            // The existing two bytes are read back first, so bits other than 0 to 3 keep their
            // previously decoded values.
            byte[] spareByte = new byte[2];

            spareByte[0] = Data[index];
            spareByte[1] = Data[index + 1];

            // BitArray: From left to right: This bit array stores the values of 2 spare bytes + IpMode byte
            BitArray arrayValueFrom2SpareBytes = new BitArray(spareByte);

            index = 2; // 2 byte value that has to be considered since we are getting 2 valid byte as a part of data

            #region Encode IpMode
            // * * * * * * * * * *  Encode IpMode  * * * * * * * * * *
            try
            {
                string parameterId = GetIPAddressAssignmentModeParameterId();
                IParameter ipMode = ramConfigurationFolder.GetParameter(parameterId);
                if (null != ipMode)
                {
                    var value = ipMode.GetAttribute("Value");
                    if (null != value)
                    {
                        short typedValue;
                        // A failed parse leaves 0, which is encoded as block value 1. A value
                        // outside 0 to 3 leaves bits 2 and 3 unchanged.
                        short.TryParse(value.AsObject().ToString(), out typedValue);
                        short compatibleValue;
                        if (ipModeInDriveAndIPCL.TryGetValue(typedValue, out compatibleValue))
                        {
                            BitArray ipModeBitArray = new BitArray(new int[] { compatibleValue });
                            int ipModeByteArrayIndex = 0;

                            for (int i = 2; i <= 3; i++) // Represents Only 2 bits for IpModeByte starting from index 2 and ending at index 3
                            {
                                // The mode fills bits 2 and 3 of byte 0 (BitArray bit 0 is the
                                // least significant bit of the first byte). For example, RAM value
                                // 0 maps to 1, giving bit 2 set and bit 3 clear.
                                arrayValueFrom2SpareBytes[i] = ipModeBitArray[ipModeByteArrayIndex];
                                ipModeByteArrayIndex++;
                            }
                        }
                    }
                }
                // Bits 0 and 1 are always set on encode, even when the mode parameter is missing.
                arrayValueFrom2SpareBytes[0] = true;
                arrayValueFrom2SpareBytes[1] = true;

                arrayValueFrom2SpareBytes.CopyTo(spareByte, 0);
                // Only the two leading bytes are rewritten. The remaining 64 bytes are sent as
                // they already are in _data.
                Array.Copy(spareByte, 0, _data, 0, spareByte.Length);
                index = spareByte.Length;
            }
            catch (Exception)
            {
            }
            #endregion
            base.EncodeData(ref dataToEncode);
        }
        /// <summary>
        /// Decode data.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            base.DecodeData(ref uploadedData, currentUsecase);
            IConfiguration ramConfigurationFolder = GetConfiguration();
            byte[] ipDnsBackupInfo = new byte[32];
            int index = 0;

            // Bits 2 and 3 of byte 0 carry the 2-bit mode written by EncodeData.
            BitArray btIpmode = new BitArray(new byte[] { Data[index], Data[index + 1] });

            // Index needs to be incremented. As this is the 1+ 1(2*Byte) which considered to be Spare byte
            index = 2;

            Array.Copy(Data, index, ipDnsBackupInfo, 0, ipDnsBackupInfo.Length);
            index += ipDnsBackupInfo.Length;

            string parameterId = GetIPAddressAssignmentModeParameterId();
            if (null != ramConfigurationFolder)
            {
                var ipMode = ramConfigurationFolder.GetParameter(parameterId);
                if (null != ipMode)
                {
                    var valueAttribute = ipMode.GetAttribute("Value");
                    if (null != valueAttribute)
                    {
                        BitArray barr = new BitArray(valueAttribute.AsBytes());
                        // The field is cleared so that only the two mode bits are set, placed in
                        // the lowest positions so the value reads 0 to 3 before mapping.
                        barr.SetAll(false);
                        int ipModeBtCountLocal = 0;
                        for (int i = 2; i <= 3; i++) // Represents Only 2 bits for IpModeByte starting from index 2 and ending at index 3
                        {
                            barr[ipModeBtCountLocal] = btIpmode[i];
                            ipModeBtCountLocal++;
                        }

                        short typedValue = (short)ToInt(ref barr);
                        short valueToDecode;
                        // The field is mapped back to the RAM value, for example block 1 maps to
                        // RAM 0. Every 2-bit value has an entry.
                        if (ipModeInIPCLAndDrive.TryGetValue(typedValue, out valueToDecode))
                            UpdateAttributeValue(valueAttribute, valueToDecode);
                    }
                }
            }
        }
        #region PrivateMethods
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns></returns>
        private IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("RAM");
        }

        /// <summary>
        /// Gets the ip address assignment mode parameter identifier.
        /// </summary>
        /// <returns></returns>
        private string GetIPAddressAssignmentModeParameterId()
        {
            return "IM00";
        }
        #endregion
    }
}
