/*
 * Encodes a security policy into bytes for download and writes security data read back from a
 * device into the parameter model. Both directions fetch the same custom parameter through
 * GetSecurityPolicyCustomParameter, and each does nothing with it when it is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Parameters;
using SecurityFileEncoder.SecurityPolicyFileEncoder;

namespace SecurityFileEncoder.SecurityPolicyFileEncoderForProfinet
{
    public class SecurityPolicyFileEncoderForProfinet : SecurityEncoderBase
    {
        protected override string SecurityPolicyParameterPath
        {
            get { return "MDL#DeviceParameters|CFG#SecurityPolicyConfiguration|PRM#SecurityPolicyPrmOption"; }
        }

        protected override SlotId SlotId
        {
            get { return SlotId.SlotId3; }
        }

        protected override byte[] PrepareFileToDownLoad()
        {
            List<byte> encodedSecurityPolicyData =
                new List<byte>() { 0x00, 0x01, 0x01, 0x01, 0x01, 0x02, 0x06, 0x04, 0x01, 0x00, 0x05, 0x01, 0x00, 0x03, 0x12, 0x0C, 0x06, 0x01, 0x01, 0x01, 0x01, 0x01, 0x08, 0x0D, 0x08, 0x05, 0x41, 0x44, 0x4D, 0x49, 0x4E, 0xFF, 0x00 };
            CALSecurityPolicyParameters calSecurityPolicyParameter = GetSecurityPolicyCustomParameter();
            if (calSecurityPolicyParameter != null)
            {
                // Inserting at index 5 shifts the later bytes right, so the 33-byte template
                // becomes 34 bytes with the flag (1 or 0) at position 5; without a parameter the
                // array stays 33 bytes with no flag.
                encodedSecurityPolicyData.Insert(5, Convert.ToByte(calSecurityPolicyParameter.SecurityEnabled));
            }

            return encodedSecurityPolicyData.ToArray();
        }

        protected override void UpdateDataToParameterModel(SecurityPolicyData securityData)
        {
            CALSecurityPolicyParameters calParameter = GetSecurityPolicyCustomParameter();
            if (calParameter != null && securityData != null)
            {
                // The enum's ToString gives its member name, so slot 3 is stored as "SlotId3".
                calParameter.SetAttributeValue("SlotId", SlotId.ToString());
                if (securityData.ChannelSecurityPolicy?.Length >= 1)
                {
                    // Only byte 0 is read, and any nonzero value becomes true, stored as "True" or
                    // "False".
                    calParameter.SetAttributeValue("SecurityEnabled", BitConverter.ToBoolean(securityData.ChannelSecurityPolicy, 0).ToString());
                }

                string loginId = Encoding.Default.GetString(securityData.UserLoginId);
                if (!string.IsNullOrEmpty(loginId))
                {
                    calParameter.SetAttributeValue("LoginId", loginId);
                }
                // The attribute values set above are committed together here.
                calParameter.ApplyAttributeChanges();
            }
        }
    }
}
