using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// The service "SetHelpFileFootPrintData" that the device view runs once its domain is set:
    /// each DTM's subclass writes the footprints of its help files into the system device's
    /// applicative states (SystemDevice), where the help file validation reads them; the base
    /// step that follows has nothing left to do and answers success.
    /// </summary>
    public abstract class SetHelpFileFootPrintData : SynchronousService
    {
        public const string SetHelpFileFootPrintDataServiceId = "SetHelpFileFootPrintData";

        protected SetHelpFileFootPrintData(IArchitectureElement serviceOwner)
            : base(SetHelpFileFootPrintDataServiceId, (IServiceOwner)serviceOwner)
        {
            SystemDevice = serviceOwner as SystemDeviceBrick ?? (serviceOwner as IDeviceBrick)?.ParentDevice as SystemDeviceBrick;
        }

        /// <summary>The system device whose applicative states hold the footprints.</summary>
        protected SystemDeviceBrick SystemDevice { get; }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { true };
        }
    }
}
