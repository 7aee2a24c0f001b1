using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CommonTools.IO;
using DllCheckSumManager;
using EDSParser.EDS;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The DTM's files: its data archive, the integrity checks and the CANopen data sheets.</summary>
    public class KernelFilesTests
    {
        private static readonly string BinFolder = Path.GetDirectoryName(typeof(FilesManager).Assembly.Location);

        [Fact]
        public void FilesManager_ReadsTheDataFolderFromTheArchive()
        {
            string archiveName = "test-" + Guid.NewGuid().ToString("N") + ".zip";
            string archivePath = Path.Combine(BinFolder, archiveName);
            using (Ionic.Zip.ZipFile archive = new Ionic.Zip.ZipFile())
            {
                archive.AddEntry("data/Config/a.xml", "<a/>");
                archive.Save(archivePath);
            }
            try
            {
                FilesManager files = new FilesManager("TEST", new object[] { true, archiveName, false, "TEST" });

                Assert.True(files.IsFileExistEx("./data/Config/a.xml"));
                Assert.False(files.IsFileExistEx("./data/Config/b.xml"));
                string[] extracted = files.ExtractFileToIsoLatedStorage(Path.Combine(files.DataFolderAbsolutePath, "./data/Config/a.xml"));
                Assert.Equal("<a/>", File.ReadAllText(extracted[0]));
                files.DeleteIsolatedStorageFile(extracted[1]);
                Assert.False(File.Exists(extracted[0]));
                Assert.Null(files.ExtractFileToIsoLatedStorage("./data/Config/b.xml"));
            }
            finally
            {
                File.Delete(archivePath);
            }
        }

        [Fact]
        public void FilesManager_DecompressesZippedSavedData()
        {
            MemoryStream zipped = new MemoryStream();
            using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress))
            {
                byte[] text = Encoding.UTF8.GetBytes("<SavedData>é</SavedData>");
                zip.Write(text, 0, text.Length);
            }

            Assert.Equal("<SavedData>é</SavedData>", FilesManager.Decompress(Convert.ToBase64String(zipped.ToArray())));
        }

        [Fact]
        public void DllCheckSum_FailsAChangedFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string tool = Path.Combine(folder, "minizip.exe");
                File.WriteAllText(tool, "tool");
                byte[] key;
                using (SHA256 sha = SHA256.Create())
                {
                    key = sha.ComputeHash(Encoding.UTF8.GetBytes("tool"));
                }
                ValidateDllCheckSum check = new ValidateDllCheckSum();
                Assert.True(check.ValidateChecksum(tool, new List<byte[]> { new byte[32], key }));
                File.WriteAllText(tool, "changed");
                Assert.False(check.ValidateChecksum(tool, new List<byte[]> { key }));

                Assert.True(check.ValidateThirdPartyDll(folder));
                File.WriteAllText(Path.Combine(folder, "Newtonsoft.Json.dll"), "changed");
                Assert.False(check.ValidateThirdPartyDll(folder));
                Assert.True(check.ValidateThirdPartyDll(BinFolder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EdsParser_EvaluatesNodeIdsAndGeneratesProcessChannels()
        {
            const string eds = "[DeviceInfo]\nLSS_Supported=1\nBaudRate_125=1\nBaudRate_500=1\nBaudRate_1000=0\n"
                + "[1800]\nParameterName=TPDO1\nSubNumber=2\n[1800sub1]\nParameterName=COB-ID\nDefaultValue=$NODEID+0x180\n"
                + "[2001]\nParameterName=Speed\nDefaultValue=0x10\nPDOMapping=1\n[2002]\nParameterName=Mode\nPDOMapping=0\n";

            EDSParser.EDSFile file = new EDSParser.EDSParser().Parse(eds, null);
            Dictionary<string, string> channels = new Dictionary<string, string>();
            new EDSParser.EDSParser().GenerateProcessChannels(file, channels, 5);

            Assert.True(file.ProductReference.LssSupported);
            Assert.Equal(new uint[] { 125, 500 }, file.ProductReference.SupportedBaudrates);
            bool dependsOnNodeId;
            Assert.Equal("389", file.GetCANobject(0x1800, 1).GetAttribute("DefaultValue", 5, out dependsOnNodeId));
            Assert.True(dependsOnNodeId);
            Assert.Equal("16", file.GetCANobject(0x2001, 0).GetAttribute("DefaultValue", 5));
            Assert.Equal("TPDO1", file.ObjectsDictionary[0x1800].GetAttribute("ParameterName", 5));
            Assert.Equal(new[] { "05_2001_00" }, channels.Keys.ToArray());
            Assert.Equal(new List<string> { "05_2001_00" }, file.GetCANobject(0x2001, 0).GetLinkedProcessChannels());
            Assert.Empty(file.GetCANobject(0x2002, 0).GetLinkedProcessChannels());
        }
    }
}
