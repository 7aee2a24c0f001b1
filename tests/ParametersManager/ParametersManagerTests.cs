using System;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.ParametersManager
{
    /// <summary>A parameters manager brick loaded by the kernel from a model file written by the test.</summary>
    public sealed class LoadedModel : IDisposable
    {
        public const string ModelXml =
            "<Model id='Environment'>" +
            "  <DataType id='Mode' type='Enum' base='UInt16' defaultValue='Auto'>" +
            "    <Item id='Auto' value='0' label='Automatic'/><Item id='Manual' value='1' label='By hand'/>" +
            "  </DataType>" +
            "  <DataType id='Speed' type='Mixed' base='Int16'><Item id='Max' value='1500' label='Maximum'/></DataType>" +
            "  <Configuration id='States' persistent='true'>" +
            "    <Configuration id='ApplicativeStates'><Attribute id='DtmMode' value='DIRECT_MODE'/></Configuration>" +
            "    <Parameter id='Drive' template='device parameter' persisted='true'>" +
            "      <Attribute id='value' type='Int16' value='5' range='+[0;100]-{50}'><Property id='unit' value='Hz'/></Attribute>" +
            "      <Attribute id='mode' type='Mode'/>" +
            "      <Attribute id='speed' type='Speed' value='Max'/>" +
            "    </Parameter>" +
            "  </Configuration>" +
            "  <Group id='All' persistent='true'><ParameterRef path='CFG#States|PRM#Drive'/></Group>" +
            "</Model>";

        private readonly string modelFile = Path.Combine(Path.GetTempPath(), "pm-model-" + Guid.NewGuid().ToString("N") + ".xml");

        public LoadedModel(XmlDocument savedData = null)
        {
            File.WriteAllText(this.modelFile, ModelXml);
            this.Kernel = new ArchitectureKernel("DOM", ".", new FilesManager("ParametersManagerTests", null));
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                "<BrickDefinition><Model file='" + this.modelFile + "'/></BrickDefinition></Brick>" +
                "</Module></Modules>");
            this.Kernel.LoadModules(modules, savedData);
            this.Brick = this.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#PM");
        }

        public ArchitectureKernel Kernel { get; }

        public ParametersManagerBrick Brick { get; }

        public IParametersManagerPort Port => this.Brick.parameterManagerPort;

        public IAttribute Attribute(string relativePath) => this.Port.GetAttribute("MDL#Environment|CFG#States|" + relativePath);

        public void Dispose()
        {
            this.Kernel.Release();
            File.Delete(this.modelFile);
        }
    }

    public class ParametersManagerTests
    {
        [Fact]
        public void ModelFileNamedByTheBrickLoadsAndItsPathsResolve()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                IAttribute value = loaded.Attribute("PRM#Drive|ATB#value");
                Assert.Equal("5", value.AsString());
                Assert.Equal("DOM#SystemDeviceModule#PM", value.PMId);
                Assert.Equal("MDL#Environment|CFG#States|PRM#Drive|ATB#value", value.Path);
                Assert.Equal("Hz", value.GetProperty("unit").AsString());
                Assert.Same(value, loaded.Port.GetAttribute(value.PMId + "|" + value.Path));
                Assert.Equal("DIRECT_MODE", loaded.Attribute("CFG#ApplicativeStates|ATB#DtmMode").AsString());

                IParameter drive = loaded.Port.GetModel("Environment").GetConfiguration("States").GetParameter("Drive");
                Assert.Equal("device parameter", drive.TemplateId);
                Assert.Same(drive, loaded.Port.GetModel("Environment").GetGroup("All").GetParameters().Single());
                Assert.Contains("Mode", loaded.Port.SupportedTypes);

                // Unknown steps, paths without a model and paths to non-attributes give null.
                Assert.Null(loaded.Port.GetAttribute("MDL#Environment|CFG#States|PRM#Drive|ATB#missing"));
                Assert.Null(loaded.Port.GetAttribute("MDL#Other|CFG#States"));
                Assert.Null(loaded.Port.GetAttribute("CFG#States|PRM#Drive|ATB#value"));
                Assert.Null(loaded.Port.GetAttribute("MDL#Environment|CFG#States|PRM#Drive"));
                Assert.Null(loaded.Port.GetElement(null));
            }
        }

        [Fact]
        public void ChangeRaisesValueChangedAndStaysModifiedUntilAppliedOrCancelled()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                IAttribute value = loaded.Attribute("PRM#Drive|ATB#value");
                object seenSender = null;
                IAttribute seenAttribute = null;
                value.ValueChanged += (sender, attribute) => { seenSender = sender; seenAttribute = attribute; };

                Assert.True(value.ChangeFrom(this, "60"));
                Assert.Same(this, seenSender);
                Assert.Same(value, seenAttribute);
                Assert.True(value.Modified);
                Assert.Equal((short)60, value.AsObject());
                Assert.Equal("5", value.PersistedValueAsString());

                Assert.True(value.ApplyChanges());
                Assert.False(value.Modified);
                Assert.Equal("60", value.PersistedValueAsString());

                Assert.True(value.ChangeFromString(this, "70"));
                Assert.True(value.CancelChanges());
                Assert.Equal("60", value.AsString());
                Assert.False(value.Modified);

                // A persisted change leaves nothing to apply.
                seenAttribute = null;
                Assert.True(value.ChangeFrom(this, (short)80, true));
                Assert.False(value.Modified);
                Assert.Same(value, seenAttribute);
            }
        }

        [Fact]
        public void ValuesOutsideTheRangeOrTheTypeAreRefused()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                IAttribute value = loaded.Attribute("PRM#Drive|ATB#value");
                bool raised = false;
                value.ValueChanged += (sender, attribute) => raised = true;

                Assert.False(value.ChangeFrom(this, "150"));
                Assert.False(value.ChangeFrom(this, "50"));
                Assert.False(value.ChangeFrom(this, "-1"));
                Assert.False(value.ChangeFrom(this, "ten"));
                Assert.False(value.ChangeFrom(this, 70000));
                Assert.False(raised);
                Assert.Equal("5", value.AsString());

                // Forbidden parts win over allowed ones, and a range can be switched off.
                Assert.False(value.Range.IsInRange((short)50));
                Assert.True(value.Range.IsInRange((short)49));
                value.Range.CheckRangeEnabled = false;
                Assert.True(value.ChangeFrom(this, "150"));

                Assert.False(loaded.Attribute("PRM#Drive|ATB#mode").ChangeFrom(this, "Unknown"));
                IAttribute constant = loaded.Port.BuildConstantAttribute("7", "UInt16");
                Assert.Equal((ushort)7, constant.AsObject());
                Assert.False(constant.ChangeFrom(this, "8"));
                Assert.Null(loaded.Port.BuildConstantAttribute("7", "NoSuchType"));
            }
        }

        [Fact]
        public void EnumAndMixedAttributesReadCodesValuesAndLabels()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                IAttribute mode = loaded.Attribute("PRM#Drive|ATB#mode");
                Assert.IsAssignableFrom<IEnumAttribute>(mode);
                Assert.Equal("Auto", mode.AsString());
                Assert.Equal("Automatic", mode.AsDisplayedValue());
                Assert.True(mode.ChangeFromDisplayedString(this, "By hand"));
                Assert.Equal("Manual", mode.AsString());
                Assert.Equal((ushort)1, mode.AsObject());
                Assert.True(mode.ChangeFrom(this, (ushort)0));
                Assert.Equal("Auto", mode.AsString());
                IEnumerableAttribute modeList = (IEnumerableAttribute)mode;
                Assert.Equal(new[] { "Automatic", "By hand" }, modeList.GetPossibleDisplayedValues());
                Assert.Equal("Manual", modeList.GetCodeValueFromDisplayedValue("By hand"));
                Assert.Equal("1", modeList.GetRawValueByCode("Manual"));

                IAttribute speed = loaded.Attribute("PRM#Drive|ATB#speed");
                Assert.IsAssignableFrom<AbstractMixedAttribute>(speed);
                Assert.Equal("Maximum", speed.AsDisplayedValue());
                Assert.Equal((short)1500, speed.AsObject());
                Assert.True(speed.ChangeFromDisplayedString(this, "120"));
                Assert.Equal("120", speed.AsDisplayedValue());
                Assert.True(((IIncrementable)speed).Increment(this, 5));
                Assert.Equal((short)125, speed.AsObject());
                Assert.True(speed.ChangeFromDisplayedString(this, "Maximum"));
                Assert.Equal("Max", speed.AsString());
            }
        }

        [Fact]
        public void AnItemsCauseAndRemedyKeepTheirText()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                loaded.Port.LoadModelFromResource(
                    "<Model id='Faults'><DataType id='Fault' type='Enum' base='UInt16'>" +
                    "<Item id='OHF' value='1' cause='Drive overheated' remedy='Let it cool'/></DataType>" +
                    "<Configuration id='RAM'><Attribute id='last' type='Fault'/></Configuration></Model>", null);
                IDataTypeChildAccess fault = (IDataTypeChildAccess)loaded.Port.GetAttribute("MDL#Faults|CFG#RAM|ATB#last").DataType;
                Assert.Equal("Drive overheated", fault.GetInnerAttribute("OHF_Cause").AsString());
                Assert.Equal("Let it cool", fault.GetInnerAttribute("OHF_Remedy").AsString());
            }
        }

        [Theory]
        [InlineData("Enums.UInt16EnumType")]
        [InlineData("Mixed.UInt16MixedType")]
        public void ACommentAmongAListsItemsIsPassedOver(string typeName)
        {
            DataType fault = (DataType)Activator.CreateInstance(typeof(DataType).Assembly.GetType("ParametersManager.Descriptors.DataTypes." + typeName), "Fault");
            XmlDocument definition = new XmlDocument();
            definition.LoadXml("<DataType id='Fault'><!-- drive faults --><Item id='OHF' value='1'/><!-- --><Item id='OCF' value='2'/></DataType>");
            fault.Initialize(definition.DocumentElement);
            Assert.EndsWith("+{OHF§OCF}", fault.GetRange());
            Assert.Equal("OHF", fault.GetDefaultValue());
        }

        [Fact]
        public void ParameterNamingATemplateClassIsBuiltAsThatTemplate()
        {
            using (LoadedModel loaded = new LoadedModel())
            {
                loaded.Port.LoadModelFromResource(
                    "<Model id='Device'><Configuration id='RAM' persistent='true'>" +
                    "<Parameter id='ACC' template='device parameter' class='CommonParameterTemplates.DeviceParameter'>" +
                    "<Attribute id='mbAddress' type='UInt16' value='9001'/></Parameter>" +
                    "<Parameter id='DEC'><AttributeLink id='mbAddress' path='CFG#RAM|PRM#ACC|ATB#mbAddress'/></Parameter>" +
                    "</Configuration></Model>", null);
                CommonParameterTemplates.DeviceParameter acc = Assert.IsType<CommonParameterTemplates.DeviceParameter>(
                    loaded.Port.GetElement("MDL#Device|CFG#RAM|PRM#ACC"));
                var changed = new System.Collections.Generic.List<string>();
                acc.AttributeChanged += (sender, e) => changed.Add(e.AttributeName);

                Assert.Equal("9001", acc.GetAttributeValue("mbAddress"));
                Assert.True(acc.SetAttributeValue("mbAddress", "42", false));
                Assert.True(acc.GetAttribute("mbAddress").Modified);
                Assert.True(acc.SetAttributeValue("DisplayedValue", "3 s"));
                Assert.Equal(new[] { "mbAddress", "DisplayedValue" }, changed);
                Assert.False(acc.SetAttributeValue("mbAddress", "-1"));

                // A linked attribute is the other parameter's own attribute.
                IParameter dec = loaded.Port.GetModel("Device").GetConfiguration("RAM").GetParameter("DEC");
                Assert.Same(acc.GetAttribute("mbAddress"), dec.GetAttribute("mbAddress"));
                Assert.True(((Parameter)dec).HasLinkedAttributes());
            }
        }

        [Fact]
        public void SavedModelDataComesBackWithTheNextLoad()
        {
            XmlDocument saved;
            using (LoadedModel loaded = new LoadedModel())
            {
                Assert.True(loaded.Attribute("PRM#Drive|ATB#value").ChangeFrom(this, "42"));
                Assert.True(loaded.Attribute("PRM#Drive|ATB#mode").ChangeFromDisplayedString(this, "By hand"));
                Assert.True(loaded.Attribute("CFG#ApplicativeStates|ATB#DtmMode").ChangeFrom(this, "BLOCKED_MODE"));
                loaded.Port.GetModel("Environment").GetGroup("All").Clear();
                saved = loaded.Kernel.SaveData();
            }
            using (LoadedModel reloaded = new LoadedModel(saved))
            {
                Assert.Equal("42", reloaded.Attribute("PRM#Drive|ATB#value").AsString());
                Assert.False(reloaded.Attribute("PRM#Drive|ATB#value").Modified);
                Assert.Equal("Manual", reloaded.Attribute("PRM#Drive|ATB#mode").AsString());
                // The sub-configuration is not persistent: its attribute keeps the model's value.
                Assert.Equal("DIRECT_MODE", reloaded.Attribute("CFG#ApplicativeStates|ATB#DtmMode").AsString());
                Assert.Empty(reloaded.Port.GetModel("Environment").GetGroup("All").GetParameters());
            }
        }
    }
}
