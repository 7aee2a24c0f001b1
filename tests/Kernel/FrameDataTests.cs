using System.IO;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using Jigfdt.Fdt100;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

namespace Dtm.Tests.Kernel
{
    /// <summary>A DTM's data set as the frame reaches it: export and import, compare and verify with another DTM, the item list.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class FrameDataTests
    {
        /// <summary>The kernel started by the frame, its drive chosen as a user chooses it (the device view's Edit topology).</summary>
        internal static DtmWrapper DtmWithItsDrive(global::Frame.Frame frame, DtmWrapper kernel)
        {
            Assert.NotNull(frame.StartDtm(kernel));
            EditTopologyTests.ChooseDrive(frame, kernel);
            return kernel;
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void ExportedDataSet_ImportedIntoANewDtm_GivesTheSameValues(System.Type kernelType)
        {
            DtmWrapper kernel = DtmWithItsDrive(new global::Frame.Frame(), (DtmWrapper)System.Activator.CreateInstance(kernelType));
            Assert.True(DriveParameter(kernel, "HMIS").ChangeFromString(this, "4", true));
            string file = Path.GetTempFileName();
            Assert.True(global::Frame.Frame.ExportFile(kernel, file));

            DtmWrapper imported = Started(new global::Frame.Frame(), kernelType);
            Assert.True(global::Frame.Frame.ImportFile(imported, file));
            File.Delete(file);

            Assert.Equal("4", DriveParameter(imported, "HMIS").AsString());
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel), "NSM")]
        [InlineData(typeof(AtsBasicDtmKernel), "R1")]
        public void Compare_ReportsAChangedValueAndNoneWhenNothingChanged_AndVerifyRefusesAValueOutOfRange(System.Type kernelType, string mnemonic)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = DtmWithItsDrive(frame, (DtmWrapper)System.Activator.CreateInstance(kernelType));
            DtmWrapper other = DtmWithItsDrive(frame, (DtmWrapper)System.Activator.CreateInstance(kernelType));

            Assert.Equal(new[] { true, true }, frame.CompareDtms(kernel, other));
            Assert.True(DriveParameter(other, mnemonic).ChangeFromString(this, "2", true));
            Assert.Equal(new[] { false, true }, frame.CompareDtms(kernel, other));
            Assert.Equal("2", KernelOf(kernel).ElementsProvider.GetElement<global::ParametersManager.Architecture.ParametersManagerBrick>(KernelOf(kernel).DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + mnemonic + "|ATB#CompareValue").AsString());

            // This DTM's parameter takes 0 to 1 only (where its manager checks ranges): the other's 2 does not fit it.
            Attribute value = (Attribute)DriveParameter(kernel, mnemonic);
            value.UpdateRange("+[0;1]");
            Assert.Equal(new[] { false, !value.Range.CheckRangeEnabled }, frame.CompareDtms(kernel, other));
        }

        [Fact]
        public void ItemListWrite_ChangesTheParameterItNames_AndKeepsOneOutOfRange()
        {
            DtmWrapper kernel = DtmWithItsDrive(new global::Frame.Frame(), new ATS48PlusDtmKernel());
            Assert.Contains("idRef=\"Drive.HMIS\"", kernel.GetItemList());
            ((Attribute)DriveParameter(kernel, "HMIS")).UpdateRange("+[0;5]");

            string written = kernel.Write("<FDT><DtmItemList><DtmItem idRef=\"Drive.HMIS\" value=\"5\"/><DtmItem idRef=\"Drive.LFT\" value=\"-1\"/></DtmItemList></FDT>");

            Assert.Equal("5", DriveParameter(kernel, "HMIS").AsString());
            Assert.Contains("idRef=\"Drive.LFT\" value=\"0\"", written);
            Assert.False(DriveParameter(kernel, "HMIS").ChangeFromString(this, "6", true));
            Assert.Contains("idRef=\"Drive.HMIS\" value=\"5\"", kernel.Read(string.Empty));
        }

        [Fact]
        public void TagGuiLabelAndControlParameters_AreAnsweredByTheDtm()
        {
            DtmWrapper kernel = new ATS48PlusDtmKernel();
            Assert.NotNull(new global::Frame.Frame().StartDtm(kernel));

            kernel.SetParameters(string.Empty, "<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmDevice fdt:tag=\"Pump 1\"/></FDT>");
            Assert.True(kernel.SetSystemGuiLabel("<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><SystemGuiLabel fdt:systemGuiLabel=\"Line 2\"/></FDT>"));

            ArchitectureLayer.Kernel.ArchitectureKernel architecture = KernelOf(kernel);
            Assert.Equal("Pump 1", architecture.ServicesManager.ExecuteInternalService("GetDtmTag", string.Empty)[0]);
            Assert.Equal("Line 2", architecture.ElementsProvider.GetElement<DevicesDomain.DeviceServicesBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.DeviceServices").SystemGuiLabel);
            kernel.GetControlParameters(string.Empty, out string controlParameters, out bool answered);
            Assert.True(answered);
            Assert.Contains("CetControlParameters", controlParameters);
        }
    }
}
