/*
 * Imports a zipped configuration package into the system device. The archive is unpacked in memory
 * and its Conf.pck entry is split into path-keyed files. Those files then drive the topology,
 * firmware identification, device name, configuration contents and custom configuration states.
 * DoExecute runs these steps in a fixed order because the compat file step applies the topology
 * and picks the sub-device that later steps write to. The dictionaries, chosen sub-device and
 * parameter port are instance fields, so they persist between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AtsBasicDtmModel.TopologyDataModel;
using AtsBasicSystemServices.ServiceHelper;
using CommonDtmShared;
using ArchitectureLayer.Services;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using Ionic.Zip;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;


namespace AtsBasicSystemServices.ImportExport
{
  public class SetDataFromImport : SynchronousService
  {
    #region Constants

    /// <summary>
    /// Offset of the first device-name byte inside the user-menu configuration file; PanCounter
    /// two-byte groups are read starting here.
    /// </summary>
    private const int PanIndex = 111;
    private const int PanCounter = 8;

    #endregion

    #region Variables

    private Dictionary<string, byte[]> _dictionaryOfUploadedFilesAndData;
    /// <summary>
    /// Files to import keyed by path such as Custom/Conf1/Name.cfg, merged from the Conf.pck
    /// records and the other zip entries, and enumerated in the default string sort order.
    /// </summary>
    private SortedDictionary<string, byte[]> _dictionaryOfFileNameAndData;
    /// <summary>
    /// Supported-file table from the device parameter model, keyed by the file name without
    /// extension; its value is passed as the second argument of SetFileContent.
    /// </summary>
    private Dictionary<string, string> _dictionaryOfFileNamesAndTheirVersion;
    private IDtmParametersManagerPort _parametersManagerPort;
    private IModel _deviceParameterModel;
    private IDeviceBrick _deviceBrick;
    private IConfiguration _ramConfiguration;
    private readonly SystemDeviceBrick _systemDevice;
    private readonly ImportDataHandler _importDataHandler;
    private readonly IReadFirmwareReferenceConfiguration _firmwareReference;

    #endregion

    #region constructor

    /// <summary>
    /// Constructor of SetDataFromImport class. The name of the service and the owner of the service are passed as arguments.
    /// </summary>
    /// <param name="serviceOwner">The owner of the service.</param>
    public SetDataFromImport(IServiceOwner serviceOwner)
      : base("SetDataFromImport", serviceOwner)
    {
      // With any other owner the handler and firmware reference stay null, so the compat step
      // throws inside DoExecute, where the exception is swallowed.
      _systemDevice = serviceOwner as SystemDeviceBrick;
      if (_systemDevice != null)
      {
        _importDataHandler = new ImportDataHandler(_systemDevice);
        _firmwareReference = new ReadFirmwareReferenceConfiguration(_systemDevice.Kernel);
      }
    }

    #endregion

    #region Main Function

    protected override object[] DoExecute(params object[] arguments)
    {
      var result = false;
      try
      {
        if (arguments != null && arguments.Length > 0)
        {
          var confPackageFileData = arguments[0] as byte[];
          if (confPackageFileData != null && confPackageFileData.Length > 0)
          {
            _systemDevice?.PrepareForEditTopology(true);

            UnZipTheConfPackageFile(confPackageFileData);

            DecodeThePckAndCompatibilityFiles();

            if (_dictionaryOfFileNameAndData != null)
            {
              // Without the compat file no topology is applied and no sub-device is picked in this
              // call, so the later steps use whatever _deviceBrick an earlier call selected, or
              // null.
              if (_dictionaryOfFileNameAndData.ContainsKey("PrdConfigPackCompat.cfg"))
              {
                var importedCompatData = _dictionaryOfFileNameAndData["PrdConfigPackCompat.cfg"];
                result = ImportCompatibleData(importedCompatData, result);
              }

              UpdateDeviceName();

              SaveRestoreConfigurationImport();
              
              UpdateDisplayedFirmwareVersion();
            }
          }
        }

      }
      catch (Exception)
      {
        //ignored
      }
      finally
      {
        // Re-enables consistency on the port disabled in BeforeModuleLoad, even after a swallowed
        // exception.
        AfterModuleLoad();
      }

      return new object[] { result };
    }

    /// <summary>
    /// Parses the compat file into topology data, sets identification from a unique firmware
    /// reference match, applies the topology, and only then looks up the sub-device whose
    /// parameters manager receives the configuration files.
    /// </summary>
    private bool ImportCompatibleData(byte[] importedCompatData, bool result)
    {
      if (importedCompatData != null && importedCompatData.Length > 0)
      {
        SetTopologyPm(importedCompatData);

        ReferenceBasedImportServices();
        if (_systemDevice != null)
        {
          _systemDevice.ApplyTopology(true);

          // Only the first entry yielded by SubDevices.Values is used; with none, _deviceBrick
          // keeps its previous value.
          foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
          {
            _deviceBrick = subDevice;
            break;
          }
        }

        _parametersManagerPort = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;

        // Must run before ConfigurationFileReader, which looks up the supported-file table loaded
        // here.
        BeforeModuleLoad();

        result = ConfigurationFileReader(result);
      }
      return result;
    }

    /// <summary>
    /// Each custom slot 1 to 3 whose CfgCheckCompatNotFactVar.cfg is in the package gets its state
    /// parameter updated offline; other slots are left untouched.
    /// </summary>
    private void SaveRestoreConfigurationImport()
    {
      if(_dictionaryOfFileNameAndData != null)
      {
        var driveFunctionUtility = new DriveFunctionsUtility();

        if(_dictionaryOfFileNameAndData.ContainsKey(@"Custom/Conf1/CfgCheckCompatNotFactVar.cfg"))
        {
          driveFunctionUtility.UpdateDeviceStateParamOffline(_deviceBrick,
            "CusConf1Value");
        }

        if (_dictionaryOfFileNameAndData.ContainsKey(@"Custom/Conf2/CfgCheckCompatNotFactVar.cfg"))
        {
          driveFunctionUtility.UpdateDeviceStateParamOffline(_deviceBrick,
            "CusConf2Value");
        }

        if (_dictionaryOfFileNameAndData.ContainsKey(@"Custom/Conf3/CfgCheckCompatNotFactVar.cfg"))
        {
          driveFunctionUtility.UpdateDeviceStateParamOffline(_deviceBrick,
            "CusConf3Value");
        }
      }
    }

    private void UpdateDeviceName()
    {
      if (_dictionaryOfFileNameAndData != null &&
          _dictionaryOfFileNameAndData.ContainsKey(@"Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg"))
      {
        var deviceNameData = _dictionaryOfFileNameAndData[@"Custom/Conf0/CfgHmiParamUserMenuCustomVar.cfg"];
        UpdateDeviceNameParameters(deviceNameData);
      }
    }

    /// <summary>
    /// Maps each file key to a configuration id and version id and writes its bytes into the
    /// parameter model. Custom/Conf1/CfgCheckCompatNotFactVar.cfg gives configuration id
    /// Custom/Conf1 and version id CfgCheckCompatNotFactVar; PrdConfigPackCompat.cfg uses its base
    /// name for both. Other key shapes, or version ids missing from the table, are skipped. The
    /// result turns true once both dictionaries exist, however many files were written.
    /// </summary>
    private bool ConfigurationFileReader(bool result)
    {
      if (_dictionaryOfFileNamesAndTheirVersion != null && _dictionaryOfFileNameAndData != null)
      {
        foreach (var item in _dictionaryOfFileNameAndData)
        {
          string configurationVersionId = null;
          string configurationId = null;
          var fileKey = item.Key;
          if (fileKey.Equals("PrdConfigPackCompat.cfg"))
          {
            configurationId = "PrdConfigPackCompat";
            configurationVersionId = "PrdConfigPackCompat";
          }
          else
          {
            var splittedValues = fileKey.Split(new[] { '/' });
            if (splittedValues[0].Equals("Custom") || splittedValues[0].Equals("OEM"))
            {
              if (splittedValues[1].Contains("Conf") && splittedValues.Length == 3)
              {
                configurationId = splittedValues[0] + "/" + splittedValues[1];
                configurationVersionId = splittedValues[2].Split('.')[0];
              }
            }
          }

          if (configurationVersionId != null &&
              _dictionaryOfFileNamesAndTheirVersion.ContainsKey(configurationVersionId))
          {
            _deviceParameterModel.SetFileContent(configurationVersionId,
              _dictionaryOfFileNamesAndTheirVersion[configurationVersionId],
              item.Value,
              configurationId,
              "ImportCFGFile");
          }
        }

        result = true;
      }

      return result;
    }

    /// <summary>
    /// Identification attributes are copied only when the NCD and SCAL values match exactly one
    /// firmware reference; zero or several matches change nothing.
    /// </summary>
    private void ReferenceBasedImportServices()
    {
      var firmwareVersion = GetNecessaryCompatibilityDataComponents("NCD");
      var controlCardReference = GetNecessaryCompatibilityDataComponents("SCAL");

      var matchingReference = _firmwareReference.GetMatchingReference(firmwareVersion, controlCardReference);

      if (matchingReference.Count == 1)
      {
        _importDataHandler.SetIdentificationAttributeValue(matchingReference);
      }
    }

    /// <summary>
    /// Parses C1SV as a decimal integer, formats it in hex and uses the first four hex digits a, b,
    /// c, d as Va.bIEcd. For example, 4660 is hex 1234, giving V1.2IE34. Text that does not parse,
    /// or fewer than four hex digits, leaves the displayed version unchanged.
    /// </summary>
    private void UpdateDisplayedFirmwareVersion()
    {
      const int paramLength = 4;

      _ramConfiguration = _deviceBrick?.ParametersManager.GetModel("DeviceParameters")?.GetConfiguration("RAM");

      var c1SvAttribodeValue = _ramConfiguration?.GetParameter("C1SV")?.GetAttributeValue("Value");

      if (c1SvAttribodeValue != null && Int32.TryParse(c1SvAttribodeValue, out var hexValue))
      {
        var charArray = hexValue.ToString("X").ToCharArray();
        if (charArray.Length >= paramLength)
        {
          var displayFirmwareVersion = "V" + charArray[0] + "." + charArray[1] + "IE" + charArray[2] + charArray[3];
          _systemDevice?.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Display Firmware Version")
            ?.ChangeFrom(this, displayFirmwareVersion, true);
          _importDataHandler.SetAttributeValue("Display Firmware Version", displayFirmwareVersion);
        }
      }
    }

    #endregion

    #region Helper Methods

    private void BeforeModuleLoad()
    {
      var additionalFilesDetailList = new List<string>();
      additionalFilesDetailList.Add("CfgCommonNotFactVar.cfg");
      additionalFilesDetailList.Add("CfgCommonPrm.cfg");
      additionalFilesDetailList.Add("CfgParametersProtectionVar.cfg");
      additionalFilesDetailList.Add("CfgHmiConfigurationsNameVar.cfg");
      additionalFilesDetailList.Add("CfgBaseNotFactVar.cfg");

      if (_parametersManagerPort != null)
      {
        // The supported-file table is loaded once per device model and reused by later imports of it.
        var deviceParameterModel = _parametersManagerPort.GetModel("DeviceParameters");
        if (_dictionaryOfFileNamesAndTheirVersion == null || deviceParameterModel != _deviceParameterModel)
        {
          _deviceParameterModel = deviceParameterModel;
          _dictionaryOfFileNamesAndTheirVersion = _deviceParameterModel?.GetSupportedFileDetails();
        }

        // With a null port nothing is disabled, and AfterModuleLoad likewise does nothing.
        _parametersManagerPort.DisableConsistency();
      }
    }

    private void AfterModuleLoad()
    {
      _parametersManagerPort?.EnableConsistency();
    }

    private void SetTopologyPm(byte[] importedCompatData)
    {
      var splittedValues = _importDataHandler.ParseCompatData(importedCompatData);

      _importDataHandler.UpdateTopologyData(splittedValues);
    }

    private string GetNecessaryCompatibilityDataComponents(string sourceValue)
    {
      return _importDataHandler.GetAttributeValue(sourceValue);
    }

    /// <summary>
    /// Stores each two-byte group as parameter PAN0 to PAN7 and concatenates the characters into
    /// DeviceName. Bytes 0x41, 0x42 land as panBytes 0x42, 0x41, giving 0x4142 on a little-endian
    /// machine. The ASCII text is BA, appended reversed as AB, so the name keeps file order. Groups
    /// after the terminating zero stay zero and add two NUL characters each.
    /// </summary>
    private void UpdateDeviceNameParameters(byte[] deviceNameData)
    {
      var byteLocation = PanIndex;
      var panEnded = false;

      var builderString = new StringBuilder();

      _ramConfiguration = _deviceBrick?.ParametersManager.GetModel("DeviceParameters")?.GetConfiguration("RAM");

      var deviceNameAttributeValue = _systemDevice?.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;

      for (var i = 0; i < PanCounter; i++)
      {
        var panBytes = new byte[2];
        panEnded = CheckForPanEnded(deviceNameData, panEnded, panBytes, ref byteLocation);

        var panId = BitConverter.ToUInt16(panBytes, 0);
        if (_ramConfiguration != null)
        {
          UpdatePanIdToModel("PAN" + i, panId);
        }

        var displayHexDeviceName = Encoding.ASCII.GetString(panBytes);
        for (var j = displayHexDeviceName.Length - 1; j > -1; j--)
        {
          builderString.Append(displayHexDeviceName[j]);
        }
      }

      deviceNameAttributeValue?.ChangeFromString(this, builderString.ToString(), true);
    }

    /// <summary>
    /// Puts the pair's first byte at index 1 and its second at index 0, and reports whether a zero
    /// has ended the name. byteLocation advances by exactly two per call: a zero first byte skips
    /// both, a zero second byte skips one after one was read, and once ended the pair is skipped
    /// unread. So group i starts at PanIndex + 2i.
    /// </summary>
    private static bool CheckForPanEnded(byte[] deviceNameData, bool panEnded, byte[] panBytes, ref int byteLocation)
    {
      if (panEnded)
      {
        byteLocation += 2;
      }
      else
      {
        for (var j = 1; j >= 0; j--)
        {
          if (deviceNameData[byteLocation] == 0)
          {
            byteLocation += j + 1;
            panEnded = true;
            break;
          }

          panBytes[j] = deviceNameData[byteLocation];
          byteLocation += 1;
        }
      }

      return panEnded;
    }

    private void UpdatePanIdToModel(string paramId, ushort paramValue)
    {
      if (_ramConfiguration != null)
      {
        var parameter = _ramConfiguration.GetParameter(paramId);
        if ((parameter != null) && (parameter.GetAttribute("Value") != null) && (parameter.GetAttribute("editing") != null))
        {
          parameter.GetAttribute("Value").ChangeFrom(this, paramValue, true);
        }
      }
    }

    /// <summary>
    /// Rebuilt on every call, so an earlier import's files do not carry over; fewer than three zip
    /// entries leave it empty, no compat file is found and the result stays false.
    /// </summary>
    private void DecodeThePckAndCompatibilityFiles()
    {
      _dictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();

      const int minimumExpectedFileInput = 3;

      if (_dictionaryOfUploadedFilesAndData != null &&
          _dictionaryOfUploadedFilesAndData.Count >= minimumExpectedFileInput)
      {
        foreach (var file in _dictionaryOfUploadedFilesAndData)
        {
          // Whichever source adds a key first keeps it; later duplicates are dropped.
          if (file.Key.Equals("Conf.pck"))
          {
            var pckFileContents = file.Value;

            ValidatePckFileContents(pckFileContents);
          }
          else
          {
            if (!_dictionaryOfFileNameAndData.ContainsKey(file.Key))
            {
              _dictionaryOfFileNameAndData.Add(file.Key, file.Value);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each record is one path-length byte, that many ASCII path bytes, four length bytes (most
    /// significant first), then the data. Length bytes 00 00 01 02 give a 258-byte file. NUL
    /// padding and leading slashes are trimmed, so /Custom/Conf1/A.cfg becomes Custom/Conf1/A.cfg.
    /// </summary>
    private void ValidatePckFileContents(byte[] pckFileContents)
    {
      var pckDataCounter = 0;
      while (pckDataCounter < pckFileContents.Length)
      {
        var filePathLength = pckFileContents[pckDataCounter];
        var filePathData = new byte[filePathLength];
        pckDataCounter += 1;

        Array.Copy(pckFileContents, pckDataCounter, filePathData, 0, filePathData.Length);
        var filePath = Encoding.ASCII.GetString(filePathData);
        pckDataCounter += filePathLength;

        var fileLength = new byte[4];
        Array.Copy(pckFileContents, pckDataCounter, fileLength, 0, fileLength.Length);
        // Reversing first makes BitConverter read the stored big-endian length correctly on a
        // little-endian machine.
        Array.Reverse(fileLength);
        var fLength = BitConverter.ToUInt32(fileLength, 0);
        pckDataCounter += fileLength.Length;

        if (fLength > pckFileContents.Length - pckDataCounter)
        {
          throw new InvalidDataException("Package entry length exceeds the package data.");
        }

        var completeFileData = new byte[fLength];
        Array.Copy(pckFileContents, pckDataCounter, completeFileData, 0, completeFileData.Length);
        pckDataCounter += completeFileData.Length;

        filePath = filePath.Trim('\0');

        filePath = filePath.TrimStart(new[] { '/' });

        if (!_dictionaryOfFileNameAndData.ContainsKey(filePath))
          _dictionaryOfFileNameAndData.Add(filePath, completeFileData);
      }
    }

    /// <summary>
    /// Keys each entry by the text after its last slash, so config/Conf.pck becomes Conf.pck; for a
    /// repeated bare name only the first entry is read.
    /// </summary>
    private void UnZipTheConfPackageFile(byte[] confPackageFileData)
    {
      using (var zipInputStream = new ZipInputStream(new MemoryStream(confPackageFileData)))
      {
        _dictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();

        while (true)
        {
          var nextEntry = zipInputStream.GetNextEntry();

          if (nextEntry == null)
            break;
          if (nextEntry.IsDirectory)
            continue;
          if (nextEntry.FileName == null)
            continue;

          var lastIndexOf = nextEntry.FileName.LastIndexOf("/", StringComparison.Ordinal);
          var fileNameForKey = nextEntry.FileName;
          if (lastIndexOf != -1)
          {
            lastIndexOf += 1;
            fileNameForKey = nextEntry.FileName.Substring(lastIndexOf, nextEntry.FileName.Length - lastIndexOf);
          }

          // An extraction failure stops reading further entries but keeps those already extracted.
          try
          {
            if (!_dictionaryOfUploadedFilesAndData.ContainsKey(fileNameForKey))
            {
              using (var extractedData = new MemoryStream())
              {
                zipInputStream.CopyTo(extractedData);

                _dictionaryOfUploadedFilesAndData.Add(fileNameForKey, extractedData.ToArray());
              }
            }
          }
          catch (Exception)
          {
            // File contains the entry zip error
            break;
          }
        }
      }
    }
    #endregion
  }
}
