/*
 * Moves drive identification data into the system device's parameter model under a fixed
 * Topology/Drive_Identification attribute prefix. ParseCompatData turns a raw compatibility frame
 * into 16-bit words. UpdateTopologyData writes those words by position into the compatibility
 * attributes and then sets the family and standard-mode attributes. The other methods read or
 * write single identification attributes by name, with this handler passed as the change source. A
 * null device leaves reads empty and skips the attribute writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using AtsBasicDtmModel.TopologyDataModel;

namespace AtsBasicSystemServices.ServiceHelper
{
    public class ImportDataHandler
    {
        #region Variables
        /// <summary>
        /// This prefix is joined with IdentificationPath and an attribute name to build every
        /// attribute id this class touches.
        /// </summary>
        private const string Model = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp";

        private const string IdentificationPath = "|PRM#Drive_Identification|ATB#Drive_";

        private readonly IDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Position i in this array receives word i from UpdateTopologyData, so the order here
        /// decides which parsed word lands in which attribute.
        /// </summary>
        private readonly string[] _compatAttributes = new string[]
        {
            Model + IdentificationPath + "PN0",
            Model + IdentificationPath + "PN1",
            Model + IdentificationPath + "SPN",
            Model + IdentificationPath + "SFE1",
            Model + IdentificationPath + "SFE2",
            Model + IdentificationPath + "SFE3",
            Model + IdentificationPath + "SFE4",
            Model + IdentificationPath + "VGP",
            Model + IdentificationPath + "VFDC",
            Model + IdentificationPath + "C1CT",
            Model + IdentificationPath + "CTVU",
            Model + IdentificationPath + "NCD",
            Model + IdentificationPath + "SCAL",
            Model + IdentificationPath + "PWVU",
            Model + IdentificationPath + "PWT",
            Model + IdentificationPath + "O1CT",
            Model + IdentificationPath + "O1CG"
        };
        #endregion

        #region Constructor
        public ImportDataHandler(SystemDeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrick = systemDeviceBrick;

        }
        #endregion

        #region Public Methods
        public ushort[] ParseCompatData(byte[] compatData)
        {
            // The first 8 bytes and the last 4 are dropped: data keeps Length - 12 bytes starting
            // at offset 8. Frames shorter than 12 bytes make the array size negative and throw
            // before the try block.
            int skip = 12;
            int start = 8;
            byte[] data = new byte[compatData.Length - skip];
            Array.Copy(compatData, start, data, 0, data.Length);
            // Holds 25 words, but at most 24 are decoded, so the last slot and any slots past the
            // available data stay 0.
            ushort[] parsedData = new ushort[25];
            byte[] temp = new byte[2];
            try
            {
                for (int i = 0; i < data.Length / 2; i++)
                {
                    if (i == 24)
                        break;
                    // Swapping the pair before BitConverter on a little-endian host reads each
                    // word big-endian, so bytes 0x01, 0x2C give 300. An odd trailing byte is
                    // ignored.
                    temp[0] = data[i * 2 + 1];
                    temp[1] = data[i * 2];
                    parsedData[i] = BitConverter.ToUInt16(temp, 0);
                }
            }
            catch (Exception)
            {

            }
            return parsedData;
        }

        public string GetAttributeValue(string attributeId)
        {
            string result = string.Empty;
            // Returns empty when the device, its parameters manager or the attribute is missing.
            IAttribute attriRef = _systemDeviceBrick?.ParametersManager?.GetAttribute(Model + IdentificationPath + attributeId);
            if (attriRef != null)
            {
                result = attriRef.AsString();
            }
            return result;
        }

        public void SetIdentificationAttributeValue(object value)
        {
            if (_systemDeviceBrick != null)
            {
                if (value is IDictionary<string, ReferenceInfo> driveIdentificationData)
                {
                    // Every entry writes the same three attributes, so with several entries the
                    // last one's values remain. The values are copied with ToList before any
                    // writes.
                    foreach (var identificationInfo in driveIdentificationData.Values.ToList())
                    {
                        _systemDeviceBrick.ParametersManager.GetAttribute(Model + IdentificationPath + "Reference")?.
                            ChangeFrom(this, identificationInfo.Reference, true);
                        _systemDeviceBrick.ParametersManager.GetAttribute(Model + IdentificationPath + "Displayed Reference")?.
                            ChangeFrom(this, identificationInfo.Reference, true);
                        _systemDeviceBrick.ParametersManager.GetAttribute(Model + IdentificationPath + 
                                                                          "Nominal Current")?.ChangeFrom(this, identificationInfo.MaxCurrent, true);
                    }
                }
            }
        }
        public void SetAttributeValue(string attributeId,object value)
        {
            if (_systemDeviceBrick != null)
            {
                _systemDeviceBrick.ParametersManager.GetAttribute(Model + IdentificationPath + attributeId)?.ChangeFrom(this, value, true);
            }
        }

        public void UpdateTopologyData(ushort[] identificationValues)
        {
            for (int i = 0 ; i < _compatAttributes.Length; i++)
            {
                // A null device short-circuits the whole call chain to null, so each attribute is
                // skipped.
                var attribute = _systemDeviceBrick?.ParametersManager.GetAttribute(_compatAttributes[i]);
                if (attribute == null)
                    continue;
                // Needs at least as many words as there are attributes (17); the array from
                // ParseCompatData has 25.
                attribute.ChangeFromString(this, identificationValues[i].ToString(), true);
            }

            // Index 14 is the PWT word, the same position as the PWT attribute path in
            // _compatAttributes.
            UpdateFamilyInfo(identificationValues[14] /* PWT value */);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the fixed family name and sets the standard-mode flag to "NO". A missing family
        /// attribute does not stop the mode write.
        /// </summary>
        void UpdateFamilyInfo(ushort pwtValue)
        {
            const string driveFamily = Model + IdentificationPath + "Family";
            const string isStandardMode = Model + IdentificationPath + "IsStandardMode";
            const string family = "ATS430 series";
            var driveFamilyAttribute = _systemDeviceBrick?.ParametersManager.GetAttribute(driveFamily);
            if (driveFamilyAttribute != null)
                driveFamilyAttribute.ChangeFromString(this, family, true);

            var standardModeAttribute = _systemDeviceBrick?.ParametersManager.GetAttribute(isStandardMode);
            if (standardModeAttribute == null)
                return;
            standardModeAttribute.ChangeFromString(this, "NO", true);

        }
        #endregion
    }
}
