/*
 * Extends BaseHandlerManager with two more handlers supplied by derived classes: a V2 monitoring
 * handler and a selected-node notification handler. Both are initialized and released before the
 * base manager's handlers.
 */
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using CommonDtmInterfaces.ParameterManagerInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;

namespace CommonDtmComponent
{
    public abstract class BaseHandlerManagerV2 : BaseHandlerManager, IBaseHandlerManagerV2
    {
        public BaseHandlerManagerV2(IDtmParameterManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            ((IHandler)DtmMonitoringParameterHandlerV2)?.InitializeHandler();
            // These calls sit outside any try, so an exception here propagates and
            // base.InitializeHandler never runs.
            DtmSelectedNodeNotificationHandler?.InitializeHandler();
            base.InitializeHandler();
        }

        public override void ReleaseHandler()
        {
            ((IHandler)DtmMonitoringParameterHandlerV2)?.ReleaseHandler();
            // An exception here likewise skips base.ReleaseHandler.
            DtmSelectedNodeNotificationHandler?.ReleaseHandler();
            base.ReleaseHandler();
        }

        public abstract IDtmMonitoringParameterHandlerV2 DtmMonitoringParameterHandlerV2 { get; }
        public abstract IHandler DtmSelectedNodeNotificationHandler { get; }
    }
}
