/*
 * Extends BaseHandler to expose the parameter handlers of one device. Ten handlers are abstract
 * properties supplied by derived classes. Nine are created lazily here, each with this manager as
 * its constructor argument. InitializeHandler calls the base and then initializes the handlers in
 * a fixed order inside one try. ReleaseHandler releases each handler in its own try, then the base
 * caches, then the cached configuration. GetCurrentConfiguration reads the RAM configuration of
 * the DeviceParameters model.
 */
using System;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmComponent
{
    public abstract class BaseHandlerManager : BaseHandler, IBaseHandlerManager
    {
        private IDtmGpConsistencyHandler _dtmGpConsistencyHandler = null;
        private IDtmGroupPersistenceHandler _dtmGroupPersistenceHandler = null;
        private IDtmParameterRangeHandler _dtmParameterRangeHandler = null;
        private IConfiguration _currentConfiguration = null;
        /// <summary>
        /// This keeps the interface-typed reference separately from the base's cast copy, so
        /// GetCurrentConfiguration can make its own type check.
        /// </summary>
        private readonly IDtmParameterManagerBrick _dtmParameterManagerBrick;
        private IDtmParameterUnitHandler _dtmParameterUnitHandler = null;
        private IMinMaxValueHandler _dtmParameterMinValueHandler = null;
        private IMinMaxValueHandler _dtmParameterMaxValueHandler = null;
        private IDtmParameterValueHandler _dtmParameterValueHandler = null;
        private IDtmParameterValueAttributeHandler _dtmParameterValueAttributeHandler = null;
        private IDtmSaveAndRestoreConfigurationHandler _dtmSaveRestoreConfigurationHandler = null;

        /// <summary>
        /// Derived managers may return null for these. Most calls below use ?. for that case, but
        /// during initialization a null factory-setting or security handler throws, and the catch
        /// then ends initialization at that step.
        /// </summary>
        public abstract IDtmTopologyHandler DtmTopologyHandler { get; }
        public abstract IDtmIdentificationParameterHandler DtmIdentificationParameterHandler { get; }
        public abstract IDtmInterpreter DtmInterpreter { get; }
        public abstract IDtmParameterHandler DtmParameterHandler { get; }
        public abstract IDtmParameterVisibilityHandler DtmParameterVisibilityHandler { get; }
        public abstract IDtmGatingOffStatusHandler DtmGatingOffStatusHandler { get; }
        public abstract IDtmParameterDisplayValueHandler DtmParameterDisplayValueHandler { get; }
        public abstract IDtmFactorySettingHandler DtmFactorySettingHandler { get; }
        public abstract IDtmMonitoringParameterHandler DtmMonitoringParameterHandler { get; }
        public abstract IDtmSecurityParameterHandler DtmSecurityParameterHandler { get; }

        protected BaseHandlerManager(IDtmParameterManagerBrick pmBrick) : base(pmBrick)
        {
            _dtmParameterManagerBrick = pmBrick;
        }

        public override void InitializeHandler()
        {
            // A single try wraps every step. An exception from any handler, or from a failed
            // explicit IHandler cast, skips every handler after it, so the position of each call
            // in the list decides what still gets initialized.
            try
            {
                // This must run before the handler calls. Reading a lazy property below creates
                // its handler on first access, and that same instance is returned from then on.
                base.InitializeHandler();
                ((IHandler)GroupPersistencyHandler).InitializeHandler();
                ((IHandler)DtmTopologyHandler)?.InitializeHandler();
                ((IHandler)GpConsistencyHandler)?.InitializeHandler();
                ((IHandler)DtmIdentificationParameterHandler)?.InitializeHandler();
                ((IHandler)DtmMonitoringParameterHandler)?.InitializeHandler();
                ((IHandler)DtmParameterVisibilityHandler)?.InitializeHandler();
                ((IHandler)DtmParameterUnitHandler)?.InitializeHandler();
                ((IHandler)DtmParameterRangeHandler)?.InitializeHandler();
                ((IHandler)DtmParameterHandler)?.InitializeHandler();
                ((IHandler)DtmGatingOffStatusHandler)?.InitializeHandler();
                ((IHandler)DtmParameterValueHandler)?.InitializeHandler();
                ((IHandler)DtmParameterMinValueHandler)?.InitializeHandler();
                ((IHandler)DtmParameterMaxValueHandler)?.InitializeHandler();
                ((IHandler)DtmParameterValueAttributeHandler)?.InitializeHandler();
                ((IHandler)DtmParameterDisplayValueHandler)?.InitializeHandler();
                ((IHandler)DtmFactorySettingHandler).InitializeHandler();
                ((IHandler)DtmSaveRestoreConfigurationHandler).InitializeHandler();
                ((IHandler)DtmSecurityParameterHandler).InitializeHandler();
            }
            catch (Exception)
            {
                // Initialization errors don't cause application crash
            }
        }

        public override void ReleaseHandler()
        {
            // Release each handler safely with exception handling
            SafeReleaseHandler(() => ((IHandler)GroupPersistencyHandler)?.ReleaseHandler(), "GroupPersistencyHandler");
            // Reading the lazy properties here creates any handler that was never created, just to
            // release it. These fields are not cleared, so a later InitializeHandler reuses the
            // same instances.
            SafeReleaseHandler(() => ((IHandler)DtmTopologyHandler)?.ReleaseHandler(), "DtmTopologyHandler");
            SafeReleaseHandler(() => ((IHandler)DtmIdentificationParameterHandler)?.ReleaseHandler(), "DtmIdentificationParameterHandler");
            SafeReleaseHandler(() => ((IHandler)GpConsistencyHandler)?.ReleaseHandler(), "GpConsistencyHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterHandler)?.ReleaseHandler(), "DtmParameterHandler");
            SafeReleaseHandler(() => ((IHandler)DtmMonitoringParameterHandler)?.ReleaseHandler(), "DtmMonitoringParameterHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterUnitHandler)?.ReleaseHandler(), "DtmParameterUnitHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterRangeHandler)?.ReleaseHandler(), "DtmParameterRangeHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterValueHandler)?.ReleaseHandler(), "DtmParameterValueHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterMinValueHandler)?.ReleaseHandler(), "DtmParameterMinValueHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterMaxValueHandler)?.ReleaseHandler(), "DtmParameterMaxValueHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterValueAttributeHandler)?.ReleaseHandler(), "DtmParameterValueAttributeHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterVisibilityHandler)?.ReleaseHandler(), "DtmParameterVisibilityHandler");
            SafeReleaseHandler(() => ((IHandler)DtmGatingOffStatusHandler)?.ReleaseHandler(), "DtmGatingOffStatusHandler");
            SafeReleaseHandler(() => ((IHandler)DtmParameterDisplayValueHandler)?.ReleaseHandler(), "DtmParameterDisplayValueHandler");
            SafeReleaseHandler(() => ((IHandler)DtmFactorySettingHandler)?.ReleaseHandler(), "DtmFactorySettingHandler");
            SafeReleaseHandler(() => ((IHandler)DtmSaveRestoreConfigurationHandler)?.ReleaseHandler(), "DtmSaveRestoreConfigurationHandler");
            SafeReleaseHandler(() => ((IHandler)DtmSecurityParameterHandler)?.ReleaseHandler(), "DtmSecurityParameterHandler");
            
            try
            {
                // This runs after every handler's release call, so the base's cached kernel
                // elements are still in place while those calls run.
                base.ReleaseHandler();
            }
            catch (Exception)
            {
                // Don't crash during shutdown
            }
            // It is cleared last so that the next GetCurrentConfiguration reads the configuration
            // again from the brick.
            _currentConfiguration = null;
        }
        
        private void SafeReleaseHandler(Action releaseAction, string handlerName)
        {
            try
            {
                // The catch swallows an exception from either the IHandler cast or the release
                // inside the lambda, so one failing handler does not stop the rest of the list.
                releaseAction?.Invoke();
            }
            catch (Exception)
            {
                // Don't crash during shutdown
            }
        }

        /// <summary>
        /// The ?? assignment builds the handler on the first read and returns the stored instance
        /// afterwards. The same pattern is used for each lazy property below.
        /// </summary>
        public IDtmGpConsistencyHandler GpConsistencyHandler => _dtmGpConsistencyHandler ?? (_dtmGpConsistencyHandler = new DtmGpConsistencyHandler(this));

        public IDtmParameterUnitHandler DtmParameterUnitHandler => _dtmParameterUnitHandler?? (_dtmParameterUnitHandler = new DtmParameterUnitHandler(this));

        public IDtmGroupPersistenceHandler GroupPersistencyHandler => _dtmGroupPersistenceHandler ?? (_dtmGroupPersistenceHandler = new DtmGroupPersistenceHandler(this));

        public IDtmParameterRangeHandler DtmParameterRangeHandler => _dtmParameterRangeHandler ?? (_dtmParameterRangeHandler = new DtmParameterRangeHandler(this));

        /// <summary>
        /// The minimum and maximum handlers share IMinMaxValueHandler but use separate classes and
        /// separate fields.
        /// </summary>
        public IMinMaxValueHandler DtmParameterMinValueHandler => _dtmParameterMinValueHandler ?? (_dtmParameterMinValueHandler = new DtmParameterMinimumValueHandler(this));

        public IMinMaxValueHandler DtmParameterMaxValueHandler => _dtmParameterMaxValueHandler ?? (_dtmParameterMaxValueHandler = new DtmParameterMaximumValueHandler(this));

        public IDtmParameterValueHandler DtmParameterValueHandler => _dtmParameterValueHandler ?? (_dtmParameterValueHandler = new DtmParameterValueHandler(this));

        public IDtmParameterValueAttributeHandler DtmParameterValueAttributeHandler => _dtmParameterValueAttributeHandler ?? (_dtmParameterValueAttributeHandler = new DtmParameterValueAttributeHandler(this));

        public IDtmSaveAndRestoreConfigurationHandler DtmSaveRestoreConfigurationHandler => _dtmSaveRestoreConfigurationHandler ?? (_dtmSaveRestoreConfigurationHandler = new DtmSaveAndRestoreConfigurationHandler(this));

        public virtual IConfiguration GetCurrentConfiguration()
        {
            // Only a non-null result is cached. If the brick is not a ParametersManagerBrick, or
            // the model or configuration is missing, the method returns null and tries again on
            // the next call.
            if (_currentConfiguration == null)
            {
                if (_dtmParameterManagerBrick is ParametersManagerBrick pmBrickInstance)
                {
                    // Nothing here catches an exception from GetModel or GetConfiguration, so it
                    // reaches the caller.
                    var dataModel = pmBrickInstance.GetModel("DeviceParameters");
                    _currentConfiguration = dataModel?.GetConfiguration("RAM");
                }
            }
            return _currentConfiguration;
        }
    }
}
