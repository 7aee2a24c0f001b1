using System.Collections.Generic;
using System.Linq;
using CommonDtmShared.MyDevice;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.MyDevice.InformationTopology
{
    /// <summary>
    /// The business side of the device structure table: row 0 is the device, the rows after it are
    /// added by InitializeDeviceInformation. The drive identification attributes it links (the
    /// reference and the display terminal version) come in through UpdateGridData under their
    /// control ids, and each change sends the rows to the panel as "DeviceInformation".
    /// </summary>
    public class MyDeviceInformationEmbeddedCommBusinessPresenter : FunctionalBusinessPresenter
    {
        private const string ParameterModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string DriveIdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";
        private const string ReferencePathName = "REFERENCE_PATH";
        private const string DisplayTerminalVersionPathName = "DISPLAY_TERMINAL_VERSION_PATH";

        private readonly List<DeviceInformationStructureModel> deviceInformation = new List<DeviceInformationStructureModel>();
        private readonly Dictionary<IAttribute, string> linkedAttributes = new Dictionary<IAttribute, string>();

        protected IList<DeviceInformationStructureModel> DeviceInformationStructureList
        {
            get { return deviceInformation; }
        }

        /// <summary>The row of the display terminal, whose version follows its identification attribute.</summary>
        protected virtual int RowDisplayTerminal
        {
            get { return 1; }
        }

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            InitializeDeviceInformation();
            IParameter driveIdentification = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ParameterModelPath)?.GetElement(DriveIdentificationPath) as IParameter;
            LinkAttribute(ReferencePathName, driveIdentification?.GetAttribute("Drive_Reference"));
            LinkAttribute(DisplayTerminalVersionPathName, driveIdentification?.GetAttribute("Drive_Internal Card 7 Info.Version"));
            return true;
        }

        public override bool ReleasePresenter()
        {
            foreach (IAttribute attribute in linkedAttributes.Keys)
            {
                attribute.ValueChanged -= LinkedAttributeChanged;
            }
            linkedAttributes.Clear();
            return base.ReleasePresenter();
        }

        /// <summary>Starts the rows again from the device row alone.</summary>
        protected virtual void InitializeDeviceInformation()
        {
            deviceInformation.Clear();
            AddDeviceInformation(new DeviceInformationStructureModel());
        }

        protected void AddDeviceInformation(DeviceInformationStructureModel information)
        {
            deviceInformation.Add(information);
        }

        protected virtual void UpdateGridData(string controlId, string value)
        {
            if (controlId == DisplayTerminalVersionPathName && RowDisplayTerminal < deviceInformation.Count)
            {
                deviceInformation[RowDisplayTerminal].Version = value;
            }
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            UpdateGridData(objectId as string, newValue as string);
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = "DeviceInformation", Value = deviceInformation.ToList() });
        }

        private void LinkAttribute(string controlId, IAttribute attribute)
        {
            if (attribute != null)
            {
                linkedAttributes[attribute] = controlId;
                attribute.ValueChanged += LinkedAttributeChanged;
                NotificationLinkedDataHasChanged(controlId, attribute.AsString());
            }
        }

        private void LinkedAttributeChanged(object sender, IAttribute attribute)
        {
            NotificationLinkedDataHasChanged(linkedAttributes[attribute], attribute.AsString());
        }
    }
}
