/*
 * Supplies the handler objects that a DTM parameter manager asks for, replacing the base class's
 * handler getters with device-specific ones. Each overridden property creates its handler on first
 * access, caches it in a private field and returns that same instance afterwards. Every handler
 * except the interpreter receives this manager as its base handler manager, so handlers reach each
 * other and the parameter brick through it. The interpreter is built from KernelInstance instead.
 * The constructor creates nothing, so handlers are built in whatever order their properties are
 * first read.
 */
using CommonDtmComponent.DeviceFunctionHandlers;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces;
using CommonDtmComponent;
using FortisInterpreter;
using CommonDtmInterfaces.ParameterManagerInterfaces;
using static CommonDtmComponent.DeviceFunctionHandlers.BaseFunctionHandlerManager;
using static CommonDtmInterfaces.IDtmTopologyHandler;
using CommonDtmComponent.DtmOperations;

namespace FortisParametersManager
{
    internal class FortisDtmHandlerManager : BaseHandlerManagerV2
    {
        IDtmTopologyHandler _fortisTopologyHandler;
        IDtmInterpreter _dtmInterpreter;
        IDtmParameterVisibilityHandler _fortisParameterVisibilityHandler;
        /// <summary>
        /// The V1 and V2 monitoring getters each cache their own FortisMonitoringParameterHandler,
        /// so the two interfaces are served by separate instances that share no state.
        /// </summary>
        IDtmMonitoringParameterHandler _dtmMonitoringParameterHandler;
        IDtmMonitoringParameterHandlerV2 _dtmMonitoringParameterHandlerV2;
        IDtmParameterDisplayValueHandler _fortisParameterDisplayValueHandler;
        IDtmFactorySettingHandler _dtmFactorySettingHandler;
        IDtmParameterHandler _fortisParameterHandler;
        IDtmIdentificationParameterHandler _fortisIdentificationParameterHandler;
        IDtmSecurityParameterHandler _dtmSecurityParameterHandler;
        /// <summary>
        /// Typed as the plain IHandler to match the base property it caches.
        /// </summary>
        IHandler _dtmSelectedNodeNotificationHandler;
        IDtmGatingOffStatusHandler _dtmGatingOffStatusHandler;
        
        /// <summary>
        /// Only hands the brick to the base class; every handler below is created on demand by its
        /// getter.
        /// </summary>
        public FortisDtmHandlerManager(IDtmParameterManagerBrick pmBrick) : base(pmBrick)
        {}
        public override IDtmTopologyHandler DtmTopologyHandler
        {
            get
            {
                if (_fortisTopologyHandler == null)
                {
                    _fortisTopologyHandler = new FortisTopologyHandler(this);
                }
                return _fortisTopologyHandler;
            }
        }

        public override IDtmMonitoringParameterHandlerV2 DtmMonitoringParameterHandlerV2
        {
            get
            {
                if (_dtmMonitoringParameterHandlerV2 == null)
                {
                    // Constructed independently of the instance held for
                    // DtmMonitoringParameterHandler, even though both are the same class.
                    _dtmMonitoringParameterHandlerV2 = new FortisMonitoringParameterHandler(this);
                }
                return _dtmMonitoringParameterHandlerV2;
            }
        }

        public override IDtmMonitoringParameterHandler DtmMonitoringParameterHandler
        {
            get
            {
                if (_dtmMonitoringParameterHandler == null)
                {
                    _dtmMonitoringParameterHandler = new FortisMonitoringParameterHandler(this);
                }
                return _dtmMonitoringParameterHandler;
            }
        }

        public override IDtmIdentificationParameterHandler DtmIdentificationParameterHandler
        {
            get
            {
                if (_fortisIdentificationParameterHandler == null)
                {
                    _fortisIdentificationParameterHandler = new FortisIdentificationParametersHandler(this);
                }
                return _fortisIdentificationParameterHandler;
            }
        }
        public override IDtmInterpreter DtmInterpreter
        {
            get
            {
                if (_dtmInterpreter == null)
                {
                    // Built from the base class's KernelInstance rather than from this manager;
                    // whatever KernelInstance holds at first access is the one kept, because the
                    // result is cached.
                    _dtmInterpreter = new FortisInterpreter.FortisInterpreter(KernelInstance);
                }
                return _dtmInterpreter;
            }
        }

        public override IDtmParameterHandler DtmParameterHandler
        {
            get
            {
                if (_fortisParameterHandler == null)
                {
                    _fortisParameterHandler = new FortisParameterHandler(this);
                }
                return _fortisParameterHandler;
            }
        }

        public override IDtmParameterVisibilityHandler DtmParameterVisibilityHandler
        {
            get
            {
                if (_fortisParameterVisibilityHandler == null)
                {
                    _fortisParameterVisibilityHandler = new FortisParameterVisibilityHandler(this);
                }
                return _fortisParameterVisibilityHandler;
            }
        }

        public override IDtmParameterDisplayValueHandler DtmParameterDisplayValueHandler
        {
            get
            {
                if (_fortisParameterDisplayValueHandler == null)
                {
                    _fortisParameterDisplayValueHandler = new FortisParameterDisplayValueHandler(this);
                }
                return _fortisParameterDisplayValueHandler;
            }
        }
        public override IDtmGatingOffStatusHandler DtmGatingOffStatusHandler
        {
            get
            {
                if (_dtmGatingOffStatusHandler == null)
                {
                    // The device subclass adds nothing, so this serves the common gating-off
                    // behavior under a device-specific type.
                    _dtmGatingOffStatusHandler = new FortisDtmGatingOffStatusHandler(this);
                }
                return _dtmGatingOffStatusHandler;
            }
        }

        public override IDtmFactorySettingHandler DtmFactorySettingHandler
        {
            get
            {
                if (_dtmFactorySettingHandler == null)
                {
                    // Its constructor reads the brick, ports, model and configuration from this
                    // manager once, so those must be available by the first read of this property.
                    _dtmFactorySettingHandler = new FortisFactorySettingHandler(this);
                }
                return _dtmFactorySettingHandler;
            }
        }

        public override IDtmSecurityParameterHandler DtmSecurityParameterHandler
        {
            get
            {
                if (_dtmSecurityParameterHandler == null)
                {
                    _dtmSecurityParameterHandler = new FortisSecurityParameterHandler(this);
                }
                return _dtmSecurityParameterHandler;
            }
        }
        public override IHandler DtmSelectedNodeNotificationHandler
        {
            get
            {
                if (_dtmSelectedNodeNotificationHandler == null)
                {
                    // Receives this manager like the other handlers and is cached under the
                    // general IHandler type.
                    _dtmSelectedNodeNotificationHandler = new FortisParameterListNodeNotificationHandler(this);
                }
                return _dtmSelectedNodeNotificationHandler;
            }
        }    
        
    }
}
