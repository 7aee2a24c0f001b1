/*
 * Loads a deserialized collection of family/firmware groups, each holding reference records, and
 * answers cascading filter queries over those records. LoadReferenceDependancies fills that
 * collection first. PopulateReferenceDependancies then rebuilds the per-attribute indexes (power,
 * HP, single- and three-phase voltage, current, IP), the hp/kW maps and the firmware-by-family
 * map, and fills the caller's option lists. The SetReferencesBasedOn* lookups and
 * SetFirmwareVersionsBasedOnFamily read that state, so they need the populate call to have run
 * first, while SetFilterForFamily, SetReferencesBasedOnFirmware and GetFirmWareListForReference
 * rescan the loaded groups directly. Shadow-family groups are routed into ShadowReferenceInfos
 * rather than the caller's reference list, and boolean shadow flags switch several methods over to
 * those records.
 */
using FortisDtmKernelPanels.Properties;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FortisDtmKernelPanels.TopologyPanel
{
    /// <summary>
    /// This class will be used to deserialize the data in the binary file(ReferenceFirmWareDependancy.bin)
    /// and provide the filtered references, firmware, and product specification collection.
    /// </summary>
    public class ReferenceFilterUtility
    {
        /// <summary>
        /// Placeholder value used in reference, power, HP, voltage, current and IP fields;
        /// reference and firmware lists skip it, and an index bucket keyed by it starts out empty.
        /// </summary>
        private const string DEFAULT_ALL = "All..";
        /// <summary>
        /// Name of the shadow group's family; also tested as a suffix of firmware version strings,
        /// which GetFirmwareRemovingShadow then strips as "_Shadow".
        /// </summary>
        private const string ShadowFamily = "Shadow";
        /// <summary>
        /// A record in the Shadow group must start with this prefix for IsShadowReferenceCollection
        /// to tie the group to a selected family.
        /// </summary>
        private const string ShadowReferencePrefix = "ATV955";
        /// <summary>
        /// Backing field; it stays null until LoadReferenceDependancies returns true or a caller
        /// assigns the property.
        /// </summary>
        private FamilyFirmwareReferenceInfoCollection _familyfirmWareReferenceInfoMapping;
        /// <summary>
        /// Index from a power value to the records carrying it, rebuilt by
        /// PopulateReferenceDependancies and read by SetReferencesBasedOnPower; the other
        /// *DependeciesDict fields follow the same pattern for their own attribute.
        /// </summary>
        private Dictionary<string, List<ReferenceInfo>> powerDependeciesDict;
        private Dictionary<string, List<ReferenceInfo>> voltageSinglePhaseDependeciesDict;
        private Dictionary<string, List<ReferenceInfo>> voltageThreePhaseDependeciesDict;
        private Dictionary<string, List<ReferenceInfo>> hpDependeciesDict;
        private Dictionary<string, List<ReferenceInfo>> currentDependeciesDict;
        private Dictionary<string, List<ReferenceInfo>> ipDependeciesDict;
        /// <summary>
        /// Maps an HP value to the power value first seen with it among rows outside the
        /// "500...690V" range; TogglekWtoHp searches it by value and ToggleHPtokW by key.
        /// </summary>
        private Dictionary<string, string> hpKwMappingDict;
        /// <summary>
        /// Maps a power value to the HP value first seen with it among rows whose ThreePhase is
        /// exactly "500...690V", the opposite key direction to hpKwMappingDict.
        /// </summary>
        private Dictionary<string, string> hpKwMapping690Dict;
        private List<string> firmWareVersions;
        /// <summary>
        /// Family name to the distinct firmware strings of its groups after splitting on '|'; only
        /// PopulateReferenceDependancies creates and clears it, so that call must precede
        /// PopulateFirmwareVersions and SetFirmwareVersionsBasedOnFamily.
        /// </summary>
        private Dictionary<string, List<string>> firmwareDependeciesDict;
        /// <summary>
        /// Scratch set of reference names that the fallback pass in PopulateReferenceDependancies
        /// uses to list each name once.
        /// </summary>
        private Dictionary<string, ReferenceInfo> referenceDict;

        /// <summary>
        /// Shadow-family references collected during population and firmware filtering. Nothing in
        /// this class clears the list, so repeated population calls keep appending to it.
        /// </summary>
        public List<ReferenceInfo> ShadowReferenceInfos { get; private set; }
        /// <summary>
        /// Root of all loaded data; every method that scans groups iterates its
        /// FamilyFirmWareReferenceInfoCollObj.
        /// </summary>
        public FamilyFirmwareReferenceInfoCollection FamilyFirmWareReferenceInfoMapping
        {
            get
            {
                return this._familyfirmWareReferenceInfoMapping;
            }
            set
            {
                this._familyfirmWareReferenceInfoMapping = value;
            }
        }
        /// <summary>
        /// deserialize all the data in the binary file(ReferenceFirmWareDependancy.bin).
        /// </summary>
        /// <param name="binaryFilePath">Binary file contains all the firmware dependancies for 
        /// various references in various family.This will be generated from sp4.0 export kernel plugin.</param>
        /// <returns>returns true if deserialization is successfull.</returns>
        public bool LoadReferenceDependancies(string binaryFilePath)
        {
            // Stays false when the file does not exist, so a missing path returns false without
            // touching the current mapping.
            bool returnValue = false;
            try
            {
                if (File.Exists(binaryFilePath))
                {
                    // Opened read-only with FileShare.Read, so other readers of the same file are
                    // not blocked during the load.
                    using (Stream strm = File.Open(binaryFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        BinaryFormatter bin = new BinaryFormatter();
                        // Every type named in the stream passes through the binder before it is
                        // created; an unlisted type makes Deserialize throw, and the catch below
                        // turns that into a false result.
                        bin.Binder = new ReferenceDependancyBinder();
                        // The "as" cast sets the property to null when the root object is some
                        // other allowed type, which the null check below then reports as failure.
                        this.FamilyFirmWareReferenceInfoMapping = bin.Deserialize(strm) as FamilyFirmwareReferenceInfoCollection;
                    }

                    if (this.FamilyFirmWareReferenceInfoMapping != null)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is traced; when Deserialize itself throws, the assignment above
                // never runs and the property keeps its earlier value.
                Trace.WriteLine("Error in LoadReferenceDependencies. Error=" + ex.Message);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Allows only the reference data types and generic collections to be deserialized.
        /// </summary>
        private sealed class ReferenceDependancyBinder : SerializationBinder
        {
            /// <summary>
            /// Returning null lets the formatter resolve the type by its normal rules, so this
            /// override only decides between allowing a type and throwing.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Compares simple assembly names only, so version, culture and public key token
                // recorded in the stream do not affect the match.
                string name = new AssemblyName(assemblyName).Name;
                // Allowed are any types from the assemblies defining the three data-model types,
                // plus mscorlib types whose full name starts with "System.Collections.Generic.",
                // such as a generic List of ReferenceInfo.
                if (name == typeof(FamilyFirmwareReferenceInfoCollection).Assembly.GetName().Name ||
                    name == typeof(FamilyFirmWareReferenceInfo).Assembly.GetName().Name ||
                    name == typeof(ReferenceInfo).Assembly.GetName().Name ||
                    (name == "mscorlib" && typeName.StartsWith("System.Collections.Generic.")))
                {
                    return null;
                }
                // Any other assembly, or an mscorlib type outside that namespace, aborts the whole
                // load.
                throw new SerializationException("Type not allowed in reference dependancy file: " + typeName);
            }
        }

        /// <summary>
        /// Populates all the firmware version referenced in binary file
        /// </summary>
        /// <param name="firmwareVersionsList">list of firmware versions</param>
        public void PopulateFirmwareVersions(ref List<string> firmwareVersionsList, bool isLastSelectedShadowReference = false)
        {
            // Walks every group, not only one family, so both the caller's list and
            // firmwareDependeciesDict collect versions of all families.
            foreach (FamilyFirmWareReferenceInfo familyFirmWareReferenceInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
            {
                // firmwareDependeciesDict must already exist here; only
                // PopulateReferenceDependancies creates it.
                if (!firmwareDependeciesDict.ContainsKey(familyFirmWareReferenceInfo.Family))
                {
                    this.firmwareDependeciesDict.Add(familyFirmWareReferenceInfo.Family, new List<string>());
                }

                // A group may list several versions joined by '|', e.g. "V1.1|V1.2_Shadow" splits
                // into "V1.1" and "V1.2_Shadow".
                if (familyFirmWareReferenceInfo.FirmWareVersion.Contains("|"))
                {
                    foreach (string strFwVer in familyFirmWareReferenceInfo.FirmWareVersion.Split(new char[] { '|' }))
                    {
                        // Versions ending in Shadow stay out of the caller's list; with the shadow
                        // flag each one instead replaces the whole list with its stripped form.
                        if (!strFwVer.EndsWith(ShadowFamily))
                        {
                            if (!firmwareVersionsList.Contains(strFwVer))
                            {
                                firmwareVersionsList.Add(strFwVer);
                            }
                        }
                        else if (isLastSelectedShadowReference)
                        {
                            // With the flag, groups in the order "V1_Shadow" then "V2" leave the
                            // list as ["V1", "V2"], while "V2" then "V1_Shadow" leave just ["V1"].
                            UpdateShadowFirmwareVersions(firmwareVersionsList, strFwVer);
                        }

                        // The per-family map keeps shadow-tagged versions with their suffix, so
                        // SetFirmwareVersionsBasedOnFamily can return them unstripped.
                        if (!firmwareDependeciesDict[familyFirmWareReferenceInfo.Family].Contains(strFwVer))
                        {
                            this.firmwareDependeciesDict[familyFirmWareReferenceInfo.Family].Add(strFwVer);
                        }
                    }
                }
                else
                {
                    // A single-version group goes through the same shadow test as each split part
                    // above.
                    if (!familyFirmWareReferenceInfo.FirmWareVersion.EndsWith(ShadowFamily))
                    {
                        firmwareVersionsList.Add(familyFirmWareReferenceInfo.FirmWareVersion);
                    }
                    else if (isLastSelectedShadowReference)
                    {
                        UpdateShadowFirmwareVersions(firmwareVersionsList, familyFirmWareReferenceInfo.FirmWareVersion);
                    }

                    if (!firmwareDependeciesDict[familyFirmWareReferenceInfo.Family].Contains(familyFirmWareReferenceInfo.FirmWareVersion))
                    {
                        this.firmwareDependeciesDict[familyFirmWareReferenceInfo.Family].Add(familyFirmWareReferenceInfo.FirmWareVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Used only under the shadow flag; any versions already in the list are discarded and only
        /// the stripped shadow version remains.
        /// </summary>
        private void UpdateShadowFirmwareVersions(List<string> firmwareVersionsList, string firmware)
        {
            firmwareVersionsList.Clear();
            string strFwVersion = GetFirmwareRemovingShadow(firmware);
            firmwareVersionsList.Add(strFwVersion);
        }

        /// <summary>
        /// Populates all the reference,power,current,voltage and firmware version against a family.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="refInfoList"></param>
        /// <param name="powerList"></param>
        /// <param name="singlevoltageList"></param>
        /// <param name="threevoltageList"></param>
        /// <param name="hpList"></param>
        /// <param name="firmwareList"></param>
        public void PopulateReferenceDependancies(string selectedFamily, ref List<ReferenceInfo> refInfoList,
                                                    ref List<string> powerList, ref List<string> singlevoltageList,
                                                    ref List<string> threevoltageList, ref List<string> hpList,
                                                    ref List<string> firmwareList, ref List<string> currentList, ref List<string> ipList,
                                                    bool isLastSelectedShadowFamily = false)
        {
            // Every index, map and caller list is reset before rebuilding, so options from an
            // earlier family never mix into this one.
            if (this.powerDependeciesDict == null)
            {
                this.powerDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.powerDependeciesDict.Clear();
            }

            if (this.voltageSinglePhaseDependeciesDict == null)
            {
                this.voltageSinglePhaseDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.voltageSinglePhaseDependeciesDict.Clear();
            }

            if (this.voltageThreePhaseDependeciesDict == null)
            {
                this.voltageThreePhaseDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.voltageThreePhaseDependeciesDict.Clear();
            }

            if (this.hpDependeciesDict == null)
            {
                this.hpDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.hpDependeciesDict.Clear();
            }

            if (this.currentDependeciesDict == null)
            {
                this.currentDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.currentDependeciesDict.Clear();
            }

            // Passing the lists by ref lets a caller hand in null and receive a new list; a
            // non-null list is cleared in place, so the caller's instance is reused.
            if (powerList == null)
            {
                powerList = new List<string>();
            }
            else
            {
                powerList.Clear();
            }

            if (singlevoltageList == null)
            {
                singlevoltageList = new List<string>();
            }
            else
            {
                singlevoltageList.Clear();
            }

            if (threevoltageList == null)
            {
                threevoltageList = new List<string>();
            }
            else
            {
                threevoltageList.Clear();
            }

            if (this.hpKwMappingDict == null)
            {
                this.hpKwMappingDict = new Dictionary<string, string>();
            }
            else
            {
                this.hpKwMappingDict.Clear();
            }

            if (this.hpKwMapping690Dict == null)
            {
                this.hpKwMapping690Dict = new Dictionary<string, string>();
            }
            else
            {
                this.hpKwMapping690Dict.Clear();
            }

            if (hpList == null)
            {
                hpList = new List<string>();
            }
            else
            {
                hpList.Clear();
            }

            if (firmwareList == null)
            {
                firmwareList = new List<string>();
            }
            else
            {
                firmwareList.Clear();
            }

            // Cleared here so that PopulateFirmwareVersions below refills it from scratch for the
            // current load.
            if (this.firmwareDependeciesDict == null)
            {
                this.firmwareDependeciesDict = new Dictionary<string, List<string>>();
            }
            else
            {
                this.firmwareDependeciesDict.Clear();
            }

            if (currentList == null)
            {
                currentList = new List<string>();
            }
            else
            {
                currentList.Clear();
            }

            if (ipList == null)
            {
                ipList = new List<string>();
            }
            else
            {
                ipList.Clear();
            }

            if (this.ipDependeciesDict == null)
            {
                this.ipDependeciesDict = new Dictionary<string, List<ReferenceInfo>>();
            }
            else
            {
                this.ipDependeciesDict.Clear();
            }

            // Unlike the other lists, refInfoList is not cleared, so records already in it stay
            // and this family's records are appended after them.
            if (refInfoList == null)
            {
                refInfoList = new List<ReferenceInfo>();
            }

            // Created lazily and never reset by this method, so shadow records gathered by each
            // call accumulate.
            if (ShadowReferenceInfos == null)
            {
                ShadowReferenceInfos = new List<ReferenceInfo>();
            }

            //Get Filtered FW version for every family.
            List<string> fwVersions = new List<string>();
            // Called without the shadow flag, so shadow-tagged versions never reach fwVersions;
            // the call also refills firmwareDependeciesDict, which was just cleared.
            PopulateFirmwareVersions(ref fwVersions);
            if (firmwareDependeciesDict.ContainsKey(selectedFamily))
            {
                // The caller receives the dictionary's own list, not a copy, so changing
                // firmwareList later changes what lookups for this family return.
                firmwareList = firmwareDependeciesDict[selectedFamily];
            }
            //If Family does not exist take it from total Firmware version available in Binary file.
            else
            {
                // Example: for a family that appears in no group, firmwareList becomes the
                // non-shadow versions of every family.
                firmwareList = fwVersions;
            }

            // A group is taken when it belongs to the selected family, or when it is the Shadow
            // group holding a prefixed reference of that family; UpdateReferenceInfos then routes
            // it by the group's family.
            foreach (FamilyFirmWareReferenceInfo familyFirmWareReferenceInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
            {
                // Replaced on every pass; the fallback below uses the instance left by the last
                // pass to catch repeated reference names.
                referenceDict = new Dictionary<string, ReferenceInfo>();
                if (familyFirmWareReferenceInfo.Family == selectedFamily ||
                    IsShadowReferenceCollection(selectedFamily, familyFirmWareReferenceInfo))
                {
                    UpdateReferenceInfos(refInfoList, familyFirmWareReferenceInfo);
                }
            }

            // Fallback when the selected family yields no records: every non-shadow reference name
            // except "All.." is listed once, first occurrence winning, and Shadow groups go to
            // ShadowReferenceInfos.
            if (refInfoList == null || refInfoList.Count == 0)
            {
                refInfoList = new List<ReferenceInfo>();
                foreach (FamilyFirmWareReferenceInfo familyFirmWareReferenceInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
                {
                    if (familyFirmWareReferenceInfo.Family != ShadowFamily)
                    {
                        foreach (ReferenceInfo refInfo in familyFirmWareReferenceInfo.ReferenceInfoCollection)
                        {
                            // Example: if two groups with different firmware both contain
                            // reference "X1", only the record from the earlier group is listed.
                            if (refInfo.Reference != DEFAULT_ALL && !referenceDict.ContainsKey(refInfo.Reference))
                            {
                                refInfoList.Add(refInfo);
                                referenceDict.Add(refInfo.Reference, refInfo);
                            }
                        }
                    }
                    else
                    {
                        // Appended without a duplicate check, so repeated calls can add the same
                        // shadow record again.
                        ShadowReferenceInfos.AddRange(familyFirmWareReferenceInfo.ReferenceInfoCollection);
                    }
                }
            }

            // The shadow flag switches the source of the option lists and indexes from this
            // family's records to all accumulated shadow records.
            if (!isLastSelectedShadowFamily)
            {
                PopulateIpList(refInfoList, ref ipList);
                PopulateVolateAndPowerMappingList(refInfoList, ref powerList, ref singlevoltageList, ref threevoltageList, ref hpList, ref currentList);
            }
            else
            {
                PopulateIpList(ShadowReferenceInfos, ref ipList);
                PopulateVolateAndPowerMappingList(ShadowReferenceInfos, ref powerList, ref singlevoltageList, ref threevoltageList, ref hpList, ref currentList);
            }
        }

        /// <summary>
        /// True only for the Shadow group, and only when at least one of its records names
        /// selectedFamily as its family and has a reference starting with ShadowReferencePrefix;
        /// one such record is enough to take the whole group.
        /// </summary>
        private bool IsShadowReferenceCollection(string selectedFamily, FamilyFirmWareReferenceInfo refInfoCollObj)
        {
            List<ReferenceInfo> refCollection = refInfoCollObj.ReferenceInfoCollection;
            if (refInfoCollObj.Family != ShadowFamily)
            {
                return false;
            }

            foreach (var item in refCollection)
            {
                if (item.Family == selectedFamily &&
                    item.Reference.StartsWith(ShadowReferencePrefix))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Routes a whole group by the group's family, not by each record's family, so a Shadow
        /// group's records all go to ShadowReferenceInfos.
        /// </summary>
        private void UpdateReferenceInfos(List<ReferenceInfo> refInfoList, FamilyFirmWareReferenceInfo refInfoCollObj)
        {
            if (refInfoCollObj.Family != ShadowFamily)
            {
                refInfoList.AddRange(refInfoCollObj.ReferenceInfoCollection);
            }
            else
            {
                ShadowReferenceInfos.AddRange(refInfoCollObj.ReferenceInfoCollection);
            }
        }

        /// <summary>
        /// Linear search of the accumulated shadow records for an exact reference name; returns the
        /// first match, or a new empty ReferenceInfo when nothing matches or nothing was collected,
        /// so callers never get null.
        /// </summary>
        public ReferenceInfo PopulateShadowReferenceDependencies(string shadowReference)
        {
            ReferenceInfo refInfo = new ReferenceInfo();
            if(ShadowReferenceInfos == null)
            {
                return refInfo;
            }

            foreach (var item in ShadowReferenceInfos)
            {
                // "All.." entries are skipped even when asked for by name, so that name always
                // yields the empty object.
                if(item.Reference == DEFAULT_ALL || item.Reference != shadowReference)
                {
                    continue;
                }
                refInfo = item;
                break;
            }

            return refInfo;
        }

        /// <summary>
        /// Groups records by IP value into ipDependeciesDict and copies its keys into ipList;
        /// records with a null or empty IP are left out of both.
        /// </summary>
        private void PopulateIpList(List<ReferenceInfo> refInfoList, ref List<string> ipList)
        {
            if (refInfoList != null)
            {
                List<ReferenceInfo> tempList;
                foreach (ReferenceInfo refInfo in refInfoList)
                {
                    if (!string.IsNullOrEmpty(refInfo.IP))
                    {
                        if (!this.ipDependeciesDict.ContainsKey(refInfo.IP))
                        {
                            tempList = new List<ReferenceInfo>();
                            // The record that first introduces "All.." is not stored in its
                            // bucket, while later records carrying "All.." are appended by the
                            // else branch, which has no such test.
                            if (refInfo.IP != DEFAULT_ALL)
                            {
                                tempList.Add(refInfo);
                            }
                            this.ipDependeciesDict.Add(refInfo.IP, tempList);
                        }
                        else
                        {
                            tempList = this.ipDependeciesDict[refInfo.IP];
                            tempList.Add(refInfo);
                        }
                    }
                }
                // ipDependeciesDict was cleared by PopulateReferenceDependancies before this runs,
                // so ipList gets exactly the distinct non-empty IP values of this pass.
                foreach (string ip in this.ipDependeciesDict.Keys)
                {
                    ipList.Add(ip);
                }
            }
        }

        /// <summary>
        /// Builds five indexes in one pass, each mapping an attribute value to the records carrying
        /// it, then copies each index's distinct keys to the matching output list; these indexes
        /// serve the SetReferencesBasedOn* lookups.
        /// </summary>
        private void PopulateVolateAndPowerMappingList(List<ReferenceInfo> refInfoList, ref List<string> powerList,
            ref List<string> singlePhasevoltageList, ref List<string> threePhasevoltageList, ref List<string> hpList, ref List<string> currentList)
        {
            if (refInfoList != null)
            {
                List<ReferenceInfo> tempList;
                foreach (ReferenceInfo refInfo in refInfoList)
                {
                    // Power is used as a key without an empty check, unlike IP; a record with a
                    // null Power makes ContainsKey throw ArgumentNullException.
                    if (!this.powerDependeciesDict.ContainsKey(refInfo.Power))
                    {
                        tempList = new List<ReferenceInfo>();
                        if (refInfo.Power != DEFAULT_ALL)
                        {
                            tempList.Add(refInfo);
                        }
                        this.powerDependeciesDict.Add(refInfo.Power, tempList);
                    }
                    else
                    {
                        tempList = this.powerDependeciesDict[refInfo.Power];
                        tempList.Add(refInfo);
                    }

                    if (!this.voltageSinglePhaseDependeciesDict.ContainsKey(refInfo.SinglePhase))
                    {
                        tempList = new List<ReferenceInfo>();
                        if (refInfo.SinglePhase != DEFAULT_ALL)
                        {
                            tempList.Add(refInfo);
                        }
                        this.voltageSinglePhaseDependeciesDict.Add(refInfo.SinglePhase, tempList);
                    }
                    else
                    {
                        tempList = this.voltageSinglePhaseDependeciesDict[refInfo.SinglePhase];
                        tempList.Add(refInfo);
                    }

                    if (!this.voltageThreePhaseDependeciesDict.ContainsKey(refInfo.ThreePhase))
                    {
                        tempList = new List<ReferenceInfo>();
                        // Because the test reads SinglePhase, a row whose SinglePhase is "All.."
                        // opens its ThreePhase bucket empty whatever its ThreePhase value is.
                        if (refInfo.SinglePhase != DEFAULT_ALL)//If SinglePhase=All then ThreePhase=All
                        {
                            tempList.Add(refInfo);
                        }
                        this.voltageThreePhaseDependeciesDict.Add(refInfo.ThreePhase, tempList);
                    }
                    else
                    {
                        tempList = this.voltageThreePhaseDependeciesDict[refInfo.ThreePhase];
                        tempList.Add(refInfo);
                    }

                    // HP and current below follow the same first-seen bucket rule as power.
                    if (!this.hpDependeciesDict.ContainsKey(refInfo.HP))
                    {
                        tempList = new List<ReferenceInfo>();
                        if (refInfo.HP != DEFAULT_ALL)
                        {
                            tempList.Add(refInfo);
                        }
                        this.hpDependeciesDict.Add(refInfo.HP, tempList);
                    }
                    else
                    {
                        tempList = this.hpDependeciesDict[refInfo.HP];
                        tempList.Add(refInfo);
                    }

                    if (!this.currentDependeciesDict.ContainsKey(refInfo.Current))
                    {
                        tempList = new List<ReferenceInfo>();
                        if (refInfo.Current != DEFAULT_ALL)
                        {
                            tempList.Add(refInfo);
                        }
                        this.currentDependeciesDict.Add(refInfo.Current, tempList);
                    }
                    else
                    {
                        tempList = this.currentDependeciesDict[refInfo.Current];
                        tempList.Add(refInfo);
                    }

                    // Example: rows (Power "55", HP "75", ThreePhase "500...690V") then (Power
                    // "55", HP "75", another range) give hpKwMapping690Dict["55"] = "75" and
                    // hpKwMappingDict["75"] = "55"; a later 690V row with Power "55" fails the
                    // first test and can still add its HP to hpKwMappingDict.
                    if (!hpKwMapping690Dict.ContainsKey(refInfo.Power) && refInfo.ThreePhase.Equals("500...690V"))
                    {
                        this.hpKwMapping690Dict.Add(refInfo.Power, refInfo.HP);
                    }
                    else if (!this.hpKwMappingDict.ContainsKey(refInfo.HP))
                    {
                        this.hpKwMappingDict.Add(refInfo.HP, refInfo.Power);
                    }
                }

                // Each output list receives the distinct keys of its index, "All.." included when
                // any record carries it.
                foreach (string power in this.powerDependeciesDict.Keys)
                {
                    powerList.Add(power);
                }

                foreach (string singlePhasevolt in this.voltageSinglePhaseDependeciesDict.Keys)
                {
                    singlePhasevoltageList.Add(singlePhasevolt);
                }

                foreach (string threePhasevolt in this.voltageThreePhaseDependeciesDict.Keys)
                {
                    threePhasevoltageList.Add(threePhasevolt);
                }

                foreach (string hp in this.hpDependeciesDict.Keys)
                {
                    hpList.Add(hp);
                }

                foreach (string current in this.currentDependeciesDict.Keys)
                {
                    currentList.Add(current);
                }
            }
        }

        /// <summary>
        /// Sets the filter for all the user selections.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetFilterForFamily(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower, string selectedPowerOption, string selectedCurrent, string selectedIP, bool isLastSelectedShadowReference = false)
        {
            // Runs the family's records through voltage, power/HP, current and IP stages in that
            // order, each feeding the next; it scans the loaded groups directly and needs no
            // populate call.
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            List<ReferenceInfo> fwVersionRef = new List<ReferenceInfo>();
            List<ReferenceInfo> voltageRef = new List<ReferenceInfo>();
            List<ReferenceInfo> powerRef = new List<ReferenceInfo>();
            List<ReferenceInfo> ipRef = new List<ReferenceInfo>();

            if (this.FamilyFirmWareReferenceInfoMapping != null)
            {
                foreach (FamilyFirmWareReferenceInfo familyFirmWareReferenceInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
                {
                    // Without the flag, records from every group of the family are gathered across
                    // all firmware versions; with it, selectedFamily is ignored and only the last
                    // Shadow group's records remain, since each Shadow group clears what came
                    // before.
                    if (!isLastSelectedShadowReference)
                    {
                        if (selectedFamily != null && familyFirmWareReferenceInfo.Family == selectedFamily)
                        {
                            fwVersionRef.AddRange(familyFirmWareReferenceInfo.ReferenceInfoCollection);
                        }
                    }
                    else
                    {
                        if (familyFirmWareReferenceInfo.Family == ShadowFamily)
                        {
                            fwVersionRef.Clear();
                            fwVersionRef.AddRange(familyFirmWareReferenceInfo.ReferenceInfoCollection);
                        }
                    }
                }
            }
            //filter Voltage section
            if (selectedVoltageOption != null && selectedVoltageOption == string.Empty)
            {
                // An empty voltage option passes everything on; null or any option other than
                // "SinglePhase" or "ThreePhase" leaves voltageRef empty, and with a phase option
                // selectedVoltage must match exactly, an empty value included.
                voltageRef = fwVersionRef;
            }
            else if (selectedVoltageOption == "SinglePhase")
            {
                foreach (ReferenceInfo refInfo in fwVersionRef)
                {
                    if (refInfo.SinglePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }
            else if (selectedVoltageOption == "ThreePhase")
            {
                foreach (ReferenceInfo refInfo in fwVersionRef)
                {
                    if (refInfo.ThreePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }
            //filter Power section
            if (selectedPowerOption != null && selectedPowerOption == string.Empty)
            {
                // An empty power option passes through; "Power" and "HP" compare their field with
                // an empty selectedPower as wildcard, and any other option yields an empty result.
                powerRef = voltageRef;
            }
            else if (selectedPowerOption == "Power")
            {
                foreach (ReferenceInfo refInfo in voltageRef)
                {
                    if (refInfo.Power == selectedPower || selectedPower == string.Empty)
                    {
                        powerRef.Add(refInfo);
                    }
                }
            }
            else if (selectedPowerOption == "HP")
            {
                foreach (ReferenceInfo refInfo in voltageRef)
                {
                    if (refInfo.HP == selectedPower || selectedPower == string.Empty)
                    {
                        powerRef.Add(refInfo);
                    }
                }
            }

            foreach (ReferenceInfo refInfo in powerRef)
            {
                // An empty current keeps every record, while null keeps only records whose Current
                // is also null.
                if (selectedCurrent != null && selectedCurrent == string.Empty)
                {
                    filteredList.Add(refInfo);
                }
                else if (refInfo.Current == selectedCurrent)
                {
                    filteredList.Add(refInfo);
                }
            }
            // The IP stage follows the same rule as current, and its output is the method's
            // result.
            foreach (ReferenceInfo refInfo in filteredList)
            {
                if (selectedIP != null && selectedIP == string.Empty)
                {
                    ipRef.Add(refInfo);
                }
                else if (refInfo.IP == selectedIP)
                {
                    ipRef.Add(refInfo);
                }
            }
            return ipRef;
        }

        /// <summary>
        /// Sets all the references based on power selection.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetReferencesBasedOnPower(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower,
                                                     string selectedPowerOption, string selectedCurrent, string selectedIP)
        {
            // Starts from the power or HP index built by PopulateReferenceDependancies, then
            // narrows by family, IP and current, and last by voltage; empty family, IP or current
            // selections act as wildcards.
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            List<ReferenceInfo> powerRef = new List<ReferenceInfo>();
            List<ReferenceInfo> voltageRef = new List<ReferenceInfo>();
            List<ReferenceInfo> currentRef = new List<ReferenceInfo>();
            List<ReferenceInfo> ipRefInfo = new List<ReferenceInfo>();

            //filter Power/Hp section
            if (selectedPowerOption == "Power" && this.powerDependeciesDict.ContainsKey(selectedPower))
            {
                // The index's own bucket is only read here; every later stage writes to a new
                // list.
                powerRef = this.powerDependeciesDict[selectedPower];
            }
            else if (selectedPowerOption == "HP" && this.hpDependeciesDict.ContainsKey(selectedPower))
            {
                powerRef = this.hpDependeciesDict[selectedPower];
            }

            // When the option is unrecognized or the value has no bucket, powerRef stays empty and
            // so does the result.
            if (powerRef != null)
            {
                foreach (ReferenceInfo refInfo in powerRef)
                {
                    if (refInfo.Family == selectedFamily || selectedFamily == string.Empty)
                    {
                        filteredList.Add(refInfo);
                    }
                }
            }

            foreach (ReferenceInfo refInfo in filteredList)
            {
                if (refInfo.IP == selectedIP || selectedIP == string.Empty)
                {
                    ipRefInfo.Add(refInfo);
                }
            }

            foreach (ReferenceInfo refInfo in ipRefInfo)
            {
                if (refInfo.Current == selectedCurrent || selectedCurrent == string.Empty)
                {
                    currentRef.Add(refInfo);
                }
            }

            // An empty voltage option skips the voltage stage; an option other than the two phase
            // names leaves voltageRef empty.
            if (selectedVoltageOption == string.Empty)
            {
                return currentRef;
            }

            //filter Voltage section
            if (selectedVoltageOption == "SinglePhase")
            {
                foreach (ReferenceInfo refInfo in currentRef)
                {
                    if (refInfo.SinglePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }
            else if (selectedVoltageOption == "ThreePhase")
            {
                foreach (ReferenceInfo refInfo in currentRef)
                {
                    if (refInfo.ThreePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }

            return voltageRef;
        }

        /// <summary>
        /// Sets the firmware collection based on family.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <returns></returns>
        public List<string> SetFirmwareVersionsBasedOnFamily(string selectedFamily, bool isLastSelectedShadowReference = false)
        {
            // Needs firmwareDependeciesDict to exist, so PopulateReferenceDependancies must have
            // run; the call below adds to that map without clearing it and relies on its Contains
            // checks against duplicates.
            List<string> firmwareList = new List<string>();
            PopulateFirmwareVersions(ref firmwareList, isLastSelectedShadowReference);
            if (isLastSelectedShadowReference)
            {
                // With the flag the caller gets the stripped shadow list built by
                // UpdateShadowFirmwareVersions rather than any family's list.
                return firmwareList;
            }
            if (!firmwareDependeciesDict.ContainsKey(selectedFamily))
            {
                // Unknown family: the non-shadow versions of every family.
                return firmwareList;
            }
            // Returns the map's own list, so a caller editing it changes the stored versions for
            // that family.
            return firmwareDependeciesDict[selectedFamily];
        }

        /// <summary>
        /// Sets the references on firmware selection.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedFwVersion"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetReferencesBasedOnFirmware(string selectedFamily, string selectedFwVersion, string selectedVoltage, string selectedVoltageOption, string selectedPower,
                                                     string selectedPowerOption, string selectedCurrent, string selectedIP, bool isLastSelectedShadowReference = false)
        {
            // Gathers records of groups whose firmware matches, then narrows by family, IP,
            // current, voltage and last power/HP; as a side effect every Shadow group's records
            // are merged into ShadowReferenceInfos.
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            List<ReferenceInfo> fwVersionRef = new List<ReferenceInfo>();
            List<ReferenceInfo> voltageRef = new List<ReferenceInfo>();
            List<ReferenceInfo> powerRef = new List<ReferenceInfo>();
            List<ReferenceInfo> currentRef = new List<ReferenceInfo>();
            List<ReferenceInfo> ipRef = new List<ReferenceInfo>();

            if (FamilyFirmWareReferenceInfoMapping != null)
            {
                foreach (FamilyFirmWareReferenceInfo famFwReferenceInfo in FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
                {
                    if (famFwReferenceInfo.Family != ShadowFamily)
                    {
                        // Matches either the whole version string or, for a '|' list, a substring
                        // of it, e.g. "V1.2" is found in "V1.1|V1.2".
                        if (famFwReferenceInfo.FirmWareVersion == selectedFwVersion)
                        {
                            fwVersionRef.AddRange(famFwReferenceInfo.ReferenceInfoCollection);
                        }
                        else if (famFwReferenceInfo.FirmWareVersion.Contains("|") && famFwReferenceInfo.FirmWareVersion.Contains(selectedFwVersion))
                        {
                            fwVersionRef.AddRange(famFwReferenceInfo.ReferenceInfoCollection);
                        }
                    }
                    else
                    {
                        // Created here as well, so this method works before any populate call.
                        if (ShadowReferenceInfos == null)
                        {
                            ShadowReferenceInfos = new List<ReferenceInfo>();
                        }
                        foreach (ReferenceInfo shadowRefInfo in famFwReferenceInfo.ReferenceInfoCollection)
                        {
                            // The duplicate test uses List.Contains, so it relies on how
                            // ReferenceInfo defines equality.
                            if (!ShadowReferenceInfos.Contains(shadowRefInfo))
                            {
                                ShadowReferenceInfos.Add(shadowRefInfo);
                            }
                        }
                        // With the flag, the Shadow group's records replace everything gathered so
                        // far, including earlier matches from normal groups; normal groups later
                        // in the collection can still add to it.
                        if (isLastSelectedShadowReference)
                        {
                            fwVersionRef.Clear();
                            fwVersionRef.AddRange(famFwReferenceInfo.ReferenceInfoCollection);
                        }
                    }
                }
            }

            // Each stage below runs only when the previous one produced records; once a stage is
            // empty, the method returns an empty list.
            if (fwVersionRef != null && fwVersionRef.Count > 0)
            {
                foreach (ReferenceInfo refInfo in fwVersionRef)
                {
                    if (refInfo.Family == selectedFamily || selectedFamily == string.Empty)
                    {
                        filteredList.Add(refInfo);
                    }
                }
            }

            if (filteredList != null && filteredList.Count > 0)
            {
                foreach (ReferenceInfo refInfo in filteredList)
                {
                    if (refInfo.IP == selectedIP || selectedIP == string.Empty)
                    {
                        ipRef.Add(refInfo);
                    }
                }
            }

            if (ipRef != null && ipRef.Count > 0)
            {
                foreach (ReferenceInfo refInfo in ipRef)
                {
                    if (refInfo.Current == selectedCurrent || selectedCurrent == string.Empty)
                    {
                        currentRef.Add(refInfo);
                    }
                }
            }

            if (currentRef.Count > 0)
            {
                // An empty voltage option takes this single-phase branch, and here an empty
                // selectedVoltage keeps all records rather than needing an exact match.
                if (selectedVoltageOption == "SinglePhase" || selectedVoltageOption == string.Empty)
                {
                    foreach (ReferenceInfo refInfo in currentRef)
                    {
                        if (refInfo.SinglePhase == selectedVoltage || selectedVoltage == string.Empty)
                        {
                            voltageRef.Add(refInfo);
                        }
                    }
                }
                else if (selectedVoltageOption == "ThreePhase" || selectedVoltageOption == string.Empty)
                {
                    // Three-phase filtering with the same empty-voltage wildcard.
                    foreach (ReferenceInfo refInfo in currentRef)
                    {
                        if (refInfo.ThreePhase == selectedVoltage || selectedVoltage == string.Empty)
                        {
                            voltageRef.Add(refInfo);
                        }
                    }
                }
            }

            if (voltageRef.Count > 0)
            {
                foreach (ReferenceInfo refInfo in voltageRef)
                {
                    // Power is the last stage here, so an option other than "HP" or "Power", an
                    // empty one included, returns an empty list.
                    if (selectedPowerOption == "HP")
                    {
                        if (refInfo.HP == selectedPower || selectedPower == string.Empty)
                        {
                            powerRef.Add(refInfo);
                        }
                    }

                    if (selectedPowerOption == "Power")
                    {
                        if (refInfo.Power == selectedPower || selectedPower == string.Empty)
                        {
                            powerRef.Add(refInfo);
                        }
                    }
                }
            }
            return powerRef;
        }
        /// <summary>
        /// Sets the references on voltage.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetReferencesBasedOnVoltage(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower,
                                                     string selectedPowerOption, string selectedCurrent, string selectedIp)
        {
            // Starts from the single- or three-phase voltage index, then filters by family, then
            // by current and IP together, then by power or HP.
            List<ReferenceInfo> filteCouldVolStateList = new List<ReferenceInfo>();
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            List<ReferenceInfo> voltageRef = new List<ReferenceInfo>();
            List<ReferenceInfo> powerRef = new List<ReferenceInfo>();

            //filter Voltage section
            if (selectedVoltageOption == "SinglePhase" && this.voltageSinglePhaseDependeciesDict.ContainsKey(selectedVoltage))
            {
                // The voltage value must be an exact index key; an unknown voltage or an
                // unrecognized option leaves the starting list empty.
                voltageRef = this.voltageSinglePhaseDependeciesDict[selectedVoltage];
            }
            else if (selectedVoltageOption == "ThreePhase" && this.voltageThreePhaseDependeciesDict.ContainsKey(selectedVoltage))
            {
                voltageRef = this.voltageThreePhaseDependeciesDict[selectedVoltage];
            }

            if (voltageRef != null)
            {
                foreach (ReferenceInfo refInfo in voltageRef)
                {
                    if (refInfo.Family == selectedFamily || selectedFamily == string.Empty)
                    {
                        filteredList.Add(refInfo);
                    }
                }
            }

            // Current and IP are checked in one pass, each with an empty selection as wildcard.
            foreach (ReferenceInfo refInfo in filteredList)
            {
                if ((refInfo.Current == selectedCurrent || selectedCurrent == string.Empty) &&
                    (refInfo.IP == selectedIp || selectedIp == string.Empty))
                {
                    filteCouldVolStateList.Add(refInfo);
                }
            }

            // An empty power option returns the voltage, current and IP result with no power
            // stage; an unrecognized option returns an empty list.
            if (selectedPowerOption == string.Empty)
            {
                return filteCouldVolStateList;
            }

            //filter Power section
            if (selectedPowerOption == "Power")
            {
                foreach (ReferenceInfo refInfo in filteCouldVolStateList)
                {
                    if (refInfo.Power == selectedPower || selectedPower == string.Empty)
                    {
                        powerRef.Add(refInfo);
                    }
                }
            }
            else if (selectedPowerOption == "HP")
            {
                foreach (ReferenceInfo refInfo in filteCouldVolStateList)
                {
                    if (refInfo.HP == selectedPower || selectedPower == string.Empty)
                    {
                        powerRef.Add(refInfo);
                    }
                }
            }
            return powerRef;
        }



        /// <summary>
        /// Sets the references on current.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetReferencesBasedOnCurrent(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower,
                                                     string selectedPowerOption, string selectedCurrent, string selectedIp)
        {
            // Starts from the current index and filters family and IP together, then power or HP,
            // then voltage.
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            List<ReferenceInfo> voltageRef = new List<ReferenceInfo>();
            List<ReferenceInfo> currentRef = new List<ReferenceInfo>();
            List<ReferenceInfo> ipRefInfo = new List<ReferenceInfo>();

            //filter current section
            if (this.currentDependeciesDict.ContainsKey(selectedCurrent))
            {
                // selectedCurrent is looked up as a key, so an empty value is not a wildcard here
                // and finds records only if some record's Current is itself empty.
                currentRef = this.currentDependeciesDict[selectedCurrent];
            }

            if (currentRef != null)
            {
                foreach (ReferenceInfo refInfo in currentRef)
                {
                    if ((refInfo.Family == selectedFamily || selectedFamily == string.Empty) &&
                        (refInfo.IP == selectedIp || selectedIp == string.Empty))
                    {
                        filteredList.Add(refInfo);
                    }
                }
            }

            if (selectedPowerOption == string.Empty)
            {
                // Aliases filteredList instead of copying it; neither list is changed afterwards.
                ipRefInfo = filteredList;
            }
            else if (selectedPowerOption == "Power")
            {
                foreach (ReferenceInfo refInfo in filteredList)
                {
                    if (refInfo.Power == selectedPower || selectedPower == string.Empty)
                    {
                        ipRefInfo.Add(refInfo);
                    }
                }
            }
            else if (selectedPowerOption == "HP")
            {
                foreach (ReferenceInfo refInfo in filteredList)
                {
                    if (refInfo.HP == selectedPower || selectedPower == string.Empty)
                    {
                        ipRefInfo.Add(refInfo);
                    }
                }
            }

            // An unrecognized power option has already left ipRefInfo empty; an unrecognized
            // voltage option returns an empty list.
            if (selectedVoltageOption == string.Empty)
            {
                return ipRefInfo;
            }
            //filter Voltage section
            if (selectedVoltageOption == "SinglePhase")
            {
                foreach (ReferenceInfo refInfo in ipRefInfo)
                {
                    if (refInfo.SinglePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }
            else if (selectedVoltageOption == "ThreePhase")
            {
                foreach (ReferenceInfo refInfo in ipRefInfo)
                {
                    if (refInfo.ThreePhase == selectedVoltage)
                    {
                        voltageRef.Add(refInfo);
                    }
                }
            }
            return voltageRef;
        }

        /// <summary>
        /// Sets the references on IP.
        /// </summary>
        /// <param name="selectedFamily"></param>
        /// <param name="selectedVoltage"></param>
        /// <param name="selectedVoltageOption"></param>
        /// <param name="selectedPower"></param>
        /// <param name="selectedPowerOption"></param>
        /// <param name="selectedCurrent"></param>
        /// <returns></returns>
        public List<ReferenceInfo> SetReferencesBasedOnIp(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower,
                                                    string selectedPowerOption, string selectedCurrent, string selectedIp)
        {
            // Starts from the IP index, which holds only non-empty IP values, so an empty
            // selectedIp finds no bucket and the result is empty.
            List<ReferenceInfo> ipRefList = new List<ReferenceInfo>();
            if (this.ipDependeciesDict.ContainsKey(selectedIp))
            {
                ipRefList = this.ipDependeciesDict[selectedIp];
            }
            List<ReferenceInfo> filteredList = new List<ReferenceInfo>();
            if (ipRefList != null)
            {
                foreach (ReferenceInfo refInfo in ipRefList)
                {
                    if (refInfo.Family == selectedFamily || selectedFamily == string.Empty)
                    {
                        filteredList.Add(refInfo);
                    }
                }
            }

            List<ReferenceInfo> powerRefList = new List<ReferenceInfo>();
            // The remaining stages run power/HP, voltage and current in that order, each treating
            // an empty option or selection as pass-through.
            if (selectedPowerOption == string.Empty)
            {
                powerRefList = filteredList;
            }

            else if (selectedPowerOption == "Power")
            {
                foreach (ReferenceInfo refInfo in filteredList)
                {
                    if (refInfo.Power == selectedPower || selectedPower == string.Empty)
                    {
                        powerRefList.Add(refInfo);
                    }
                }
            }
            else if (selectedPowerOption == "HP")
            {
                foreach (ReferenceInfo refInfo in filteredList)
                {
                    if (refInfo.HP == selectedPower || selectedPower == string.Empty)
                    {
                        powerRefList.Add(refInfo);
                    }
                }
            }

            List<ReferenceInfo> voltageRefList = new List<ReferenceInfo>();
            if (selectedVoltageOption == string.Empty)
            {
                voltageRefList = powerRefList;
            }
            else if (selectedVoltageOption == "SinglePhase")
            {
                foreach (ReferenceInfo refInfo in powerRefList)
                {
                    if (refInfo.SinglePhase == selectedVoltage)
                    {
                        voltageRefList.Add(refInfo);
                    }
                }
            }
            else if (selectedVoltageOption == "ThreePhase")
            {
                foreach (ReferenceInfo refInfo in powerRefList)
                {
                    if (refInfo.ThreePhase == selectedVoltage)
                    {
                        voltageRefList.Add(refInfo);
                    }
                }
            }
            List<ReferenceInfo> currentRef = new List<ReferenceInfo>();
            // The current stage comes last, with an empty selectedCurrent keeping every record.
            if (voltageRefList != null)
            {
                foreach (ReferenceInfo refInfo in voltageRefList)
                {
                    if (refInfo.Current == selectedCurrent || selectedCurrent == string.Empty)
                    {
                        currentRef.Add(refInfo);
                    }
                }
            }
            return currentRef;
        }

        /// <summary>
        /// Gets all the firmware filtered based on the selected reference.
        /// </summary>
        /// <param name="refInfo">Selected Reference information</param>
        /// <returns></returns>
        public List<string> GetFirmWareListForReference(ReferenceInfo refInfo)
        {
            // Collects the firmware versions of every group containing the given record, Shadow
            // groups included, with shadow suffixes stripped; a version shared by several
            // containing groups is listed once per group.
            List<string> fwVersionList = new List<string>();
            if (this.FamilyFirmWareReferenceInfoMapping != null)
            {
                foreach (FamilyFirmWareReferenceInfo famFirmWareRefInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
                {
                    // Membership is tested with List.Contains, so the match depends on how
                    // ReferenceInfo defines equality.
                    if (famFirmWareRefInfo.ReferenceInfoCollection.Contains(refInfo))
                    {
                        if (famFirmWareRefInfo.FirmWareVersion.Contains("|"))
                        {
                            foreach(string firmWareVersion in famFirmWareRefInfo.FirmWareVersion.Split(new char[] { '|'}))
                            {
                                if (!firmWareVersion.EndsWith(ShadowFamily))
                                {
                                    fwVersionList.Add(firmWareVersion);
                                }
                                else
                                {
                                    // Example: "V2.0_Shadow" is listed as "V2.0".
                                    string fwVersion = GetFirmwareRemovingShadow(firmWareVersion);
                                    fwVersionList.Add(fwVersion);
                                }
                            }
                         
                        }
                        else if (!famFirmWareRefInfo.FirmWareVersion.EndsWith(ShadowFamily))
                        {
                            fwVersionList.Add(famFirmWareRefInfo.FirmWareVersion);
                        }
                        else
                        {
                            string fwVersion = GetFirmwareRemovingShadow(famFirmWareRefInfo.FirmWareVersion);
                            fwVersionList.Add(fwVersion);
                        }
                    }
                }
            }
            return fwVersionList;
        }

        /// <summary>
        /// Drops the last seven characters, the length of "_Shadow": "V1.4_Shadow" (11 characters)
        /// becomes Substring(0, 4), "V1.4"; input shorter than seven characters makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetFirmwareRemovingShadow(string firmware)
        {
            string shadowTag = "_Shadow";
            return firmware.Substring(0, firmware.Length - shadowTag.Length);
        }

        /// <summary>
        /// Reverse lookup in hpKwMappingDict: scans every HP-to-power entry and returns the HP of
        /// the last one whose power equals the input, or an empty string when none does.
        /// </summary>
        public string TogglekWtoHp(string selectedPowerUnit)
        {
            string hpValue = string.Empty;
            foreach (KeyValuePair<string, string> entry in this.hpKwMappingDict)
            {
                if (entry.Value == selectedPowerUnit)
                {
                    hpValue = entry.Key;
                }
            }
            return hpValue;
        }

        /// <summary>
        /// Direct HP-to-power lookup; empty string for an unknown HP. Both hp/kW maps exist only
        /// after PopulateReferenceDependancies and reflect the records of its last call.
        /// </summary>
        public string ToggleHPtokW(string selectedPowerUnit)
        {
            string kWValue = string.Empty;
            if (this.hpKwMappingDict.ContainsKey(selectedPowerUnit))
            {
                kWValue = this.hpKwMappingDict[selectedPowerUnit];
            }

            return kWValue;
        }

        /// <summary>
        /// Direct power-to-HP lookup in the 690V map; empty string when the power value is absent.
        /// </summary>
        public string TogglekWtoHp690V(string selectedPowerUnit)
        {
            string hpValue = string.Empty;
            if (this.hpKwMapping690Dict.ContainsKey(selectedPowerUnit))
            {
                hpValue = this.hpKwMapping690Dict[selectedPowerUnit];
            }
            return hpValue;
        }

        /// <summary>
        /// Reverse scan of the 690V map from HP back to power, where the last matching entry wins
        /// and no match gives an empty string.
        /// </summary>
        public string ToggleHPtokW690V(string selectedPowerUnit)
        {
            string kWValue = string.Empty;
            foreach (KeyValuePair<string, string> entry in this.hpKwMapping690Dict)
            {
                if (entry.Value == selectedPowerUnit)
                {
                    kWValue = entry.Key;
                }
            }
            return kWValue;
        }

        /// <summary>
        /// Gets all the firmware versions filtered based on the selected references.
        /// </summary>
        /// <param name="listReferenceInfo">Selected Reference information list</param>
        /// <returns></returns>
        public List<string> GetFirmWareListForReference(List<ReferenceInfo> listReferenceInfo)
        {
            // Unlike the single-record overload, this one starts with "All..", skips "All.."
            // references, keeps versions distinct and leaves shadow suffixes on them.
            List<string> fwVersionList = new List<string>();
            // The list was just created, so this test always passes and "All.." is always the
            // first entry.
            if (!fwVersionList.Contains(DEFAULT_ALL))
            {
                fwVersionList.Add(DEFAULT_ALL);
            }
            if (this.FamilyFirmWareReferenceInfoMapping != null)
            {
                foreach (FamilyFirmWareReferenceInfo famFirmWareRefInfo in this.FamilyFirmWareReferenceInfoMapping.FamilyFirmWareReferenceInfoCollObj)
                {
                    // Every selected record is tested against every group; a group can match
                    // several records, but the Contains checks below keep each version once.
                    foreach (ReferenceInfo refInfo in listReferenceInfo)
                    {
                        if (refInfo.Reference != DEFAULT_ALL && famFirmWareRefInfo.ReferenceInfoCollection.Contains(refInfo))
                        {
                            if (famFirmWareRefInfo.FirmWareVersion.Contains("|"))
                            {
                                // Example: matching groups "V1|V2" and "V2|V3" give ["All..",
                                // "V1", "V2", "V3"].
                                string[] fwVersions = famFirmWareRefInfo.FirmWareVersion.Split(new char[] { '|' });
                                for (int i = 0; i < fwVersions.Length; i++)
                                {
                                    if (!fwVersionList.Contains(fwVersions[i]))
                                    {
                                        fwVersionList.Add(fwVersions[i]);
                                    }
                                }
                            }
                            else if (!fwVersionList.Contains(famFirmWareRefInfo.FirmWareVersion))
                            {
                                fwVersionList.Add(famFirmWareRefInfo.FirmWareVersion);
                            }
                        }
                    }
                }
            }
            return fwVersionList;
        }
    }
}
