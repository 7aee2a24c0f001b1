/*
 * Pushes the drive's nominal power to the HMI panel, once at initialization and again whenever
 * that attribute changes. InitializePresenter runs the base setup and sets the two linked
 * parameter names. It then resolves the system device and its parameters manager, and subscribes
 * to the Drive_Nominal Power attribute of the current drive identification parameter. Each change
 * is forwarded as a NominalPower event through SendInfoToHmi. ReleasePresenter detaches that
 * handler, so it only has an effect after InitializePresenter has run.
 */
using CommonDtmPresenter.MyDevice.InformationTopology;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM.Architecture;
using ParametersManager.Architecture;

namespace ATVK2DtmKernelPresenters.TopologyCharacteristics
{
    public class K2DeviceTopologyCharacteristicsBusinessPresenter : MyDeviceTopologyCharacteristicsBusinessPresenter
    {
        /// <summary>
        /// Resolved in InitializePresenter from the domain-prefixed SystemDevicePath; it supplies
        /// the parameters manager used for the nominal-power lookup.
        /// </summary>
        private RENLAVO.SysDev.Architecture.SystemDeviceBrick _systemDevice;
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private IParametersManagerPort _topologyManagerPort;
        private ParametersManagerBrick _pmBrick;
        /// <summary>
        /// Appended to the kernel's DomainId; _pmBrick is loaded only when the elements provider
        /// contains an element at that address, otherwise it stays null.
        /// </summary>
        private const string paramModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Kept so ReleasePresenter can detach the same handler; it stays null when the parameter
        /// or the attribute is absent.
        /// </summary>
        private IAttribute _attributeNominalPower;

        #region Public Methods

        public override bool InitializePresenter(string id)
        {
            // The base result is not checked; this override returns true unless a lookup below
            // throws, for example when the cast finds an element that is not a SystemDeviceBrick.
            base.InitializePresenter(id);
            ParameterLinkedToCurrentRating = "NCV";
            ParameterLinkedToVoltageRange = "VCAL";
            panelId = id;
            _systemDevice = (RENLAVO.SysDev.Architecture.SystemDeviceBrick)this.kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(kernel.DomainId + SystemDevicePath);
            _topologyManagerPort = _systemDevice.ParametersManager;
            _pmBrick = _systemDevice.Kernel.ElementsProvider.ContainsElement(_systemDevice.Kernel.DomainId + paramModel) ? _systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(_systemDevice.Kernel.DomainId + paramModel) : null; 
            // Must follow the assignment of _topologyManagerPort, because the lookup goes through
            // it.
            RegisterForAttributeValue();                      
            return true;
        }

        

        public override bool ReleasePresenter()
        {
            if (_attributeNominalPower != null)
            {
                _attributeNominalPower.ValueChanged -= NominalPowerChanged;
            }

            return true;
        }
        #endregion

        private void RegisterForAttributeValue()
        {            
            const string persMemTemp = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";
            const string nomPower = "Drive_Nominal Power";

            // A direct cast: a null element passes and is skipped below, while an element of
            // another type throws.
            var parameter = (IParameter)_topologyManagerPort.GetElement(persMemTemp);

            if (parameter != null)
            {
                _attributeNominalPower = parameter.GetAttribute(nomPower);
                if (_attributeNominalPower != null)
                {
                    _attributeNominalPower.ValueChanged += NominalPowerChanged;
                    // Sent right after subscribing so the panel shows the current value before any
                    // change event arrives.
                    SendInfoToHmi("NominalPower", _attributeNominalPower.AsString());
                }
            }
        }

        private void SendInfoToHmi(string objectId, object newValue)
        {
            var evt = new EventInfo(panelId)
            {
                InfoId = objectId,
                Value = newValue
            };

            NotifyHMIEventOccured(new UiEventMessage[] { evt });
        }

        private void NominalPowerChanged(object sender, IAttribute attribute)
        {
            SendInfoToHmi("NominalPower", attribute.AsString());
        }        
    }
}
