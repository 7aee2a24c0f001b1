/*
 * Saves the drive's current settings under one of four custom configuration names, but only when
 * the factory settings mode allows it. DoExecute checks that mode, opens a wait dialog and, when
 * online, writes the configuration number to the drive. After that write succeeds, it copies the
 * offline configuration and stores the favourite menu and the hidden-parameter list in groups
 * named after the chosen configuration. m_DevicePm is set in DoExecute before the menu and
 * visibility steps, which depend on it. Online state is read from an attribute on the root device.
 * The caller always receives a one-element array holding a bool.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using CommonDtmShared;
using CommonDtmShared.PleaseWaitDialogBox;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using FM = RENLAVO.FM;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using Architecture = RENLAVO.FM.Architecture;

namespace CommonDtmServices.ConfigSave
{
public class ConfigurationSaveService : SynchronousService
{
const string ServiceId = "ConfigurationSaveService";
/// <summary>
/// The drive counts as online only while this attribute reads "YES".
/// </summary>
const string SynchronizedValueAttributeId = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
const string ParameterManagerServiceId = "ParametersManagerServices";
const string CusConf0Value = "CusConf0Value";
const string CusConf1Value = "CusConf1Value";
const string CusConf2Value = "CusConf2Value";
const string CusConf3Value = "CusConf3Value";
const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
const string DeviceParameters = "DeviceParameters";
const string FunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";

/// <summary>
/// SaveConfigOnline writes the chosen configuration number to this drive parameter address.
/// </summary>
const ushort ScsParamAddress = 0x1F41; 

/// <summary>
/// Assigned on each DoExecute call before SaveMyMenu and SaveVisibleParam run; both dereference it
/// without a null check.
/// </summary>
ParametersManagerBrick m_DevicePm;

readonly IDeviceBrick m_DeviceBrick;
readonly IDeviceBrick m_SystemDeviceBrick;
readonly IAttribute m_IsSynchronizedAttribute;
readonly Architecture.FunctionsManagerBrick m_FunctionsManager;
readonly DriveFunctionsUtility m_UtilityClass = new DriveFunctionsUtility();

/// <summary>
/// The root device, its Synchronized attribute and the functions manager are resolved once here, so
/// every later IsOnline call reads the same attribute object.
/// </summary>
public ConfigurationSaveService(IDeviceBrick serviceOwner) : base(ServiceId, (IServiceOwner)serviceOwner)
{
m_DeviceBrick = serviceOwner;
m_SystemDeviceBrick = GetRootDevice(m_DeviceBrick);
m_IsSynchronizedAttribute = m_SystemDeviceBrick.ExtraDataParametersManager.GetAttribute(SynchronizedValueAttributeId);
m_FunctionsManager = m_DeviceBrick.Kernel.ElementsProvider.GetElement<Architecture.FunctionsManagerBrick>(
m_DeviceBrick.Kernel.DomainId + FunctionManagerBrickPath);
}

/// <summary>
/// Walks up to the top device, stopping if a device is its own parent so the loop ends.
/// </summary>
IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
{
IDeviceBrick devBrick = deviceBrick;
// For a chain drive, module and system, where the system has no parent, the loop moves twice and
// returns the system device.
while (devBrick?.ParentDevice != null && devBrick.ParentDevice != devBrick)
{
devBrick = devBrick.ParentDevice;
}
return devBrick;
}

protected override object[] DoExecute(params object[] arguments)
{
var success = false;
// Stays null when the factory mode check fails, so the finally block only closes a dialog this
// call created.
PleaseDialogBoxManager pleaseWaitDialogManager = null;
try
{
var isFactoryModOn = false;
// Saving proceeds only when the factory settings mode reads OFF, online or from the configuration.
if ((IsOnline() ? m_UtilityClass.GetFactorySettingsModeOnline(m_DeviceBrick as DeviceBrick) : m_UtilityClass.GetFactorySettingsModeFromCgty(m_DeviceBrick as DeviceBrick)) == CommonDtmShared.FactorySettings.FactorySettingsOptions.FactorySettingsMode.FACTORY_MODE_OFF)
{
isFactoryModOn = true;
}
if (isFactoryModOn)
{
pleaseWaitDialogManager = new PleaseDialogBoxManager(m_DeviceBrick as DeviceBrick);
if (arguments.Length > 0)
{
// A missing, non-string or empty name leaves success false and skips every save step.
var configName = arguments[0] as string;
if (!string.IsNullOrEmpty(configName))
{
m_DevicePm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceModuleElementId);

pleaseWaitDialogManager.LaunchWaitDialogBox();

// The offline copy, favourite menu and hidden list are saved only after the online write succeeds;
// offline it counts as success at once.
if (SaveConfigOnline(configName))
{
SaveConfigOffline(configName);
SaveMyMenu(configName);
SaveVisibleParam(configName);
success = true;
}

}
}
}
else
{
// When saving is refused, the user sees an information box and the call returns false.
m_FunctionsManager?.DisplayComplexDialogBoxNoBorder(
"ConfigurationConfirmationBox",
new object[] { Resources.SaveConfig, Resources.SaveConfigNotAllowed, "info", "ok" });
}
}
catch (Exception)
{
//Do not implement
}
finally
{
// Runs on success, on refusal and after a swallowed exception alike.
pleaseWaitDialogManager?.CloseWaitDialogBox();
}
return new object[]
{
success
};
}
/// <summary>
/// Returns true when offline without touching the drive; online, it returns the result of the
/// parameter write.
/// </summary>
bool SaveConfigOnline(string configName)
{
bool Ret;
if (!IsOnline())
{
Ret = true;
}
else
{
uint configNumb;
switch (configName)
{
case CusConf0Value:
configNumb = (uint)Custom_Configurations.CustomConfiguration0;
break;

case CusConf1Value:
configNumb = (uint)Custom_Configurations.CustomConfiguration1;
break;

case CusConf2Value:
configNumb = (uint)Custom_Configurations.CustomConfiguration2;
break;

case CusConf3Value:
configNumb = (uint)Custom_Configurations.CustomConfiguration3;
break;

default:
// An unknown name writes the "none" configuration number to the drive.
configNumb = (uint)Custom_Configurations.CustomConfigurationNone;
break;
}
// For example, CusConf2Value writes the CustomConfiguration2 number to ScsParamAddress.
Ret = m_UtilityClass.WriteParamOnline(m_DeviceBrick as DeviceBrick, ScsParamAddress, configNumb);
// The signature flag update is requested whether or not the parameter write succeeded, and its
// result is not checked.
if (m_SystemDeviceBrick != null && m_SystemDeviceBrick.SynchronousServiceExists(ParameterManagerServiceId))
{
var parameters = new object[]
{
PMServicesType.SETTINGSIGNATURE,
"UpdateSignatureFlag",
true
};

m_SystemDeviceBrick.ExecuteSynchronousDeviceService(ParameterManagerServiceId, parameters);
}
}
return Ret;
}

bool IsOnline()
{
// The comparison is exact and case-sensitive; a missing attribute counts as offline.
return m_IsSynchronizedAttribute != null && m_IsSynchronizedAttribute.AsString() == "YES";
}
void SaveConfigOffline(string configName)
{
// Parameter protection is lifted around the copy and restored afterwards.
var caPmServicesParam = new object[] { PMServicesType.PROTECTPARAMETERS, false };
// Checked once so that unprotect and reprotect are both either sent or both skipped.
bool isPrmService = m_SystemDeviceBrick != null && m_SystemDeviceBrick.SynchronousServiceExists(ParameterManagerServiceId);

if (isPrmService)
{
m_SystemDeviceBrick?.ExecuteSynchronousDeviceService(ParameterManagerServiceId, caPmServicesParam);
}

// If the parameters manager is not a IDtmParametersManagerPort, the copy is skipped, but the
// device state update below still runs.
var pmPort = m_DeviceBrick.ParametersManager as IDtmParametersManagerPort;
if (pmPort != null)
{
pmPort.CopyConfiguration(configName);
}

m_UtilityClass.UpdateDeviceStateParamOffline(m_DeviceBrick, configName);

caPmServicesParam = new object[] { PMServicesType.PROTECTPARAMETERS, true };
if (isPrmService)
{

m_SystemDeviceBrick?.ExecuteSynchronousDeviceService(ParameterManagerServiceId, caPmServicesParam);

}
}

void SaveMyMenu(string configName)
{
// An unrecognised name maps to an empty group name, see GetCorrectMyMenuNameBasedOnConfig.
var config = GetCorrectMyMenuNameBasedOnConfig(configName);
IGroup groupToSave = m_DevicePm.GetModel(DeviceParameters).GetGroup(config);
IGroup morFavorites = m_DevicePm.GetModel(DeviceParameters).GetGroup("MyMenu");
if (groupToSave != null && morFavorites != null)
{
// The target group is emptied first so it mirrors the current favourites exactly.
groupToSave.Clear(false);
foreach (IParameter parameter in morFavorites.GetParameters())
{
groupToSave.AddParameter(parameter, parameter.Id, false);
}
}
}

void SaveVisibleParam(string configName)
{
var config = GetCorrectVisibleNameBasedOnConfig(configName);
IGroup groupToSave = m_DevicePm.GetModel(DeviceParameters).GetGroup(config);
// Parameters are drawn from ProtectableParameterList, so any parameter outside that group is never
// stored, even if hidden.
IGroup MenuParamList = m_DevicePm.GetModel(DeviceParameters).GetGroup("ProtectableParameterList");
if (groupToSave != null && MenuParamList != null)
{
groupToSave.Clear(false);
foreach (IParameter parameter in MenuParamList.GetParameters())
{
// Only parameters whose Hidden attribute is true are stored for the configuration.
if (parameter.GetAttribute("Hidden") != null && ((IAttribute)parameter.GetAttribute("Hidden")).AsBoolean())
{
groupToSave.AddParameter(parameter, parameter.Id, false);
}
}
}
}

/// <summary>
/// Maps a configuration name to its favourites group, for example CusConf1Value to
/// MyMenu_CustomConf1; any other name gives string.Empty.
/// </summary>
string GetCorrectMyMenuNameBasedOnConfig(string confName)
{
string result;
switch (confName)
{
case CusConf0Value:
result = "MyMenu_CustomConf0";
break;
case CusConf1Value:
result = "MyMenu_CustomConf1";
break;
case CusConf2Value:
result = "MyMenu_CustomConf2";
break;
case CusConf3Value:
result = "MyMenu_CustomConf3";
break;
default:
return string.Empty;
}
return result;
}

/// <summary>
/// Mirrors the favourites mapping but with the Visible_ prefix, for example CusConf3Value to
/// Visible_CustomConf3; any other name gives string.Empty.
/// </summary>
string GetCorrectVisibleNameBasedOnConfig(string confName)
{
string result;
switch (confName)
{
case CusConf0Value:
result = "Visible_CustomConf0";
break;
case CusConf1Value:
result = "Visible_CustomConf1";
break;
case CusConf2Value:
result = "Visible_CustomConf2";
break;
case CusConf3Value:
result = "Visible_CustomConf3";
break;
default:
return string.Empty;
}
return result;
}
}
}
