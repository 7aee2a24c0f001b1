using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusSystemServices.Compare
{
    /// <summary>
    /// CompareCurrentInstanceData, which the system device's CompareInstanceData asks (053) with the
    /// instance data of another DTM of this domain, the compare mode, the project name and the
    /// time-out flag: each device given its part of the data (GetCompareInstanceData, 094) marks its
    /// parameters that differ; true when none differs. An upload compare that finds a difference
    /// shows the compare result dialog.
    /// </summary>
    public class Ats48PlusCompareCurrentInstanceData : SynchronousService
    {
        private const string UploadCompare = "UPLOAD_COMPARE";
        private const string CompareResultDialog = "Ats48PlusCompareResult";

        private readonly SystemDeviceBrick systemDevice;

        public Ats48PlusCompareCurrentInstanceData(IServiceOwner serviceOwner)
            : base("CompareCurrentInstanceData", serviceOwner)
        {
            systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            XmlDocument data = new XmlDocument { XmlResolver = null };
            data.LoadXml(arguments[0] as string ?? string.Empty);
            if (data.DocumentElement?.GetAttribute("id") != systemDevice.Kernel.DomainId)
            {
                return new object[] { false };
            }
            bool different = false;
            foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
            {
                XmlNode part = data.SelectSingleNode("DTM/device[@id='" + device.DeviceId + "']");
                object[] result = part != null && device.SynchronousServiceExists("GetCompareInstanceData")
                    ? device.ExecuteSynchronousDeviceService("GetCompareInstanceData", part.OuterXml) : null;
                different |= result != null && result.Length > 0 && result[0] is bool && (bool)result[0];
            }
            if (different && arguments.Length > 1 && UploadCompare.Equals(arguments[1]))
            {
                systemDevice.functionManager?.DisplayComplexDialogBox(CompareResultDialog, arguments[1]);
            }
            return new object[] { !different };
        }
    }
}
