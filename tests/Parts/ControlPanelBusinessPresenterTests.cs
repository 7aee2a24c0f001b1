using System;
using System.Collections.Generic;
using System.Linq;
using CommonDtmServiceBase;
using CommonDtmServices.ControlPanel;
using ControlPanelBusinessPresenter.ATVZones;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The control panel zones' presenters (075): they follow the drive's command states in the
    /// Environment model, run the drive's command services and tell their zone what to show.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class ControlPanelBusinessPresenterTests
    {
        private const string CommandState = "MDL#Environment|CFG#ATVCommandState|PRM#";

        private static string Environment(string statusLabel)
        {
            string states = string.Concat(new[] { "State_Running", "State_IsConnected", "State_RunCommandEnabled", "State_RunAllowed", "State_LocalStopActive", "Command_Run", "Command_Stop" }
                .Select(id => "<Parameter id='" + id + "'><Attribute id='command.state' type='Boolean' value='false'/></Parameter>"));
            return "<Model id='Environment'><Configuration id='States'><Configuration id='DeviceStates'>" +
                   "<Parameter id='InFault'><Attribute id='value' type='Boolean' value='false'/></Parameter></Configuration></Configuration>" +
                   "<Configuration id='ATVCommandState'>" + states +
                   "<Parameter id='State_CurrentStatusLabel'><Attribute id='command.label' value='" + statusLabel + "'/></Parameter>" +
                   "<Parameter id='Command_Value'><Attribute id='command.value' value='0'/></Parameter></Configuration></Model>";
        }

        private static DriveModuleKernel Kernel(string statusLabel, params Type[] driveServices)
        {
            return new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(),
                DriveModuleKernel.Services(typeof(RunAuthorizationService)), DriveModuleKernel.Services(driveServices), null, Environment(statusLabel));
        }

        /// <summary>Starts the presenter as the GUI manager does; the events it sends to its zone land in the list, as "id=value".</summary>
        private static List<string> Start(BusinessPresenter presenter, DriveModuleKernel kernel)
        {
            var events = new List<string>();
            presenter.SetKernel(kernel.Kernel);
            Assert.True(presenter.InitializePresenter("Zone"));
            presenter.HMIEventOccured += messages => events.AddRange(messages.OfType<EventInfo>()
                .Select(e => e.InfoId + "=" + (e.Value is object[] values ? string.Join(",", values) : e.Value)));
            return events;
        }

        private static void Write(DriveModuleKernel kernel, string path, object value)
        {
            ((IAttribute)kernel.SystemDevice.ExtraDataParametersManager.GetElement(path)).ChangeFrom(null, value, true);
        }

        [Fact]
        public void RunIsCarriedOutByTheRunServiceAndTheZoneShowsTheDriveRunning()
        {
            using (var kernel = Kernel("RDY", typeof(RunCommandService)))
            {
                var presenter = new ATVRunZoneBusinessPresenter();
                var events = Start(presenter, kernel);

                presenter.TreatCurrentRequest(new SetInfoRqst("Zone") { InfoId = "COMMAND_RUN", Value = true });

                Assert.True(((CommandStatus)kernel.Kernel.ElementsProvider.GetElement("CommandStatus")).IsRunCommandActive);
                Assert.Equal(new[] { "ZONE_BUTTON_PRESSED_STATE=True" }, events);
            }
        }

        [Fact]
        public void RunIsOfferedOnlyWhileTheDriveStatusAuthorizesItAndNoFaultIsActive()
        {
            using (var kernel = Kernel("RDY"))
            {
                var presenter = new ATVRunZoneBusinessPresenter();
                var events = Start(presenter, kernel);

                // No run service answers: the buttons go back to the stopped drive.
                presenter.TreatCurrentRequest(new SetInfoRqst("Zone") { InfoId = "COMMAND_RUN", Value = true });
                Assert.Equal(new[] { "ZONE_BUTTON_PRESSED_STATE=False", "RUN_ENABLE=True,True", "STOP_ENABLE=False,True" }, events);

                events.Clear();
                Write(kernel, CommandState + "State_CurrentStatusLabel|ATB#command.label", "NLP");
                Write(kernel, CommandState + "State_IsConnected|ATB#command.state", true);
                Assert.Equal(new[] { "RUN_ENABLE=False,True", "ENABLED_ZONE=True" }, events);

                events.Clear();
                Write(kernel, "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#InFault|ATB#value", true);
                Assert.Equal(new[] { "INITIALIZE=", "RUN_ENABLE=False,False", "STOP_ENABLE=False,False" }, events);
                Assert.Equal(false, ((GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst("Zone") { InfoId = "IS_IN_FAULT" })).Value);
            }
        }

        [Fact]
        public void TheStatusAndSetpointZonesFollowTheirStates()
        {
            using (var kernel = Kernel("RDY"))
            {
                var status = Start(new ATVStateZoneBusinessPresenter(), kernel);
                var speed = new ATVSpeedFrequencyZoneBusinessPresenter();
                var setpoint = Start(speed, kernel);

                Write(kernel, CommandState + "State_CurrentStatusLabel|ATB#command.label", "RUN");
                speed.TreatCurrentRequest(new SetInfoRqst("Zone") { InfoId = "COMMAND_VALUE", Value = "25" });

                Assert.Equal(new[] { "UPDATE_STATUS=RUN" }, status);
                Assert.Equal(new[] { "COMMAND_VALUE_CHANGED=25" }, setpoint);
            }
        }
    }
}
