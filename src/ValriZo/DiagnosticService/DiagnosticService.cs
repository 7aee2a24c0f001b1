/*
 * Runs a polling loop that reads Modbus TCP diagnostics through the parent system device's
 * protocols manager. BeforeRun arms a connection request. Each DoOneStep, under a lock, connects
 * if needed, sends a DIAGNOSTICS physical request and checks that the reply echoes the connection
 * id and the function code. It then decodes the hex payload into IP address, subnet mask, gateway,
 * MAC address and traffic counters, and writes each one into the DiagBasicNetworkData
 * configuration of the device parameters model. AfterRun releases the connection id held by the
 * service.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System.Globalization;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Architecture;
using System.IO.Ports;
using ValriZo.Common;
using ParametersManager.Valorizations.Configurations;
using Tools;

namespace ValriZo.DiagnosticService
{
    /// <summary>
    /// Diagnostic service class fopr processing copro data.
    /// </summary>
    public class DiagnosticService : AsynchronousServiceLoop
    {
        /// <summary>
        /// Resolved lazily from the environment parameter manager, whose element id is the kernel's
        /// DomainId followed by EnvironmentPm. Once found it is cached. While the kernel or domain
        /// id is missing it stays null, and the lookup is retried on the next read.
        /// </summary>
        internal IAttribute DiagDataRefereshed
        {
            get
            {
                if (this._diagDataRefereshedAtb == null && this.kernel != null && this.kernel.DomainId != null)
                {
                    ParametersManagerBrick idb = this.kernel.ElementsProvider.GetElement(this.kernel.DomainId + EnvironmentPm) as ParametersManagerBrick;
                    if (idb != null)
                    {
                        this._diagDataRefereshedAtb = (idb?.GetElement(diagDataRefereshed)) as IAttribute;
                    }
                }
                return this._diagDataRefereshedAtb;
            }
            set
            {
                this._diagDataRefereshedAtb = value;
            }
        }

        /// <summary>
        /// Unlike DiagDataRefereshed, this is looked up again on every read whenever kernel and
        /// domain id are available. When the manager cannot be reached, the last cached value is
        /// returned.
        /// </summary>
        internal IAttribute LastSelectedDiagGrpAtb
        {
            get
            {
                if (this.kernel != null && this.kernel.DomainId != null)
                {
                    ParametersManagerBrick idb = this.kernel.ElementsProvider.GetElement(this.kernel.DomainId + EnvironmentPm) as ParametersManagerBrick;
                    if (idb != null)
                    {
                        this._lastSelectedDiagGrpAtb = (idb?.GetElement(LastSelectedDiagGrp)) as IAttribute;
                    }
                }
                return this._lastSelectedDiagGrpAtb;
            }
            set
            {
                this._lastSelectedDiagGrpAtb = value;
            }
        }

        /// <summary>
        /// Parameter group which holds the parameters
        /// to be monitored
        /// </summary>
        internal IGroup ParamGrpToMonitor
        {
            get
            {
                // The path is GroupPath plus the attribute's string, so a value "X" gives
                // "MDL#DeviceParameters|GRP#X". The lookup result replaces the cache even when it
                // is null or not a group.
                if (this._devicePm != null && this.LastSelectedDiagGrpAtb != null)
                {
                    this._paramGrpToMonitor = this._devicePm?.GetElement(GroupPath + this.LastSelectedDiagGrpAtb?.AsString()) as IGroup;

                }

                return this._paramGrpToMonitor;
            }
            set
            {
                this._paramGrpToMonitor = value;
            }
        }


        private const string ServiceId = "DiagnosticService";

        /// <summary>
        /// This attribute is set to true each time a diagnostic reply passes the checks in
        /// DoOneStep.
        /// </summary>
        private const string diagDataRefereshed = "MDL#Environment|CFG#AdditionnalStates|CFG#DiagnosticData|ATB#DiagnosticDataRefreshed";

        /// <summary>
        /// Environment Parameter Manager path 
        /// </summary>
        private const string EnvironmentPm = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Last selected diagnostic group.
        /// </summary>
        private const string LastSelectedDiagGrp =
                    "MDL#Environment|CFG#AdditionnalStates|CFG#DiagnosticData|ATB#LastDiagnosticDataGrpSelected";

        private IAttribute _diagDataRefereshedAtb;

        /// <summary>
        /// The last diagnostic data group selected.
        /// </summary>
        private IAttribute _lastSelectedDiagGrpAtb;

        /// <summary>
        /// Obtained with an as-cast, so it can be null. In that case ParamGrpToMonitor only returns
        /// whatever was last assigned.
        /// </summary>
        private readonly IParametersManagerPort _devicePm;

        private IGroup _paramGrpToMonitor;

        private const string GroupPath = "MDL#DeviceParameters|GRP#";

        /// <summary>
        /// if true, connection is required
        /// </summary>
        private Boolean _needConnection;

        /// <summary>
        /// Serializes the body of DoOneStep, so connecting, requesting and decoding never overlap.
        /// </summary>
        private readonly object _mutex;

        private Boolean _needDisconnection;
        private readonly IProtocolsManagerPort _protocolsManager;
        private IDeviceBrick _deviceBrick;
        /// <summary>
        /// The parent device. Connect, the diagnostic request and Disconnect all go through this
        /// device's ProtocolsManager, not through _protocolsManager.
        /// </summary>
        private IDeviceBrick systemDevice;
        private const string SystemDeviceBrickPath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        /// <summary>
        /// Modbus TCP data contains ip address & tcp port as string indexes pair
        /// modbus tcp id 59629a41-285f-11db-a98b-0800200c9a66 
        /// </summary>
        private const int
            ModbusTcpConnectionDataIpAddressIndex = 0,
            ModbusTcpConnectionDataTcpPortIndex = 1;
        /// <summary>
        /// Connect compares the working physical protocol with this id and only attempts a
        /// connection when they match.
        /// </summary>
        private const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";

        private const int TimeOut = 30000;
        /// <summary>
        /// Passed to ProtocolsManager.Connect together with the IP address, port and TimeOut.
        /// </summary>
        private const int UnitId = 251;
        private const int mbAddress = 200;
        /// <summary>
        /// Set from the first element returned by Connect. It is sent with each DIAGNOSTICS request
        /// and must be echoed in the reply. Disconnect clears it.
        /// </summary>
        private string _connectionId;


        /// <summary>
        /// Instance of <see cref="DiagnosticService"/>.
        /// </summary>
        /// <param name="serviceOwner">owner of this async service</param>
        public DiagnosticService(IDeviceBrick serviceOwner)
            : base(ServiceId, (IServiceOwner)serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // Both ports are obtained with as-casts. _devicePm is only read by ParamGrpToMonitor.
            _devicePm = serviceOwner.ParametersManager as IParametersManagerPort;
            _protocolsManager = _deviceBrick.ProtocolsManager as IProtocolsManagerPort;

            _mutex = new object();

            // Connect, DoOneStep and Disconnect rely on this parent device; Connect and Disconnect
            // reach its ProtocolsManager.
            systemDevice = serviceOwner.ParentDevice;


            // Passes 2000 to the base loop's ChangeWaitTime.
            ChangeWaitTime(2000);
        }

        /// <summary>
        /// Executes one step for the service.
        /// </summary>
        protected override void DoOneStep()
        {
            lock (_mutex)
            {
                // Connect is retried on every step until it succeeds. A success clears the flag,
                // so later steps skip straight to the request.
                if (_needConnection)
                {
                    _needConnection = !Connect();
                }


                // The request is only sent while connected and while the protocols manager is not
                // in timeout. A failed Connect therefore skips the request for this step.
                if (!_needConnection &&
                    !systemDevice.ProtocolsManager.IsInTimeout())
                {
                    // The arguments are the connection id, function code 0x16 (22 decimal), a
                    // fixed request body and TimeOut.
                    object[] parameters = systemDevice.ProtocolsManager.ExecutePhysicalRequest("DIAGNOSTICS", new object[] { _connectionId, 0x16, "00010101C8", TimeOut });

                    // A reply is only accepted when it is non-null, echoes our connection id,
                    // carries "22" (the 0x16 that was sent) in the second element and has a
                    // payload in the third. Any other reply is ignored for this step.
                    if (parameters != null &&
                        (string)parameters[0] == _connectionId &&
                        parameters[1].ToString() == "22" &&
                        (string)parameters[2] != null)
                    {
                        // The refresh flag is raised before decoding. If the attribute cannot be
                        // resolved, the call is skipped.
                        DiagDataRefereshed?.ChangeFrom(this, true);

                        DecodeDiagResAndUpdateModel((string)parameters[2]);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the hex reply to bytes, drops the first 7, and reads each field at a fixed
        /// offset. Every decoded value is stored in a local dictionary and written to the model
        /// through UpdateModel.
        /// </summary>
        private void DecodeDiagResAndUpdateModel(string responseString)
        {
            Dictionary<string, string> DiagDict = new Dictionary<string, string>();

            Byte[] bytes = GetBytes(responseString);

            // The reply must hold at least 7 bytes, or the array size is negative. The highest
            // field read ends at payload byte 55, so a complete reply needs 63 bytes, which is 126
            // hex characters. Anything shorter throws partway through, after the earlier fields
            // have been written.
            byte[] diagData = new byte[bytes.Length - 7];

            // After this copy, diagData[0] is reply byte 7.
            Array.Copy(bytes, 7, diagData, 0, diagData.Length);

            // set IP Address
            string ipAddress = string.Format("{0}.{1}.{2}.{3}", diagData[10], diagData[11], diagData[12], diagData[13]);
            DiagDict.Add(DiagCmn.Ipaddress, ipAddress);
            UpdateModel(DiagCmn.Ipaddress, ipAddress);

            //set subnet mask            
            string subnetMask = string.Format("{0}.{1}.{2}.{3}", diagData[14], diagData[15], diagData[16], diagData[17]);
            DiagDict.Add(DiagCmn.Subnetmask, subnetMask);
            UpdateModel(DiagCmn.Subnetmask, subnetMask);

            // set gateway value
            string gateway = string.Format("{0}.{1}.{2}.{3}", diagData[18], diagData[19], diagData[20], diagData[21]);
            DiagDict.Add(DiagCmn.Gateway, gateway);
            UpdateModel(DiagCmn.Gateway, gateway);

            // set mac address value
            string macAddress = GetMacAddress(diagData, DiagCmn.MacAddPos, 6);
            // Six bytes from offset 22 are formatted as dash-separated uppercase hex, for example
            // 00-1A-2B-3C-4D-5E. The result is an empty string if the payload is too short.
            DiagDict.Add(DiagCmn.Macaddress, macAddress);
            UpdateModel(DiagCmn.Macaddress, macAddress);

            // set ethernet receive status
            string ethernetFramesReceivedOk = BitConverter.ToUInt32(new byte[] { diagData[DiagCmn.EtherFramesRecOkPos + 3], diagData[DiagCmn.EtherFramesRecOkPos + 2], diagData[DiagCmn.EtherFramesRecOkPos + 1], diagData[DiagCmn.EtherFramesRecOkPos] }, 0).ToString(CultureInfo.InvariantCulture);
            // The four bytes are reversed before BitConverter.ToUInt32, which reads them as a
            // big-endian counter on a little-endian host. For example, 00 00 01 2C at 34..37 gives
            // "300".
            DiagDict.Add(DiagCmn.EtherRecOk, ethernetFramesReceivedOk);
            UpdateModel(DiagCmn.EtherRecOk, ethernetFramesReceivedOk);

            // set ethernet transmitted status
            string ethernetFramesTransmittedOk = BitConverter.ToUInt32(new byte[] { diagData[DiagCmn.EtherFramesTransOkPos + 3], diagData[DiagCmn.EtherFramesTransOkPos + 2], diagData[DiagCmn.EtherFramesTransOkPos + 1], diagData[DiagCmn.EtherFramesTransOkPos] }, 0).ToString(CultureInfo.InvariantCulture);
            DiagDict.Add(DiagCmn.EtherTransOk, ethernetFramesTransmittedOk);
            UpdateModel(DiagCmn.EtherTransOk, ethernetFramesTransmittedOk);

            // set modbus open client connection
            string mbOpenClientCon = BitConverter.ToUInt16(new byte[] { diagData[DiagCmn.MbOpenClientConPos + 1], diagData[DiagCmn.MbOpenClientConPos] }, 0).ToString(CultureInfo.InvariantCulture);
            // The same reversal for a 2-byte value, so 00 03 at 42..43 gives "3".
            DiagDict.Add(DiagCmn.OpenClientCon, mbOpenClientCon);
            UpdateModel(DiagCmn.OpenClientCon, mbOpenClientCon);

            // set modbus error messages
            string mbErrMsgSent = BitConverter.ToUInt32(new byte[] { diagData[DiagCmn.MbErrrorMsgSentPs + 3], diagData[DiagCmn.MbErrrorMsgSentPs + 2], diagData[DiagCmn.MbErrrorMsgSentPs + 1], diagData[DiagCmn.MbErrrorMsgSentPs] }, 0).ToString(CultureInfo.InvariantCulture);
            // Error messages sent occupy payload bytes 44..47, big-endian like the other counters.
            DiagDict.Add(DiagCmn.MbErrMsgSent, mbErrMsgSent);
            UpdateModel(DiagCmn.MbErrMsgSent, mbErrMsgSent);


            // set modbus messages sent/recieved
            string mbMsgSent = BitConverter.ToUInt32(new byte[] { diagData[DiagCmn.MbMsgSentPos + 3], diagData[DiagCmn.MbMsgSentPos + 2], diagData[DiagCmn.MbMsgSentPos + 1], diagData[DiagCmn.MbMsgSentPos] }, 0).ToString(CultureInfo.InvariantCulture);
            DiagDict.Add(DiagCmn.MbMsgSent, mbMsgSent);
            UpdateModel(DiagCmn.MbMsgSent, mbMsgSent);

            // Messages received at 52..55 is the last and highest field the payload must contain.
            string mbMsgReceived = BitConverter.ToUInt32(new byte[] { diagData[DiagCmn.MbMsgRecPos + 3], diagData[DiagCmn.MbMsgRecPos + 2], diagData[DiagCmn.MbMsgRecPos + 1], diagData[DiagCmn.MbMsgRecPos] }, 0).ToString(CultureInfo.InvariantCulture);
            DiagDict.Add(DiagCmn.MbMsgReceived, mbMsgReceived);
            UpdateModel(DiagCmn.MbMsgReceived, mbMsgReceived);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the source is too short.
        /// </summary>
        private string GetMacAddress(byte[] sourceBytes, ushort startPos, int len)
        {
            string macAddStr = string.Empty;

            // For example, a start of 22 and a length of 6 need at least 28 bytes.
            if (sourceBytes.Length >= startPos + len)
            {
                var copyBytes = new byte[len];

                Array.Copy(sourceBytes, startPos, copyBytes, 0, len);

                macAddStr = BitConverter.ToString(copyBytes);
            }

            return macAddStr;
        }

        /// <summary>
        /// Helper Method to update a parameter of the basic network data configuration
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        private void UpdateModel(string paramName, string paramValue)
        {
            // The configuration is looked up on every call. A missing DiagBasicNetworkData
            // configuration or an unknown parameter name is skipped silently.
            var deviceParametersModel = this._deviceBrick.ParametersManager.GetModel("DeviceParameters");

            var ModbusConfig = deviceParametersModel.GetConfiguration("DiagBasicNetworkData");
            

            if (ModbusConfig != null)
            {
                IParameter param;

                if ((param = ModbusConfig.GetParameter(paramName)) != null)
                {
                    param.GetAttribute("Value").ChangeFromString(this, paramValue, true);
                }
            }
        }

        /// <summary>
        /// Convert Hex string to byte array
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] GetBytes(string hexString)
        {
            // A null input gives an empty array. With an odd length the last character is dropped,
            // because the length is halved with integer division, so "ABC" gives the single byte
            // 0xAB.
            byte[] bytes = new byte[0];

            if (hexString != null)
            {
                bytes = new byte[hexString.Length / 2];
                for (int i = 0, j = 0; i < bytes.Length; i++)
                {
                    string s = new string(new char[] { hexString[j], hexString[j + 1] });
                    // byte.Parse with HexNumber throws FormatException for a pair that is not hex,
                    // such as "G1".
                    bytes[i] = HexToByte(s);
                    j += 2;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Convert Hex string to unsigned Byte
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        private static byte HexToByte(string hex)
        {
            // GetBytes always passes exactly two characters, so this guard only matters for other
            // callers.
            if (hex.Length > 2 || hex.Length <= 0)
            {
                throw new ArgumentException("hex must be 1 or 2 characters in length");
            }

            byte newByte = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return newByte;
        }

        #region AsyncServiceLoop Members

        /// <summary>
        /// This method is called for at the end of the asynchronous service.
        /// This allows the brick implementation to do any deinitialization it has to do 
        /// before the asynchronous service ends.
        /// </summary>
        /// <param name="interupted">a boolean which specify if the service has been stopped 
        /// before the end or at the end of the service</param>
        /// <param name="arguments">no arguments</param>
        /// <returns>no return value</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Disconnects whether or not the loop was interrupted. _needDisconnection is only
            // reset here.
            Disconnect();
            if (_needDisconnection)
                _needDisconnection = false;

            return new object[0];
        }

        /// <summary>
        /// This method is called for before the the asynchronous service starts.
        /// This allows the brick implementation to do any initialization it has to do 
        /// before the asynchronous service starts.
        /// </summary>
        /// <param name="arguments">No arguments</param>        
        /// <returns>always true </returns>
        public override bool BeforeRun(params object[] arguments)
        {
            // Makes the first DoOneStep open a connection before any request is sent.
            _needConnection = true;
            return true;
        }

        #endregion

        #region private members

        /// <summary>
        /// Only Modbus TCP is handled. The IP address and port come from the user connection info
        /// at indices 0 and 1. Success means Connect returned a non-empty array, whose first
        /// element becomes the connection id. Any other protocol returns false, so DoOneStep keeps
        /// retrying.
        /// </summary>
        private bool Connect()
        {
            Boolean retVal = false;
            object[] parameters = null;

            if (systemDevice != null &&
                systemDevice.ProtocolsManager != null &&
                systemDevice.ProtocolsManager.GetActiveProtocol() != null &&
                !systemDevice.ProtocolsManager.IsInTimeout())
            {
                string IPAddress = null;

                // The default of 502 is overwritten by the stored port whenever a connection is
                // attempted.
                ushort tcpPort = 502;

                if (systemDevice.ProtocolsManager.GetWorkingPhysicalProtocol() == ModbusTcpId)
                {
                    //get ethernet connection data
                    Object[] connectionData = systemDevice.ProtocolsManager.GetUserConnectionInfoAsObjects();
                    //get Ip address
                    IPAddress = (string)connectionData[ModbusTcpConnectionDataIpAddressIndex];
                    //get tcp port
                    tcpPort = (ushort)connectionData[ModbusTcpConnectionDataTcpPortIndex];

                    parameters = systemDevice.ProtocolsManager.Connect(true,
                        new object[] { IPAddress, tcpPort, UnitId, TimeOut });

                    if (parameters != null &&
                        parameters.Length != 0)
                    {
                        _connectionId = (string)parameters[0];
                        retVal = true;
                    }
                }


            }
            return retVal;
        }

        private void Disconnect()
        {
            // Nothing is sent unless a protocol is active and a connection id is held. Clearing
            // the id afterwards makes a second call do nothing.
            if (systemDevice.ProtocolsManager.GetActiveProtocol() != null)
            {

                if (_connectionId != null)
                {
                    systemDevice.ProtocolsManager.Disconnect(true, new object[] { _connectionId, TimeOut });

                    _connectionId = null;
                }
            }
        }



        #endregion

    }
}
