/*
 * Monitors and prints the drive's PROFINET parameters. ProfinetParametersMonitoringService runs as
 * a loop. On each step it reads which node is active in the root device's extra data. Only while
 * that node is the PROFINET panel does it feed the monitoring parameter group through an
 * UpdateReadGroup, reconnecting the group after a timeout.
 * ProfinetParametersMonitoringServiceLauncher returns the service's id string.
 * ProfinetCustomPrintService first builds an empty XML ParameterTable; when called with the
 * matching key, it replaces that table with settings read from the RAM configuration of the device
 * parameters model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;
using System.Xml;
using System.IO;
using CommonDtmServices.EthernetDiagnostics;
using Ats48PlusEthernetServices.Print;


namespace Ats48PlusDtm.OB.Profinet.v2.Services
{
    /// <summary>
    /// BeforeRun, DoOneStep and AfterRun share _updateGroup and _needConnection. DoOneStep and
    /// AfterRun both take _lockObject, so teardown cannot interleave with a refresh step in
    /// progress.
    /// </summary>
    public class ProfinetParametersMonitoringService : AsynchronousServiceLoop
    {
        /// <summary>
        /// Path of the attribute whose string value names the active node; DoOneStep refreshes only
        /// when it equals the PROFINET panel id.
        /// </summary>
        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";

        /// <summary>
        /// Resolved anew on every access through DevicePm and the group lookup; a null anywhere
        /// along the chain gives null, and UploadParameters then does nothing.
        /// </summary>
        private IList<IParameter> ProfinetMonitoringParametersGroup
        {
            get { return DevicePm?.GetGroup("ProfinetMonitoringParametersList")?.GetParameters(); }
        }

        /// <summary>
        /// Overwritten at the start of each step and read only within that same step.
        /// </summary>
        private IAttribute _activeNode;

        /// <summary>
        /// Current ParametersManagerModule of the Device
        /// </summary>
        private IModel DevicePm
        {
            get { return _deviceBrick?.ParametersManager?.GetModel("DeviceParameters"); }
        }

        /// <summary>
        /// Parent device of the owner, not the owner itself; the protocols manager and DevicePm are
        /// both taken from it.
        /// </summary>
        private IDeviceBrick _deviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Taken from the root device, so the active node is read from the root's extra data. It
        /// stays null when there is no root device, which turns every step into a no-op.
        /// </summary>
        private readonly IParametersManagerPort _extraDataParametersManagerBrick;

        private readonly object _lockObject;
        private UpdateGroup _updateGroup;

        /// <summary>
        /// Set by BeforeRun and on a read timeout, and cleared right after Connect, so Connect runs
        /// once per run unless a timeout rearms it.
        /// </summary>
        private bool _needConnection;



        /// <summary>
        /// Every lookup uses null-conditional access, so a missing owner, parent or root leaves
        /// fields null instead of throwing. 2000 is passed to the base loop's wait time.
        /// </summary>
        public ProfinetParametersMonitoringService(IDeviceBrick serviceOwner) : base("ProfinetParametersMonitoringService", serviceOwner)
        {
            this._deviceBrick = serviceOwner?.ParentDevice;
            this._protocolsManager = _deviceBrick?.ProtocolsManager;
            var rootDevice = serviceOwner?.GetRootDevice();
            if (rootDevice != null)
                this._extraDataParametersManagerBrick = rootDevice?.ExtraDataParametersManager;
            _lockObject = new object();

            this.ChangeWaitTime(2000);
        }

        /// <summary>
        /// Clears and disconnects the group under the lock but keeps the instance for the next run.
        /// Returns a one-element array holding true, or false if either call threw. The interrupted
        /// flag and the arguments are not used.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            bool retVal = false;
            try
            {
                lock (_lockObject)
                {
                    if(_updateGroup!=null)
                    {
                        _updateGroup.ClearAllParams();
                        _updateGroup.Disconnect();
                    }
                }
                retVal = true;
            }
            catch (Exception)
            {
            }

            return new object[] { retVal };
        }

        /// <summary>
        /// Arms _needConnection so that the first refresh of this run reconnects the group, which
        /// AfterRun of an earlier run may have disconnected.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            bool retVal = false;
            try
            {
                _needConnection=true;
                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// The whole step runs under the lock, and any exception from the lookup or the upload is
        /// swallowed, so the loop simply tries again at its next step.
        /// </summary>
        protected override void DoOneStep()
        {
            lock (_lockObject)
            {
                try
                {
                    // The "as" cast gives null when the element is missing or is not an attribute,
                    // and the upload is then skipped. The string comparison below is exact and
                    // case-sensitive.
                    _activeNode = _extraDataParametersManagerBrick?.GetElement(ActiveNodePath) as IAttribute;
                    if (_activeNode != null && _activeNode.AsString().Equals("ParametersListDataSources.TVMenu.ProfinetPanel"))
                    {

                        UploadParameters();
                    }
                }
                catch (Exception)
                { }
            }           
        }


        /// <summary>
        /// Creates the read group on first use and otherwise clears the existing one. Inside the
        /// loop the group is cleared and refilled on every pass, and Fill is handed the enumerator
        /// itself, positioned on the current item, rather than a single parameter. Each pass
        /// performs one update step.
        /// </summary>
        private void UploadParameters()
        {
            if (ProfinetMonitoringParametersGroup != null)
            {
                var listParams = this.ProfinetMonitoringParametersGroup?.GetEnumerator();

                if (_updateGroup == null)
                    _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrick);
                else
                    _updateGroup.ClearAllParams();

                while (listParams != null && listParams.MoveNext())
                {
                    _updateGroup.ClearAllParams();
                    _updateGroup.Fill(listParams);
                    if (_needConnection)
                    {
                        // Connect is called only after the first Fill, so the group already holds
                        // parameters when it connects.
                        _updateGroup.Connect();
                        _needConnection = false;
                    }

                    RefreshResult retVal = _updateGroup.PerformOnUpdateStep();
                    switch (retVal)
                    {
                        case RefreshResult.Regular:
                            break;
                        // A timeout rearms _needConnection, so the next pass, or the next step,
                        // connects again before reading. A Regular result needs no action.
                        case RefreshResult.TimeOut:
                            this._needConnection = true;
                            break;
                    }
                }
            }            
        }
    }


    /// <summary>
    /// Returns the same string that ProfinetParametersMonitoringService passes to its base
    /// constructor as its name.
    /// </summary>
    public class ProfinetParametersMonitoringServiceLauncher : BaseEthernetDiagnosticsServiceLauncher
    {

        public ProfinetParametersMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base("ProfinetParametersMonitoringServiceLauncher", serviceOwner)
        {
        }

        protected override string EthernetDiagnosticsServiceId
        {
            get { return "ProfinetParametersMonitoringService"; }
        }
    }

    /// <summary>
    /// Answers a print request with an XML string wrapped in a one-element object array.
    /// </summary>
    public class ProfinetCustomPrintService : SynchronousService
    {
        private const string ServiceId = "CustomDataToPrint";
        private readonly IDeviceBrick _serviceOwner;
        /// <summary>
        /// These element and attribute names are used only by the empty table written in
        /// GetXmlEmptyDataTable.
        /// </summary>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENTATTRIB_ID = "id";
        private const string _XMLELEMENTATTRIB_LABEL = "label";
        private const string ValueAttribute = "Value";
        /// <summary>
        /// Replaced by a new handler whenever the matching key is received; only that path reads
        /// it.
        /// </summary>
        private CustomDataToPrintHandler _printDataHandler;
        /// <summary>
        /// Appended to the kernel's domain id to form the element id of the device parameters
        /// manager brick.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// RAM configuration of the "DeviceParameters" model. It is refreshed only when the brick
        /// is found, so a failed lookup leaves the value from an earlier call, or null on the first
        /// call.
        /// </summary>
        private IConfiguration _ramConfiguration;

        public ProfinetCustomPrintService(IDeviceBrick serviceOwner)
         : base(ServiceId, serviceOwner)
        {
            _serviceOwner = serviceOwner;
        }




        /// <summary>
        /// arguments[1] is taken as the title and arguments[2] as the service key. Only a string
        /// title together with the key "ProfinetCustomPrintData" produces device data. Any other
        /// input, or any exception, returns the empty table built first. For example, a key of
        /// "Other" leaves retVal as the empty ParameterTable.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            string retVal = null;
            try
            {
                retVal = GetXmlEmptyDataTable();

                ParametersManagerBrick devBrick = _serviceOwner?.Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(_serviceOwner.Kernel.DomainId + DeviceModuleElementId);
                if (devBrick != null)
                {
                    IModel devicePm = devBrick.GetModel("DeviceParameters");
                    _ramConfiguration = devicePm?.GetConfiguration("RAM");
                }
                if (arguments != null && arguments.Length >= 2)
                {
                    string title = arguments[1] as string;
                    if (title != null)
                    {
                        string serviceKey = arguments[2] as string;
                        if (serviceKey != null && serviceKey == "ProfinetCustomPrintData")
                        {
                            _printDataHandler = new CustomDataToPrintHandler();
                            retVal=GetProfinetCustomPrintData(title);
                        }
                    }
                }

            }
            catch (Exception)
            {}
            return new object[] { retVal };
        }


        #region write parameters from  xml document

        /// <summary>
        /// Writes into one string, in order: the handler's document variables, the table header, a
        /// group table labelled with the Profinet resource, then the settings rows and the
        /// monitoring rows. If the handler is null, the two row writers return at once because they
        /// check it too.
        /// </summary>
        private string GetProfinetCustomPrintData(string title)
        {
            string retVal = String.Empty;
            var sBuilder = new StringBuilder();
            try
            {
                using (var sWriter = new StringWriter(sBuilder))
                {
                    using (var xmlWriter = new XmlTextWriter(sWriter))
                    {
                        if (_printDataHandler != null)
                        {
                            _printDataHandler.GetFdtDocumentVariable(xmlWriter, title);
                            _printDataHandler.WriteTableHeader(xmlWriter);
                            _printDataHandler.WriteGroupTable(xmlWriter, Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.Profinet, 0);
                        }                        
                        WriteProfinetSettingParametersInformation(xmlWriter);
                        WriteProfinetMonitoringParameters(xmlWriter);
                        // Closes the innermost element still open after the writes above.
                        xmlWriter.WriteEndElement();
                    }
                }
                // The builder is read only after both writers are disposed, so any buffered output
                // has already been flushed into it.
                retVal = sBuilder.ToString();
            }
            catch (Exception ex)
            {
                // DoExecute then keeps its empty table.
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Does nothing unless the handler, the RAM configuration and the writer are all present.
        /// IPM's displayed value is printed as the assignment mode. Its raw value picks the address
        /// set: "0" selects IPC, IPM and IPG with the plain labels, and any other value selects
        /// IPA, IPS and IPT with the DHCP labels. A Value attribute that is not an IAttribute makes
        /// the chained call throw, which ends the print with the empty table.
        /// </summary>
        private void WriteProfinetSettingParametersInformation(XmlTextWriter xmlWriter)
        {
            if (_printDataHandler != null && _ramConfiguration != null && xmlWriter != null)
            {
                string retVal = (_ramConfiguration.GetParameter("IPM").GetAttribute(ValueAttribute) as IAttribute).AsDisplayedValue();
                var retVal2 = (_ramConfiguration.GetParameter("IPM").GetAttribute(ValueAttribute) as IAttribute).AsObject();
                _printDataHandler.WriteParameter(xmlWriter, "IPassignmentmode", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IpAssignmentmode, retVal);
                // Comparing via ToString means both a numeric 0 and the string "0" select this
                // branch.
                if (retVal2.ToString().Equals("0")) // Manual
                {
                    string ValIpPart1 = (_ramConfiguration.GetParameter("IPC1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart2 = (_ramConfiguration.GetParameter("IPC2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart3 = (_ramConfiguration.GetParameter("IPC3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart4 = (_ramConfiguration.GetParameter("IPC4").GetAttribute(ValueAttribute) as IAttribute).AsString();

                    _printDataHandler.WriteParameter(xmlWriter, "ipaddress", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPAddress, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");


                    ValIpPart1 = (_ramConfiguration.GetParameter("IPM1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart2 = (_ramConfiguration.GetParameter("IPM2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart3 = (_ramConfiguration.GetParameter("IPM3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart4 = (_ramConfiguration.GetParameter("IPM4").GetAttribute(ValueAttribute) as IAttribute).AsString();

                    _printDataHandler.WriteParameter(xmlWriter, "subnetmask", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPMask, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");


                    ValIpPart1 = (_ramConfiguration.GetParameter("IPG1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart2 = (_ramConfiguration.GetParameter("IPG2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart3 = (_ramConfiguration.GetParameter("IPG3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart4 = (_ramConfiguration.GetParameter("IPG4").GetAttribute(ValueAttribute) as IAttribute).AsString();


                    _printDataHandler.WriteParameter(xmlWriter, "gatewayaddress", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPGate, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");
                }
                else
                {
                    string ValIpPart1 = (_ramConfiguration.GetParameter("IPA1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart2 = (_ramConfiguration.GetParameter("IPA2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart3 = (_ramConfiguration.GetParameter("IPA3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    string ValIpPart4 = (_ramConfiguration.GetParameter("IPA4").GetAttribute(ValueAttribute) as IAttribute).AsString();

                    _printDataHandler.WriteParameter(xmlWriter, "ipaddress", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPAddressDHCP, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");

                    ValIpPart1 = (_ramConfiguration.GetParameter("IPS1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart2 = (_ramConfiguration.GetParameter("IPS2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart3 = (_ramConfiguration.GetParameter("IPS3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart4 = (_ramConfiguration.GetParameter("IPS4").GetAttribute(ValueAttribute) as IAttribute).AsString();

                    _printDataHandler.WriteParameter(xmlWriter, "subnetmask", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPMaskDHCP, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");

                    ValIpPart1 = (_ramConfiguration.GetParameter("IPT1").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart2 = (_ramConfiguration.GetParameter("IPT2").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart3 = (_ramConfiguration.GetParameter("IPT3").GetAttribute(ValueAttribute) as IAttribute).AsString();
                    ValIpPart4 = (_ramConfiguration.GetParameter("IPT4").GetAttribute(ValueAttribute) as IAttribute).AsString();

                    _printDataHandler.WriteParameter(xmlWriter, "gatewayaddress", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.IPGateDHCP, $"{ValIpPart1}.{ValIpPart2}.{ValIpPart3}.{ValIpPart4}");
                }

                // retVal is reused for PNU's displayed value, which is written after the address
                // rows in both branches.
                retVal = (_ramConfiguration.GetParameter("PNU").GetAttribute(ValueAttribute) as IAttribute).AsDisplayedValue();
                _printDataHandler.WriteParameter(xmlWriter, "pnu", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.PNU, retVal);
            }
        }

        /// <summary>
        /// Uses the same guard as the settings writer. Writes PRFL's displayed value first, then
        /// the MAC address assembled from three parameters.
        /// </summary>
        private void WriteProfinetMonitoringParameters(XmlTextWriter xmlWriter)
        {
            if (_printDataHandler != null && _ramConfiguration != null && xmlWriter != null)
            {
                string retVal = (_ramConfiguration.GetParameter("PRFL").GetAttribute(ValueAttribute) as IAttribute).AsDisplayedValue();
                _printDataHandler.WriteParameter(xmlWriter, "ppoprofile", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.PPOProfile, retVal);

                _printDataHandler.WriteParameter(xmlWriter, "macAddress", Ats48PlusDtm.OB.Profinet.v2.Services.Properties.Resources.MacAddress, GetMacAddressValueFromModel());
            }
        }

        /// <summary>
        /// Fills six bytes by copying the first two bytes of the MAC1, MAC2 and MAC3 values into
        /// offsets 0, 2 and 4. A missing parameter or attribute leaves its two bytes zero, and a
        /// value shorter than two bytes makes Array.Copy throw. BitConverter.ToString writes
        /// uppercase hex pairs joined by hyphens; for example, bytes 0A 1B 2C 3D 4E 5F become
        /// "0A-1B-2C-3D-4E-5F".
        /// </summary>
        private string GetMacAddressValueFromModel()
        {
            byte[] retVal = new byte[6];
            if (_ramConfiguration != null)
            {
                IParameter p1 = _ramConfiguration.GetParameter("MAC1");
                if (p1 != null)
                {
                    IExtendedAttribute a1 = p1.GetAttribute(ValueAttribute);
                    if (a1 != null)
                        Array.Copy(a1.AsBytes(), 0, retVal, 0, 2);
                }
                IParameter p2 = _ramConfiguration.GetParameter("MAC2");
                if (p2 != null)
                {
                    IExtendedAttribute a2 = p2.GetAttribute(ValueAttribute);
                    if (a2 != null)
                        Array.Copy(a2.AsBytes(), 0, retVal, 2, 2);
                }
                IParameter p3 = _ramConfiguration.GetParameter("MAC3");
                if (p3 != null)
                {
                    IExtendedAttribute a3 = p3.GetAttribute(ValueAttribute);
                    if (a3 != null)
                        Array.Copy(a3.AsBytes(), 0, retVal, 4, 2);
                }
            }
            return BitConverter.ToString(retVal);
        }

        #endregion

        #region empty data table whitout device information

        /// <summary>
        /// This method provides a DataTable with an element as child of the parent node.
        /// IP addresses and Mac addresses are empaty strings
        /// </summary>
        /// <returns></returns>
        private string GetXmlEmptyDataTable()
        {
            // Fallback returned by DoExecute: a ParameterTable whose id and label are both
            // "Empty", holding an empty FdtDocumentVariables and an empty TableHeader and no
            // parameter rows. No XML declaration is written because WriteStartDocument is never
            // called.
            var retVal = new StringBuilder();
            using (var sWriter = new StringWriter(retVal))
            {
                using (var xmlWriter = new XmlTextWriter(sWriter))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
            }
            return retVal.ToString();
        }
        #endregion
    }
}
