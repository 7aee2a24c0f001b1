/*
 * Imports a zipped configuration package into the drive's device model. DoExecute unzips the
 * entries into a dictionary keyed by bare file name. It then expands the "Conf.pck" entry into a
 * dictionary keyed by the paths stored inside it, and adds the other entries alongside. The
 * compatibility file is written into the topology, a matching reference is chosen and applied, and
 * the topology is applied. Each file is then mapped from its path to a table name and written into
 * the "DeviceParameters" model, with consistency and sub-device dependency rules off between
 * BeforeModuleLoad and AfterModuleLoad. The device name and the custom configuration state flags
 * are updated last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmServices;
using CommonDtmShared;
using CommonDtmShared.Protection;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using Ionic.Zip;
using FortisDtmKernelPanels.TopologyPanel;
using GUILibraryInterfaces;
using BriraTix.Identification;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using File = System.IO.File;

namespace BriraTix.ImportExport
{
  internal class SetDataFromImport : SynchronousService
  {
    private readonly SystemDeviceBrick _systemDevice;
    /// <summary>
    /// Zip entries keyed by file name with the folder part removed; only the first entry with a
    /// given name is kept.
    /// </summary>
    private Dictionary<string, byte[]> dictionaryOfUploadedFilesAndData;
    /// <summary>
    /// Files keyed by the path stored in Conf.pck, with NUL padding and leading slashes removed,
    /// plus the other zip entries keyed by name; the import loop in DoExecute dispatches on these
    /// keys.
    /// </summary>
    private Dictionary<string, byte[]> dictionaryOfFileNameAndData;
    /// <summary>
    /// Table name to version, taken from the device model; a file is written only when its mapped
    /// table name is a key here.
    /// </summary>
    private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
    private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
    private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
    /// <summary>
    /// Path of the attribute that DoExecute reads to choose between EthernetEmb and EthernetEmbV2.
    /// </summary>
    private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";

    private const string DOWNGRADEDCOMPATH =
      "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

    private const string DOWNGRADEDMODEPATH =
      "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
    private HelperTool helperTool;
    private IDeviceBrick _deviceBrick;
    private DriveFunctionsUtility UtilityClass;
    private List<string> confCommonFiles;
    private IDtmParametersManagerPort _fortisParametersManagerPort;
    /// <summary>
    /// Model that receives SetFileContent; it is kept so that BeforeModuleLoad can detect when the
    /// model instance changes and reload the table.
    /// </summary>
    private IModel deviceParameterModel;
    private ProtectionOptions transferRights;
    private ProtectionManager protectionManager;
    private readonly IdentificationTools _identificationTools;
    /// <summary>
    /// The owner is cast both to SystemDeviceBrick and to IDeviceBrick; with a null owner, no
    /// helper is created and DoExecute cannot run its import path.
    /// </summary>
    public SetDataFromImport(IServiceOwner serviceOwner) : base("SetDataFromImport", serviceOwner)
    {
      if (serviceOwner != null)
      {
        _systemDevice = serviceOwner as SystemDeviceBrick;
        helperTool = new HelperTool(_systemDevice);
        IDeviceBrick ownerDevice = serviceOwner as IDeviceBrick;
        _identificationTools = new IdentificationTools(ownerDevice);
      }
    }
    /// <summary>
    /// Must run after _fortisParametersManagerPort has been set from the root device. It turns off
    /// consistency on the parameters manager and sends "DisableDependency" to each sub-device
    /// before any file is written; AfterModuleLoad reverses both.
    /// </summary>
    private void BeforeModuleLoad()
    {
      UtilityClass = new DriveFunctionsUtility();
      confCommonFiles = new List<string>();
      confCommonFiles.Add("CfgCommonNotFactVar.cfg");
      confCommonFiles.Add("CfgCommonPrm.cfg");
      confCommonFiles.Add("CfgParametersProtectionVar.cfg");
      confCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
      confCommonFiles.Add("CfgBaseNotFactVar.cfg");
      if (_fortisParametersManagerPort != null)
      {
        // The supported-file table is read once per device model and reused on later imports of
        // it.
        var currentDeviceParameterModel = _fortisParametersManagerPort.GetModel("DeviceParameters");
        // The models are compared by reference, so a different model instance causes the version
        // table to be read again.
        if (dictionaryOfFileNamesAndTheirVersion == null || currentDeviceParameterModel != deviceParameterModel)
        {
          deviceParameterModel = currentDeviceParameterModel;
          dictionaryOfFileNamesAndTheirVersion = deviceParameterModel?.GetSupportedFileDetails();
        }
        _fortisParametersManagerPort.DisableConsistency();
      }
      ExecuteDisableEnableConsistencyForSubModules("DisableDependency");
    }
    /// <summary>
    /// Called at the end of DoExecute; the early return when no root device is found skips it, and
    /// at that point BeforeModuleLoad has not run either.
    /// </summary>
    private void AfterModuleLoad()
    {
      if (_fortisParametersManagerPort != null)
      {
        _fortisParametersManagerPort.EnableConsistency();
      }
      ExecuteDisableEnableConsistencyForSubModules("EnableDependency");
    }

    /// <summary>
    /// Runs "DisableEnableDependencyRules" with the given use case on each sub-device of the root
    /// device that exposes it, and does nothing when there is no root device or it has no
    /// sub-devices.
    /// </summary>
    private void ExecuteDisableEnableConsistencyForSubModules(string useCaseToExecute)
    {
      if (_deviceBrick != null && _deviceBrick.SubDevices != null && (_deviceBrick.SubDevices.Count > 0))
      {
        foreach (IDeviceBrick subModuleInSubDevices in _deviceBrick.SubDevices.Values)
        {
          if (subModuleInSubDevices.SynchronousServiceExists("DisableEnableDependencyRules"))
          {
            subModuleInSubDevices.ExecuteSynchronousDeviceService("DisableEnableDependencyRules",
              new object[] {useCaseToExecute});
          }
        }
      }
    }

    /// <summary>
    /// arguments[0] must hold the zip bytes. The result is { true } only when the compatibility
    /// file is present and non-empty, a root device is found, and both the version table and the
    /// file dictionary exist, even if no file ends up being written.
    /// </summary>
    protected override object[] DoExecute(params object[] arguments)
    {
      bool importResult = false;
      byte[] confPckCompatData = null;
      if (arguments != null && arguments.Length != 0)
      {
        confPckCompatData = arguments[0] as byte[];
        if (confPckCompatData != null && confPckCompatData.Length != 0)
        {
          // The topology is put into edit mode before the compatibility data and the reference are
          // written into it; ApplyTopology below applies them.
          _systemDevice.PrepareForEditTopology(true);
          // Unzipping must come first because decoding reads the dictionary it fills; decoding
          // needs at least three zip entries, otherwise nothing is imported.
          UnZipTheConfPackageFile(confPckCompatData);
          DecodeThePckAndCompatibilityFiles();
          if (dictionaryOfFileNameAndData != null)
          {
            if (dictionaryOfFileNameAndData.ContainsKey("PrdConfigPackCompat.cfg"))
            {
              var compatibilityFileKeyValuePair = dictionaryOfFileNameAndData["PrdConfigPackCompat.cfg"];
              if (compatibilityFileKeyValuePair != null && compatibilityFileKeyValuePair.Length != 0)
              {
                // The compatibility file is parsed and written into the topology before any
                // reference is searched.
                SetTopologyPM(compatibilityFileKeyValuePair);
                Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> matchingReferences = new Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo>();
                var isSecurityPolicyFileAvailable =
                    dictionaryOfFileNameAndData.ContainsKey("Security/1/ADV/IPCL/securityPolicy.cfg");
                // The flag is "YES" only when the package contains the security policy file at
                // this exact path.
                helperTool.SetAttributeValue("IsCALPolicySupported", isSecurityPolicyFileAvailable ? "YES" : "NO", true);

                // If the search fails, the empty dictionary stays, neither branch below runs, and
                // the topology is applied without a reference.
                try
                {
                  matchingReferences = GetMatchingReferences();
                }
                catch (Exception e)
                {
                  //Eaten Exception
                }
                // A single match is applied directly; several matches go through a selection
                // dialog instead.
                if (matchingReferences.Count == 1)
                {
                  var oldC1Ct = GetNecessaryCompatibilityDataComponents("O1CT");
                  // When O1CT reads "135", EFW1 is set to 9 before the reference is applied; the
                  // branch for several matches does the same.
                  if ("135".Equals(oldC1Ct))
                  {
                    helperTool.SetAttributeValue("EFW1", 9, true);
                  }
                  helperTool.SetAttributeValue(matchingReferences, true);
                }
                else if (matchingReferences.Count != 0 && matchingReferences.Count > 1)
                {
                  var oldC1Ct = GetNecessaryCompatibilityDataComponents("O1CT");
                  if ("135".Equals(oldC1Ct))
                  {
                    helperTool.SetAttributeValue("EFW1", 9, true);
                  }
                  SetEthernetOptionWithMulitipleChoiceOfReference(matchingReferences);
                }
                // The root device is looked up only after the topology has been applied.
                _systemDevice.ApplyTopology(true);
                GetRootDevice();
                if (_deviceBrick == null)
                {
                  return new Object[] { importResult };
                }
                // This is null when the manager is not an IDtmParametersManagerPort;
                // BeforeModuleLoad and AfterModuleLoad then skip the consistency calls but still
                // switch the sub-device rules.
                _fortisParametersManagerPort = _deviceBrick.ParametersManager as IDtmParametersManagerPort;
                BeforeModuleLoad();
                if (dictionaryOfFileNamesAndTheirVersion != null && dictionaryOfFileNameAndData != null)
                {
                  // Each file path is mapped to a table name and a file type by the first rule
                  // that fits. Files that map to no name, or to a name missing from the version
                  // table, are skipped.
                  foreach (KeyValuePair<string, byte[]> keyAndValue in dictionaryOfFileNameAndData)
                  {
                    string mappingTableString = null;
                    string fileType = null;
                    string keyString = keyAndValue.Key;
                    if (keyString.Equals("PrdConfigPackCompat.cfg"))
                    {
                      fileType = "PrdConfigPackCompat";
                      mappingTableString = "PrdConfigPackCompat";
                    }
                    else if (keyString.Equals("ConfPreset.ini"))
                    {
                      fileType = "PresetDataFileEncoder";
                      mappingTableString = "PresetDataFileEncoder";
                    }
                    else if (keyString.Contains("SftyConfig.cfg"))
                    {
                      mappingTableString = fileType = "CfgSafetyConfigurationVar";
                    }
                    else if (keyString.Contains("SftyCstm.cfg"))
                    {
                      mappingTableString = fileType = "CfgSafetyCustomVar";
                    }
                    else
                    {
                      // Example: "Custom/Conf1/CfgCommonPrm.cfg" splits into three segments,
                      // giving file type "Custom/Conf1" and table name "CfgCommonPrm".
                      string[] keys = keyString.Split(new[] {'/'});
                      if (keys[0].Equals("Custom") || keys[0].Equals("OEM"))
                      {
                        if (keys[1].Contains("Conf") && keys.Length == 3)
                        {
                          fileType = keys[0] + "/" + keys[1];
                          mappingTableString = keys[2].Split(new[] {'.'})[0];
                        }
                      }
                      // Handling "EthernetEmbV2" and "EthernetEmb" along with Security.
                      if (keys.Length >= 6 && "1".Equals(keys[2]) && "ADV".Equals(keys[3])
                          && "Config.eth".Equals(keys[5]))
                      {
                        mappingTableString = fileType = "EthernetEmb";
                      }
                      else if (keys.Length >= 6 && "A".Equals(keys[2]) && "ADV".Equals(keys[3]) &&
                               "Config.eth".Equals(keys[5]))
                      {
                        mappingTableString = fileType = "ComOption";
                      }
                      else if (keys.Length >= 5 && keys[0].Equals("Security") && keys[1].Equals("1") &&
                          keys[2].Equals("ADV"))
                      {
                        mappingTableString = fileType = "SecurityPolicyFileEncoder";
                      }
                      else if (keys.Length >= 5 && keys[0].Equals("Security") && keys[1].Equals("A") && keys[2].Equals("ADV") 
                        && keys[3].Equals("UAP0"))
                      {
                        mappingTableString = fileType = "SecurityPolicyFileEncoderAdvEthOption";
                      }
                      // Handling Profinet Option security policy
                      else if (keys.Length >= 5 && keys[0].Equals("Security"))
                      {
                        if (O1CTValueforProfinetV1.Equals(keys[2]) || O1CTValueforProfinetV2.Equals(keys[2]))
                        {
                          ProfinetCompatibilityHandler profinetHandler = new ProfinetCompatibilityHandler (_systemDevice);
                          if ("C".Equals(keys[1]) || "A".Equals(keys[1]))
                          {
                            if (profinetHandler?.IsProfinetV2BoardUsed() == true)
                            {
                              mappingTableString = fileType = "SecurityPolicyFileEncoderForProfinetV2";
                            }
                            else
                            {
                              mappingTableString = fileType = "SecurityPolicyFileEncoderProfinetOption";
                            }
                          }
                        }
                      }
                    }
                    // For Ethernet files, the name is then replaced by EthernetEmb or
                    // EthernetEmbV2, so the table is checked again before writing.
                    if (mappingTableString != null && dictionaryOfFileNamesAndTheirVersion.ContainsKey(mappingTableString))
                    {
                      if (mappingTableString.Contains("EthernetEmbV2") ||
                          mappingTableString.Contains("EthernetEmb"))
                      {
                        IAttribute motionInterfaceBoardVgp = _systemDevice.ParametersManager.GetAttribute(VGPPath);
                        // Example: VGP "0" on a drive that is not a shadow drive gives
                        // EthernetEmb, and VGP "1" gives EthernetEmbV2. When the VGP attribute is
                        // missing, the mapped name is kept if not downgraded, but becomes
                        // EthernetEmbV2 if downgraded, since "0".Equals(null) is false.
                        if (!DowngradedCom())
                        {
                          if (motionInterfaceBoardVgp != null)
                          {
                            if (motionInterfaceBoardVgp.AsString().Equals("0")
                                && (_identificationTools?.IsShadowDrive() == false))
                            {
                              mappingTableString = "EthernetEmb";
                            }
                            else
                            {
                              mappingTableString = "EthernetEmbV2";
                            }
                          }
                        }
                        else
                        {
                          if ("0".Equals(motionInterfaceBoardVgp?.AsString())
                              && (_identificationTools?.IsShadowDrive() == false))
                          {
                            mappingTableString = "EthernetEmb";
                          }
                          else
                          {
                            mappingTableString = "EthernetEmbV2"; 
                          }
                        }
                      }
                      if (dictionaryOfFileNamesAndTheirVersion.ContainsKey(mappingTableString))
                      {
                        // The version comes from the model's own table and the content is the raw
                        // file bytes.
                        deviceParameterModel.SetFileContent(mappingTableString, dictionaryOfFileNamesAndTheirVersion[mappingTableString], keyAndValue.Value,
                          fileType, "");
                      }
                    }
                  }
                  // Set once the loop completes, however many files were written.
                  importResult = true;
                }
              }
            }
            // This runs whether or not the compatibility branch above ran.
            if (dictionaryOfFileNameAndData != null && dictionaryOfFileNameAndData.ContainsKey("Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg"))
            {
              byte[] deviceNameData = dictionaryOfFileNameAndData["Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg"];
              UpdateDeviceNameParameters(deviceNameData);
            }

            // Each Conf1 to Conf3 compatibility-check file present sets the matching
            // "CusConfNValue" state on the root device.
            if (dictionaryOfFileNameAndData.ContainsKey("Custom/Conf1/CfgCheckCompatNotFactVar.cfg") || dictionaryOfFileNameAndData.ContainsKey("Custom/Conf2/CfgCheckCompatNotFactVar.cfg") || dictionaryOfFileNameAndData.ContainsKey("Custom/Conf3/CfgCheckCompatNotFactVar.cfg")) {
              
              // UtilityClass is normally created in BeforeModuleLoad; it is created here when that
              // step did not run.
              UtilityClass = UtilityClass ?? new DriveFunctionsUtility();
              if (dictionaryOfFileNameAndData.ContainsKey("Custom/Conf1/CfgCheckCompatNotFactVar.cfg")){
                UtilityClass.UpdateDeviceStateParamOffline(_deviceBrick, "CusConf1Value");
              }
              if (dictionaryOfFileNameAndData.ContainsKey("Custom/Conf2/CfgCheckCompatNotFactVar.cfg")){
                UtilityClass.UpdateDeviceStateParamOffline(_deviceBrick, "CusConf2Value");
              }
              if (dictionaryOfFileNameAndData.ContainsKey("Custom/Conf3/CfgCheckCompatNotFactVar.cfg")){
                UtilityClass.UpdateDeviceStateParamOffline(_deviceBrick, "CusConf3Value");
              }
            }
          }
        }
      }
      AfterModuleLoad();
      return new Object[] { importResult };
    }

    /// <summary>
    /// Takes the first sub-device in enumeration order. With no sub-devices, _deviceBrick keeps its
    /// previous value.
    /// </summary>
    private void GetRootDevice()
    {
      foreach (var subDeviceInSystemDevice in _systemDevice.SubDevices.Values)
      {
        _deviceBrick = subDeviceInSystemDevice;
        return;
      }
    }
    /// <summary>
    /// Reads 8 two-byte words starting at offset 112. Each word is stored as a PAN0 to PAN7 value
    /// read big-endian, and its characters are appended in file order. Example: bytes 'A','B' at
    /// 112 and 113 give PAN0 = 0x4142 and the name "AB". A NUL byte skips the rest of that word and
    /// turns every later word into 0.
    /// </summary>
    private void UpdateDeviceNameParameters(byte[] deviceNameData)
    {
      int PANIndex = 112;
      int PANCounter = 8;
      var isExcludeIndex = false;
      StringBuilder deviceName = new StringBuilder();
      // The field set here is the one UpdatePANIdToModel writes through; when it is null, the PAN
      // values are skipped but the name is still built.
      ramConfiguration = _deviceBrick?.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM");

      try
      {
        IAttribute deviceNameAttribute = (IAttribute)_systemDevice.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
        for (int i = 0; i < PANCounter; i++)
        {
          byte[] wordArray = new byte[2];
          if (isExcludeIndex)
          {
            PANIndex = PANIndex + 2;
          }
          else
          {
            for (int writeTime = 1; writeTime >= 0; writeTime--)
            {
              if (deviceNameData[PANIndex] == '\0')
              {
                PANIndex = PANIndex + (writeTime + 1);
                isExcludeIndex = true;
                break;
              }
              wordArray[writeTime] = deviceNameData[PANIndex];
              PANIndex++;
            }
          }

          ushort valueObtained;
          // The first file byte sits in wordArray[1], so on a little-endian host it becomes the
          // high byte of the value.
          valueObtained = BitConverter.ToUInt16(wordArray, 0);
          if (ramConfiguration != null)
          {
            UpdatePANIdToModel("PAN" + i, valueObtained);
          }
          string converted = Encoding.ASCII.GetString(wordArray);

          // Reversing the two characters restores file order, because they were stored swapped in
          // wordArray.
          for (int reverseConvertCount = converted.Length - 1; reverseConvertCount > -1; reverseConvertCount--)
          {
            deviceName.Append(converted[reverseConvertCount]);
          }
        }
        if (deviceNameAttribute != null)
        {
          deviceNameAttribute.ChangeFromString(this, deviceName.ToString(), true);
        }
      }
      catch (Exception e)
      {
        //Eaten exception due to unknown behaviour
      }
    }

    /// <summary>
    /// Writes only when the parameter has both "Value" and "editing" attributes, and returns the
    /// ChangeFrom result; otherwise it returns false.
    /// </summary>
    private bool UpdatePANIdToModel(string paramId, ushort paramValue)
    {
      bool isValueUpdated = false;
      if (ramConfiguration != null)
      {
        IParameter modifyParameter = ramConfiguration.GetParameter(paramId);
        if (modifyParameter != null && modifyParameter.GetAttribute("Value") != null &&
            modifyParameter.GetAttribute("editing") != null)
        {
          isValueUpdated =
            ((IAttribute)(modifyParameter.GetAttribute("Value"))).ChangeFrom(this, paramValue, true);
        }
      }
      return isValueUpdated;
    }
    /// <summary>
    /// The dialog gets the candidates and the current firmware version. Element [1] of the first
    /// output array is read as the chosen dictionary. When there is no output or no selection, no
    /// reference is applied.
    /// </summary>
    private void SetEthernetOptionWithMulitipleChoiceOfReference(Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> matchingReferences)
    {
      var dialogBoxOutPutValues = _systemDevice.functionManager.DisplayComplexDialogBoxNoBorder(
          "SelectReferenceForImportDialog", new object[] { matchingReferences, helperTool.GetAttributeValue("Firmware Version") });
      if (dialogBoxOutPutValues != null && dialogBoxOutPutValues.Length != 0 && ((object[])dialogBoxOutPutValues[0]).Length > 1)
      {
        matchingReferences = ((object[])dialogBoxOutPutValues[0])[1] as Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo>;
        if (matchingReferences != null)
        {
          helperTool.SetAttributeValue(matchingReferences, true);
        }
      }
    }
    private string GetNecessaryCompatibilityDataComponents(string sourceValue)
    {
      return helperTool.GetAttributeValue(sourceValue);
    }
    /// <summary>
    /// Returns false when there is no system device or the attribute is absent.
    /// </summary>
    private bool DowngradedCom()
    {
      var isDowngraded = false;
      if (_systemDevice != null)
      {
        if (_systemDevice.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH) is IAttribute attributeData)
        {
          isDowngraded = attributeData.AsBoolean();
        }
      }
      return isDowngraded;
    }

    /// <summary>
    /// Returns an empty string when there is no system device or the attribute is absent.
    /// </summary>
    private string DowngradedMode()
    {
      var downgradedmode = string.Empty;
      if (_systemDevice != null)
      {
        if (_systemDevice.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH) is IAttribute attributeData)
        {
          downgradedmode = attributeData.AsString();
        }
      }
      return downgradedmode;
    }
    private void SetTopologyPM(byte[] importedCompatData)
    {
      ushort[] outputCompatValues = helperTool.ParseCompatData(importedCompatData);
      helperTool.UpdateToplogyData(outputCompatValues);
    }
    /// <summary>
    /// Each record in Conf.pck is a 1-byte path length N, then N ASCII path bytes, a 4-byte
    /// big-endian size S, and S content bytes. Example: 05 "/a.cf" 00 00 00 03 x y z gives "a.cf"
    /// with three bytes. A truncated record ends parsing and keeps the earlier records. For
    /// duplicate keys, whichever entry comes first in enumeration wins.
    /// </summary>
    private void DecodeThePckAndCompatibilityFiles()
    {
      dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
      if (dictionaryOfUploadedFilesAndData != null && dictionaryOfUploadedFilesAndData.Count >= 3)
      {
        foreach (KeyValuePair<string, byte[]> keyAndValue in dictionaryOfUploadedFilesAndData)
        {
          if (keyAndValue.Key.Equals("Conf.pck"))
          {
            var data = keyAndValue.Value;
            int readchar = 0; // holds the present reading charecter
            while (readchar < data.Length)
            {
              byte[] size = new byte[4];
              var textSize = data[readchar];
              readchar++;
              // The remaining bytes must hold both the path and the 4 size bytes.
              if (data.Length - readchar < textSize + size.Length)
              {
                break;
              }
              byte[] textData = new byte[(int)textSize];
              Array.Copy(data, readchar, textData, 0, textData.Length);
              var filepath = Encoding.ASCII.GetString(textData);
              readchar += textSize;
              Array.Copy(data, readchar, size, 0, size.Length);
              // The size is reversed so that BitConverter on a little-endian host reads it as
              // big-endian.
              Array.Reverse(size);
              var filesize = BitConverter.ToUInt32(size, 0);
              readchar += size.Length;
              if (filesize > (uint)(data.Length - readchar))
              {
                break;
              }
              byte[] extractedData = new byte[filesize];
              Array.Copy(data, readchar, extractedData, 0, extractedData.Length);
              readchar += extractedData.Length;

              // "/Custom/Conf1/x.cfg" becomes "Custom/Conf1/x.cfg", the form DoExecute compares
              // against.
              filepath = filepath.Trim(Char.MinValue);
              filepath = filepath.TrimStart(new char[] {'/'});

              if (!dictionaryOfFileNameAndData.ContainsKey(filepath))
              {
                dictionaryOfFileNameAndData.Add(filepath, extractedData);
              }
            }
          }
          else if (!dictionaryOfFileNameAndData.ContainsKey(keyAndValue.Key))
          {
            dictionaryOfFileNameAndData.Add(keyAndValue.Key, keyAndValue.Value);
          }
        }
      }
    }
    /// <summary>
    /// The folder part is removed, so "dir/Conf.pck" is stored as "Conf.pck". A later entry with an
    /// already stored name is not read.
    /// </summary>
    private void UnZipTheConfPackageFile(byte[] confPackageFileData)
    {
      using (MemoryStream streamOfUnZippedConfigPackageFile = new MemoryStream(confPackageFileData))
      {
        using (ZipInputStream zipInputStreamOfUnZippedConfigPackageFile =
            new ZipInputStream(streamOfUnZippedConfigPackageFile))
        {
          dictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
          ZipEntry entryReaderInZipFile;
          while ((entryReaderInZipFile = zipInputStreamOfUnZippedConfigPackageFile.GetNextEntry()) != null)
          {
            if (!entryReaderInZipFile.IsDirectory && entryReaderInZipFile.FileName != null)
            {
              var pathLength = entryReaderInZipFile.FileName.LastIndexOf("/", StringComparison.Ordinal);
              string fileName = entryReaderInZipFile.FileName;
              if (pathLength != -1)
              {
                pathLength = pathLength + 1;
                fileName = entryReaderInZipFile.FileName.Substring(pathLength,
                  entryReaderInZipFile.FileName.Length - pathLength);
              }
              try
              {
                if (!dictionaryOfUploadedFilesAndData.ContainsKey(fileName))
                {
                  // The buffer is sized from the entry header, and bytes left unread stay zero.
                  byte[] fileData = new byte[entryReaderInZipFile.UncompressedSize];
                  // Read is repeated until the whole entry is filled. Any exception stops the
                  // unzipping and keeps the entries read so far.
                  int totalRead = 0;
                  int bytesRead;
                  while (totalRead < fileData.Length &&
                         (bytesRead = zipInputStreamOfUnZippedConfigPackageFile.Read(fileData, totalRead,
                           fileData.Length - totalRead)) > 0)
                  {
                    totalRead += bytesRead;
                  }
                  dictionaryOfUploadedFilesAndData.Add(fileName, fileData);
                }
              }
              catch (Exception e)
              {
                return;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Searches references by NCV, Family and VCAL, then splits them by whether the key starts with
    /// "ATV955". Only the group chosen by IsShadowC1Ct on C1CT is returned.
    /// </summary>
    private Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> GetMatchingReferences()
    {
      var c1Ct = GetNecessaryCompatibilityDataComponents("C1CT");
      var ncv = GetNecessaryCompatibilityDataComponents("NCV");
      var vcal = GetNecessaryCompatibilityDataComponents("VCAL");
      var family = GetNecessaryCompatibilityDataComponents("Family");
      ReferenceInfoCollectionSearch referenceInfoCollectionSearch = new ReferenceInfoCollectionSearch();
      Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> allMatchingReferences =
          referenceInfoCollectionSearch.PopulateReferences(_systemDevice.Kernel, ncv, family, vcal);
      Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> referencesFoundWithoutATV955 =
          new Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo>();
      Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> referencesFoundWITHATV955 =
          new Dictionary<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo>();

      foreach (KeyValuePair<string, FortisDtmKernelPanels.TopologyPanel.ReferenceInfo> keyValuePair in allMatchingReferences)
      {
        if (!keyValuePair.Key.StartsWith("ATV955"))
        {
          referencesFoundWithoutATV955.Add(keyValuePair.Key, keyValuePair.Value);
        }
        else
        {
          referencesFoundWITHATV955.Add(keyValuePair.Key, keyValuePair.Value);
        }
      }
      if (IsShadowC1Ct(c1Ct))
      {
        return referencesFoundWITHATV955;
      }
      return referencesFoundWithoutATV955;
    }
    private const string ShadowC1Ct = "76";
    private const string ShadowC1CtInternal = "26956";
    private const int PANIndex = 112;
    private const int PANCounter = 8;
    /// <summary>
    /// Third path segment that marks a Profinet security policy file in DoExecute.
    /// </summary>
    private const string O1CTValueforProfinetV1 = "PNT";
    private const string O1CTValueforProfinetV2 = "PNT2";
    private IConfiguration ramConfiguration;
    /// <summary>
    /// Returns true only for exactly "76" or "26956", and false for null.
    /// </summary>
    private static bool IsShadowC1Ct(string c1Ct)
    {
      return (c1Ct != null && (c1Ct == ShadowC1Ct || c1Ct == ShadowC1CtInternal));
    }
  }
}
