using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ArchitectureLayer.Architecture;
using CommonDtmFunctions.Properties;
using DevicesDomainTechnoInterfaces.Techno;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmFunctions.OfflineFdrTransfer
{
    /// <summary>
    /// The "PrmFileTransferService" function (offline FDR, transfer to a handheld device): the
    /// drive's parameter file, its standard header followed by the body the drive's part prepares,
    /// goes to the frame as the control interface's download data, which hands it to the device.
    /// </summary>
    public abstract class PrmFileTransferService : FunctionService
    {
        private const string ServiceId = "PrmFileTransferService";

        /// <summary>The drive whose configuration is transferred.</summary>
        protected readonly IDeviceBrick _deviceBrick;

        protected PrmFileTransferService(IArchitectureElement serviceOwner)
            : base(ServiceId, ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>The parameter file's body (the drive's configuration package), or null when it can't be made.</summary>
        protected abstract byte[] PreparePrmFileBody();

        protected override bool ExecuteFunction()
        {
            byte[] body = PreparePrmFileBody();
            bool sent = false;
            if (body != null)
            {
                var header = new PrmStandardHeader();
                byte[] size = BitConverter.GetBytes(body.Length);
                Array.Reverse(size);
                header.ConfigFileSize = size;
                byte[] prmFile = header.GetData(kernel).Concat(body).ToArray();

                var downloadData = new CetControlDownloadData
                {
                    version = 1,
                    DownloadInfo = new CetControlDownloadDataDownloadInfo
                    {
                        Stream = new CetControlDownloadDataDownloadInfoStream
                        {
                            mimetype = CetControlDownloadDataDownloadInfoStreamMimetype.applicationbase64,
                            dataStream = Convert.ToBase64String(prmFile),
                            dataSize = (ulong)prmFile.Length
                        }
                    }
                };
                var xml = new StringWriter();
                new XmlSerializer(typeof(CetControlDownloadData)).Serialize(xml, downloadData);

                object[] result = kernel.ServicesManager.ExecuteExternalService(ControlInterfaceRequests.OnDownloadData, xml.ToString());
                sent = result != null && result.Length > 0 && result[0] is bool isSent && isSent;
            }

            (_deviceBrick as DeviceBrick)?.FunctionManager?.DisplayMessageDialogBox(
                new MsgConf(sent ? MsgIco.Info : MsgIco.Error, MsgStyle.FromFdtMain, MsgBt.Ok, Resource.Offline_FDR_Transfer),
                new List<string> { sent ? Resource.OfflineFDR_Transfer_Success : Resource.OfflineFDR_Transfer_Failure });
            return sent;
        }
    }
}
