/*
 * Accepts an upload request as XML, keeps its invokeId and starts the asynchronous
 * UploadServiceAsync with that id. It replies at once with an UploadRet element saying the upload
 * was started. The upload's outcome arrives later through the OnUploadFinished notification that
 * UploadServiceAsync raises, not through this reply.
 */
namespace RENLAVO.SysDev.System
{
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using global::System.Text;
    using global::System.Xml;
    using Tools.Xml;

    [DefaultService(false)]
    internal class UploadService : InputService, IAsynchronousServiceLauncher
    {
        #region Properties

        private readonly SystemDeviceBrick systemDevice;

        private const string CONNECT_ACTION = "ConnectToDevice";

        private const string CREATE_ONLINE_ACTION = "CreateProjectOnlineAction";

        /// <summary>
        /// Set by DecodeParameters and forwarded by ExecuteService; the instance holds the id of
        /// the latest request.
        /// </summary>
        private string invokeId;

        #endregion

        #region ctor
        public UploadService(SystemDeviceBrick serviceOwner) : base("Upload", serviceOwner)
        {
            this.systemDevice = serviceOwner;
        }
        #endregion

        #region IService Members
        protected override object[] DecodeParameters(object[] parameters)
        {
            // ReadToMandatoryElement requires an UploadArgs element. A missing invokeId attribute
            // gives null, which is still forwarded.
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader((string)parameters[0], true, true, true))
            {
                Tools.Xml.Reading.ReadToMandatoryElement(reader, "UploadArgs");
                this.invokeId = reader.GetAttribute("invokeId");

                return new object[] { };
            }
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            bool isStarted = false;

            this.systemDevice.extraDataParametersManager.GetAttribute(
                "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

            // The protocol timeout flag is cleared before the asynchronous upload starts.
            this.systemDevice.ProtocolManager.SetTimeoutFlag(false);
            // This instance is passed as the launcher, and isStarted is set to true once this call
            // returns.
            this.systemDevice.ExecuteAsynchronousDeviceService("UploadServiceAsync", this, new object[] { this.invokeId });
            isStarted = true;

            return new object[] { isStarted }; 
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            bool isStarted = (bool)parameters[0];

            StringBuilder builder = new StringBuilder();

            XmlWriter writer = Tools.Xml.Writing.CreateXmlWriter(true, true, builder);
            Tools.Xml.Writing.StartBuffer(writer, "UploadRet");
            // bool.ToString writes "True" or "False", capitalised.
            writer.WriteAttributeString("started", isStarted.ToString());
            Tools.Xml.Writing.CloseBuffer(writer);

            return new object[] { builder.ToString() };
        }

        /// <summary>
        /// Completion of UploadServiceAsync is not handled here; that service reports it itself.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            // No implementation
        }
        #endregion
    }
}
