using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Stop command service.
    /// Used to stop a command on the device.
    /// </summary>
    public class FortisStopCommandService : FortisCommandBaseService
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "StopCommandService";

        /// <summary>
        /// Same synchronization path as the base class IsOnline uses.
        /// </summary>
        private const string SYNCHRONIZED_PARAM_PATH = "MDL#Environment|" +
                                                    "CFG#States|CFG#ApplicativeStates|" +
                                                    "PRM#Synchronized|ATB#value";
        private const string NOT_SYNCHRONIZED_VALUE = "NO";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public FortisStopCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        #endregion

        #region IService implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            //this return value is used to enable the command loop
            bool result = true;

            FortisCommandServiceTool serviceTool = ServiceTool;
            if (serviceTool != null)
            {
                // The stop takes effect only when the background loop next writes the orders.
                serviceTool.RunOrder = false;
                // Throws if there is no system device or extra data manager; the attribute read is
                // not used afterwards.
                ParametersManager.Valorizations.Attributes.IAttribute forcedLocalAttrib = SystemDevice.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state") as ParametersManager.Valorizations.Attributes.IAttribute;
            }
            else
            {
                // Returning false stops the command loop when no shared tool exists.
                result = false;
            }

            return new object[] { result };
        }

        #endregion
    }
}
