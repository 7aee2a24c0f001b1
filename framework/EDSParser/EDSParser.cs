using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EDSParser.EDS;
using KernelInterfaces.Architecture;

namespace EDSParser
{
    /// <summary>
    /// Reads a CANopen electronic data sheet (the INI text of an .eds file) and derives the
    /// device's process channels from it.
    /// </summary>
    public class EDSParser
    {
        private const string PDO_CHANNEL = "PDO";

        /// <summary>
        /// Parses the data sheet's text. Sections "[1018]" hold an index, "[1018sub1]" its
        /// sub-indexes, "[DeviceInfo]" the device's network services; the other sections are skipped.
        /// </summary>
        public EDSFile Parse(string edsContent, IFilesManager filesManager)
        {
            EDSFile edsFile = new EDSFile();
            CANobject currentObject = null;
            bool inDeviceInfo = false;
            using (StringReader reader = new StringReader(edsContent))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith(";"))
                    {
                        continue;
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        string section = line.Substring(1, line.Length - 2).Trim();
                        inDeviceInfo = string.Equals(section, "DeviceInfo", StringComparison.OrdinalIgnoreCase);
                        currentObject = inDeviceInfo ? null : GetSectionObject(edsFile, section);
                        continue;
                    }
                    int equal = line.IndexOf('=');
                    if (equal <= 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, equal).Trim();
                    string value = line.Substring(equal + 1).Trim();
                    if (inDeviceInfo)
                    {
                        ReadDeviceInfo(edsFile.ProductReference, key, value);
                    }
                    else if (currentObject != null)
                    {
                        currentObject.SetAttribute(key, value);
                    }
                }
            }
            return edsFile;
        }

        /// <summary>
        /// Adds a "PDO" process channel for each object of the application area (index 0x2000
        /// and above) that can be mapped in a PDO, and links the object to it. Channel ids are
        /// "&lt;node&gt;_&lt;index&gt;_&lt;sub-index&gt;" in hexadecimal.
        /// </summary>
        public void GenerateProcessChannels(EDSFile edsFile, Dictionary<string, string> processChannels, uint nodeId)
        {
            if (edsFile == null)
            {
                return;
            }
            foreach (KeyValuePair<uint, CANIndex> canIndex in edsFile.ObjectsDictionary)
            {
                if (canIndex.Key < 0x2000)
                {
                    continue;
                }
                foreach (KeyValuePair<uint, CANobject> subIndex in canIndex.Value)
                {
                    if (subIndex.Value.GetAttribute("PDOMapping", nodeId) == "1")
                    {
                        string channelId = string.Format(CultureInfo.InvariantCulture, "{0:X2}_{1:X4}_{2:X2}", nodeId, canIndex.Key, subIndex.Key);
                        processChannels[channelId] = PDO_CHANNEL;
                        subIndex.Value.LinkProcessChannel(channelId);
                    }
                }
            }
        }

        private static CANobject GetSectionObject(EDSFile edsFile, string section)
        {
            string indexText = section;
            string subText = null;
            int sub = section.IndexOf("sub", StringComparison.OrdinalIgnoreCase);
            if (sub > 0)
            {
                indexText = section.Substring(0, sub);
                subText = section.Substring(sub + 3);
            }
            uint index, subIndex = 0;
            if (!uint.TryParse(indexText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out index)
                || (subText != null && !uint.TryParse(subText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out subIndex)))
            {
                return null;
            }
            CANIndex canIndex;
            if (!edsFile.ObjectsDictionary.TryGetValue(index, out canIndex))
            {
                canIndex = new CANIndex(index);
                edsFile.ObjectsDictionary.Add(index, canIndex);
            }
            return subText == null ? canIndex.Description : canIndex.GetOrAddSubIndex(subIndex);
        }

        private static void ReadDeviceInfo(ProductReference product, string key, string value)
        {
            bool set = value == "1";
            switch (key.ToUpperInvariant())
            {
                case "LSS_SUPPORTED":
                    product.LssSupported = set;
                    break;
                case "GROUPMESSAGING":
                    product.GroupMessaging = set;
                    break;
                case "DYNAMICCHANNELSSUPPORTED":
                    product.DynamicChannelsSupported = value != "0" && value.Length > 0;
                    break;
                case "SIMPLEBOOTUPMASTER":
                    product.SimpleBootUpMaster = set;
                    break;
                case "SIMPLEBOOTUPSLAVE":
                    product.SimpleBootUpSlave = set;
                    break;
                default:
                    uint rate;
                    if (set && key.StartsWith("BaudRate_", StringComparison.OrdinalIgnoreCase)
                        && uint.TryParse(key.Substring(9), NumberStyles.Integer, CultureInfo.InvariantCulture, out rate))
                    {
                        product.SupportedBaudrates.Add(rate);
                    }
                    break;
            }
        }
    }
}
