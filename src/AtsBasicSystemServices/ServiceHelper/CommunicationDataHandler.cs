/*
 * Reads communication settings from a drive into identification parameters and compares the user's
 * connection address with the address in the drive's RAM parameters. Which members can work
 * depends on the constructor used. The internal one supplies the identification handler that the
 * two Update methods write through. The public one supplies the system device that
 * CheckForCommunicationSettings and its helpers need. All three entry points catch every
 * exception, so a failed read or missing collaborator yields false or no change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using AtsBasicSystemServices.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using Tools.Xml;

namespace AtsBasicSystemServices.ServiceHelper {
  public class CommunicationDataHandler
  {
    private IDeviceBrick deviceBrickInstance;
    private readonly IdentificationParamHandler identificationParamHandler;
    private readonly string _driveOb1FieldBusAdressAtb = "Drive_Option Board 1 Fieldbus Address"; 
    private SystemDeviceBrick systemDeviceBrickInstance;

    const ushort StatusIndex = 0;
    const ushort ResultIndex = 1;

    #region Constructors
    internal CommunicationDataHandler(IDeviceBrick deviceBrick, IdentificationParamHandler identificationParameterHandler)
    {
      deviceBrickInstance = deviceBrick;
      identificationParamHandler = identificationParameterHandler;
    }

    public CommunicationDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
    {
      deviceBrickInstance = deviceBrick;
      systemDeviceBrickInstance = systemDeviceBrick;
    }

    #endregion

    #region Update

    /// <summary>
    /// Updates untyped parameters with communicated version.
    /// </summary>
    /// <returns></returns>
    internal bool UpdateOptionBoardInformation()
    {
      // Reads object 0x008A through ReadObjects. When the reply has two elements, a bool first and
      // exactly one ReadObjectResult second, both option board 1 fieldbus parameters are cleared.
      // Neither the bool's value nor the object's content is used.
      var success = false;
      var parameters = new object[] { (UInt16)0x008A };
      try
      {
        var result = deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService("ReadObjects", parameters);
        if (result != null && (result.Length == 2) && (result[0] is bool))
        {
          var readResult = result[1] as ReadObjectResult[];
          if (readResult != null && readResult.Length == 1)
          {
            UpdateModbusSerialInformation();
            success = true;
          }
        }
      }
      catch (Exception)
      {
        //ignored
      }

      return success;
    }
    
    /// <summary>
    /// Reads parameter 6001 with ReadParamsNonCons and writes the derived fieldbus entries only
    /// when the service reports true and returns ReadParamResult entries. Returns true once that
    /// write step is reached, even without an identification handler.
    /// </summary>
    internal bool UpdateCommunicationData()
    {
      var success = false;
      try
      {
        var paramsToRead = GetOptionBoardAddressParametersToRead(); 
        Dictionary<string, string> currentValues = null;
  

        if (deviceBrickInstance != null)
        {
          var results = deviceBrickInstance.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", paramsToRead);
          if (results != null && results.Length == 2 && results[0] is bool && Convert.ToBoolean(results[0]))
          {
            var paramResults = results[1] as ReadParamResult[];
            if (paramResults != null)
            {
              var nonConsecutiveParameterValues = paramResults;
              currentValues = UpdateCurrentParamValues(nonConsecutiveParameterValues, paramsToRead);
            }
           }

          if (currentValues != null)
          {
            UpdateCommunicationDetailsToTopologyModel(currentValues);
            success = true;
          }
        }
      }
      catch (Exception)
      {
        //ignored
      }

      return success;
    }

    public void CheckForCommunicationSettings()
    {
      try
      {
        // Built through the internal constructor, systemDeviceBrickInstance is null, so this
        // throws and the exception is swallowed.
        if (systemDeviceBrickInstance.IsPS3FDT() && systemDeviceBrickInstance.TopologyCreated && systemDeviceBrickInstance.ProtocolsManager != null)
        {
          // Invariant upper-casing lets a lower-case protocol id match the upper-case constant
          // below.
          var physicalProtocol = systemDeviceBrickInstance.protocolsManager?.GetWorkingPhysicalProtocol().ToUpper(CultureInfo.InvariantCulture);
          var comDtmSettings = systemDeviceBrickInstance.protocolsManager?.GetUserConnectionInfoAsObjects();
          // The drive's parameter model is located by a name built from the kernel's domain id; if
          // the provider lacks it, nothing is checked.
          var deviceModelName = systemDeviceBrickInstance.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
          if (systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(deviceModelName))
          {
            var paramManager = systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceModelName);
            var deviceParamsModel = paramManager?.GetModel("DeviceParameters");
            var ramConfig = deviceParamsModel?.GetConfiguration("RAM");
            if (ramConfig != null && physicalProtocol == "59629A40-285F-11DB-A98B-0800200C9A66")
            {
              // The cast needs the Value object to be a boxed ushort; anything else throws and
              // silently ends the check.
              var dtmAddressC2At1 = (ushort)ramConfig.GetParameter("ADD").GetAttribute("Value").AsObject();
              if (comDtmSettings != null)
              {
                CheckComSettingsForMbSl(comDtmSettings, dtmAddressC2At1);
              }
            }
          }
        }
      }
      catch (Exception)
      {
        //ignored
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Writes empty strings, clearing both the fieldbus address and fieldbus identification
    /// parameters.
    /// </summary>
    private void UpdateModbusSerialInformation()
    {
      if (identificationParamHandler != null)
      {
        var oB1FieldbusParamId = "Drive_Option Board 1 Fieldbus";
        identificationParamHandler.UpdateParameter(_driveOb1FieldBusAdressAtb, string.Empty);
        identificationParamHandler.UpdateParameter(oB1FieldbusParamId, string.Empty);
      }
    }

    private object[] GetOptionBoardAddressParametersToRead()
    {
      var communicationParameterIdsToRead =
        new List<object> {(UInt16) 6001}.ToArray();
      return communicationParameterIdsToRead;
    }

    /// <summary>
    /// The two fieldbus description entries are always added. The two address entries are added
    /// only when the result count equals the request count. For parameter 6001, a value of 12 gives
    /// 12 for both addresses, while 0 gives the default 248.
    /// </summary>
    private Dictionary<string, string> UpdateCurrentParamValues(ReadParamResult[] nonConsecutiveParameterValues,
                                                         object[] parametersRead)
    {
      const string commParamName = "Drive_Fieldbus";
      const string commParamModbusAddressName = "Drive_FieldbusAddress";
      const string commModbusParamName = "Drive_Fieldbus_OpenStyle";
      const string commModbusAddressParamName = "Drive_Fieldbus_OpenStyleAddress";
      
      var engineeringUnitsCommunicated = new Dictionary<string, string>();

      if (!engineeringUnitsCommunicated.ContainsKey(commParamName))
      {
        engineeringUnitsCommunicated.Add(commParamName,
                                         Resource.DriveCommunication);
      }

      if (!engineeringUnitsCommunicated.ContainsKey(commModbusParamName))
      {
        engineeringUnitsCommunicated.Add(commModbusParamName, Resource.ModbusOpenStyle);
      }

      var defaultModbusAddress = "248";

      if (nonConsecutiveParameterValues != null && nonConsecutiveParameterValues.Length == parametersRead.Length)
      {
        for (var i = 0; i < parametersRead.Length; i++)
        {
          // Values that are not numeric or fall outside 0 to 65535 throw here, so
          // UpdateCommunicationData returns false.
          var portValue = Convert.ToUInt16(nonConsecutiveParameterValues[i].value);

          if (Convert.ToUInt16(parametersRead[i]) == 6001)
          {
            var address = portValue == 0 ? defaultModbusAddress : portValue.ToString(CultureInfo.InvariantCulture);
            if (!engineeringUnitsCommunicated.ContainsKey(commParamModbusAddressName))
            {
              engineeringUnitsCommunicated.Add(commParamModbusAddressName, address);
            }

            if (!engineeringUnitsCommunicated.ContainsKey(commModbusAddressParamName))
            {
              engineeringUnitsCommunicated.Add(commModbusAddressParamName,
                                               address);
            }
          }
        }
      }

      return engineeringUnitsCommunicated;
    }

    /// <summary>
    /// One UpdateParameter call per entry; an empty map or a missing handler writes nothing.
    /// </summary>
    private void UpdateCommunicationDetailsToTopologyModel(Dictionary<string, string> currentValues)
    {
      if (currentValues != null && currentValues.Count > 0)
      {
        foreach (var param in currentValues)
        {
          identificationParamHandler?.UpdateParameter(param.Key, param.Value);
        }
      }
    }

    /// <summary>
    /// Validates the consistency between DTM and SL address
    /// </summary>
    private void CheckComSettingsForMbSl(object[] comDtmSettings, ushort dtmAddress)
    {
      // Expects an address byte first and an int second; any other shape skips the check.
      if ((comDtmSettings.Length >= 2) && (comDtmSettings[0] is byte) && (comDtmSettings[1] is int))
      {
        var comAddress = Convert.ToUInt16(comDtmSettings[0]);

        //if address are different and com address is not broadcast address
        if (dtmAddress != 0 && comAddress != 248 && dtmAddress != comAddress)
        {
          string deviceNameFromCom;
          string deviceNameFromDtm;
          GetDtmReferences(out deviceNameFromCom, out deviceNameFromDtm);
          var mismatchInfo = new AddressMismatchInfo
          {
            ComAddress = comAddress.ToString(),
            DtmAddress = dtmAddress.ToString(),
            ComDeviceName = deviceNameFromCom,
            DtmDeviceName = deviceNameFromDtm,
          };

          // COM is the default, so a dialog that returns no string keeps the communication
          // address.
          var source = "COM";
          var dialogResult =
            systemDeviceBrickInstance.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog",
                                                                              new object[] {mismatchInfo});
          if (dialogResult != null && dialogResult.Length > 0)
          {
            var sourceValue = dialogResult[0] as string;
            if (sourceValue != null)
            {
              source = sourceValue;
            }
          }

          // An MBAddress element with the protocol id and DTM address goes to
          // SetUserConnectionInfo, and OnParameterChanged is raised only if that call succeeds;
          // AddressUsedByDTM is updated either way.
          if ("DTM".Equals(source))
          {
            var buffer = new StringBuilder();
            System.Xml.XmlWriter writer = Writing.CreateXmlWriter(true, true, buffer);
            Writing.StartBuffer(writer, "MBAddress", null);
            writer.WriteAttributeString("protocolId", "59629a40-285f-11db-a98b-0800200c9a66");
            writer.WriteAttributeString("address", dtmAddress.ToString());
            Writing.CloseBuffer(writer);
            var info = buffer.ToString();

            if (systemDeviceBrickInstance.protocolsManager.SetUserConnectionInfo(info))
            {
              systemDeviceBrickInstance.Kernel.ServicesManager.NotifyEvent("OnParameterChanged",
                                                                           "<OnParameterChanged/>");
            }

            UpdateAddressInfoToFdt(dtmAddress.ToString());
          }
        }
      }
    }

    /// <summary>
    /// The COM-side name comes from DtmScanInfo and can end up null if that attribute is missing;
    /// the DTM-side name comes from ReferenceDataHandler for the drive's device brick.
    /// </summary>
    private void GetDtmReferences(out string comDeviceName, out string dtmDeviceName)
    {
      comDeviceName = string.Empty;

      var refObj = new ReferenceDataHandler(deviceBrickInstance);
      dtmDeviceName = refObj.GetDtmReference();


      var dtmScanInfoAttribute = systemDeviceBrickInstance?.extraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmScanInfo");
      comDeviceName = dtmScanInfoAttribute?.AsString();
    }

    /// <summary>
    /// Writing an empty string first means the final write always moves from a different value,
    /// even when the attribute already held this address.
    /// </summary>
    private void UpdateAddressInfoToFdt(string dtmAddress)
    {
      var addressUsedByDtmAttribute = systemDeviceBrickInstance.extraDataParametersManager.GetAttribute(
              "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AddressUsedByDTM");
      if (addressUsedByDtmAttribute != null)
      {
        addressUsedByDtmAttribute.ChangeFrom(this, string.Empty, true);
        addressUsedByDtmAttribute.ChangeFrom(this, dtmAddress, true);
      }
    }
    #endregion
  }
}
