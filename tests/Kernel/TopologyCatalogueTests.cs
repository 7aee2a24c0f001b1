using System;
using System.Collections.Generic;
using System.Linq;
using AtsBasicDtm.Kernel;
using GUIManager.Architecture;
using TechnologicalKernel.DtmCore;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The "Edit topology" presenter of each kernel filters the reference catalogue the kernel ships in data.zip.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class TopologyCatalogueTests
    {
        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), new[] { "ATS48C11Q" }, "110")]
        [InlineData(typeof(AtsBasicDtmKernel), new[] { "ATS430D17S6", "ATS430D32S6", "ATS430D47S6" }, "47")]
        public void EditTopologyPresenter_ListsTheFirmwareVersionsAndReferencesOfTheKernelsCatalogue(Type kernelType, string[] references, string lastMaxCurrent)
        {
            ArchitectureLayer.Kernel.ArchitectureKernel kernel = KernelOf(StartedKernel((DtmWrapper)Activator.CreateInstance(kernelType)));
            GUIManagerBrick guiManager = kernel.ElementsProvider.GetElements<GUIManagerBrick>().Single();
            object model = null;
            guiManager.GetBusinessPresenter("EditTopologyDialog").HMIEventOccured += events => model = ((EventInfo)events[0]).Value;
            Func<string, object> property = name => model.GetType().GetProperty(name).GetValue(model);

            guiManager.SendMessages(new[] { new SetInfoRqst("EditTopologyDialog") { InfoId = "ResetTopologyRuleContext" } });
            Assert.Equal(new[] { "V1.1IEXX" }, property("AvailableFirmwareVersions"));
            Assert.Equal("V1.1IEXX", property("CurrentFirmwareVersion"));
            Assert.Equal(references, property("AvailableReferenceList"));

            guiManager.SendMessages(new[] { new SetInfoRqst("EditTopologyDialog") { InfoId = "ReferenceRuleContext", Value = references.Last() } });
            Assert.Equal(lastMaxCurrent, property("CurrentMaxCurrent"));

            // OK writes the choice into the topology the system device applies.
            guiManager.SendMessages(new[] { new SetInfoRqst("EditTopologyDialog") { InfoId = "UpdateValueToModel" } });
            Assert.Equal(references.Last(), kernel.ElementsProvider.GetElement<global::ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference").AsString());
        }
    }
}
