/*
 * Decodes raw identification and compatibility data and writes the result onto the drive
 * identification attributes of the temp topology, all through the device brick given to the
 * constructor. ParseCompatData turns a byte block into up to 31 big-endian words.
 * UpdateToplogyData writes the first 27 of those words as decimal strings, one per path in
 * CompatAttributes, then derives the drive family from word 14. The version formatters and byte
 * helpers split a 16-bit value into bytes and hex nibbles. The device reference is the only state;
 * the get and set helpers return quietly when it is null, while UpdateToplogyData and
 * UpdateFamilyInfo dereference it and would throw.
 */
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tools;
using KernelInterfaces;
using BriraTix.Identification;
using RENLAVO.SysDev.Architecture;
using FortisDtmKernelPanels.TopologyPanel;
using ReferenceInfo = K2Dtm.Common.TopologyDataModel.ReferenceInfo;

namespace BriraTix.ImportExport
{
    /// <summary>
    /// Decodes identification and compatibility data into words and version strings, and writes
    /// drive identification attributes on the temp topology.
    /// </summary>
    public class HelperTool
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every attribute read and write in
        /// this class goes to the same device's ParametersManager.
        /// </summary>
        IDeviceBrick _systemDevice;
        /// <summary>
        /// Joined, Model and IdentificationPath give the same prefix that the attribute paths in
        /// this class spell out in full.
        /// </summary>
        private const string Model = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp";
        private const string IdentificationPath = "|PRM#Drive_Identification|ATB#Drive_";
        /// <summary>
        /// The brick is stored without a null check; a null brick is accepted here and only fails
        /// later in the methods that do not guard against it.
        /// </summary>
        public HelperTool(IDeviceBrick deviceBrick)
        {
            _systemDevice = deviceBrick;
        }

        #region Compatibility

        // Compatibility Attribute List
        static readonly string[] CompatAttributes = new string[] {
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "PN0",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "PN1",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "SPN",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "SFE1",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "SFE2",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "SFE3",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "SFE4",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "VGP",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "VFDC",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "C1CT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CTVU",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "NCV",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "VCAL",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "PWVU",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "PWT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O1CT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O1CG",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O2CT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O2CG",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CODA",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CODB",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CODC",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "OCCT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CRC1",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "CRC2",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O3CT",
            "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + "O3CG"
        };

        /// <summary>
        /// Values 0 to 18 match the positions of the same names in CompatAttributes and in the word
        /// array that UpdateToplogyData writes; for example PWT is 14, the index read for the
        /// family.
        /// </summary>
        public enum CompatibilityEnum
        {
            PN0 = 0,
            PN1 = 1,
            SPN = 2,
            SFE1 = 3,
            SFE2 = 4,
            SFE3 = 5,
            SFE4 = 6,
            VGP = 7,
            VFDC = 8,
            C1CT = 9,
            CTVU = 10,
            NCV = 11,
            VCAL = 12,
            PWVU = 13,
            PWT = 14,
            O1CT = 15,
            O1CG = 16,
            O2CT = 17,
            O2CG = 18,
            O3CT = 19,
            O3CG = 20,
            CODA = 21,
            CODB = 22,
            CODC = 23,
            OCCT = 24
        }

        /// <summary>
        /// Drops the first 8 bytes and the last 4, then reads big-endian 16-bit words. At most 31
        /// words are filled, so index 31 stays 0. Input shorter than 12 bytes throws.
        /// </summary>
        public ushort[] ParseCompatData(byte[] compatData)
        {
            //+8 is to filter downloaded info. Not need this data at this location
            byte[] rawData = new byte[compatData.Length - (8 + 4)];
            // For example, a 76-byte input gives a 64-byte rawData holding bytes 8 to 71, which is
            // 32 word pairs, although the loop below fills only 31 of them.
            System.Array.Copy(compatData, 8, rawData, 0, rawData.Length);

            // The result always has 32 slots, whatever the input length, so a short input leaves
            // trailing zeros; a 20-byte input gives 8 raw bytes, 4 words, and zeros from index 4
            // on.
            ushort[] byteVal = new ushort[32];

            

            // One two-byte buffer is refilled on each pass; BitConverter reads it at once, so the
            // previous word is never overwritten before it is stored.
            byte[] byteval = new byte[2];
            // Integer division drops an odd trailing byte of rawData, so it never reaches the
            // result.
            for (int i = 0; i < rawData.Length / 2; i++)
            {

                if (i == 31)
                {
                    break;
                }
                // The bytes are swapped, so BitConverter yields big-endian order on little-endian
                // hosts. For example, bytes 0x01 0x23 give 0x0123.
                byteval[0] = rawData[i * 2 + 1];
                byteval[1] = rawData[i * 2];
                byteVal[i] = BitConverter.ToUInt16(byteval, 0);
            }

            return byteVal;
        }
        #endregion

        
        #region Firmware

        /// <summary>
        /// Uses only the high byte, and the low-byte digits are replaced by the literal "XX". For
        /// example, 0x1234 gives "V1.2IEXX".
        /// </summary>
        public string FormatFirmwareVersionToString(UInt16 productVersionCoupled)
        {
            // The least significant byte is computed but takes no part in the returned string.
            byte productVersionMostSignificant = GetMostSignificantByte(productVersionCoupled);
            byte productVersionLeastSignificant = GetLeastSignificantByte(productVersionCoupled);

            // 0xVVRR MMmm
            byte productVersionMajorHiNibble = (byte)((productVersionMostSignificant >> 4) & 0x0F);
            byte productVersionMajorLoNibble = (byte)(productVersionMostSignificant & 0x0F);

            // ToString("X") prints a nibble above 9 as an uppercase letter, so 0xAB00 gives
            // "VA.BIEXX".
            return "V" + productVersionMajorHiNibble.ToString("X") +
                    "." +       // Sep between Major and Minor
                    productVersionMajorLoNibble.ToString("X") + "IEXX";
        }
        #endregion

        #region Version

        /// <summary>
        /// Format from ushort Firmware version to string version.
        /// </summary>
        public string FormatVersionToString(UInt16 productVersionCoupled)
        {
            byte productVersionMostSignificant = GetMostSignificantByte(productVersionCoupled);
            byte productVersionLeastSignificant = GetLeastSignificantByte(productVersionCoupled);

            // 0xVVRR MMmm
            byte productVersionMajorHiNibble = (byte)((productVersionMostSignificant >> 4) & 0x0F);
            byte productVersionMajorLoNibble = (byte)(productVersionMostSignificant & 0x0F);
            byte productVersionMinorHiNibble = (byte)((productVersionLeastSignificant >> 4) & 0x0F);
            byte productVersionMinorLoNibble = (byte)(productVersionLeastSignificant & 0x0F);

            // Each nibble becomes one hex digit, so 0x1234 gives "V1.2IE34" and 0x0A0F gives
            // "V0.AIE0F".
            return "V" + productVersionMajorHiNibble.ToString("X") +
                    "." +       // Sep between Major and Minor
                    productVersionMajorLoNibble.ToString("X") + "IE" +
                    productVersionMinorHiNibble.ToString("X") +
                    productVersionMinorLoNibble.ToString("X");
        }

        #endregion

        #region Byte and Short Conversion
        public byte GetLeastSignificantByte(UInt16 code)
        {
            // Masking keeps only bits 0 to 7; for example, 0x1234 gives 0x34.
            return (byte)(code & 0x00FF);
        }

        public byte GetMostSignificantByte(UInt16 code)
        {
            // Shifting right by 8 keeps bits 8 to 15; for example, 0x1234 gives 0x12.
            return (byte)((code >> 8) & 0x00FF);
        }

        /// <summary>
        /// Big-endian pairing. Returns null for an empty or odd-length array, so callers must check
        /// for null.
        /// </summary>
        public UInt16[] ByteToShort(byte[] bytesArray)
        {
            UInt16[] count = null;
            // A null array throws on the Length read, since there is no null check before it.
            if ((bytesArray.Length != 0) && (bytesArray.Length % 2 == 0)) // array length should be in multiple of 2.
            {
                int wordCount = bytesArray.Length / 2;

                count = new UInt16[wordCount];
                for (int i = 0; i < wordCount; i++)
                {
                    // For example, bytes { 0x12, 0x34, 0x56, 0x78 } give { 0x1234, 0x5678 }; on a
                    // little-endian host this is the same word order that ParseCompatData produces
                    // with its swap.
                    count[i] = GetWord(bytesArray[i * 2], bytesArray[i * 2 + 1]);
                }
            }

            return count;
        }

        /// <summary>
        /// The bytes are promoted to int before the shift, so the high byte is not lost, and the
        /// cast keeps the 16 result bits.
        /// </summary>
        protected static UInt16 GetWord(byte firstByte, byte secondByte)
        {
            // For example, 0x12 and 0x34 give 0x1234.
            return (UInt16)((firstByte << 8) | secondByte);
        }
        #endregion

        #region Attribute/Property handling

        /// <summary>
        /// Returns an empty string when there is no device or no attribute, so missing and blank
        /// cannot be told apart.
        /// </summary>
        internal string GetAttributeValue(string attributeId)
        {
            string retValue = string.Empty;
            if (_systemDevice != null)
            {
                // The id is appended to the shared prefix, so "VGP" reads ATB#Drive_VGP, the same
                // attribute that UpdateToplogyData writes from word 7.
                var attribute = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + attributeId);
                if (attribute != null)
                    retValue = attribute.AsString();
            }
            return retValue;
        }

        /// <summary>
        /// Acts only when value is a dictionary of ReferenceInfo; any other value, null included,
        /// is ignored without error.
        /// </summary>
        internal void SetAttributeValue(object value, bool persistValue)
        {
            if (_systemDevice is null)
                return;
            // Each entry overwrites the same attributes, so only the last value in the dictionary
            // remains.
            if (value is IDictionary<string, ReferenceInfo> mechItems)
            {
                // The loop walks a list built from the values rather than the dictionary itself.
                foreach (var item in mechItems.Values.ToList())
                {
                    // Each of the six attributes is looked up again for every item, and any path
                    // that does not resolve is skipped while the rest are still written.
                    var attribute = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference");
                    if (attribute != null)
                    {
                        attribute.ChangeFrom(this, item.Reference, persistValue);
                    }

                    var attribute1 = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_HardwareType");
                    if (attribute1 != null)
                    {
                        attribute1.ChangeFrom(this, item.Family, persistValue);
                    }

                    var attribute2 = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_HP");
                    if (attribute2 != null)
                    {
                        attribute2.ChangeFrom(this, item.HP, persistValue);
                    }

                    var attribute3 = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Power");
                    if (attribute3 != null)
                    {
                        // Nominal power is stored as text made of Power, a slash and HP; a Power
                        // of 7.5 and an HP of 10 give "7.5/10".
                        attribute3.ChangeFromString(this, item.Power + "/" + item.HP, persistValue);
                    }

                    var attribute4 = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Nominal Current");
                    if (attribute4 != null)
                    {
                        // Unlike power and voltage, current is passed as the raw object through
                        // ChangeFrom rather than built into a string.
                        attribute4.ChangeFrom(this, item.Current, persistValue);
                    }

                    var attribute5 = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Supply Voltage");
                    if (attribute5 != null)
                    {
                        // The voltage text is ThreePhase followed by a fixed suffix, so a
                        // ThreePhase of 400 gives "400/Three Phase".
                        attribute5.ChangeFromString(this, item.ThreePhase + "/Three Phase", persistValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one identification attribute named by its suffix; a null device or a path that
        /// does not resolve makes the call do nothing.
        /// </summary>
        internal void SetAttributeValue(string attributeId, object value, bool persistValue)
        {
            if (_systemDevice != null)
            {
                var attribute = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_" + attributeId);
                if (attribute != null)
                    attribute.ChangeFrom(this, value, persistValue);
            }
        }

        #endregion

        #region parameter Change to identification file

        /// <summary>
        /// identificationValues must hold at least as many entries as CompatAttributes, 27, or
        /// indexing throws. Index 14 is read as the PWT value for the family.
        /// </summary>
        internal void UpdateToplogyData(ushort[] identificationValues)
        {
            // The loop runs over CompatAttributes, so of the 32 words from ParseCompatData only
            // indices 0 to 26 are written, and words 27 to 31 are ignored.
            for (int index = 0; index < CompatAttributes.Length; index++)
            {
                var attribute = _systemDevice.ParametersManager.GetAttribute(CompatAttributes[index]);
                if (attribute != null)
                {
                    // Each word is written as a decimal string and always persisted; for example,
                    // 0x0013 is stored as "19".
                    attribute.ChangeFromString(this, identificationValues[index].ToString(), true);
                }
            }
            // The family is derived after all words are written, from the same word 14 that was
            // just stored in the PWT attribute.
            UpdateFamilyInfo(identificationValues[14]);
        }

        /// <summary>
        /// Unlisted PWT values set the family to an empty string and leave the product name
        /// unchanged. The standard-mode flag is always set to "NO".
        /// </summary>
        public void UpdateFamilyInfo(ushort pwtValue)
        {
            string familyAttributeId = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family";
            string ismcDriveStandardModeAttributeId = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
            string productNameAttributeId = "MDL#Topology|CFG#MCE_Temp|PRM#MCE_Identification|ATB#MCE_Name";

            string familyType = string.Empty;
            // The product name attribute is looked up once before the switch; if it does not
            // resolve, the family is still written but no name is set.
            var driveProductNameAttribute = _systemDevice.ParametersManager.GetAttribute(productNameAttributeId);

            // For example, 11 sets the family to "MCECompact" and the name to "MCE Compact Drive",
            // while 10 sets "Standard" and does not touch the name.
            switch (pwtValue)
            {
                case 10:
                    familyType = "Standard";
                    break;
                case 11:
                    familyType = "MCECompact";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "MCE Compact Drive", true);
                    }
                    break;
                case 13:
                    familyType = "MCELHD";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "MCE Low harmonic drive", true);
                    }
                    break;
                case 27:
                    familyType = "APMStandard";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "APM Standard Module", true);
                    }
                    break;
                case 28:
                    familyType = "APMLowHarmonic";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "APM Low Harmonic", true);
                    }
                    break;
                case 29:
                    familyType = "APMLStandard";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "APM Liquid", true);
                    }
                    break;
                case 19:
                    familyType = "FSP";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "Floor Standing Drive", true);
                    }
                    break;
                case 20:
                    familyType = "MultiDrive";
                    if (driveProductNameAttribute != null)
                    {
                        driveProductNameAttribute.ChangeFromString(this, "MCE Multi Drive", true);
                    }
                    break;
            }

            // The family attribute is written even when no case matched, which stores an empty
            // string over any earlier value.
            var familyAttribute = _systemDevice.ParametersManager.GetAttribute(familyAttributeId);
            if (familyAttribute != null)
            {
                familyAttribute.ChangeFromString(this, familyType, true);
            }

            var ismcDriveStandardModeAttribute = _systemDevice.ParametersManager.GetAttribute(ismcDriveStandardModeAttributeId);
            if (ismcDriveStandardModeAttribute != null)
            {
                ismcDriveStandardModeAttribute.ChangeFromString(this, "NO", true);
            }
        }


        #endregion
    }
}
