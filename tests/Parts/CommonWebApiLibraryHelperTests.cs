using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Helper;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The asset web API helpers (073): a cached access token, then bodies of asset calls sent to
    /// a loopback server, and the dialog message each reply status maps to.
    /// </summary>
    public class CommonWebApiLibraryHelperTests
    {
        /// <summary>A loopback HTTP server that records each request and answers it with a given status and body.</summary>
        private sealed class Loopback : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Seen = new List<string>();
            public string Url { get; }

            public Loopback(int status, string body)
            {
                Url = "http://127.0.0.1:" + FreePort() + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = _listener.GetContext(); } catch (Exception) { return; }
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            lock (Seen) Seen.Add(context.Request.HttpMethod + " " + context.Request.Headers["Authorization"] + " " + reader.ReadToEnd());
                        }
                        var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = status;
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void AnAssetSwapIsSentWithTheCachedAccessToken()
        {
            using (var tokens = new Loopback(200, "{\"access_token\":\"abc\",\"token_type\":\"Bearer\",\"expires_in\":\"3600\"}"))
            using (var assets = new Loopback(200, "{}"))
            {
                string token = ApigeeAuthorizationHelper.Instance.GetValidAccessToken(tokens.Url, new[] { "id", "secret" }, 5000);
                Assert.Equal(token, ApigeeAuthorizationHelper.Instance.GetValidAccessToken(tokens.Url, new[] { "id", "secret" }, 5000));

                var reply = new HierarchySwapHandler("ATV6A0C11Q4", "8B1234").ExecuteAction(assets.Url, token);

                Assert.Equal("Bearer abc", token);
                Assert.Equal(new[] { "POST  grant_type=client_credentials&client_id=id&client_secret=secret" }, tokens.Seen);
                Assert.Equal(new List<string> { "200", "{}" }, reply);
                Assert.StartsWith("PUT Bearer abc {\"commRef\":\"ATV6A0C11Q4\",\"serialNumber\":\"8B1234\",\"swapComments\":\"Asset Swapped\"", assets.Seen[0]);
            }
        }

        [Fact]
        public void AFailedCallCarriesTheDialogMessageOfItsStatus()
        {
            using (var assets = new Loopback(404, "{}"))
            {
                var reply = new HierarchySwapHandler("R", "S").ExecuteAction(assets.Url, "Bearer t");
                Assert.Equal(4, reply.Count);
                Assert.Equal("404", reply[0]);
                Assert.Equal(new[] { "InformationDialog", "The asset was not found in the asset service." }, reply.GetRange(2, 2));
            }

            // No server answers: the status slot reads "Timeout" and the exception message follows.
            var none = new HierarchySwapHandler("R", "S").ExecuteAction("http://127.0.0.1:" + FreePort() + "/", "Bearer t");
            Assert.Equal(2, none.Count);
            Assert.Equal("Timeout", none[0]);

            var handler = new HttpResponseHandler();
            Assert.Empty(handler.ResponseHandler("200", null));
            Assert.Equal("An unexpected error occurred while contacting the asset service.", handler.ResponseHandler("Timeout", null)[1]);
            Assert.Empty(handler.ResponseHandler("207", new List<string> { "207" }));
            string partial = handler.ResponseHandler("207", new List<string> { "207",
                "{\"Data\":[{\"Reason\":\"x\",\"Input\":{\"Identification\":{\"assetId\":{\"serialNumber\":\"S1\"},\"productTypeId\":{\"commRef\":\"R1\"}}}}]}" })[1];
            Assert.Contains("Commercial Reference - R1 , Serial Number - S1", partial);
        }

        [Fact]
        public void ARegistrationWithABadUrlReportsItsError()
        {
            var helper = new RegistrationHelper("Bearer t", new ApmInfoModel(), "PRE_PRODUCTION", null);
            Assert.Throws<UriFormatException>(() => helper.PrepareRequest("no url"));
        }

        [Fact]
        public void AProductHierarchyListsBricksThenAfeModulesThenTheBrakingUnit()
        {
            var model = new ApmInfoModel();
            var device = model.RegistrationInfo.DeviceInfo;
            device.ParentSerialNo = "P1";
            device.ParentReference = "PR";
            device.Family = "ApmLowHarmonic";
            device.BrickInfoList = new List<BrickInfo> { new BrickInfo { BrickSerialNo = "B1", BrickReference = "BR", AfeModule = new AfeModuleInfo { SerialNo = "A1", Reference = "AR" } } };
            device.IsBURequired = true;
            device.BuModuleInfo = new BUModuleInfo { SerialNo = "U1", Reference = "UR", BuPowerModuleReference = "DR", BuPowerModuleSerialNo = new List<string> { "D1", null } };
            model.RegistrationInfo.PanelInfo = new PanelInfo { PanelSerialNo = "N1", PanelCommRef = "NR" };

            string json = new ApmFactoryHierarchyRequestHandler(model).PrepareRequest();

            Assert.Equal("{\"identification\":{\"assetId\":{\"serialNumber\":\"N1\"},\"productTypeId\":{\"commRef\":\"NR\"}},\"installationType\":\"Panel\",\"children\":[" +
                "{\"identification\":{\"assetId\":{\"serialNumber\":\"P1\"},\"productTypeId\":{\"commRef\":\"PR\"}},\"installationType\":\"Product\",\"children\":[" +
                "{\"installationType\":\"Equipment\",\"identification\":{\"assetId\":{\"serialNumber\":\"B1\"},\"productTypeId\":{\"commRef\":\"BR\"}},\"children\":[]}," +
                "{\"installationType\":\"Equipment\",\"identification\":{\"assetId\":{\"serialNumber\":\"A1\"},\"productTypeId\":{\"commRef\":\"AR\"}},\"children\":[]}," +
                "{\"installationType\":\"Equipment\",\"identification\":{\"assetId\":{\"serialNumber\":\"U1\"},\"productTypeId\":{\"commRef\":\"UR\"}},\"children\":[" +
                "{\"installationType\":\"Digital Module\",\"identification\":{\"assetId\":{\"serialNumber\":\"D1\"},\"productTypeId\":{\"commRef\":\"DR\"}}}]}]}]}", json);
        }

        [Fact]
        public void ThePlantCodeGivesTheErpPlantIdAndAnUnknownCodeNone()
        {
            var model = new ApmInfoModel();
            model.RegistrationInfo.PlantDetails = new PlantDetails { PlantCode = "EL", PlantName = "Plant" };
            Assert.Contains("\"erpPlantId\":\"AT05\",\"plantName\":\"Plant\"", new ApmPlantDetailsRequestHandler(model).PrepareRequest());
            model.RegistrationInfo.PlantDetails.PlantCode = "ZZ";
            Assert.Contains("\"erpPlantId\":\"\"", new ApmPlantDetailsRequestHandler(model).PrepareRequest());
        }
    }
}
