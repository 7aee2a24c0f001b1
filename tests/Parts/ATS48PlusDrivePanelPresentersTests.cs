using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ats48PlusDrivePanelPresenters;
using Ats48PlusDrivePanelPresenters.AdminOptions;
using ArchitectureLayer.SecureCommunication;
using CommonParameterTemplates;
using GUILibraryInterfaces.DataObjects.Common;
using GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel;
using GUILibraryInterfaces.DataObjects.HierarchicalGridPanel;
using ArchitectureLayer.Kernel;
using ATS48PlusDrivePanelPresenters.Diagnostics;
using ATS48PlusDtm.Kernel;
using Ats48PlusDrivePanelPresenters.Diagnostics;
using DiagnosticCommon;
using DiagnosticPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus drive screens' business presenters (003) on the drive of a started ATS48Plus kernel.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ATS48PlusDrivePanelPresentersTests
    {
        private static ArchitectureKernel StartedKernelWithDrive()
        {
            ArchitectureKernel kernel = Kernel.FrameStartTests.KernelOf(Kernel.FrameStartTests.StartedKernel(new ATS48PlusDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            return kernel;
        }

        private static IAttribute DriveParameter(ArchitectureKernel kernel, string mnemonic)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + mnemonic + "|ATB#Value");
        }

        private static T Presenter<T>(ArchitectureKernel kernel) where T : GUILibraryInterfaces.UIPresenter.BusinessPresenter, new()
        {
            var presenter = new T();
            presenter.SetKernel(kernel);
            Assert.True(presenter.InitializePresenter(typeof(T).Name));
            return presenter;
        }

        private static object Info(GUILibraryInterfaces.UIPresenter.BusinessPresenter presenter, string infoId, params object[] arguments)
        {
            return ((GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst(presenter.PanelId) { InfoId = infoId, arguments = arguments })).Value;
        }

        [Fact]
        public void DiagnosticsSummary_AnswersItsPanelFromTheDrivesRamParameters_AndSendsTheirChanges()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            Assert.True(DriveParameter(kernel, "AGS").ChangeFrom(this, (ushort)0x15, true));
            Assert.True(DriveParameter(kernel, "PTHH").ChangeFrom(this, (ushort)25, true));
            var presenter = Presenter<DiagnosticsSummaryBusiness>(kernel);
            var events = new List<UiEventMessage>();
            presenter.HMIEventOccured += messages => events.AddRange(messages);

            var summary = (Dictionary<string, string>)Info(presenter, "GetDiagnosticsSummary");

            // The warning groups are the bits 0 to 4 of AGS, a running time unit is an hour (3600 s), offline the drive state is not shown.
            Assert.Equal(new[] { "Active", "Inactive", "Active", "Inactive", "Active" },
                new[] { summary["AlarmGroup1"], summary["AlarmGroup2"], summary["AlarmGroup3"], summary["AlarmGroup4"], summary["AlarmGroup5"] });
            Assert.Equal("25:00:00", summary["DriveRunningTime"]);
            Assert.Equal("---", summary["DriveState"]);
            Assert.Null(((GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst(presenter.PanelId) { InfoId = "Other" })).Value);

            Assert.True(DriveParameter(kernel, "AGS").ChangeFrom(this, (ushort)0x2, true));
            var change = Assert.IsType<HMIEventMessage>(Assert.Single(events));
            Assert.Equal("DiagnosticsSummaryChange", change.HmiEvent);
            Assert.Equal("Active", ((Dictionary<string, string>)change.Value)["AlarmGroup2"]);
            Assert.Equal("Inactive", ((Dictionary<string, string>)change.Value)["AlarmGroup1"]);
        }

        [Fact]
        public void NotificationPresenters_AnswerTheRequestsOfTheirPanels_WithNoAlarmWhenTheDriveHasNone()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();

            var current = Presenter<CurrentAlarmBusinessPresenter>(kernel);
            Assert.Equal(true, Info(current, "Initialize"));
            Assert.Empty((IList<AlarmInfo>)Info(current, "Notification"));
            // An alarm the presenter does not hold has no cause and no link.
            Assert.Equal(string.Empty, Info(current, "GetProbableCause", "ALM1"));
            Assert.Null(Info(current, "GetTroubleshootLink", "ALM1"));

            // Offline the history cannot be uploaded from the drive: the panel gets an empty list.
            var history = Presenter<AlarmHistoryBusinessPresenter>(kernel);
            Assert.Equal(true, Info(history, "Initialize"));
            var upload = (PerformActionRspExt)history.TreatCurrentRequest(new PerformActionRqst(history.PanelId) { ActionId = "UploadAlarmHistory" });
            Assert.Empty((List<AlarmInfo>)upload.Result);
        }

        private static bool Set(GUILibraryInterfaces.UIPresenter.BusinessPresenter presenter, string infoId, object value)
        {
            return ((SetInfoRsp)presenter.TreatCurrentRequest(new SetInfoRqst(presenter.PanelId) { InfoId = infoId, Value = value })).Success;
        }

        private static IAttribute ModelAttribute(ArchitectureKernel kernel, string brick, string path)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#" + brick).parameterManagerPort.GetAttribute(path);
        }

        /// <summary>The events a presenter sends (some from the thread pool), once there are as many as expected or 5 s passed.</summary>
        private static List<HMIEventMessage> Await(List<HMIEventMessage> events, int count)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 5000 && events.Count < count)
                Thread.Sleep(20);
            Thread.Sleep(50);
            lock (events)
                return events.ToList();
        }

        [Fact]
        public void GridPresenter_ShowsAGroupOfTheDrive_AndWritesTheValuesItsPanelEdits()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var grid = Presenter<Ats48PlusGridPanelBusinessPresenter>(kernel);

            var data = (Dictionary<NodeInfo, RowsInfo>)Info(grid, "GetGridPanelData", "Drive", "SaveRestoreExcludedParams", false);
            RowInfo row = Assert.Single(Assert.Single(data).Value);
            Assert.Equal("ADRC", row.CellElements.Single(cell => cell.ColumnId == "Code").DisplayedValue);
            Assert.Null(Info(grid, "GetGridPanelData", "Drive", "NoSuchGroup", false));

            // A parameter with no safety entry is edited at once; one the grid does not show is not.
            Assert.Equal(true, Info(grid, "GetSafetyDialogResult", row.ParameterPath));
            Assert.Equal(false, Info(grid, "GetSafetyDialogResult", "MDL#DeviceParameters|CFG#RAM|PRM#NCD"));

            Assert.True(Set(grid, "CellValue", new CellValueChangedEventArgs(row.ParameterPath, "CurrentValue", "5", "5", true)));
            Assert.Equal("5", DriveParameter(kernel, "ADRC").AsString());
            Assert.False(Set(grid, "CellValue", new CellValueChangedEventArgs(row.ParameterPath, "Code", "7", "7", true)));
        }

        [Fact]
        public void GridPresenter_SetsTheReadOnlyStatesOnlyWhenTheDriveUnlocksItsUi_AndSendsHeldRefreshesWhenTheUploadEnds()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var grid = Presenter<Ats48PlusGridPanelBusinessPresenter>(kernel);
            var events = new List<HMIEventMessage>();
            grid.HMIEventOccured += messages => { lock (events) events.AddRange(messages.OfType<HMIEventMessage>()); };
            IAttribute lockUi = ModelAttribute(kernel, "DEV#Drive#DeviceModule.CD.ParameterModel", "MDL#DeviceParameters|CFG#UIManagement|PRM#LockUI|ATB#Value");

            lockUi.ChangeFrom(this, true);
            Assert.Empty(Await(events, 1));
            Assert.True(grid.IsBulkUpdate);
            lockUi.ChangeFrom(this, false);
            Assert.Equal("PARAMETERS_READ_ONLY", Assert.Single(Await(events, 1)).HmiEvent);
            Assert.False(grid.IsBulkUpdate);

            events.Clear();
            IAttribute upload = ModelAttribute(kernel, "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel", "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
            upload.ChangeFrom(this, true);
            grid.CellUpdateEventInfo.Add(new HMIEventMessage(grid.PanelId, "VALUE_CHANGED", null));
            Assert.Empty(Await(events, 1));
            upload.ChangeFrom(this, false);
            Assert.Equal("VALUE_CHANGED", Assert.Single(Await(events, 1)).HmiEvent);
            Assert.Empty(grid.CellUpdateEventInfo);
        }

        [Fact]
        public void ChannelPresenters_GiveTheirChannelsPolicy_AppliedOnlyWhileConnectedThroughIt()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var ethernet = Presenter<EthernetChannelManagementBusinessPresenter>(kernel);
            var serial = Presenter<EmbeddedSerialChannelManagementBusinessPresenter>(kernel);

            var ethernetPolicy = (CALSecurityPolicyParameters)Info(ethernet, "SecurityPolicyParameter");
            Assert.Equal("SecurityPolicyPrmOption", ethernetPolicy.Id);
            Assert.Equal(SlotId.MBTCP, ethernetPolicy.SlotId);
            Assert.Equal("SecurityPolicyPrmMbSl", ((CALSecurityPolicyParameters)Info(serial, "SecurityPolicyParameter")).Id);
            // Offline no channel is active.
            Assert.Equal(false, Info(ethernet, "IsSecurityApplied"));
            Assert.Equal(false, Info(serial, "IsSecurityApplied"));

            var passwordPolicy = Presenter<PasswordPolicyBusinessPresenter>(kernel);
            var policies = (List<CALSecurityPolicyParameters>)Info(passwordPolicy, "SecurityPolicyParameters");
            Assert.Equal(2, policies.Count);
            policies.ForEach(policy => policy.SecurityEnabled = false);
            Assert.Equal(false, Info(passwordPolicy, "SecurityChannelState"));
            ethernetPolicy.SecurityEnabled = true;
            Assert.Equal(true, Info(passwordPolicy, "SecurityChannelState"));
        }

        [Fact]
        public void FactorySettings_SeeTheTopologysOptionBoard_AndResetOnlyWhenTheUserChoseWhat()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var factorySettings = Presenter<ExecFactSettingBusinessPresenter>(kernel);
            Func<bool[], object> execute = choices => ((PerformActionRspExt)factorySettings.TreatCurrentRequest(
                new PerformActionRqst(factorySettings.PanelId) { ActionId = "ExecuteFactorySettings", Arguments = choices })).Result;

            IAttribute optionBoard = ModelAttribute(kernel, "SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");
            Assert.True(optionBoard.ChangeFrom(this, "None"));
            Assert.Equal(false, Info(factorySettings, "IsCommOptionPresent"));
            Assert.True(optionBoard.ChangeFrom(this, "EtherNet/IP - ModbusTCP"));
            Assert.Equal(true, Info(factorySettings, "IsCommOptionPresent"));
            Assert.Equal(false, execute(new[] { false, false, false }));
            Assert.Equal(false, execute(null));
            Assert.Equal(true, execute(new[] { true, false, true }));
        }

        [Fact]
        public void FaultHistory_ReleasedFollowsNoFaultOfAnyDataSource()
        {
            ArchitectureKernel kernel = StartedKernelWithDrive();
            var model = (global::ParametersManager.Valorizations.Model.Model)kernel.ElementsProvider
                .GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel").GetModel("DeviceParameters");
            var sources = new Group("FaultDataSources", false);
            string[] faults = { "AGS", "PTHH" };
            for (int slot = 0; slot < faults.Length; slot++)
            {
                Assert.True(DriveParameter(kernel, faults[slot]).ChangeFrom(this, (ushort)(5 + slot), true));
                var source = new Group("FaultDataSources.Source" + slot, false);
                var fault = new Group("FaultDataSources.Source" + slot + ".Fault-0" + slot, false);
                fault.AddParameter(model.GetConfiguration("RAM").GetParameter(faults[slot]));
                source.AddSubGroup(fault);
                sources.AddSubGroup(source);
            }
            model.Add(sources);
            var history = Presenter<FaultHistoryBusinessPresenter>(kernel);
            Assert.Equal(true, Info(history, "Initialize"));
            var faultList = (SortedDictionary<int, FaultInfo>)Info(history, "Notification");
            string firstCode = faultList[0].Code;

            // Released, the presenter no longer follows the fault of the first source.
            history.ReleasePresenter();
            Assert.True(DriveParameter(kernel, "AGS").ChangeFrom(this, (ushort)9, true));
            Assert.Equal(firstCode, faultList[0].Code);
        }
    }
}
