/*
 * Adds staged visibility changes: callers prepare them with a show-all flag and then apply them.
 * Each call forwards to the visibility handler and does nothing, or reports false, when that
 * handler is absent.
 */
using CommonDtmInterfaces;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    public abstract class DtmParameterManagerBrickV2 : DtmParameterManagerBrick, IDtmParameterManagerBrickV2
    {
        public void PrepareVisibilityChanges(bool showAllParameters)
        {
            BaseHandlerManager?.DtmParameterVisibilityHandler?.PrepareVisibilityChanges(showAllParameters);
        }

        public void ApplyPendingVisibilityChanges()
        {
            BaseHandlerManager?.DtmParameterVisibilityHandler?.ApplyPendingVisibilityChanges();
        }

        public bool HasPendingVisibilityChanges => BaseHandlerManager?.DtmParameterVisibilityHandler?.HasPendingVisibilityChanges == true;
    }
}
