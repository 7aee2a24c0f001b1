using System.Collections.Generic;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.MyDevice.InformationTopology
{
    /// <summary>
    /// The business side of the topology characteristics: the drive's current rating and voltage
    /// range, the values of the device parameters the product names (ParameterLinkedToCurrentRating,
    /// ParameterLinkedToVoltageRange). Each is sent to the panel as "CurrentRating" and
    /// "VoltageRange" at the start and whenever it changes.
    /// </summary>
    public class MyDeviceTopologyCharacteristicsBusinessPresenter : FunctionalBusinessPresenter
    {
        private const string DriveParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string ParameterValuePath = "MDL#DeviceParameters|CFG#RAM|PRM#{0}|ATB#Value";

        private readonly Dictionary<IAttribute, string> linkedAttributes = new Dictionary<IAttribute, string>();

        protected string ParameterLinkedToCurrentRating { get; set; }

        protected string ParameterLinkedToVoltageRange { get; set; }

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            ParametersManagerBrick driveParameters = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DriveParameterModelPath);
            LinkParameter("CurrentRating", ParameterLinkedToCurrentRating, driveParameters);
            LinkParameter("VoltageRange", ParameterLinkedToVoltageRange, driveParameters);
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

        private void LinkParameter(string infoId, string parameterId, ParametersManagerBrick driveParameters)
        {
            IAttribute attribute = string.IsNullOrEmpty(parameterId) ? null : driveParameters?.GetElement(string.Format(ParameterValuePath, parameterId)) as IAttribute;
            if (attribute != null)
            {
                linkedAttributes[attribute] = infoId;
                attribute.ValueChanged += LinkedAttributeChanged;
                LinkedAttributeChanged(this, attribute);
            }
        }

        private void LinkedAttributeChanged(object sender, IAttribute attribute)
        {
            NotifyHMIEventOccured(new EventInfo(panelId) { InfoId = linkedAttributes[attribute], Value = attribute.AsString() });
        }
    }
}
