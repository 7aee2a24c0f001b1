using System;

using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using RENLAVO.SysDev.Scope.ScopeInterface;

namespace ValriZo.Scope
{
    /// <summary>
    /// Synchronous service that stops a scope capture by writing the STOP command into the device
    /// command attribute and then pushing its parent through the write service. The result array
    /// always holds a success flag and an empty string.
    /// </summary>
    public class DeviceStopAcquisitionDataV1 : SynchronousService
    {                        
        #region Fields
        protected const string SERVICE_ID = "DeviceStopAcquisition";
        protected const string WRITE_PARAM_SERVICE_ID = "WriteSynchronizedParameters";
               
        protected IDeviceBrick deviceBrick;
        private readonly IAttribute fScopeCommandAttr;
        private ScopeInterfaceAttributes scopeInterfaceAttrs = null;
        /// <summary>
        /// Service initialize or not.
        /// </summary>
        protected bool bInitialized = false;

        #endregion
       
        #region Properties

        /// <summary>
        /// Gets the scope interface of system device.
        /// </summary>
        /// <value>The scope interface.</value>
        public ScopeInterfaceAttributes ScopeInterfaceAttrs
        {
            get { return this.scopeInterfaceAttrs; }
        }        

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor environment.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public DeviceStopAcquisitionDataV1(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            // Is the SystemDeviceBrick? - SystemDeviceBrick does not contains the commands group
            if (!(serviceOwner is RENLAVO.SysDev.Architecture.SystemDeviceBrick))
            {
                deviceBrick = serviceOwner;
                // Stays null when the owner is a SystemDeviceBrick, so DoExecute must only run on
                // an owner that is not one; otherwise ChangeFrom throws.
                fScopeCommandAttr = deviceBrick.ParametersManager.GetElement("MDL#DeviceParameters|CFG#RAM|PRM#FCMD|ATB#Value") as IAttribute;
            }
        }                      
        #endregion

        #region Service Routines

        /// <summary>
        /// Called before all device bricks finish executing the execute method.
        /// </summary>
        public override bool BeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Called when the service is executed.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        protected override object[] DoExecute(params object[] arguments)
        {
            DeviceScopeCommandStates scope_command;
            bool b_Result = false;

            // Ignore all calls after the initial call by the read service
            if (bInitialized == false)
            {
                // Only the first call stores the scope interface attributes, so later callers
                // cannot replace them. The first call must pass a ScopeInterfaceAttributes as its
                // first argument, or the cast throws.
                this.scopeInterfaceAttrs = (ScopeInterfaceAttributes)arguments[0];
                bInitialized = true;
            }
            scope_command = DeviceScopeCommandStates.STOP;

            // The command is set before the write service runs, because that service sends the
            // attribute's parent as a whole.
            this.fScopeCommandAttr.ChangeFrom(this, scope_command);

            // Without the write service the command is changed only locally and the method reports
            // false.
            if (deviceBrick.SynchronousServiceExists(WRITE_PARAM_SERVICE_ID))
            {
                object[] OUT_WriteSynchronize = kernel.ServicesManager.ExecuteInternalService(WRITE_PARAM_SERVICE_ID, deviceBrick, this.fScopeCommandAttr.Parent);
                if (OUT_WriteSynchronize != null)
                {
                    // A null result from the write service also leaves the flag false, so false
                    // does not tell whether the write was tried.
                    b_Result = ((bool)OUT_WriteSynchronize[0]);
                }
            }

            return new object[] { b_Result, String.Empty };
        }

        /// <summary>
        /// Only STOP is used here.
        /// </summary>
        private enum DeviceScopeCommandStates
        {
            STOP,
            SGL,
            AUTO,
        }
        #endregion        
    }
}
