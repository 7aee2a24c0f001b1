/*
 * Abstract base for a serial-port communication handler: at construction it takes the
 * parameters-manager brick and the device brick from the handler manager, and on release it drops
 * all three references.
 */
using CommonDtmInterfaces;
using CommonDtmInterfaces.Handlers;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;

namespace CommonDtmComponent.Handlers
{
    public abstract class DtmSerialPortCommunicationHandler : IDtmSerialPortCommunicationHandler
    {
        #region Protected Properties
        
        protected IBaseHandlerManager BaseHandlerManager;
        protected DeviceBrick DeviceBrickInstance;
        protected ParametersManagerBrick ParametersManager;
        
        #endregion

        #region Protected Constructors

        protected DtmSerialPortCommunicationHandler(IBaseHandlerManager baseHandlerManager)
        {
            BaseHandlerManager = baseHandlerManager;            
            ParametersManager = BaseHandlerManager.GetParametersManagerBrick();
            // The as-cast gives null when the handler manager's device brick is not a DeviceBrick.
            DeviceBrickInstance = BaseHandlerManager.GetDtmDeviceBrick() as DeviceBrick;
        }

        #endregion

        #region IDtmResourceHandler Methods

        public virtual void InitializeHandler()
        {
            
        }

        public virtual void ReleaseHandler()
        {
            // InitializeHandler does not restore these references, so derived code must not use
            // them after release.
            BaseHandlerManager = null;
            ParametersManager = null;
            DeviceBrickInstance = null;
        }
        #endregion
    }
}
