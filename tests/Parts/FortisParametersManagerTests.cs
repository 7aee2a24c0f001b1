using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonParameterTemplates;
using CommonTools.IO;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis device parameters manager (117) as a drive module's brick, in a kernel of the Fortis domain.</summary>
    [Collection("ArchitectureKernel")]
    public class FortisParametersManagerTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><DataType id='Lo1s' type='Enum' base='Int16'><Item id='NO' value='0' label='No'/><Item id='YES' value='1' label='Yes'/></DataType>" +
            "<Configuration id='ParameterVisibility'><Parameter id='LO1S' class='CommonParameterTemplates.DeviceParameter'><Attribute id='Value' type='Lo1s' value='NO'/></Parameter></Configuration>" +
            "<Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Value' type='Int16' value='30'/><Attribute id='MutableValue' value='GatingOff'/></Parameter>" +
            "<Parameter id='DEC'><Attribute id='Value' type='Int16' value='30'/><Attribute id='MutableValue' value='Always'/></Parameter>" +
            "<Parameter id='NST'><Attribute id='Mnemo' value='NST'/></Parameter>" +
            "<Parameter id='TBR' class='CommonParameterTemplates.DeviceParameter'><Attribute id='Value' type='Int16' value='4'/></Parameter>" +
            "</Configuration><Group id='MonitoringParameterList'><ParameterRef path='CFG#RAM|PRM#ACC'/><ParameterRef path='CFG#RAM|PRM#NST'/></Group></Model>";

        /// <summary>A monitored parameter without a value (NST) keeps neither the others nor the monitored settings (RPI) from the interpreter.</summary>
        [Fact]
        public void TheDriveBrickServesItsModelAndOnlyGatingOffParametersAreMutableAndMonitoredOnesReachTheInterpreter()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fortis-pm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "device.xml"), Model);
            File.WriteAllText(Path.Combine(folder, "system.xml"), "<Model id='Topology'/>");
            File.WriteAllText(Path.Combine(folder, "environment.xml"), "<Model id='Environment'><Configuration id='DeviceStates'>" +
                "<Parameter id='MotorRunning'><Attribute id='value' value='false'/></Parameter><Parameter id='CurrentInjection'><Attribute id='value' value='false'/></Parameter></Configuration></Model>");
            var kernel = new ArchitectureKernel("FORTIS", folder, new FilesManager("FortisParametersManagerTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='SystemDeviceModule'>" + Brick("SystemDeviceModule.CD.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "system.xml", folder) +
                    Brick("SystemDeviceModule.CD.ExtraData.ParameterModel", "ParametersManager.Architecture.ParametersManagerBrick", "environment.xml", folder) +
                    "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/>" +
                    "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick></Module>" +
                    "<Module id='DEV#Drive'>" + Brick("DeviceModule.CD.ParameterModel", "FortisParametersManager.FortisParametersManagerBrick", "device.xml", folder) +
                    "<Brick id='DeviceModule.DD.Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/></Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var brick = Assert.IsType<FortisParametersManagerBrick>(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel"));
                var port = Assert.IsType<FortisParametersManagerPort>(brick.parameterManagerPort);

                Assert.Equal("30", port.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#ACC|ATB#Value").AsString());
                Assert.True(brick.IsMutableParameter(port.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#ACC|ATB#Value")));
                Assert.False(brick.IsMutableParameter(port.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#DEC|ATB#Value")));
                Assert.False(brick.IsMutableParameter(null));
                Assert.Contains("ACC", brick.BaseHandlerManager.DtmInterpreter.GetMonitoredParameters());
                var interpreter = (FortisInterpreter.FortisInterpreter)brick.BaseHandlerManager.DtmInterpreter;
                Assert.Contains("RPI", interpreter.GetMonitoredSettingsParameters());
                // A list parameter's value, as the monitoring hands it, is shown rather than the engine's (TBR's factory 4).
                Assert.True(interpreter.InitializePam("ATS48P_GP.dll", 0, 0, 0, 0, 0, 0, 0, 0, 0, "ATV930", 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, "1", 0, 0, 0, 0, "AtlasWrapper.dll"));
                var tbr = (DeviceParameter)port.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#TBR|ATB#Value").Parent;
                Assert.Equal("1", brick.GetParameterDisplayValue(tbr, 1));
                // A list parameter whose value is not its factory one shows the label of each.
                object handler = brick.BaseHandlerManager.DtmParameterHandler;
                void Call(string method) => handler.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(handler, null);
                Call("InitializeFromCurrentConfiguration");
                Assert.True(interpreter.SetParameterCurrentValue("LO1S", 1));
                Call("InitializeFromLinkedParamConfiguration");
                var lo1s = (DeviceParameter)port.GetAttribute("MDL#DeviceParameters|CFG#ParameterVisibility|PRM#LO1S|ATB#Value").Parent;
                Assert.Equal(("Yes", "No"), (lo1s.DisplayedValue, lo1s.DisplayedFactoryValue));
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        private static string Brick(string id, string type, string modelFile, string folder)
        {
            string gpDll = type.StartsWith("Fortis") ? "<Ps3PamDll file='ATS48P_GP.dll'/><WrapperDll file='AtlasWrapper.dll'/>" : string.Empty;
            return "<Brick id='" + id + "' type='" + type + "'><BrickDefinition><Model file='" + Path.Combine(folder, modelFile) + "'/>" + gpDll + "</BrickDefinition></Brick>";
        }
    }
}
