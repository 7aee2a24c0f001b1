/*
 * Lists the parameter groups and mnemonics that the common monitoring handler uses for this
 * device, and returns null for the display-tab monitoring list.
 */
using CommonDtmComponent;
using CommonDtmInterfaces.ParameterManagerInterfaces;
using FortisInterpreter;
using System.Collections.Generic;
using CommonDtmInterfaces;

namespace FortisParametersManager
{
    class FortisMonitoringParameterHandler : DtmMonitoringParameterHandlerV2
    {
        private readonly List<string> _monitoredSettingsParameter = new List<string>() { "RPI", "R1", "R2", "R3", "R4", "R5", "R6", "AO1", "AO2", "DO1", "DO2", "DO11", "DO12", "PTO", "PTOE", "RLS" };

        public FortisMonitoringParameterHandler(IBaseHandlerManager baseHandlerManager):base(baseHandlerManager)
        {
        }

        public override List<string> ListOfIOGroups
        {
            get
            {
                // A new list is built on each read, so callers may change it freely;
                // OperateIOSupportedParameters appears both here and in MonitoringParameterGroups.
                return new List<string>() { "OperateIOSupportedParameters", "OperateAllIOAnalogParameters" };
            }
        }

        public override List<string> MonitoringParameterGroups
        {
            get
            {
                return new List<string>() { "MonitoringParameterList", "OperateMonitoringSupportedParameters", "OperateIOSupportedParameters" };
            }
        }

        public override string MonitoringParametersForDisplayTab
        {
            get
            {
                return null;
            }
        }
        public override List<string> ListOfMonitoredSettingsParameters
        {
            get
            {
                // Returns the same list instance every time, so a change a caller makes to it
                // persists for later readers.
                return _monitoredSettingsParameter;
            }            
        }
    }
}
