using ATVK2SystemServices.IdentificationParameterHandler;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Class that handles Identification parameters of Option Board
    /// </summary>
    public class OptionBoardIdentificationParamHandler : BaseIdentificationParameterHandler
    {
        /// <summary>
        /// The temporary and current paths differ only in their configuration branch; the base
        /// class reads the identification data from both.
        /// </summary>
        public const string PathTempOB1Identification = "MDL#Topology|CFG#Drive_Temp|CFG#OB1_Temp|PRM#OB1_Identification";
        public const string PathCurrentOB1Identification = "MDL#Topology|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification";

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionBoardIdentificationParamHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">The Device Brick.</param>
        public OptionBoardIdentificationParamHandler(IDeviceBrick deviceBrick) : base(deviceBrick)
        {
            // No code required
        }

        protected override string TempIdentificationParameterPath => PathTempOB1Identification;

        protected override string CurrentIdentificationParameterPath => PathCurrentOB1Identification;
    }
}
