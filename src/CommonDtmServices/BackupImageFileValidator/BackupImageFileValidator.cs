using System;
using System.IO;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using Ionic.Zip;
using FM = RENLAVO.FM;
using ArchitectureLayer.Kernel;
using RENLAVO.FM.Architecture;

namespace CommonDtmServices.BackupImageFileValidator
{
/// <summary>
/// Base for services that pull the compatibility file out of a configuration package and let a
/// subclass judge it.
/// </summary>
public abstract class BackupImageFileValidator : SynchronousService
{
private const string ServiceId = "BackupImageFileValidator";

protected readonly DeviceBrick DeviceBrickObject;

/// <summary>
/// Reset on every call and set only when arguments[1] is a bool, so subclasses read it during
/// CompareTheCompatibilityData.
/// </summary>
protected bool CompareWithDeviceData;

protected abstract bool CompareTheCompatibilityData(ushort[] parsedData);

protected virtual string CompatibilityFileName => "PrdConfigPackCompat.cfg";

public BackupImageFileValidator(IArchitectureElement serviceOwner) : base(ServiceId, (IServiceOwner)serviceOwner)
{
DeviceBrickObject = serviceOwner as DeviceBrick;
}

protected FM.MsgBt SetMessage(string message, string dialogTitle, FM.MsgStyle msgStyle, FM.MsgIco msgIco)
{
var result = FM.MsgBt.bt0;
try
{
var culture = kernel.ServicesManager.GetUICulture();
if (culture != null)
{
Properties.Resources.Culture = culture;
}
var messageConfiguration = new FM.MsgConf
{
defaultResultButton = FM.MsgBt.bt3,
buttonsList = msgStyle,
iconType = msgIco,
title = dialogTitle
};
if (FunctionManager != null)
{

result = FunctionManager.DisplayMessageDialogBox(messageConfiguration,
new System.Collections.Generic.List<string>
{
message
});
}
}
catch (Exception)
{
//Do not implement
}
return result;
}

/// <summary>
/// This function will get compatibility file from the PRD file and compare that file with    
///  compatibilityData of DTM 
/// </summary>
/// <param name="arguments"></param>
/// <returns></returns>
protected override object[] DoExecute(params object[] arguments)
{
// Any failure, including a package without the compatibility file, returns false.
var result = false;
CompareWithDeviceData = false;
try
{
if (arguments.Length > 0)
{
var prdData = arguments[0] as byte[];
if (prdData != null && prdData.Length > 0)
{
var compatData = GetCompatibilityData(prdData);
var parsedData = ParseCompatibilityData(compatData);
if (arguments.Length > 1)
{
var po = arguments[1];
if (po is bool)
{
var val = (bool)po;
CompareWithDeviceData = val;
}
}
result = CompareTheCompatibilityData(parsedData);
}
}
}
catch (Exception)
{
//Do not implement
}

return new object[]
{
result
};
}


/// <summary>
/// This Function performs the Byte level conversion into ushort
/// </summary>
/// <param name="compatData"> Particular parameter object header values from PRD file</param>
/// <returns>Ushort values of converted simple string</returns>
ushort[] ParseCompatibilityData(byte[] compatData)
{
//  Remove object header bytes(8 bytes)
var actualResponseFromExtraction = new byte[compatData.Length - 12];
Array.Copy(compatData, 8, actualResponseFromExtraction, 0, actualResponseFromExtraction.Length);
ushort[] compatibilityValue = new ushort[25];
byte[] temp = new byte[2];
for (int i = 0; i < (actualResponseFromExtraction.Length / 2); i++)
{
// At most 24 big-endian words are read, so the last of the 25 array slots always stays 0.
if (i == 24)
{
break;
}
temp[0] = actualResponseFromExtraction[i * 2 + 1];
temp[1] = actualResponseFromExtraction[i * 2];
compatibilityValue[i] = BitConverter.ToUInt16(temp, 0);
}
return compatibilityValue;
}

/// <summary>
///  This function takes PRD file as input and declares its content to memory stream 
/// </summary>
/// <param name="confPackageFileData">file data of PRD compressed file</param>
/// <returns>Compatibility file data/returns null if any exception occurred</returns>
 byte[] GetCompatibilityData(byte[] confPackageFileData)
 {
byte[] compatibilityData = null;
using (ZipInputStream compressStream = new ZipInputStream(new MemoryStream(confPackageFileData)))
{
ZipEntry entry;
// Entries are matched by file name only, ignoring any folder path inside the archive.
while ((entry = compressStream.GetNextEntry()) != null)
{
if (!entry.IsDirectory)
{
if (null == entry.FileName)
{
continue;
}
var index = entry.FileName.LastIndexOf("/", StringComparison.Ordinal);
var file = entry.FileName;
if (index != -1)
{
++index;
file = entry.FileName.Substring(index, entry.FileName.Length - index);
}
try
{
if (file.Equals(CompatibilityFileName))
{
compatibilityData = new byte[entry.UncompressedSize];
// Read is repeated until the buffer, sized from the entry's uncompressed size, is filled.
int offset = 0, read;
while (offset < compatibilityData.Length && (read = compressStream.Read(compatibilityData, offset, compatibilityData.Length - offset)) > 0)
{
offset += read;
}
break;
}
}
catch (Exception)
{
break;
}
}
}
}
return compatibilityData;
}

FunctionsManagerBrick FunctionManager => DeviceBrickObject?.Kernel?.ElementsProvider.GetElement<FunctionsManagerBrick>(DeviceBrickObject.Kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
}
}
