using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ATVK2DtmKernelPresenters.MyDevice;
using ATVK2DtmKernelPresenters.ReferenceFilterRules.RuleFactory;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using K2Dtm.Common.TopologyDataModel;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATVK2 device page (148) served through the GUI manager, and the reference filter rules of its topology panel.</summary>
    public class ATVK2DtmKernelPresentersTests : IDisposable
    {
        private const string Identification = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#";
        private const string TopologyModel =
            "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_SIZE' value='2A'/><Attribute id='Drive_Reference' value='ATH600U07N4Z'/>" +
            "</Parameter></Configuration></Configuration></Model>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "Atvk2DevicePage" + Guid.NewGuid().ToString("N"));
        private ArchitectureKernel kernel;

        private GUIManagerBrick Load(string topologyModel = TopologyModel)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), topologyModel);
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='MyDevice' type='" + typeof(PanelContainer).FullName + "' presenter='" + typeof(K2MyDeviceBusinessPresenter).FullName + "'/>" +
                "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("K2", folder, new FilesManager("Atvk2DevicePageTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<GUIManagerBrick>("K2#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
        }

        private void Change(string attribute, string value)
        {
            Assert.True(kernel.ElementsProvider.GetElement<ParametersManagerBrick>("K2#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute(Identification + attribute).ChangeFrom(this, value));
        }

        /// <summary>The device page shows the picture of the drive's frame size (low or high power) and of its reference (ending in Z or not).</summary>
        [Fact]
        public void DevicePage_ShowsThePictureOfTheDriveSizeAndReference()
        {
            GUIManagerBrick guiManager = Load();
            string picture = null;
            guiManager.DtmSpecificEventOccured += events =>
            {
                foreach (NotificationLinkedPropertyChanged changed in events.OfType<NotificationLinkedPropertyChanged>().Where(e => e.PropertyName == "DeviceBitmap"))
                {
                    picture = (string)changed.PropertyValue;
                }
            };
            Assert.NotNull(guiManager.GetBusinessPresenter("MyDevice"));

            Change("Drive_Reference", "ATH600U15N4Z");
            Assert.Equal(@"Bitmaps\ATVK2\ATH600_IoP_S2B_IP20_LHP_N4Z.png", picture);
            Change("Drive_SIZE", "4");
            Assert.Equal(@"Bitmaps\ATVK2\ATH600_IoP_S4_IP00_HHP_N4Z.png", picture);
            // Only an upper-case trailing Z selects the Z pictures.
            Change("Drive_Reference", "ATH600D30N4z");
            Assert.Equal(@"Bitmaps\ATVK2\ATH600_IoP_S4_IP21_HHP_N4.png", picture);
            // A size in neither list gives no picture.
            Change("Drive_SIZE", "9");
            Assert.Equal(string.Empty, picture);
        }

        /// <summary>A drive identification without a frame size still opens the device page.</summary>
        [Fact]
        public void DevicePage_OpensForADriveWithoutAFrameSize()
        {
            GUIManagerBrick guiManager = Load(TopologyModel.Replace("<Attribute id='Drive_SIZE' value='2A'/>", string.Empty));
            Assert.NotNull(guiManager.GetBusinessPresenter("MyDevice"));
        }

        private static ReferenceInfo Reference(string reference, string voltage, string power)
        {
            return new ReferenceInfo { Reference = reference, ThreePhase = voltage, Power = power, IP = "IP21", Current = "1A", HP = "1HP" };
        }

        /// <summary>
        /// Choosing a reference of the current firmware gives the topology that reference's
        /// supply voltage, whatever voltage was chosen before; a reference of another firmware is
        /// unknown and leaves the voltage as it was.
        /// </summary>
        [Theory]
        [InlineData("1.0", "ATH600U07N4", "380-480V")]
        [InlineData("1.0", "ATH600U07M3", "200-240V")]
        [InlineData("2.0", "ATH600U07M3", "600V")]
        public void ChoosingAReference_TakesItsSupplyVoltage(string firmware, string reference, string voltage)
        {
            var collection = new FamilyFirmwareReferenceInfoCollection
            {
                FirmwareReferenceInfoCollection = new List<FirmWareReferenceInfo>
                {
                    new FirmWareReferenceInfo
                    {
                        Family = "ATH6xx", FirmWareVersionInfo = new List<string> { "1.0" },
                        ReferenceInfoCollection = new List<ReferenceInfo> { Reference("ATH600U07N4", "380-480V", "0.75kW"), Reference("ATH600U07M3", "200-240V", "0.75kW") }
                    }
                }
            };
            var topology = new TopologyModel { CurrentFirmwareVersion = firmware, CurrentVoltage = "600V", CurrentReference = reference };
            new ReferenceFilteringRulesFactory(topology, collection).GetRulesManager().ExecuteRuleContext("ReferenceRuleContext");
            Assert.Equal(voltage, topology.CurrentVoltage);
        }

        /// <summary>Each reset of the topology offers the firmware versions in the same order and chooses the same one, whose sort keys tie.</summary>
        [Fact]
        public void ResettingTheTopologyTwice_ChoosesTheSameFirmware()
        {
            var collection = new FamilyFirmwareReferenceInfoCollection
            {
                FirmwareReferenceInfoCollection = new List<FirmWareReferenceInfo>
                {
                    new FirmWareReferenceInfo
                    {
                        Family = "ATH6xx", FirmWareVersionInfo = new List<string> { "V1.0", "V1.0IE" },
                        ReferenceInfoCollection = new List<ReferenceInfo> { Reference("ATH600U07N4", "380-480V", "0.75kW") }
                    }
                }
            };
            var topology = new TopologyModel();
            var rules = new ReferenceFilteringRulesFactory(topology, collection).GetRulesManager();
            rules.ExecuteRuleContext("ResetTopologyRuleContext");
            Assert.Equal("V1.0IE", topology.CurrentFirmwareVersion);
            rules.ExecuteRuleContext("ResetTopologyRuleContext");
            Assert.Equal("V1.0IE", topology.CurrentFirmwareVersion);
            Assert.Equal(new List<string> { "V1.0IE", "V1.0" }, topology.AvailableFirmwareVersions);
        }

        /// <summary>A rating chosen in HP is kept, in kW, when the user switches the unit of a loaded topology to kW.</summary>
        [Fact]
        public void SwitchingTheUnitFromHpToKw_KeepsTheChosenRating()
        {
            var collection = new FamilyFirmwareReferenceInfoCollection
            {
                FirmwareReferenceInfoCollection = new List<FirmWareReferenceInfo>
                {
                    new FirmWareReferenceInfo
                    {
                        Family = "ATH6xx", FirmWareVersionInfo = new List<string> { "1.0" },
                        ReferenceInfoCollection = new List<ReferenceInfo> { Reference("ATH600U07N4", "380-480V", "0.75kW") }
                    }
                }
            };
            var topology = new TopologyModel { CurrentFirmwareVersion = "1.0", PreviousPowerUnitType = "HP", PowerRatingUnitType = "kW", CurrentPowerRating = "1HP" };
            new ReferenceFilteringRulesFactory(topology, collection).GetRulesManager().ExecuteRuleContext("PowerRuleContextOnChangeOfUnits");
            Assert.Equal(new List<string> { "0.75kW" }, topology.AvailablePowerRating);
            Assert.Equal("0.75kW", topology.CurrentPowerRating);
        }

        public void Dispose()
        {
            kernel?.Release();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
