using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices;

namespace CommonDtmServices.DateTime
{
public class DeviceDateTimeDataService : SynchronousService
{
protected readonly DeviceBrick DeviceBrickObject;

const string ServiceId = "DeviceDateTimeDataService";

const string GetTimeActionId = "GetDeviceTime";

const string SetTimeActionId = "SetDeviceTime";

const string SetTimeWithUtcActionId = "SetDeviceTimeWithUTC";

const ushort DayParameterAddress = 0x1CFF; //7391

const ushort TimeParameterAddress = 0x1D00; //7392

public DeviceDateTimeDataService(IArchitectureElement serviceOwner) : base(ServiceId, (IServiceOwner)serviceOwner)
{
DeviceBrickObject = serviceOwner as DeviceBrick;
}

/// <summary>
/// Dispatches on arguments[0] as an action id; unknown ids, wrong argument types or any exception
/// all yield a one-element array holding null.
/// </summary>
protected override object[] DoExecute(params object[] arguments)
{
object result = null;
try
{
if (arguments.Length > 0)
{
var parmId = arguments[0] as string;
if (parmId != null)
{
switch (parmId)
{
case GetTimeActionId:
result = GetDeviceDateTime();
break;
case SetTimeActionId:
// Set-time expects arguments[1] as a DateTime; anything else leaves the result null.
if (arguments.Length > 1)
{
if (arguments[1] is System.DateTime)
{
var date = (System.DateTime)arguments[1];
result = SetSystemDateTimeToDevice(date);
}
}
break;
case SetTimeWithUtcActionId:
// Set-time-with-UTC needs arguments[1] as a DateTime and arguments[2] as a TimeZoneInfo, otherwise
// nothing is written.
if (arguments.Length > 2)
{
if (arguments[1] is System.DateTime)
{
var userDateTime = (System.DateTime)arguments[1];
var utcInfo = arguments[2] as TimeZoneInfo;
if (utcInfo != null)
{
result = SetDeviceTime(userDateTime, utcInfo);
}
}
}
break;
}
}
}
}
catch (Exception)
{
//Do not implement
}

return new[]
{
result
};
}

/// <summary>
///     Get Drive current Date and Time
/// </summary>
/// <returns></returns>
string GetDeviceDateTime()
{
var result = string.Empty;
// Reads the same object index that SetDeviceTime writes, so read and write share the 8-byte layout
// decoded in GetDateTime.
var readParams = new object[]
{
((ushort) (0x0400 | 0x0001))
};
var driveResultArray = DeviceBrickObject.ProtocolsManager.ExecuteCommunicationService("ReadObjects", readParams);
// A usable reply has exactly two entries, a bool status first and the object results second; any
// other shape returns an empty string.
if (driveResultArray != null && driveResultArray.Length == 2 && driveResultArray[0] is bool)
{
var readObjectsResult = driveResultArray[1] as DriveTransportTypes.ReadObjectResult[];
if (readObjectsResult != null && (readObjectsResult.Length == 1 && readObjectsResult[0].value != null))
{
result = GetDateTime(readObjectsResult[0].value);
}
}
return result;
}

/// <summary>
///     Gets the Date and time from user and
///     writes this Date and Time to Device via communication layer
///     UTC for DriveLboX is stored in Quarter Units
/// </summary>
/// <param name="userDateTime"></param>
/// <param name="utcInfo"></param>
/// <returns></returns>
bool SetDeviceTime(System.DateTime userDateTime, TimeZoneInfo utcInfo)
{
var result = false;
if (DeviceBrickObject?.ProtocolsManager != null)
{
var paramArgs = new Dictionary<ushort, byte[]> { { (0x0400 | 0x0001), CreateDateTimeObject(userDateTime, utcInfo) } };

var writeInfo = new object[] { paramArgs };

var resultArray = DeviceBrickObject.ProtocolsManager.ExecuteCommunicationService(
"WriteObjects",
writeInfo);
if (resultArray != null && resultArray.Length > 1)
{
var val = resultArray[0];
if (val is bool)
{
result = (bool)val;
}
}
}
return result;
}

/// <summary>
///     Gets the Date and time in string based on Drive attributes
/// </summary>
/// <param name="value"></param>
/// <returns></returns>
string GetDateTime(byte[] value)
{
ushort year = 0;
ushort month = 0;
ushort day = 0;
ushort hour = 0;
ushort minute = 0;
var codedBase = 2000;
var yearMask = 0x7F;
var dayMask = 0x1F;
var hourMask = 8;

// Any value that is not exactly 8 bytes formats as "00/00/0 00:00" rather than throwing.
if (value != null && value.Length == 8)
{
var yearBytes = new byte[2];
var dayBytes = new byte[2];
var timeBytes = new byte[2];

Array.Copy(value, 0, yearBytes, 0, yearBytes.Length);
// The device sends fields big-endian, so each pair of bytes is reversed before BitConverter reads
// it little-endian.
Array.Reverse(yearBytes);
// Only the low 7 bits hold the year offset, e.g. 0x0018 gives 24 and year 2024.
year = (ushort)(BitConverter.ToUInt16(yearBytes, 0) & yearMask);
year = (ushort)(year + codedBase);

Array.Copy(value, 2, dayBytes, 0, dayBytes.Length);
Array.Reverse(dayBytes);
var actualValue = BitConverter.ToUInt16(dayBytes, 0);
day = (ushort)(actualValue & dayMask);
// The month sits in the high byte of the day word, e.g. 0x0C1F gives month 12 and day 31.
month = (ushort)((ushort)(actualValue >> hourMask) & 0x0F);

Array.Copy(value, 4, timeBytes, 0, timeBytes.Length);
Array.Reverse(timeBytes);
var timeValue = BitConverter.ToUInt16(timeBytes, 0);
minute = (ushort)(timeValue & 0x3F);
// The hour sits in the high byte and the minute in the low 6 bits, e.g. 0x0E1E gives 14:30.
hour = (ushort)((ushort)(timeValue >> hourMask) & 0x1F);
}

return string.Format("{0:D2}/{1:D2}/{2} {3:D2}:{4:D2}", day, month, year, hour, minute);
}

/// <summary>
///     Sets System date and time(browser date) into Device
/// </summary>
/// <returns></returns>
bool SetSystemDateTimeToDevice(System.DateTime userDateTime)
{
var result = false;

var paramArgs = new Dictionary<ushort, DriveTransportTypes.WriteParamArgs>();
paramArgs.Add(DayParameterAddress, new DriveTransportTypes.WriteParamArgs
{
type = DriveTransportTypes.eType.UINT16,
value = CalculateDateValue(userDateTime)
});

paramArgs.Add(TimeParameterAddress, new DriveTransportTypes.WriteParamArgs
{
type = DriveTransportTypes.eType.UINT16,
value = CalculateTimeValue(userDateTime)
});

var resultArray = DeviceBrickObject.ProtocolsManager.ExecuteCommunicationService(
"WriteParamsNonCons",
new object[] { paramArgs });

if (resultArray != null)
{
var valResult = resultArray[0];
if (valResult is bool)
{
result = (bool)valResult;
}
}
return result;
}

/// <summary>
///     Calculate Date value based on Drive attributes
/// </summary>
/// <param name="currentDateTime"></param>
/// <returns></returns>
uint CalculateDateValue(System.DateTime currentDateTime)
{
var yearOffset = 2000;
var yearPadding = 7;
var dayPadding = 5;

var year = Convert.ToString(currentDateTime.Year - yearOffset, 2).PadLeft(yearPadding, '0');
var month = Convert.ToString(currentDateTime.Month, 2).PadLeft(4, '0');
var day = Convert.ToString(currentDateTime.Day, 2).PadLeft(dayPadding, '0');

// Packs year-2000 in 7 bits, month in 4 and day in 5, e.g. 2024-03-15 gives 0011000 0011 01111 =
// 0x306F; years past 2127 overflow the 7 bits and break the 16-bit parse.
return Convert.ToUInt16(year + month + day, 2);
}

/// <summary>
///     Calculate Time based on Drive attributes
/// </summary>
/// <param name="currentDateTime"></param>
/// <returns></returns>
uint CalculateTimeValue(System.DateTime currentDateTime)
{
var time = Convert.ToString(currentDateTime.Hour, 2).PadLeft(8, '0');
var minutes = Convert.ToString(currentDateTime.Minute, 2).PadLeft(8, '0');
// Hour in the high byte and minute in the low byte, e.g. 14:30 gives 0x0E1E.
return Convert.ToUInt16(time + minutes, 2);
} 

/// <summary>
///     Sets based on the UTC Offset value in LboX in Quarter units a day
///     has 96 quarters => hour = Quarter/4
///     Minutes = (Quarter % 4) * 15
///     Unit of 1 Quarter = 15 Minutes, hence 4(Quarters) = 1 Hour
///     User input could contain value in increments of 15 Minutes
/// </summary>
/// <param name="utcInfo"></param>
/// <returns></returns>
int CalculateUtcValueByQuarters(TimeZoneInfo utcInfo)
{
var quarterValueOfEachHour = 4;
var toSetMinutes = 15; // in minutes
// Uses only the base offset, ignoring daylight saving; e.g. +05:30 gives 5*4 + 30/15 = 22
// quarters.
var utcQuarterFactor = Convert.ToInt16((utcInfo.BaseUtcOffset.Hours * quarterValueOfEachHour) + (utcInfo.BaseUtcOffset.Minutes / toSetMinutes));
return utcQuarterFactor;
}

/// <summary>
/// 1st byte: bit 7 = reserved; byte 6-0: Year - 2000 (0 -127)
/// 2nd byte: bit 7-2: UTC offset in Quarter(15 minutes) - 
///     Range -48 to 55 (In 2's complement)/ UTC offset in range -12 to 14 hours
///     bit 1-0: reserved
/// 3rd byte: bit 7-5 Weekday; 4-0: Day (1 - 31)
/// 4th byte: bit 7-4: reserved; 3-0: Month (1-12)
/// 5th byte: bit 7-6: reserved; bit 5: 0; Bit 4: Active time(1 = ST, 0 = DST); bit 3-0; bit 4-0 Hours (0 - 23)
/// 6th byte: bit 7-2: reserved; Minute (0 - 59)
/// 7th byte: bit 7-2: reserved; bit 1-0: Alarm setting (0 = OFF, 1 = INT, 2 = EXT, 3 = INT/EXT) 
/// 8th byte: bit 7 - 0: ms(0 - 999)
/// </summary>
/// <param name="userDateTime"></param>
/// <param name="utcInfo"></param>
/// <returns></returns>
byte[] CreateDateTimeObject(System.DateTime userDateTime, TimeZoneInfo utcInfo)
{
var result = new byte[8];
var code = new System.Text.StringBuilder();
var codedBase = 2000;
code.Append("0"); //Reserved
code.Append(Convert.ToString(userDateTime.Year - codedBase, 2).PadLeft(7, '0'));

var utcValueInQuarter = CalculateUtcValueByQuarters(utcInfo);
if (utcValueInQuarter < 0)
{
// A negative Int32 in base 2 is 32 bits of two's complement, so the low 8 bits keep the signed
// quarter value, e.g. -20 becomes 11101100.
var utcFull = Convert.ToString(utcValueInQuarter, 2).PadLeft(8, '0');
var utcBits = utcFull.Substring(utcFull.Length - 8, 8);
code.Append(utcBits);
}
else
{
code.Append(Convert.ToString(utcValueInQuarter, 2).PadLeft(8, '0'));
}

// The bits are built as a string of 0s and 1s, read as a decimal number and turned back into
// binary by BinaryToDecimal; GetBytes yields little-endian, so the first two bytes are the low
// word.
Array.Copy(GetByteArray(Convert.ToInt64(code.ToString())), 0, result, 0, 2);

var dayPadding = 5;
var weekdayPadding = 3;
var monthPadding = 4;

code.Length = 0;
// DayOfWeek counts Sunday as 0, so the stored weekday runs 1 to 7.
code.Append(Convert.ToString((int)userDateTime.DayOfWeek + 1, 2).PadLeft(weekdayPadding, '0')); // Sunday = 0
code.Append(Convert.ToString(userDateTime.Day, 2).PadLeft(dayPadding, '0'));
code.Append("0000");
code.Append(Convert.ToString(userDateTime.Month, 2).PadLeft(monthPadding, '0'));
Array.Copy(GetByteArray(Convert.ToInt64(code.ToString())), 0, result, 2, 2);

var minutePadding = 6;
var hourPadding = 5;

code.Length = 0;
code.Append("00"); //Reserved
code.Append(Convert.ToString(userDateTime.Minute, 2).PadLeft(minutePadding, '0'));
// IsDaylightSavingTime evaluates userDateTime in this time zone, so the flag reflects the entered
// date, not the current one.
code.Append(utcInfo.IsDaylightSavingTime(userDateTime) ? "0" : "1");
code.Append("00"); //action
code.Append(Convert.ToString(userDateTime.Hour, 2).PadLeft(hourPadding, '0'));
Array.Copy(GetByteArray(Convert.ToInt64(code.ToString())), 0, result, 4, 2);

var millisecondsPadding = 16; 
code.Length = 0;
code.Append(Convert.ToString(userDateTime.Millisecond, 2).PadLeft(millisecondsPadding, '0'));
Array.Copy(GetByteArray(Convert.ToInt64(code.ToString())), 0, result, 6, 2);

return result;
}

/// <summary>
/// Treats each decimal digit of binaryValue as one bit, e.g. 1011 gives 11; a 16-digit string of 0s
/// and 1s still fits in a long.
/// </summary>
long BinaryToDecimal(long binaryValue)
{
long result = 0;
var i = 1;
int rem;
while (binaryValue > 0)
{
rem = (int)(binaryValue % 10);
binaryValue /= 10;
result += rem * i;
i *= 2;
}
return result;
}

byte[] GetByteArray(long binaryValue)
{
return BitConverter.GetBytes(BinaryToDecimal(binaryValue));
}
}
}
