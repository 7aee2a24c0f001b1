/*
 * Writes drive identification data into the topology attributes of a system device's parameters
 * manager and reads single values back. ParseCompatData turns a raw compatibility byte block into
 * up to 24 16-bit values read high byte first. UpdateTopologyData then writes those values, one
 * per position, into the attributes listed in _compatAttributes before setting the family and
 * standard-mode attributes. Every attribute path is TopologyAttributeBaseId followed by a short
 * suffix. The public methods swallow exceptions, so a failure part-way leaves any attributes
 * already written in place.
 */
using RENLAVO.SysDev.Architecture;
using K2Dtm.Common;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using ParametersManager;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Class to handle Import data parameters.
    /// </summary>
    public class ImportDataHandler
    {
        /// <summary>
        /// Held through the IDeviceBrick interface; every access uses ?., so a null brick turns
        /// writes into no-ops and reads into null.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Position i receives identificationValues[i] in UpdateTopologyData, so this order sets
        /// which array position feeds which attribute: PN0 is 0, VGP is 7, VFDC is 8 and O1CG is
        /// 16, 17 entries in all.
        /// </summary>
        private readonly String[] _compatAttributes = {
                                                   TopologyAttributeBaseId + "PN0",
                                                   TopologyAttributeBaseId + "PN1",
                                                   TopologyAttributeBaseId + "SPN",
                                                   TopologyAttributeBaseId + "SFE1",
                                                   TopologyAttributeBaseId + "SFE2",
                                                   TopologyAttributeBaseId + "SFE3",
                                                   TopologyAttributeBaseId + "SFE4",
                                                   TopologyAttributeBaseId + "VGP",
                                                   TopologyAttributeBaseId + "VFDC",
                                                   TopologyAttributeBaseId + "C1CT",
                                                   TopologyAttributeBaseId + "CTVU",
                                                   TopologyAttributeBaseId + "NCV",
                                                   TopologyAttributeBaseId + "VCAL",
                                                   TopologyAttributeBaseId + "PWVU",
                                                   TopologyAttributeBaseId + "PWT",
                                                   TopologyAttributeBaseId + "O1CT",
                                                    TopologyAttributeBaseId + "O1CG"
                                               };

        /// <summary>
        /// Prefix of every attribute path used here; for example the suffix "Family" gives a path
        /// ending in "ATB#Drive_Family".
        /// </summary>
        private const string TopologyAttributeBaseId = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_";


        public ImportDataHandler(SystemDeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrick = systemDeviceBrick;
        }

        /// <summary>
        /// Parses the compatibility data.
        /// </summary>
        /// <param name="compatData">The compatibility data.</param>
        public ushort[] ParseCompatData(byte[] compatData)
        {
            // Sized 25, but at most the first 24 slots are filled, so the last always stays 0; on
            // failure the array comes back all zeros.
            ushort[] valArray = new ushort[25];

            try
            {
                const int incomingArrayHeaderLength = 12; // First 12 bytes of the arrray are header information
                const int incomingArrayStartIndex = 8; // Data valid from 8th index
                const int desiredArrayLength = 24;

                // Copies from offset 8 and drops 12 bytes in total, so 8 leading and 4 trailing
                // bytes are left out: a 60-byte block gives 48 data bytes and 24 values. Null
                // input or input shorter than 12 bytes throws, leaving all zeros.
                var dataArray = new byte[compatData.Length - incomingArrayHeaderLength];

                Array.Copy(compatData, incomingArrayStartIndex, dataArray, 0, dataArray.Length);

                byte[] intArray = new byte[2];

                for (int i = 0; i < (dataArray.Length / 2); i++)
                {
                    if (i == desiredArrayLength)
                        break;

                    // Bytes are swapped before BitConverter, so on a little-endian host the pair
                    // 0x01, 0x02 becomes 0x0102 (258); an odd trailing byte is ignored.
                    intArray[0] = dataArray[((i * 2) + 1)];
                    intArray[1] = dataArray[(i * 2)];

                    valArray[i] = BitConverter.ToUInt16(intArray, 0);
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return valArray;
        }


        public string GetAttributeValue(string attributeId)
        {
            string value = string.Empty;

            try
            {                
                // A null anywhere in the ?. chain replaces the empty default with null, so a
                // missing attribute yields null and an empty string appears only after an
                // exception.
                value = _systemDeviceBrick?.ParametersManager?.GetAttribute(TopologyAttributeBaseId + attributeId)?.AsString();
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return value;
        }

        public void SetIdentificationAttributeValue(object value)
        {
            try
            {
                if (_systemDeviceBrick != null)
                {
                    // Anything other than a dictionary of ReferenceInfo is ignored. Each entry
                    // overwrites the same eight attributes, so with several entries the last one
                    // enumerated wins.
                    var referenceObject = value as IDictionary<string, ReferenceInfo>;
                    if (referenceObject != null)
                    {
                        foreach (var referenceInfo in referenceObject.Values.ToList())
                        {
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Reference")?.ChangeFrom(this, referenceInfo.Reference, true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Displayed Reference")?.ChangeFrom(this, referenceInfo.Reference, true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Nominal Current")?.ChangeFrom(this, referenceInfo.Current, true);
                            // Nominal Power stores power and HP joined by "/", while PowerRatingKw
                            // gets the power alone; likewise Supply Voltage appends the
                            // three-phase resource text and Voltage keeps the bare value.
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Nominal Power")?.ChangeFrom(this, (referenceInfo.Power + "/" + referenceInfo.HP), true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "PowerRatingKw")?.ChangeFrom(this, referenceInfo.Power, true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Supply Voltage")?.ChangeFrom(this, (referenceInfo.ThreePhase + Properties.Resources.ThreePhaseVoltage), true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Voltage")?.ChangeFrom(this, referenceInfo.ThreePhase, true);
                            _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "IP")?.ChangeFrom(this, referenceInfo.IP, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

        }


        public void SetAttributeValue(string attributeId, object value)
        {
            try
            {
                if (_systemDeviceBrick != null)
                {
                    // Writes the value as given to the attribute named by the suffix; a missing
                    // attribute is skipped.
                    _systemDeviceBrick.ParametersManager?.GetAttribute(TopologyAttributeBaseId + attributeId)?.ChangeFrom(this, value, true);
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }
        }

        /// <summary>
        /// Updates the topology data.
        /// </summary>
        /// <param name="identificationValues">The identification values.</param>
        public void UpdateTopologyData(UInt16[] identificationValues)
        {
            try
            {
                // identificationValues needs at least 17 entries; a shorter array throws part-way,
                // leaving earlier attributes written. Values are written as decimal text, so 258
                // becomes "258".
                for (int i = 0; i < _compatAttributes.Length; i++)
                {
                    _systemDeviceBrick?.ParametersManager?.GetAttribute(_compatAttributes[i])?.ChangeFromString(this, identificationValues[i].ToString(), true);
                }

                // Runs only when every compatibility attribute was written without an exception.
                UpdateFamilyInfo();
            }
            catch (Exception)
            {
                //Do Nothing
            }
        }

        /// <summary>
        /// Updates the DTM's family information
        /// </summary>
        private void UpdateFamilyInfo()
        {
            // Set the Family to 600
            _systemDeviceBrick?.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "Family")?.ChangeFromString(this, "ATH 600 series", true);

            // Set IsStandard Mode "NO"
            _systemDeviceBrick?.ParametersManager?.GetAttribute(TopologyAttributeBaseId + "IsStandardMode")?.ChangeFromString(this, "NO", true);
        }
    }
}
