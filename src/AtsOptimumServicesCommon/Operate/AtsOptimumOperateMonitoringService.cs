using System;
using System.Collections;
using CommonDtmServices.Operate;
using CommonDtmShared.Utilities;
using RENLAVO.SysDev.Architecture;
using static AtsOptimumServicesCommon.ParameterEnums;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumServicesCommon.Operate
{
    /// <summary>
    /// Operate Monitoring
    /// </summary>
    public class AtsOptimumOperateMonitoringService : DtmOperateMonitoringService
    {
        /// <summary>
        /// STO Feedback status bit id.
        /// </summary>
        private const int StoFeedbackStatusBit = 0;
        /// <summary>
        /// Level labels given to relay status entries; an entry that sets none (the CSA and PSA
        /// ones) keeps whatever default the model has.
        /// </summary>
        private const string LiStatusHigh = "High";
        private const string LiStatusLow = "Low";
        private const string LiStatusDefault = "Default";


        /// <summary>
        /// Filled in BeforeRun only when the base preconditions hold; while it is null, STO updates
        /// are skipped.
        /// </summary>
        private IConfiguration safetyIoConfig;

        /// <summary>
        /// Gets Low side Active Parameter to be monitored
        /// </summary>
        protected override string OperateIOLowParameters
        {
            get
            {
                return "OperateIOLowParameters";
            }
        }

        /// <summary>
        /// Gets High Side Active Parameters to be monitored
        /// </summary>
        protected override string OperateIOLIHighParameters
        {
            get
            {
                return "OperateIOLIHighParameters";
            }
        }

        /// <summary>
        /// Gets IO parameters group including the excluded parameters.
        /// </summary>
        protected override string IOParametersGroup
        {
            get
            {
                return "OperateIOAssignmentSupportedParameters";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsOptimumOperateMonitoringService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Devic brick that owns the service</param>
        public AtsOptimumOperateMonitoringService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
        }

        /// <summary>
        /// OperateMonitoring BeforeRun to get Safety IO Configuration
        /// </summary>
        /// <param name="arguments">Input Parameters</param>
        /// <returns>True if pre-conditions are met</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            bool toReturn = base.BeforeRun(arguments);
            try
            {
                // The SafetyIO configuration is fetched only when the base checks passed, and a
                // failure here does not change the result the base returned.
                if (toReturn && null != deviceModel)
                {
                    safetyIoConfig = deviceModel.GetConfiguration("SafetyIO");
                    toReturn = true;
                }
            }
            catch (System.Exception)
            {
            }

            return toReturn;
        }

        /// <summary>
        /// Prepares the Dictionary of IO mapping data (IOName vs BitId)
        /// </summary>
        protected override void PopulateIoMappingDictionary()
        {
            try
            {
                   // The high and low variants of each logic input share one bit id: L1H and L1L
                   // both map to 30, so the two names give two views of the same bit.
                   AddIOMappingData("L1H", 30);
                   AddIOMappingData("L2H", 31);
                   AddIOMappingData("L3H", 32);
                   AddIOMappingData("L4H", 33);
                   AddIOMappingData("L1L", 30);
                   AddIOMappingData("L2L", 31);
                   AddIOMappingData("L3L", 32);
                   AddIOMappingData("L4L", 33);
                   AddIOMappingData("AI1A", 0);
                   AddIOMappingData("AO1", 15);
                   AddIOMappingData("R1", 70);
                   AddIOMappingData("R2", 71);
                   AddIOMappingData("R3", 72);
                   AddIOMappingData("DO1", 20);
                   AddIOMappingData("DO2", 21);
            }
            catch (System.Exception)
            {
             }
        }
        /// <summary>
        /// Prepares the Active level model of IO.
        /// </summary>
        protected override void PopulateIoActiveLevelDict()
        {
            try
            {
                // Each output is paired with the parameter that holds its active level, here R1
                // with R1S.
                AddIoActiveLevelData("R1", new IOActiveLevel("R1S", true));
                AddIoActiveLevelData("R2", new IOActiveLevel("R2S", true));
                AddIoActiveLevelData("R3", new IOActiveLevel("R3S", true));
                AddIoActiveLevelData("DO1", new IOActiveLevel("DO1S", true));
                AddIoActiveLevelData("DO2", new IOActiveLevel("DO2S", true));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Prepares the model relay i/o status expected to be show in the user panel.
        /// </summary>
        protected override void PopulateRelayIOStatusModel()
        {
            try
            {
                // Each entry needs a fresh model instance, because AddRelayIOStatusData may keep
                // the reference; reusing one object would let later assignments overwrite earlier
                // entries.
                RelayIOStatusDataModel relayStatusData = new RelayIOStatusDataModel();
                // The CSL code is read from two bits, 545 with the High label and 553 with the Low
                // label; PSL likewise uses 577 and 561 with the Default label.
                relayStatusData.BitId = 545;
                relayStatusData.EnumerationCode = "CSL";
                relayStatusData.LiStatus = LiStatusHigh;
                AddRelayIOStatusData(relayStatusData);

                relayStatusData = new RelayIOStatusDataModel();
                relayStatusData.BitId = 553;
                relayStatusData.EnumerationCode = "CSL";
                relayStatusData.LiStatus = LiStatusLow;
                AddRelayIOStatusData(relayStatusData);

                relayStatusData = new RelayIOStatusDataModel();
                relayStatusData.BitId = 513;
                relayStatusData.EnumerationCode = "CSA";
                AddRelayIOStatusData(relayStatusData);

                relayStatusData = new RelayIOStatusDataModel();
                relayStatusData.BitId = 577;
                relayStatusData.EnumerationCode = "PSL";
                relayStatusData.LiStatus = LiStatusDefault;
                AddRelayIOStatusData(relayStatusData);

                relayStatusData = new RelayIOStatusDataModel();
                relayStatusData.BitId = 561;
                relayStatusData.EnumerationCode = "PSL";
                relayStatusData.LiStatus = LiStatusDefault;
                AddRelayIOStatusData(relayStatusData);

                relayStatusData = new RelayIOStatusDataModel();
                relayStatusData.BitId = 529;
                relayStatusData.EnumerationCode = "PSA";
                AddRelayIOStatusData(relayStatusData);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Gets the CSL code.
        /// </summary>
        /// <param name="cslCode">CSL code.</param>
        /// <returns>CSL code.</returns>
        protected override object GetCSLCode(int cslCode)
        {
            // The raw code is returned boxed as its enum type so the base class can show the
            // matching enum name; a value with no enum member stays a plain number inside the
            // enum.
            return (CslParameterValues)cslCode;
        }

        /// <summary>
        /// Gets the PSL code.
        /// </summary>
        /// <param name="pslCode">PSL code.</param>
        /// <returns>PSL code.</returns>
        protected override object GetPSLCode(int pslCode)
        {
            return (PslParameterValues)pslCode;
        }

        /// <summary>
        /// Gets the CSA code.
        /// </summary>
        /// <param name="csaCode">CSA code.</param>
        /// <returns>CSA code.</returns>
        protected override object GetCSACode(int csaCode)
        {
            return (CsaParameterValues)csaCode;
        }

        /// <summary>
        /// Gets the PSA code.
        /// </summary>
        /// <param name="psaCode">PSA code.</param>
        /// <returns>PSA code.</returns>
        protected override object GetPSACode(int psaCode)
        {
            return (PsaParameterValues)psaCode;
        }

        /// <summary>
        /// Method performing the service execution after start-up.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // The STO status is read after the base step on every cycle, and any failure in
                // either call is swallowed so monitoring continues.
                base.DoOneStep();
                ReadStoStatus();
            }
            catch (System.Exception)
            {
            }
        }

        private void ReadStoStatus()
        {
            // When the RAM configuration or STOF parameter is missing, the following lines throw,
            // and DoOneStep swallows that.
            IParameter param = deviceModel?.GetConfiguration("RAM").GetParameter("STOF");
            IAttribute attribute = param.GetAttribute("mbAddress");
            if (null != attribute)
            {
                string address = attribute.AsString();
                uint value;
                // The mbAddress attribute must hold a decimal number in 16-bit range, otherwise
                // Convert throws; the device value is applied only when the read succeeds and STOF
                // has a Value attribute.
                if (ReadParameter(System.Convert.ToInt16(address), out value) && null != param.GetAttribute("Value"))
                {
                    UpdateStoParameter(value);
                }
            }
        }

        private void UpdateStoParameter(uint stofValue)
        {
            // BitConverter yields little-endian bytes on this platform, so bitArray[0] is the
            // least significant bit of the value: 0x0001 sets Activated true, 0x0002 sets it
            // false.
            BitArray bitArray = new BitArray(BitConverter.GetBytes(stofValue));
            if (null != safetyIoConfig)
            {
              IParameter param = safetyIoConfig?.GetParameter("STO");
                if (null != param)
                {
                    IAttribute attribute = param.GetAttribute("Activated");

                    if (null != attribute)
                    {
                        // The STO Activated state is driven only by the feedback bit at index 0.
                        attribute.ChangeFrom(this, bitArray[0], true);
                    }
                }
            }
        }
    }
}
