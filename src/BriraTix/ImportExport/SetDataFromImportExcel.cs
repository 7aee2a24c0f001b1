/*
 * Imports a drive configuration from bytes exported from a spreadsheet. A header of
 * length-prefixed ASCII numbers gives the sizes of two sections. The first section is split on
 * '|': its first field is looked up as a reference, its second forms the firmware version, and the
 * next three name option boards. These values go into the topology together with a family-based
 * value, and the topology is then applied. The second section is passed as text to the first
 * sub-device's "ImportDataFromExcelService", whose result is returned in a one-element array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Services;
using CommonDtmServices;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using FortisDtmKernelPanels.TopologyPanel;
using BriraTix.Identification;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace BriraTix.ImportExport
{
  internal class SetDataFromImportExcel : SynchronousService
  {
    private readonly SystemDeviceBrick _systemDevice;
    private readonly HelperTool helperTool;
    private IDeviceBrick _deviceBrick;
    private readonly IdentificationTools identificationTools;
    private const string ImportDataFromExcelService = "ImportDataFromExcelService";

    public SetDataFromImportExcel(IServiceOwner serviceOwner) : base("SetDataFromImportExcel", serviceOwner)
    {
      _systemDevice = serviceOwner as SystemDeviceBrick;
      helperTool = new HelperTool(_systemDevice);
      identificationTools = new IdentificationTools(_systemDevice);

    }

    /// <summary>
    /// Layout example: '2', 0x02, "12", 0x03, "100" gives lengths 12 and 100 and leaves the data
    /// index at 8. Bytes 8 to 19 then hold the values and bytes 20 to 119 the compatibility text.
    /// </summary>
    protected override object[] DoExecute(params object[] arguments)
    {
      bool exists = true;
      int variousIndexes = 0;
      int firmwareIndex = 1;
      int obOption1Index = 2;
      int obOption2Index = 3;
      int obOption3Index = 4;
      int divideByteIndex;
      string firmwareVersionParam = "Firmware Version";
      if (arguments != null && arguments.Length != 0)
      {
        byte[] confPckExcelData = arguments[0] as byte[];
        if (confPckExcelData != null && confPckExcelData.Length != 0)
        {
          // The first byte is a single ASCII digit giving how many length fields follow; a
          // non-digit gives 0, and the check below then returns false.
          Int32.TryParse(Encoding.ASCII.GetString(new byte[] { confPckExcelData[0] }), out divideByteIndex);
          int confPaketByteIndex = 1;
          List<int> listOfArrayLengths = new List<int>();
          for (int index = 0; index < divideByteIndex; index++)
          {
            byte[] numberOfByteinEachArray = new byte[confPckExcelData[confPaketByteIndex]];
            int temp = confPaketByteIndex + confPckExcelData[confPaketByteIndex];
            Array.Copy(confPckExcelData, confPaketByteIndex + 1, numberOfByteinEachArray, 0,
              confPckExcelData[confPaketByteIndex]);
            listOfArrayLengths.Add(Int32.Parse(Encoding.ASCII.GetString(numberOfByteinEachArray)));
            confPaketByteIndex = temp + 1;
          }
          // Rejects fewer than two lengths, negative lengths, or sections running past the end;
          // the sum is taken as long so that large lengths cannot overflow.
          if (listOfArrayLengths.Count < 2 || listOfArrayLengths[0] < 0 || listOfArrayLengths[1] < 0 ||
              (long)listOfArrayLengths[0] + listOfArrayLengths[1] > (long)confPckExcelData.Length - confPaketByteIndex)
          {
            return new Object[] { false };
          }
          byte[] valueStringArray = new byte[listOfArrayLengths[0]];
          Array.Copy(confPckExcelData, confPaketByteIndex, valueStringArray, 0, listOfArrayLengths[0]);
          // The value section needs at least five fields; for example, "R|V|A||" gives an empty
          // fourth and fifth field.
          string[] valueString = Encoding.ASCII.GetString(valueStringArray).Split('|');
          string firmwareVersionValue = valueString[variousIndexes].ToString();
          string obOption1Value = valueString[firmwareIndex].ToString();
          string obOption2Value = valueString[obOption1Index].ToString();
          string obOption3Value = valueString[obOption2Index].ToString();
          string obOption4Value = valueString[obOption3Index].ToString();
          byte[] compatDataArray = new byte[listOfArrayLengths[1]];
          Array.Copy(confPckExcelData, confPaketByteIndex + listOfArrayLengths[0], compatDataArray, 0,
            listOfArrayLengths[1]);
          string compatDataString = Encoding.ASCII.GetString(compatDataArray);
          if (confPckExcelData != null && confPckExcelData.Length != 0)
          {
            _systemDevice.PrepareForEditTopology(true);
            ReferenceInfoCollectionSearch referenceInfoCollectionSearch = new ReferenceInfoCollectionSearch();
            try
            {
              // When the lookup returns null, an empty selection is applied and the Family read
              // then throws, which the catch turns into a false result.
              ReferenceInfo obtainedReference =
                  referenceInfoCollectionSearch.PopulateValueByRef(_systemDevice.Kernel, firmwareVersionValue);
              Dictionary<string, ReferenceInfo> matchingReferences =
                  new Dictionary<string, ReferenceInfo>();
              if (obtainedReference?.Reference != null)
              {
                matchingReferences.Add(obtainedReference.Reference, obtainedReference);
              }
              helperTool.SetAttributeValue(matchingReferences, true);
              string family = obtainedReference.Family;

              // 4 is used when the family is null or not listed in GetPwtValue.
              ushort powerTemperaturewithUnderLoad = 4;
              powerTemperaturewithUnderLoad = GetPwtValue(family, powerTemperaturewithUnderLoad);
              helperTool.UpdateFamilyInfo(powerTemperaturewithUnderLoad);
              // The spreadsheet gives only the version prefix, so "IEXX" is appended to form the
              // list entry. A version that is not in the list falls back to the highest entry
              // in version order.
              string firmwareVersionString = obOption1Value + "IEXX";
              var supportedFirmwareList = identificationTools.GetSupportedFirmwareList();
              if (supportedFirmwareList.Contains(firmwareVersionString))
              {
                if (!string.IsNullOrEmpty(firmwareVersionString))
                {
                  helperTool.SetAttributeValue(firmwareVersionParam, firmwareVersionString, true);
                }
              }
              else
              {
                supportedFirmwareList.Sort(IdentificationTools.CompareFirmwareVersions);
                firmwareVersionString = supportedFirmwareList[supportedFirmwareList.Count - 1];
                helperTool.SetAttributeValue(firmwareVersionParam, firmwareVersionString, true);
              }
              // An empty field leaves that option slot unchanged.
              if (!string.IsNullOrEmpty(obOption2Value))
              {
                SetOptionModule("MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name", obOption2Value);
              }
              if (!string.IsNullOrEmpty(obOption3Value))
              {
                SetOptionModule("MDL#Topology|CFG#OB2_Temp|PRM#OB2_Identification|ATB#OB2_Name", obOption3Value);
              }
              if (!string.IsNullOrEmpty(obOption4Value))
              {
                SetOptionModule("MDL#Topology|CFG#OB3_Temp|PRM#OB3_Identification|ATB#OB3_Name", obOption4Value);
              }
            }
            catch (Exception e)
            {
              exists = false;
              //Eaten as this would be unexpected
            }
            // Applied even after a failure so that topology editing is closed. With no sub-device
            // present, _deviceBrick stays null and the import service is skipped.
            _systemDevice.ApplyTopology(true);
            if (!exists)
            {
              return new Object[] { false };
            }
            foreach (var subDeviceInSystemDevice in _systemDevice.SubDevices.Values)
            {
              _deviceBrick = subDeviceInSystemDevice;
              break;
            }
            // When the sub-device lacks the service, or the service returns null, the result stays
            // true.
            if (_deviceBrick != null && _deviceBrick.SynchronousServiceExists(ImportDataFromExcelService))
            {
              var resultObject = _deviceBrick.ExecuteSynchronousDeviceService(ImportDataFromExcelService,
                  new object[] { compatDataString });
              if (resultObject != null)
              {
                exists = (bool)resultObject[0];
              }
            }
          }
        }
      }
      return new Object[] { exists };
    }

    /// <summary>
    /// Maps a family name to its value, for example "MCELHD" to 13; an unknown family returns the
    /// value passed in.
    /// </summary>
    private static ushort GetPwtValue(string family, ushort tempPwtValue)
    {
      if (family != null)
      {
        switch (family)
        {
          case "Standard":
            tempPwtValue = 10;
            break;
          case "IP21LHD":
            tempPwtValue = 10;
            break;
          case "MCECompact":
            tempPwtValue = 11;
            break;
          case "MCELHD":
            tempPwtValue = 13;
            break;
          case "APMStandard":
            tempPwtValue = 27;
            break;
          case "APMLowHarmonic":
            tempPwtValue = 28;
            break;
          case "FSP":
            tempPwtValue = 19;
            break;
          case "MultiDrive":
            tempPwtValue = 20;
            break;
        }
      }
      return tempPwtValue;
    }
    /// <summary>
    /// Looks up the topology parameter model through kernel and sets the attribute at the given
    /// path; it does nothing when the model or the attribute is missing.
    /// </summary>
    private void SetOptionModule(string obSlot, string obAttbValue)
    {
      var obModel = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(ConstTopologyModule.ModuleParameterModel);
      if (obModel == null) return;
      if (obModel.GetElement(obSlot) is IAttribute obAttbOption1)
      {
        obAttbOption1.ChangeFrom(this, obAttbValue);
      }
    }
  }
}
