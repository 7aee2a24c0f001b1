using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using K2Dtm.Common.TopologyDataModel;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>A catalog type from outside the DTM.</summary>
    [Serializable]
    public class ForeignCatalog : FamilyFirmwareReferenceInfoCollection
    {
    }

    /// <summary>The K2 reference catalog (047), read from the DTM's data folder (beside its binaries).</summary>
    [Collection("TopologyFiles")]
    public class K2DtmCommonTests
    {
        private static ReadFirmwareReferenceConfiguration Catalog(object content, string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (Stream stream = File.Create(file))
            {
                new BinaryFormatter().Serialize(stream, content);
            }
            return new ReadFirmwareReferenceConfiguration(new ArchitectureKernel("DOM", ".", new FilesManager("K2DtmCommonTests", null)));
        }

        private static readonly string CatalogFile = Path.Combine(Path.GetDirectoryName(typeof(FilesManager).Assembly.Location), "data", "TopologyFiles", "ReferenceFilterConfiguration");

        private static ReferenceInfo Reference(string reference, string current, string ncv)
        {
            return new ReferenceInfo { Reference = reference, Current = current, NCV = ncv, VCAL = "V4" };
        }

        [Fact]
        public void TheCatalogAnswersTheReferencesOfADriveRatingAndTheirFirmwares()
        {
            var pumps = new FirmWareReferenceInfo { Family = "Pumps", FirmWareVersionInfo = new List<string> { "1.2" } };
            pumps.ReferenceInfoCollection.Add(Reference("R-075", "2.2", "N1"));
            pumps.ReferenceInfoCollection.Add(Reference("R-150", "4.1", "N2"));
            var fans = new FirmWareReferenceInfo { Family = "Fans", FirmWareVersionInfo = new List<string> { "2.0" } };
            fans.ReferenceInfoCollection.Add(Reference("F-075", "2.3", "N1"));
            var collection = new FamilyFirmwareReferenceInfoCollection();
            collection.FirmwareReferenceInfoCollection.Add(pumps);
            collection.FirmwareReferenceInfoCollection.Add(fans);
            string file = CatalogFile;
            try
            {
                var catalog = Catalog(collection, file);

                Assert.Equal(new[] { "R-075", "F-075" }, catalog.GetMatchingReference("N1", "V4").Keys);
                Assert.Equal("4.1", catalog.GetMaxCurrentForReference("R-150"));
                Assert.Equal(new[] { "1.2", "2.0" }, catalog.GetSupportedFirmwareVersions());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ACatalogNamingAForeignTypeIsRefused()
        {
            string file = CatalogFile;
            try
            {
                var foreign = new ForeignCatalog();
                foreign.FirmwareReferenceInfoCollection.Add(new FirmWareReferenceInfo { ReferenceInfoCollection = { Reference("R-075", "2.2", "N1") } });
                var catalog = Catalog(foreign, file);

                Assert.Null(catalog.LoadFirmwareReferenceConfiguration());
                Assert.Empty(catalog.GetMatchingReference("N1", "V4"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
