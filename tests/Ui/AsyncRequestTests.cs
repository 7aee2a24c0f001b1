using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.SecureCommunication;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using SecureCommunicationPresenter.Dialogs;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Ui
{
    /// <summary>A panel whose presenter asks for an information without waiting.</summary>
    public class AsyncRequestPanel : PanelContainer
    {
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            hmiPresenter = new AsyncRequestHmiPresenter(id, this);
            return hmiPresenter;
        }

        public AsyncRequestHmiPresenter Presenter => (AsyncRequestHmiPresenter)hmiPresenter;
    }

    public class AsyncRequestHmiPresenter : HMIPresenter
    {
        public AsyncRequestHmiPresenter(string panelId, PanelContainer panelContainer) : base(panelId, panelContainer)
        {
        }

        public UiResponseMessage[] Responses;
        public int ResponseThreadId;

        public void Ask(string infoId) => SendRequestAsync(new UiRequestMessage[] { new GetInfoRqst(panelId) { InfoId = infoId } });

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            ResponseThreadId = Environment.CurrentManagedThreadId;
            Responses = responseMessages;
        }
    }

    // Runs in UiLibrariesTests' collection, never beside it: libgdiplus lays out text on one thread only.
    [Collection("Test collection for Dtm.Tests.Ui.UiLibrariesTests")]
    public class AsyncRequestTests
    {
        [Fact]
        public void AsynchronousRequestReachesItsBusinessPresenterAndItsResponseComesBackOnThePanelThread()
        {
            var kernel = new ArchitectureKernel("DOM", ".", null);
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'>" +
                            "<Context><Panel id='CALLoginDialog' type='" + typeof(AsyncRequestPanel).FullName + "' presenter='" + typeof(CALLoginDialogBusinessPresenter).FullName + "'/></Context>" +
                            "</Brick></Module></Modules>");
            kernel.LoadModules(modules);
            var credentials = new LoginCredentialInfoCollection();
            credentials.GetLoginCredentialInfo(SlotId.None).LoginId = "operator";
            kernel.ElementsProvider.RegisterElement("CALLoginCredentials", credentials);
            var guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("DOM#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");

            using (var form = new Form())
            {
                var panel = (AsyncRequestPanel)guiManager.CreatePanel("CALLoginDialog");
                form.Controls.Add(panel);
                form.Show();

                panel.Presenter.Ask("GetLoginCredentialInfo");
                var clock = Stopwatch.StartNew();
                while (panel.Presenter.Responses == null && clock.ElapsedMilliseconds < 5000)
                    Application.DoEvents();

                var response = Assert.IsType<GetInfoRsp>(Assert.Single(panel.Presenter.Responses));
                Assert.Equal("GetLoginCredentialInfo", response.InfoId);
                Assert.Equal("operator", Assert.IsType<CredentialInformation>(response.Value).UserName);
                Assert.Equal(Environment.CurrentManagedThreadId, panel.Presenter.ResponseThreadId);
            }
        }
    }
}
