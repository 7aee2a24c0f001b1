/*
 * Applies a chosen IO profile's preset values to the drive's preset parameters.
 * UpdatePresetParameter goes through each parameter in the PresetParametersGroup group. For each
 * one that carries an attribute named after the profile label, it sets the parameter's Value from
 * that attribute, mapped to an enum id when the device library lists possible values. In workshop
 * mode the changed attributes are then written through the WriteSynchronizedParameters service.
 * Subclasses redirect the group and the profile and protocol attribute paths.
 */
using System;
using System.Collections.Generic;
using AtsOptimumParameterManager;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class PresetParameterHandler
   {
      private readonly ParametersManagerBrick _pmBrick;
      private readonly IDeviceBrick _deviceBrick;

      protected virtual string PresetParametersGroup => "IO_PresetParams";
      protected virtual string ModbusTcpIoProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#ModbusTCPIOProfile|ATB#Value";

      public PresetParameterHandler(ParametersManagerBrick pmBrick, IDeviceBrick deviceBrick)
      {
         _pmBrick = pmBrick;
         _deviceBrick = deviceBrick;
      }

      protected virtual string DriveProtocolPath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#DriveProtocol|ATB#Value";

      public void UpdatePresetParameter(Func<string, string> profileName, string profileId)
      {
         try
         {
            List<IAttribute> modifiedPresetParameters = null;
            // Each of these lookups yields null when a link in its chain is missing.
            var presetParameters = _pmBrick?.GetModel("DeviceParameters")?.GetGroup(PresetParametersGroup)?.GetParameters();
            var modbusProfile = _pmBrick?.parameterManagerPort?.GetAttribute(ModbusTcpIoProfilePath);
            var protocol = _pmBrick?.parameterManagerPort?.GetAttribute(DriveProtocolPath);
            var deviceLibrary = _pmBrick?.Kernel.ElementsProvider
               .GetElement<AtlasParameterManagerBrick>(_pmBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            
            // Nothing happens unless the drive protocol attribute exists.
            if (protocol != null)
            {
               if (!string.IsNullOrEmpty(profileId))
               {
                  if (presetParameters != null)
                  {
                     // The label callback decides which attribute name is read from each
                     // parameter; for example, id "100" maps to the 100/101 label.
                     var profileNameString = profileName(profileId);
                     modifiedPresetParameters = new List<IAttribute>();
                     foreach (var parameter in presetParameters)
                     {
                        var parameterValue = parameter.GetAttribute("Value");
                        var parameterProfileAttribute = parameter.GetAttribute(profileNameString);
                        if (parameterProfileAttribute != null)
                        {
                           GetPossibleValues(parameterValue);
                           // When the library returns a value map, the profile text must be one of
                           // its keys for the value to change. Otherwise the value is left as is
                           // but still listed as modified.
                           var possibleValuesProfile = deviceLibrary?.GetEnumIdsAndPossibleValues(parameterValue);
                           if (possibleValuesProfile != null)
                           {
                              if (possibleValuesProfile.TryGetValue(parameterProfileAttribute.AsString(), out var refId))
                              {
                                 parameterValue?.ChangeFrom(this, refId);
                              }
                           }
                           else if (parameterProfileAttribute.AsString() != null)
                           {
                              // Without a value map, the profile text is written directly.
                              parameterValue?.ChangeFrom(this, parameterProfileAttribute.AsString());
                           }

                           modifiedPresetParameters.Add(parameterValue);
                        }
                     }
                  }
               }

               // Values are written to the device only in workshop mode, and only when a profile
               // id and the preset group were both present.
               if (_deviceBrick?.Kernel?.DtmMode == KernelInterfaces.Architecture.DtmMode.DtmWorkshopMode)
               {
                  if (modifiedPresetParameters != null)
                  {
                     _deviceBrick.Kernel.ServicesManager?.ExecuteInternalService("WriteSynchronizedParameters", _deviceBrick, modifiedPresetParameters);
                  }
               }
            }
         }
         catch (Exception)
         {
            // DO Nothing
         }
      }
      private object[] GetPossibleValues(IAttribute attribute)
      {
         return _pmBrick?.Kernel?.ServicesManager?.ExecuteInternalService("ParametersManagerServices", (object)PMServicesType.GetPossibleValues, attribute);
      }

   }
}
