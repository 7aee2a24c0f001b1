using System.Xml;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusSystemServices.Compare
{
    /// <summary>
    /// GetCurrentInstanceData, which the system device's GetInstanceData asks (053): the instance
    /// data of the DTM, &lt;DTM id="domain"&gt; holding what each of its devices answers to
    /// GetCurrentInstanceChildData (094), as AtsBasic's system services give it.
    /// </summary>
    public class Ats48PlusGetCurrentInstanceData : SynchronousService
    {
        private readonly IDeviceBrick systemDevice;

        public Ats48PlusGetCurrentInstanceData(IServiceOwner serviceOwner)
            : base("GetCurrentInstanceData", serviceOwner)
        {
            systemDevice = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            XmlDocument document = new XmlDocument();
            XmlElement dtm = document.CreateElement("DTM");
            dtm.SetAttribute("id", systemDevice.Kernel.DomainId);
            document.AppendChild(dtm);
            foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
            {
                object[] result = device.SynchronousServiceExists("GetCurrentInstanceChildData") ? device.ExecuteSynchronousDeviceService("GetCurrentInstanceChildData", null) : null;
                if (result != null && result.Length > 0 && !string.IsNullOrEmpty(result[0] as string))
                {
                    XmlDocument child = new XmlDocument();
                    child.LoadXml((string)result[0]);
                    dtm.AppendChild(document.ImportNode(child.DocumentElement, true));
                }
            }
            return new object[] { document.OuterXml };
        }
    }
}
