/*
 * Reports whether a panel module is accepted. A subclass supplies a blacklist of panel IDs, and
 * executing the service returns one boolean that is false only when the first argument is a
 * blacklisted ID.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.DPACServices
{
    public abstract class DpacModuleValidaterService : SynchronousService
    {
        private const string _serviceId = "DpacModuleValidaterService";
        protected readonly DeviceBrick DeviceBrickInstance;
        protected readonly IDeviceBrick SystemDeviceBrick;

        protected abstract System.Collections.Generic.List<string> BlackListedPanelIDs { get; }

        public DpacModuleValidaterService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner) : base(_serviceId, (IServiceOwner)serviceOwner)
        {
            // The owner passed in must be a DeviceBrick, or this cast throws.
            DeviceBrickInstance = (DeviceBrick)serviceOwner;

        }

        protected  override object[] DoExecute(params object[] arguments)
        {
            bool validModuleFlag = true;
            try
            {
                // A non-string first argument or a null list leaves the result true, and an empty
                // or null argument array throws here, which the catch also turns into true.
                if (arguments[0] is string panelId && BlackListedPanelIDs != null && BlackListedPanelIDs.Contains(panelId))
                {
                    validModuleFlag = false;
                }
            }
            catch (System.Exception)
            {
                //nothing to do
            }

            return new object[] { validModuleFlag };
        }
    }
}
