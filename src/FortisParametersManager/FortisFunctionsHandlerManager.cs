/*
 * Binds the common function-handler manager to a parameter-manager brick. It adds no behavior of
 * its own: InitializeHandler only delegates to the base implementation.
 */
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmComponent.DeviceFunctionHandlers;
using CommonDtmInterfaces;

namespace FortisParametersManager
{
    internal class FortisFunctionsHandlerManager : BaseFunctionHandlerManager
    {
        /// <summary>
        /// Instanciate FunctionHandlerManager with ParameterManagerBrick
        /// </summary>
        /// <param name="pmBrick"></param>
        public FortisFunctionsHandlerManager(IDtmParameterManagerBrick pmBrick) : base(pmBrick)
        {
        }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
        }
    }
}
