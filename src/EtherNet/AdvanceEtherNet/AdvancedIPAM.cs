/*
 * Packs and unpacks the 66-byte advanced IP-address-assignment block handled through
 * EtherNetSection. EncodeData reads the RAM parameter IM10, maps its value through one table, and
 * writes the two-bit result into bits 2 and 3 of the block's first word. It then forces bits 0 and
 * 1 on and hands the buffer to the base encoder. DecodeData calls the base decoder first, reads
 * bits 2 and 3 back, maps them through the reverse table and stores the result in the same
 * parameter. Exceptions in either direction are swallowed.
 */
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EtherNet.AdvanceEtherNet
{
    public class AdvancedIPAM : EtherNetSection
    {
        #region Fields

        /// <summary>
        /// Maps the two-bit code read from the block (key) to the IM10 parameter value (value),
        /// e.g. code 0 becomes value 2; it is the exact inverse of ipModeInDriveAndIPCL.
        /// </summary>
        private Dictionary<short, short> ipModeInIPCLAndDrive;

        /// <summary>
        /// Maps an IM10 parameter value to the two-bit code written into the block, e.g. value 2 is
        /// written as code 0, while 3 stays 3 in both tables.
        /// </summary>
        private Dictionary<short, short> ipModeInDriveAndIPCL;

        #endregion

        #region Constructors

        public AdvancedIPAM(IModel deviceParametersModel,
                            EtherNetConfConstants etherNetConfConstants)
            : base(deviceParametersModel, etherNetConfConstants)
        {
            // The two tables must stay inverses of each other, or a value written by EncodeData
            // will not decode back to itself.
            ipModeInIPCLAndDrive = new Dictionary<short, short> { { 0, 2 }, { 1, 0 }, { 2, 1 }, { 3, 3 } };
            ipModeInDriveAndIPCL = new Dictionary<short, short> { { 2, 0 }, { 0, 1 }, { 1, 2 }, { 3, 3 } };
        }

        #endregion

        protected override byte[] Data
        {
            get
            {
                if (_data == null)
                {
                    // Allocated once on first access and then shared by encode and decode.
                    _data = new byte[66];//2+32+32//
                }

                return _data;
            }
        }
        #region Overridden methods

        public override void EncodeData(ref byte[] datatoEncode)
        {
            try
            {
                IConfiguration ramConfiguration = GetConfiguration();
                int index = 0;
                byte[] ipMode = new byte[2];
                // The current first word is copied in, so every bit other than 0 to 3 keeps its
                // value.
                ipMode[0] = this.Data[index];
                ipMode[1] = this.Data[index + 1];
                BitArray ipModeArray = new BitArray(ipMode);
                index = 2;
                var parameterId = GetIPAddressAssignmentModeParameterId();
                var ipModeIPCL = ramConfiguration.GetParameter(parameterId);
                if (ipModeIPCL != null)
                {
                    var driveAttribute = ipModeIPCL.GetAttribute("Value");
                    if (driveAttribute != null)
                    {
                        short ipModeValue;
                        // If parsing fails, ipModeValue is 0, which the table maps to code 1.
                        short.TryParse(driveAttribute.AsObject().ToString(), out ipModeValue);
                        short dataModeValue;
                        if (ipModeInDriveAndIPCL.TryGetValue(ipModeValue, out dataModeValue))
                        {
                            // A BitArray over an int holds 32 bits with bit 0 least significant,
                            // and only bits 0 and 1 are used; e.g. code 2 (binary 10) puts 0 in
                            // bit 2 and 1 in bit 3.
                            var bitArray = new BitArray(new int[] { dataModeValue });
                            int j = 0;
                            for (int i = 2; i <= 3; i++)
                            {
                                ipModeArray[i] = bitArray[j];
                                j++;
                            }
                        }
                    }
                }
                // Set even when the parameter, attribute or lookup is missing; in that case bits 2
                // and 3 keep their previous values.
                ipModeArray[0] = true;
                ipModeArray[1] = true;
                ipModeArray.CopyTo(ipMode, 0);

                // Writes through _data directly, which the Data getter above has already
                // allocated.
                Array.Copy(ipMode, 0, this._data, 0, ipMode.Length);
                index = ipMode.Length;
            }
            catch (Exception) { }
            // Runs even after a swallowed exception, so the base encoder gets the buffer in
            // whatever state it reached.
            base.EncodeData(ref datatoEncode);
        }

        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Called before the buffer is read, so the bits below come from whatever the base
            // decoder left in Data.
            base.DecodeData(ref uploadedData, currentUsecase);
            try
            {
                IConfiguration ipamConfiguration = GetConfiguration();
                var ipModeBits = new byte[32];
                int offset = 0;
                BitArray firstWordBits = new BitArray(new byte[] { Data[offset], Data[offset + 1] });
                offset = 2;
                Array.Copy(Data, offset, ipModeBits, 0, ipModeBits.Length);
                offset += ipModeBits.Length;
                var parameterId = GetIPAddressAssignmentModeParameterId();

                var hardplugOverrideParamter = ipamConfiguration.GetParameter(parameterId);
                if (hardplugOverrideParamter != null)
                {
                    var ramAttrinbute = hardplugOverrideParamter.GetAttribute("Value");
                    if(ramAttrinbute != null)
                    {
                        var ipModeArray = new BitArray(ramAttrinbute.AsBytes());
                        // Only the array's length comes from the attribute's bytes; all bits are
                        // cleared so that only the two mode bits remain.
                        ipModeArray.SetAll(false);

                        int j = 0;
                        for (int i = 2; i <= 3; i++)
                        {
                            // Bits 2 and 3 of the first word become bits 0 and 1 of the array
                            // passed to ToInt.
                            ipModeArray[j] = firstWordBits[i];
                            j++;
                        }
                        short ipMode = (short) this.ToInt(ref ipModeArray);
                        short ipValue;
                        // A result with no entry leaves the parameter unchanged; e.g. code 1 is
                        // stored as value 0.
                        if (ipModeInIPCLAndDrive.TryGetValue(ipMode, out ipValue))
                        {
                            UpdateAttributeValue(ramAttrinbute, ipValue);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region Private functions

        private ParametersManager.Valorizations.Configurations.IConfiguration GetConfiguration()
        {
            return this.deviceParametersModel.GetConfiguration("RAM");
        }

        private String GetIPAddressAssignmentModeParameterId()
        {
            return "IM10";
        }

        #endregion

        protected override ushort HeaderIndex => EtherNetConfConstants.IPAM_Advanced_HeaderIndex;

        protected override ushort DataIndex => EtherNetConfConstants.IPAM_Advanced_DataIndex;
    }
}
