using System.IO;
using System.Xml;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The DTM's documentation as the frame prints it (--documentation): the topology table and the drive's parameter tables.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class DocumentationTests
    {
        private static XmlElement Content(DtmWrapper kernel)
        {
            string file = Path.GetTempFileName();
            Assert.True(global::Frame.Frame.WriteDocumentation(kernel, file));
            XmlDocument documentation = new XmlDocument();
            documentation.Load(file);
            File.Delete(file);
            return (XmlElement)documentation.SelectSingleNode("//d:Content", Namespaces);
        }

        /// <summary>The documentation's namespace, which the tables in its content take too, under the prefix d.</summary>
        private static readonly XmlNamespaceManager Namespaces = new XmlNamespaceManager(new NameTable());

        static DocumentationTests()
        {
            Namespaces.AddNamespace("d", "x-schema:DocumentationSchema.xml");
        }

        private static string Cell(XmlElement content, string parameter, string column)
        {
            return ((XmlElement)content.SelectSingleNode("d:ParameterTable/d:Parameter[@id='" + parameter + "']/d:Attribute[@colId='" + column + "']", Namespaces)).GetAttribute("value");
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void WithADrive_TheDocumentationHoldsTheTopologyAndTheDriveParametersWithTheirValues(System.Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = (DtmWrapper)System.Activator.CreateInstance(kernelType);
            Assert.NotNull(frame.StartDtm(kernel));
            string reference = EditTopologyTests.ChooseDrive(frame, kernel);
            Assert.True(DriveParameter(kernel, "HMIS").ChangeFromString(this, "4", true));

            XmlElement content = Content(kernel);

            Assert.Single(content.SelectNodes("d:TopologyTable", Namespaces));
            Assert.NotEmpty(content.SelectNodes("d:TopologyTable/d:TopologyInfo[@value='" + reference + "']", Namespaces));
            Assert.Single(content.SelectNodes("d:ParameterTable", Namespaces));
            Assert.Equal("4", Cell(content, "HMIS", "CurrentValue"));
            Assert.Equal("HMIS", Cell(content, "HMIS", "Code"));
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void WithNoDrive_TheDocumentationHoldsTheTopologyAlone(System.Type kernelType)
        {
            XmlElement content = Content(StartedKernel((DtmWrapper)System.Activator.CreateInstance(kernelType)));

            Assert.Single(content.SelectNodes("d:TopologyTable", Namespaces));
            Assert.Empty(content.SelectNodes("d:ParameterTable", Namespaces));
        }
    }
}
