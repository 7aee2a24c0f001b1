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
        private const string EmbeddedBoardVersionPathName = "EMBEDDED_BOARD_VERSION_PATH";
        private const string Ob1VersionPathName = "OB1_VERSION_PATH";
        private const string Ob1IdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification";

        private readonly List<DeviceInformationStructureModel> deviceInformation = new List<DeviceInformationStructureModel>();
        private readonly Dictionary<IAttribute, string> linkedAttributes = new Dictionary<IAttribute, string>();

        protected IList<DeviceInformationStructureModel> DeviceInformationStructureList
        {
            get { return deviceInformation; }
        }

        /// <summary>The material named in the device row (row 0).</summary>
        protected virtual string MaterialType
        {
            get { return null; }
        }

        /// <summary>The row of the embedded communication board, whose version follows its identification attribute; none below 0.</summary>
        protected virtual int RowEmbeddedBoard
        {
            get { return -1; }
        }

        /// <summary>The row of the option board in slot A, whose version follows its identification; none below 0.</summary>
        protected virtual int RowOb1
        {
            get { return -1; }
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
            ParametersManagerBrick topology = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ParameterModelPath);
            IParameter driveIdentification = topology?.GetElement(DriveIdentificationPath) as IParameter;
            LinkAttribute(ReferencePathName, driveIdentification?.GetAttribute("Drive_Reference"));
            LinkAttribute(DisplayTerminalVersionPathName, driveIdentification?.GetAttribute("Drive_Internal Card 7 Info.Version"));
            if (RowEmbeddedBoard >= 0)
                LinkAttribute(EmbeddedBoardVersionPathName, driveIdentification?.GetAttribute("Drive_Internal Card 6 Info.Version"));
            if (RowOb1 >= 0)
                LinkAttribute(Ob1VersionPathName, (topology?.GetElement(Ob1IdentificationPath) as IParameter)?.GetAttribute("OB1_Version"));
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
            AddDeviceInformation(new DeviceInformationStructureModel { Material = MaterialType });
        }

        protected void AddDeviceInformation(DeviceInformationStructureModel information)
        {
            deviceInformation.Add(information);
        }

        protected virtual void UpdateGridData(string controlId, string value)
        {
            int row = controlId == DisplayTerminalVersionPathName ? RowDisplayTerminal
                : controlId == EmbeddedBoardVersionPathName ? RowEmbeddedBoard
                : controlId == Ob1VersionPathName ? RowOb1 : -1;
            if (row >= 0 && row < deviceInformation.Count)
            {
                deviceInformation[row].Version = value;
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
