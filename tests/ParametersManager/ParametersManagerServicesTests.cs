using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.ParametersManager
{
    /// <summary>The environment parameters manager, owning the parameters manager services as a device brick does.</summary>
    public class OwningParametersManagerBrick : ParametersManagerBrick, IServiceOwner
    {
    }

    /// <summary>The services as a product refines them: its own edits of custom parameters are queued, and written through the brick that owns them.</summary>
    public class CustomParametersManagerServices : ParametersManagerServices
    {
        public CustomParametersManagerServices(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            DeviceBrickId = "SystemDeviceModule.CD.ExtraData.ParameterModel";
        }

        public void Edited(ICustomParameter parameter) => ManageBlockedMode(parameter, "Value", true);
    }

    /// <summary>A device's WriteSynchronizedParameters service that records what it is sent and refuses the parameters it is told to.</summary>
    public class RecordingWriteService : SynchronousService
    {
        public readonly List<ICustomParameter> Written = new List<ICustomParameter>();
        public List<ICustomParameter> Refused = new List<ICustomParameter>();

        public RecordingWriteService(IServiceOwner serviceOwner) : base("WriteSynchronizedParameters", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            this.Written.AddRange((List<ICustomParameter>)arguments[0]);
            return new object[] { this.Refused.Count == 0, this.Refused };
        }
    }

    public class ParametersManagerServicesTests
    {
        private const string Environment =
            "<Model id='Environment'>" +
            "  <Configuration id='States'><Configuration id='ApplicativeStates'>" +
            "    <Attribute id='DtmMode' value='BLOCKED_MODE'/><Attribute id='IsEditing' type='Boolean' value='false'/>" +
            "    <Parameter id='Synchronized'><Attribute id='value' value='NO'/></Parameter>" +
            "  </Configuration></Configuration>" +
            "  <Configuration id='RAM' persistent='true' persistentAttributes='value'>" +
            "    <Parameter id='ACC' persisted='true'><Attribute id='value' type='Int16' value='3' range='+[0;100]'/></Parameter>" +
            "  </Configuration>" +
            "</Model>";

        private readonly ArchitectureKernel kernel;
        private readonly OwningParametersManagerBrick brick;
        private readonly List<string> events = new List<string>();
        private bool validate = true;

        public ParametersManagerServicesTests()
        {
            this.kernel = new ArchitectureKernel("DOM", ".", new FilesManager("ParametersManagerServicesTests", null));
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='Dtm.Tests.ParametersManager.OwningParametersManagerBrick'/>" +
                "</Module></Modules>");
            this.kernel.LoadModules(modules);
            this.brick = this.kernel.ElementsProvider.GetElement<OwningParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            this.brick.parameterManagerPort.LoadModelFromResource(Environment, null);

            ServicesManager services = (ServicesManager)this.kernel.ServicesManager;
            services.RegisterService(new ParametersManagerServices(this.brick));
            services.ExternalServicesHandler = (id, arguments) => new object[] { this.validate };
            services.EventNotified += (id, arguments) => this.events.Add(id);
        }

        private object Run(params object[] arguments)
        {
            return this.kernel.ServicesManager.ExecuteInternalService("ParametersManagerServices", this.brick, arguments)[0];
        }

        private IAttribute Attribute(string path) => this.brick.parameterManagerPort.GetAttribute("MDL#Environment|" + path);

        /// <summary>A user edit in blocked mode, reported by the manager to its services, waits until applied or cancelled.</summary>
        private IAttribute Edit(string value)
        {
            IAttribute acc = this.Attribute("CFG#RAM|PRM#ACC|ATB#value");
            Assert.Equal(true, this.Run(PMServicesType.WriteEditModeValueToAttribute, acc, value));
            Assert.True(acc.Modified);
            Assert.True(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());
            return acc;
        }

        [Fact]
        public void BlockedModeEditIsAppliedThenAnotherIsCancelled()
        {
            IAttribute acc = this.Edit("7");
            Assert.Equal(true, this.Run(PMServicesType.OnApplyActionRequest));
            Assert.False(acc.Modified);
            Assert.Equal("7", acc.PersistedValueAsString());
            Assert.False(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());
            Assert.Contains("SaveRequest", this.events);

            this.Edit("9");
            Assert.Equal(true, this.Run(PMServicesType.OnCancelActionRequest));
            Assert.Equal("7", acc.AsString());
            Assert.False(acc.Modified);
            Assert.False(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());
        }

        [Fact]
        public void ApplyRefusedByTheFrameKeepsTheEditPending()
        {
            IAttribute acc = this.Edit("7");
            this.validate = false;
            Assert.Equal(false, this.Run(PMServicesType.OnApplyActionRequest));
            Assert.True(acc.Modified);
            Assert.Equal("3", acc.PersistedValueAsString());
            Assert.DoesNotContain("SaveRequest", this.events);

            // Out of range edits are refused before anything is queued.
            Assert.Equal(false, this.Run(PMServicesType.WriteEditModeValueToAttribute, acc, "500"));
            Assert.Equal(false, this.Run(PMServicesType.IsValueInRangeOfAttribute, acc, "500"));
            Assert.Equal(true, this.Run(PMServicesType.IsValueInRangeOfAttribute, acc, "50"));
        }

        [Fact]
        public void OnlineApplyWritesTheEditedCustomParametersAndKeepsARefusedOnePending()
        {
            this.brick.parameterManagerPort.LoadModelFromResource(
                "<Model id='Net'><Configuration id='RAM'>" +
                "<Parameter id='IPA' class='ParametersManager.Valorizations.Parameters.CustomEthernetParameter'><Attribute id='Value' value='0'/></Parameter>" +
                "<Parameter id='IPB' class='ParametersManager.Valorizations.Parameters.CustomEthernetParameter'><Attribute id='Value' value='0'/></Parameter>" +
                "</Configuration></Model>", null);
            var ipa = (CustomParameter)this.brick.parameterManagerPort.GetModel("Net").GetConfiguration("RAM").GetParameter("IPA");
            var ipb = (CustomParameter)this.brick.parameterManagerPort.GetModel("Net").GetConfiguration("RAM").GetParameter("IPB");
            var services = new CustomParametersManagerServices(this.brick);
            var device = new RecordingWriteService(this.brick) { Refused = new List<ICustomParameter> { ipb } };
            ((ServicesManager)this.kernel.ServicesManager).RegisterService(services);
            ((ServicesManager)this.kernel.ServicesManager).RegisterService(device);
            this.Attribute("CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value").ChangeFromString(this, "YES", true);
            foreach (CustomParameter parameter in new[] { ipa, ipb })
            {
                Assert.True(parameter.SetAttributeValue("Value", "1", false));
                services.Edited(parameter);
            }

            Assert.Equal(false, this.Run(PMServicesType.OnApplyActionRequest));
            Assert.Equal(new ICustomParameter[] { ipa, ipb }, device.Written);
            Assert.False(ipa.HasModifiedAttributes());
            Assert.Equal("1", ipa.GetAttribute("Value").PersistedValueAsString());
            Assert.True(ipb.HasModifiedAttributes());
            Assert.True(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());

            // Once the device takes it, the refused edit is applied too.
            device.Refused.Clear();
            Assert.Equal(true, this.Run(PMServicesType.OnApplyActionRequest));
            Assert.False(ipb.HasModifiedAttributes());
            Assert.False(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());
        }

        [Fact]
        public void GroupContentChangeIsCancelledWithTheEdits()
        {
            this.brick.parameterManagerPort.LoadModelFromResource(
                "<Model id='Lists'><Configuration id='RAM' persistent='true'><Parameter id='DEC'/></Configuration>" +
                "<Group id='MyMenu' persistent='true'/></Model>", null);
            global::ParametersManager.Valorizations.Groups.IGroup menu = this.brick.parameterManagerPort.GetModel("Lists").GetGroup("MyMenu");
            menu.AddParameter(this.brick.parameterManagerPort.GetModel("Lists").GetConfiguration("RAM").GetParameter("DEC"));
            Assert.True(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());

            Assert.Equal(true, this.Run(PMServicesType.OnCancelActionRequest));
            Assert.Empty(menu.GetParameters());
            Assert.False(this.Attribute("CFG#States|CFG#ApplicativeStates|ATB#IsEditing").AsBoolean());
        }
    }
}
