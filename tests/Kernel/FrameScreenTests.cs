using System;
using System.Linq;
using System.Xml;
using AtsBasicDtm.Kernel;
using AtsBasicDtmKernelPanels.TopologyPanel;
using GUIManager.Architecture;
using GUIManager.Common;
using GUILibraryInterfaces.BaseClassContainer;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>A function's screen as the frame opens it: the kernel's main control shows the panel its GUI manager registers for the function.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class FrameScreenTests
    {
        internal static string FunctionCall(DtmWrapper kernel, string label)
        {
            XmlDocument functions = new XmlDocument();
            functions.LoadXml(kernel.GetFunctions("<FDT/>"));
            string functionId = functions.GetElementsByTagName("Function").Cast<XmlElement>().First(f => f.GetAttribute("label") == label).GetAttribute("functionId");
            return "<FDT><FDTFunctionCall xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" func:functionId=\"" + functionId + "\" /></FDT>";
        }

        [Fact]
        public void FunctionWithAScreen_OpensItsRegisteredPanelLaidOut()
        {
            AtsBasicDtmKernel kernel = (AtsBasicDtmKernel)StartedKernel(new AtsBasicDtmKernel());
            using (Ats430HMIActiveX control = new Ats430HMIActiveX())
            {
                Assert.True(control.Init("invoke-1", FunctionCall(kernel, "Edit topology"), kernel));

                Assert.Equal("EditTopologyDialog", control.PanelId);
                AtsBasicTopologyPanel panel = Assert.IsType<AtsBasicTopologyPanel>(control.Screen);
                Assert.Same(control, panel.Parent);
                Assert.Equal(new object[] { control.FunctionId }, panel.UserData);
            }
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), new[] { "DiagnosticsSummary", "CurrentStatusAlarmPanel", "AlarmHistory", "MonitoringParameterGridUC", "ExecuteFactorySettingsId", "OperateSettings", "ProtocolsDriveProfiles", "DriveIOProfile", "ScannerInPutGridPanel", "DiagnosticAlarmsGroupPanel", "AlarmPanel", "AlarmSettingsPanel", "AlarmGroupSettingsDialogBox", "EditTopologyDialog", "CALLoginDialog", "CALLoginCancelDialog", "CALModifyPasswordDialog", "CALPasswordChangeConfirmationDialog", "CALPasswordResetConfirmDialog", "CALPolicyUpdatePwdResetConfirmDialog", "CALPasswordDoItLaterSafetyDialog", "CALPasswordAccessMgmtSafetyScreenDialog", "CALProfinetChannelPolicyChangeDialog", "CALConnectionNotAllowedDialog", "Ats48PlusCompareResult", "CompatConfirmationId", "DeviceConversionSummaryDialog", "ModifyTopologyMismatch", "ModifyTopologySafetyDialogBox", "DriveInFaultAskToContinueDialogBox", "IdentifyInformation", "IOScanParamSelectionDialog", "IOScanParamSelectionModifyDialog", "PSParameterSelectionDialogExtendedId", "SafetyWarningDialogId", "DeviceView.CommandPanel.FirstActivationDangerScreen" })]
        [InlineData(typeof(AtsBasicDtmKernel), new[] { "EditTopologyDialog", "MonitoringParamGrid", "DevicePortsSketchView", "ExecuteFactorySettingService", "OperateSettings", "AlarmSettingsPanel", "AlarmGroupSettingsDialogBox", "CALLoginDialog", "CALLoginCancelDialog", "CALModifyPasswordDialog", "CALPasswordChangeConfirmationDialog", "CALPasswordResetConfirmDialog", "CALPolicyUpdatePwdResetConfirmDialog", "CALPasswordDoItLaterSafetyDialog", "CALPasswordAccessMgmtSafetyScreenDialog", "CALConnectionNotAllowedDialog", "CompatibilityConfirmationDialogue", "AtsBasicCompareResult", "ModifyTopologyMismatch", "ModifyTopologySafetyDialogBox", "DriveInFaultAskToContinueDialogBox", "IdentifyInformation", "SafetyWarningDialogId", "ExecuteFactorySettingsId" })]
        public void EveryRegisteredScreen_OpensWithItsPresenterOnTheDrive(Type kernelType, string[] panelIds)
        {
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(new global::Frame.Frame(), (DtmWrapper)Activator.CreateInstance(kernelType));
            ArchitectureLayer.Kernel.ArchitectureKernel architecture = KernelOf(kernel);
            GUIManagerBrick guiManager = architecture.ElementsProvider.GetElements<GUIManagerBrick>().Single();
            foreach (string panelId in panelIds)
            {
                using (PanelContainer panel = guiManager.CreatePanel(panelId))
                {
                    Assert.NotNull(panel);
                    panel.BuildLayout(panelId);
                    Assert.Equal(guiManager.GetPanelData(panelId).PresenterType != null, guiManager.GetBusinessPresenter(panelId) != null);
                    panel.DestroyLayout();
                }
            }
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "ExecuteFactorySettingsId", typeof(ATS48PlusDtm.Kernel.ATS48PlusExecuteFactorySettingsHMIActiveX), typeof(CommonDtmPanels.FactorySettings.Execute.FactorySettingsMainPanel))]
        [InlineData(typeof(AtsBasicDtmKernel), "EditTopologyDialog", typeof(Ats430EditTopologyDialogHMIActiveX), typeof(AtsBasicTopologyPanel))]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "EditTopologyDialog", typeof(ATS48PlusDtm.Kernel.ATS48PlusEditTopologyDialogHMIActiveX), typeof(AtsOptimumDtmKernelPanels.TopologyPanel.AtsOptimumTopology))]
        [InlineData(typeof(AtsBasicDtmKernel), "CALLoginDialog", typeof(Ats430CALLoginDialogHMIActiveX), typeof(SecureCommunicationPanel.Dialogs.CALLoginDialog))]
        [InlineData(typeof(AtsBasicDtmKernel), "ExecuteFactorySettingsId", typeof(Ats430ExecuteFactorySettingsHMIActiveX), typeof(AtsBasicDrivePanels.FactorySetting.FactorySettingsBasicMainPanel))]
        [InlineData(typeof(AtsBasicDtmKernel), "SafetyWarningDialogId", typeof(Ats430SafetyWarningDialogHMIActiveX), typeof(GUIDeviceLibrary.SafetyPopup.GenericSafetyDialogBox))]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "SaveFileDialog", typeof(ATS48PlusDtm.Kernel.ATS48PlusFileDialogHMIActiveX), typeof(GUILibraryInterfaces.DialogBox.FileDialogPanel))]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "DeviceView.CommandPanel.FirstActivationDangerScreen", typeof(ATS48PlusDtm.Kernel.ATS48PlusCommandFirstActivationDangerScreenHMIActiveX), typeof(GUIDeviceLibrary.SafetyPopup.SafetyCommandActiveDanger))]
        public void DialogOfThePanelMap_OpensItsDialogControlHoldingItsPanel(Type kernelType, string dialogId, Type controlType, Type panelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, kernelType);

            using (HMIActiveX control = frame.OpenDialogControl(kernel, "<FDT><FDTFunctionCall xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" func:functionId=\"" + dialogId + "\" /></FDT>"))
            {
                Assert.IsType(controlType, control);
                Assert.Equal(dialogId, control.PanelId);
                Assert.IsType(panelType, control.Screen);
            }
            // The main control shows no dialog: a panel id is no function of the DTM.
            using (HMIActiveX control = frame.CreateControl(kernel, kernel.GetActiveXProgId(), "<FDT><FDTFunctionCall xmlns:func=\"x-schema:DTMFunctionsSchema.xml\" func:functionId=\"" + dialogId + "\" /></FDT>"))
            {
                Assert.Null(control.Screen);
            }
        }

        /// <summary>Two dialogs of the AtsBasic panel map with their own ProgIds get their own GUIDs, so each pair names one control.</summary>
        [Fact]
        public void PanelMap_GivesDialogsOfOtherProgIdsOtherGuids()
        {
            AtsBasicDtmKernel kernel = new AtsBasicDtmKernel();
            Assert.NotEqual(kernel.GetActiveXProgIdForPanel("SessionTimeOutResetNotificationView"), kernel.GetActiveXProgIdForPanel("SetParameterVisibilityModeDialog"));
            Assert.NotEqual(kernel.GetActiveXGuidForPanel("SessionTimeOutResetNotificationView"), kernel.GetActiveXGuidForPanel("SetParameterVisibilityModeDialog"));
        }

        [Fact]
        public void FunctionOption_OpensTheScreenOfTheFunctionOfThatLabel()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            AtsBasicDtmKernel kernel = new AtsBasicDtmKernel();
            Assert.NotNull(frame.StartDtm(kernel));

            using (HMIActiveX control = frame.OpenFunction(kernel, "Edit topology"))
            {
                Assert.IsType<AtsBasicTopologyPanel>(control.Screen);
            }
            Assert.Null(frame.OpenFunction(kernel, "No such function"));
        }

        private class BrokenPanel : PanelContainer
        {
            public BrokenPanel()
            {
                throw new InvalidOperationException("no layout");
            }
        }

        [Fact]
        public void ScreenThatCannotBeCreated_IsReportedAndLeavesTheDtmRunning()
        {
            RecordingErrors frame = new RecordingErrors();
            AtsBasicDtmKernel kernel = new AtsBasicDtmKernel();
            Assert.NotNull(frame.StartDtm(kernel));
            KernelOf(kernel).ElementsProvider.GetElements<GUIManagerBrick>().Single().RegisterPanel(new PanelData("EditTopologyDialog", typeof(BrokenPanel), null, null));

            using (Ats430HMIActiveX control = new Ats430HMIActiveX())
            {
                Assert.False(control.Init("invoke-1", FunctionCall(kernel, "Edit topology"), kernel));
                Assert.Null(control.Screen);
            }
            Assert.Contains(frame.Errors, e => e.Contains("EditTopologyDialog"));
            Assert.Contains("Edit topology", kernel.GetFunctions("<FDT/>"));
        }

        private class RecordingErrors : global::Frame.Frame, Jigfdt.Fdt100.IDtmEvents
        {
            public System.Collections.Generic.List<string> Errors { get; } = new System.Collections.Generic.List<string>();

            public new void OnErrorMessage(string systemTag, string errorMessage) => Errors.Add(errorMessage);
        }
    }
}
