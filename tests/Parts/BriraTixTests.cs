using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Fortis system device's GetControlParameters (159), the internal service the technological
    /// kernel asks for the frame's control parameters: the device name from the project's tag, and
    /// the project topology when it holds a drive reference.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class BriraTixTests
    {
        private static string Environment(string tag) =>
            "<Model id='Environment'><Configuration id='ProjectInformation'><Attribute id='DtmTag' type='String' value='" + System.Security.SecurityElement.Escape(tag) + "'/></Configuration></Model>";

        private static string Topology(string reference) =>
            "<Model id='Topology'><Configuration id='System_Temp'><Configuration id='Drive_Temp'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_Reference' type='String' value='" + reference + "'/><Attribute id='Drive_Firmware Version' type='String' value='3.1'/>" +
            "<Attribute id='Drive_Family' type='String' value='APMStandard'/><Attribute id='Drive_IsStandardMode' type='String' value='YES'/>" +
            "</Parameter></Configuration></Configuration>" +
            "<Configuration id='OB1_Temp'><Parameter id='OB1_Identification'><Attribute id='OB1_Name' type='String' value='Ethernet'/></Parameter></Configuration></Model>";

        private static XmlDocument ControlParameters(string reference, string tag)
        {
            using (var kernel = new DriveModuleKernel(Topology(reference), DriveModuleKernel.DeviceParameters(), "<Service type='BriraTix.Common.GetControlParameters'/>",
                                                      string.Empty, environmentModel: Environment(tag)))
            {
                var document = new XmlDocument();
                document.LoadXml((string)kernel.Kernel.ServicesManager.ExecuteInternalService("GetControlParameters", string.Empty)[0]);
                Assert.True(kernel.Kernel.IsControlInterfacePlus);
                return document;
            }
        }

        private static string Value(XmlDocument document, string group, string id) =>
            document.SelectSingleNode("/CetControlParameters/ParameterGroup[@id='" + group + "']/Parameter[@id='" + id + "']/@value")?.Value;

        /// <summary>The control parameters name the device by its tag, cut to 16 characters, and add the project topology.</summary>
        [Fact]
        public void ControlParametersNameTheDeviceAndGiveTheProjectTopology()
        {
            XmlDocument document = ControlParameters("ATV-REF-1", "PumpStationNorth-Line2");
            Assert.Equal("PumpStationNorth", Value(document, "EthernetParameters", "DeviceName"));
            Assert.Equal("ATV-REF-1", Value(document, "TopologyParameters", "Drive_Reference"));
            Assert.Equal("3.1", Value(document, "TopologyParameters", "Drive_FirmwareVersion"));
            Assert.Equal("Ethernet", Value(document, "TopologyParameters", "OptionBoard1"));
            Assert.Equal("YES", Value(document, "TopologyParameters", "IsStandardMode"));
            Assert.Equal("APMStandard", Value(document, "TopologyParameters", "Drive_Family"));
        }

        /// <summary>A project with no drive reference gets no topology group; a short tag is kept whole.</summary>
        [Fact]
        public void AProjectWithNoDriveReferenceGivesNoTopology()
        {
            XmlDocument document = ControlParameters(string.Empty, "Pump1");
            Assert.Equal("Pump1", Value(document, "EthernetParameters", "DeviceName"));
            Assert.Null(document.SelectSingleNode("//ParameterGroup[@id='TopologyParameters']"));
        }

        /// <summary>A tag holding XML's special signs still gives well-formed control parameters that name the device by it.</summary>
        [Fact]
        public void ATagWithAnAmpersandOrApostropheNamesTheDevice()
        {
            XmlDocument document = ControlParameters("ATV-REF-1", "Pump & Fan's");
            Assert.Equal("Pump & Fan's", Value(document, "EthernetParameters", "DeviceName"));
        }
        /// <summary>The drive's RSTP support service reads the card version "1.1" as older than 1.15, so it keeps the
        /// legacy ring protocol (1) even where the machine's culture groups digits with a dot.</summary>
        [Fact]
        public void AnOldEthernetCardKeepsTheLegacyRingProtocolUnderAGermanCulture()
        {
            string environment = DriveModuleKernel.EnvironmentModel.Replace("<Configuration id='ApplicativeStates'>",
                "<Configuration id='AdditionnalStates'><Configuration id='CommunicationMode'><Parameter id='SupportRstpFunction'>" +
                "<Attribute id='value' type='Int32' value='0'/></Parameter></Configuration></Configuration><Configuration id='ApplicativeStates'>");
            using (var kernel = new DriveModuleKernel(Topology(string.Empty), DriveModuleKernel.DeviceParameters(), string.Empty,
                                                      "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#ExtraPM' port='ParametersManager'/>" +
                                                      "<Service type='BriraTix.RstpEthernet.EthernetRstpSupportService'/>", environmentModel: environment))
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                try
                {
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    Assert.Equal(true, kernel.Drive.ExecuteSynchronousDeviceService("EthernetRstpSupportService", "1.1", "16", false)[0]);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                Assert.Equal("1", kernel.Drive.ExtraDataParametersManager.GetAttribute(
                    "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#SupportRstpFunction|ATB#value").AsString());
            }
        }

        /// <summary>A drive that keeps answering an empty product code, outside recovery mode, is read three times and then given up.</summary>
        [Fact]
        public void AnEmptyProductCodeIsReadThreeTimesAtMost()
        {
            int reads = 0;
            // After ten reads the drive names itself, which ends the check however it counts.
            Func<byte[], byte[]> drive = frame => frame[0] != 0x03 ? null : ++reads < 10 ? new byte[] { 0x03, 0, 1, 0, 0 } : new byte[] { 0x03, 0, 1, 0, 2, (byte)'A', (byte)'T' };
            using (var kernel = new DriveModuleKernel(Topology(string.Empty), DriveModuleKernel.DeviceParameters(), string.Empty, string.Empty, drive,
                       "<Model id='Environment'><Configuration id='ApplicativeStates'><Attribute id='DeviceRecoveryMode' type='Boolean' value='false'/></Configuration></Model>"))
            {
                var service = (RENLAVO.SysDev.System.CheckForDrivePresenceService)Activator.CreateInstance(
                    typeof(BriraTix.Download.FortisDownloadProduct).Assembly.GetType("BriraTix.Connect.FortisCheckForDrivePresenceService"), kernel.SystemDevice);

                Assert.Null(service.GetDriveIdentifier());
                Assert.Equal(3, reads);
            }
        }

        /// <summary>The Fortis system's download warns first in an OK/Cancel box: OK starts the download, Cancel doesn't.</summary>
        [Theory]
        [InlineData("OK", true)]
        [InlineData("Cancel", false)]
        public void TheDownloadGoesOnOnlyWhenItsWarningIsAnsweredOk(string button, bool started)
        {
            Assert.Equal(started, ATVK2SystemServicesTests.DownloadStarted(typeof(BriraTix.Download.FortisDownloadProduct), button));
        }

        /// <summary>The Fortis system's instance data holds each drive that answers with its own Topology group.</summary>
        [Fact]
        public void TheInstanceDataHoldsEachDriveWithItsOwnTopology()
        {
            EachDeviceHoldsItsOwnTopology("BriraTix.Compare.LanratraGetCurrentInstanceData");
        }

        /// <summary>
        /// Asks the given system service for the instance data over three drives, Drive and Pump
        /// answering GetCurrentInstanceChildData, Card not: Drive and Pump each hold one Topology group.
        /// </summary>
        internal static void EachDeviceHoldsItsOwnTopology(string service)
        {
            string device = "<Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'><ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>";
            string childData = "<Service type='CommonDtmServices.InstanceData.GetCurrentInstanceChildData'/>";
            string model = DriveModuleKernel.DeviceParameters("C1CT=type='String' value='12'")
                .Replace("</Model>", "<Group id='AllParameters'><ParameterRef path='CFG#RAM|PRM#C1CT'/></Group></Model>");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), model, "<Service type='" + service + "'/>", childData, null, null,
                       "<Module id='DEV#Pump'>" + device + childData + "</Brick></Module><Module id='DEV#Card'>" + device + "</Brick></Module>"))
            {
                var document = new XmlDocument();
                document.LoadXml((string)kernel.SystemDevice.ExecuteSynchronousDeviceService("GetCurrentInstanceData", null)[0]);
                Assert.Equal(new[] { "Drive", "Pump" }, document.SelectNodes("/DTM/device/group[@id='Topology']/parameter[@id='C1CT'][@value='12']")
                    .Cast<XmlNode>().Select(parameter => ((XmlElement)parameter.ParentNode.ParentNode).GetAttribute("id")));
            }
        }
    }
}
