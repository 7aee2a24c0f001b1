using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using AtsOptimumDrivePanelPresenters;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsOptimum drive's parameter grid presenter (089) on a drive whose parameters the AtsOptimum parameters manager (055) holds.</summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumDrivePanelPresentersTests
    {
        private static List<HMIEventMessage> Await(List<HMIEventMessage> events, int count, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds && events.Count < count)
                Thread.Sleep(20);
            Thread.Sleep(50);
            lock (events)
                return events.ToList();
        }

        /// <summary>
        /// While the drive locks the screens the grid takes the changes in bulk; when it unlocks them
        /// the grid sets the read-only states again. Cell refreshes held during an upload are sent
        /// when it ends.
        /// </summary>
        [Fact]
        public void TheGridFollowsTheDrivesScreenLockAndSendsHeldRefreshesWhenTheUploadEnds()
        {
            string folder = Path.Combine(Path.GetTempPath(), "atsoptimum-grid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), "<Model id='DeviceParameters'><Configuration id='RAM'/><Configuration id='UIManagement'>" +
                "<Parameter id='LockUI'><Attribute id='Value' type='Boolean' value='false'/></Parameter></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='UploadInProgress' type='Boolean' value='false'/></Configuration></Configuration></Model>");
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='SystemDeviceModule'>" + Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", folder, "environment.xml") +
                            "</Module><Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "AtsOptimumParameterManager.AtlasParameterManagerBrick", folder, "device.xml") + "</Module></Modules>");
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("AtsOptimumDrivePanelPresentersTests", new object[] { false }));
            try
            {
                kernel.LoadModules(modules, null);
                var grid = new AtsOptimumGridPanelBusinessPresenter();
                grid.SetKernel(kernel);
                Assert.True(grid.InitializePresenter("Grid"));
                var events = new List<HMIEventMessage>();
                grid.HMIEventOccured += messages => { lock (events) events.AddRange(messages.OfType<HMIEventMessage>()); };
                IAttribute lockUi = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel")
                    .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#UIManagement|PRM#LockUI|ATB#Value");
                IAttribute upload = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                    .parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");

                lockUi.ChangeFrom(this, true);
                Assert.True(grid.IsBulkUpdate);
                Assert.Empty(Await(events, 1, 300));
                lockUi.ChangeFrom(this, false);
                Assert.Equal("PARAMETERS_READ_ONLY", Assert.Single(Await(events, 1)).HmiEvent);
                Assert.False(grid.IsBulkUpdate);

                events.Clear();
                upload.ChangeFrom(this, true);
                grid.CellUpdateEventInfo.Add(new HMIEventMessage(grid.PanelId, "VALUE_CHANGED", null));
                Assert.Empty(Await(events, 1, 300));
                upload.ChangeFrom(this, false);
                Assert.Equal("VALUE_CHANGED", Assert.Single(Await(events, 1)).HmiEvent);
                Assert.Empty(grid.CellUpdateEventInfo);
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        private static string Brick(string id, string type, string folder, string modelFile)
        {
            return "<Brick id='" + id + "' type='" + type + "'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/></BrickDefinition></Brick>";
        }
    }
}
