/*
 * Converts the IP address assignment mode between a two-bit field in the first 16-bit word of this
 * section's Data and the "Value" attribute of one parameter in the RAM configuration. EncodeData
 * reads the current word, writes the mode into bits 2 and 3, sets bits 0 and 1, writes the word
 * back and only then calls the base encoder. DecodeData calls the base decoder first and then
 * copies bits 2 and 3 back into the parameter. The two dictionaries built in the constructor
 * translate between the parameter's numbering and the numbering in those bits, one per direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet.EtherNet
{
    public class IPAM : EtherNetSection
    {
        /// <summary>
        /// Maps the two-bit value read from the device to the parameter value (0→2, 1→0, 2→1, 3→3);
        /// used only by DecodeData.
        /// </summary>
        private Dictionary<short, short> ipModeInIPCLAndDrive;
        /// <summary>
        /// Inverse of ipModeInIPCLAndDrive, keyed by the parameter value (2→0, 0→1, 1→2, 3→3), so a
        /// value written by EncodeData decodes back to itself; used only by EncodeData.
        /// </summary>
        private Dictionary<short, short> ipModeInDriveAndIPCL;

        public IPAM(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants, AdvancedBoardType advancedBoardType) : base(deviceParametersModel, etherNetConfConstants, advancedBoardType)
        {
            this.ipModeInIPCLAndDrive = new Dictionary<short, short>();
            this.ipModeInIPCLAndDrive.Add(0, 2);
            this.ipModeInIPCLAndDrive.Add(1, 0);
            this.ipModeInIPCLAndDrive.Add(2, 1);
            this.ipModeInIPCLAndDrive.Add(3, 3);

            this.ipModeInDriveAndIPCL = new Dictionary<short, short>();
            this.ipModeInDriveAndIPCL.Add(2, 0);
            this.ipModeInDriveAndIPCL.Add(0, 1);
            this.ipModeInDriveAndIPCL.Add(1, 2);
            this.ipModeInDriveAndIPCL.Add(3, 3);
        }

        /// <summary>
        /// Virtual so a subclass can read the mode parameter from another configuration; EncodeData
        /// tolerates a null result, and in that case the mode bits keep their current content.
        /// </summary>
        protected virtual IConfiguration GetConfiguration()
        {
            return deviceParametersModel.GetConfiguration("RAM");
        }

        /// <summary>
        /// Encode the data.
        /// </summary>
        /// <param name="datatoEncode">The datato encode.</param>
        public override void EncodeData(ref byte[] datatoEncode)
        {
            IConfiguration ipCconfiguration = GetConfiguration();

            int index = 0;
            byte[] tempByte = new byte[2];
            tempByte[0] = this.Data[index];
            tempByte[1] = this.Data[index + 1];

            // Starts from the word already in Data, so bits 4–15 pass through unchanged; BitArray
            // numbers byte 0's least significant bit as bit 0 and byte 1's bits as 8–15.
            BitArray bitArrayIpAssignment = new BitArray(tempByte);
            index = 2;

            #region IP Address Assignment Mode parameters

            string parameterIpAssignmentMode = GetIPAddressAssignmentModeParameterId();
            IParameter ipAssignmentModeParameter = ipCconfiguration?.GetParameter(parameterIpAssignmentMode);
            if (ipAssignmentModeParameter != null)
            {
                IExtendedAttribute ipAssignmentModeAttribute = ipAssignmentModeParameter.GetAttribute("Value");

                if (ipAssignmentModeAttribute != null)
                {
                    short ipAssignmentModeValue;
                    // A value that does not parse leaves ipAssignmentModeValue at 0, which the map
                    // turns into mode bits 1.
                    short.TryParse(ipAssignmentModeAttribute.AsObject().ToString(), out ipAssignmentModeValue);
                    short ipModeValue;
                    // Values outside 0–3 have no entry, so bits 2 and 3 are left as they were
                    // read.
                    if (this.ipModeInDriveAndIPCL.TryGetValue(ipAssignmentModeValue, out  ipModeValue))
                    {
                        // Bit i of the int is bit i of the mode, so for example parameter value 0
                        // → mode 1 → bit 2 set, bit 3 cleared.
                        BitArray bitArrayIpMode = new BitArray(new int[] { ipModeValue });
                        int j = 2;
                        for (int i = 0; i <= 1; i++)
                        {
                            bitArrayIpAssignment[j] = bitArrayIpMode[i];
                            j++;
                        }
                    }
                }
            }


            // Bits 0 and 1 are set on every encode, whether or not the mode parameter was found.
            bitArrayIpAssignment[0] = true;
            bitArrayIpAssignment[1] = true;

            #endregion IP Address Assignment Mode parameters

            // Writes the modified bits back into the two bytes and copies them over the first two
            // bytes of the section data before the base encoder runs.
            bitArrayIpAssignment.CopyTo(tempByte, 0);
            Array.Copy(tempByte, 0, this.data, 0, tempByte.Length);
            index = tempByte.Length;

            base.EncodeData(ref datatoEncode);
        }

        /// <summary>
        /// Decode the IP adress assingment.
        /// </summary>
        /// <param name="uploadedData">The uploaded data.</param>
        /// <param name="currentUsecase">The current usecase.</param>
        public override void DecodeData(ref byte[] uploadedData, string currentUsecase)
        {
            // Runs first so that the Data read below already holds the uploaded bytes.
            base.DecodeData(ref uploadedData, currentUsecase);

            IConfiguration ipCconfiguration = GetConfiguration();

            byte[] ipAddressValue = new byte[32];
            int index = 0;
            BitArray bitArrayIpAssignment = new BitArray(new byte[] { this.Data[index], this.Data[index + 1] });
            index = 2;
            Array.Copy(this.Data, index, ipAddressValue, 0, ipAddressValue.Length);
            index += ipAddressValue.Length;

            #region IP Address Assignment Mode parameters

            string parameterIpAssignmentMode = GetIPAddressAssignmentModeParameterId();
            IParameter ipAssignmentModeParameter = ipCconfiguration.GetParameter(parameterIpAssignmentMode);
            if (ipAssignmentModeParameter != null)
            {
                IExtendedAttribute ipAssignmentModeAttribute = ipAssignmentModeParameter.GetAttribute("Value");
                if (ipAssignmentModeAttribute != null)
                {
                    // Sized to match the attribute's byte length, then cleared, so only bits 0 and
                    // 1 can be set when it is converted to a number.
                    BitArray bitArrayAssignment = new BitArray(ipAssignmentModeAttribute.AsBytes());
                    bitArrayAssignment.SetAll(false);

                    int j = 2;

                    // values are shifted to actual position which we had already reflected in bitarray
                    // and initialising arrays to false
                    for (int i = 0; i <= 1; i++)
                    {
                        // Moves the device's bits 2 and 3 down to bits 0 and 1, the reverse of the
                        // shift done in EncodeData.
                        bitArrayAssignment[i] = bitArrayIpAssignment[j];
                        j++;
                    }

                    short ipAssignmentModeValue = (short)EtherNetSection.ToInt(ref bitArrayAssignment);
                    short ipAssignmentModeEnumValue;
                    // Only values 0–3 have an entry; any other result leaves the attribute
                    // unchanged.
                    if (this.ipModeInIPCLAndDrive.TryGetValue(ipAssignmentModeValue, out  ipAssignmentModeEnumValue))
                    {
                        UpdateAttributeValue(ipAssignmentModeAttribute, ipAssignmentModeEnumValue);
                    }
                }
            }

            #endregion IP Address Assignment Mode parameters
        }

        /// <summary>
        /// Gets the parameter id for the Ip address assignment mode.
        /// </summary>
        /// <returns>Parameter id.</returns>
        protected virtual string GetIPAddressAssignmentModeParameterId()
        {
            // Shared by EncodeData and DecodeData, so an override changes both directions at once.
            return "IM00";
        }
    }
}
