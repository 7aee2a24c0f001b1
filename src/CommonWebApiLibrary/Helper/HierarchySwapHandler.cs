/*
 * Builds the body of a PUT request that records an asset swap. The body holds the commercial
 * reference and serial number given to the constructor, the fixed comment "Asset Swapped" and
 * today's date. Any exception yields an empty string, which ExecuteAction still sends.
 */
using CommonWebApiLibrary.Model.RequestInfo;
using Newtonsoft.Json;
using System;

namespace CommonWebApiLibrary.Helper
{
    public class HierarchySwapHandler : ApmBaseRequestHandler
    {
        private string _commReference = string.Empty;
        private string _serialNumber = string.Empty;
        private AssetSwapInfoModel _assetSwapInfoModel;
        private const string DateFormat = "yyyy-MM-dd";
        private const string SwapComments = "Asset Swapped";

        protected override string HttpVerb { get; set; } = "PUT";

        public HierarchySwapHandler(string commReference, string serialNumber)
        {
            _commReference = commReference;
            _serialNumber = serialNumber;
        }

        public override string PrepareRequest()
        {
            string requestString = string.Empty;
            try
            {
                _assetSwapInfoModel = new AssetSwapInfoModel();
                _assetSwapInfoModel.commRef = _commReference;
                _assetSwapInfoModel.serialNumber = _serialNumber;
                _assetSwapInfoModel.swapComments = SwapComments;
                // Local machine date, not UTC, with a four-digit year and a two-digit month and
                // day separated by hyphens.
                _assetSwapInfoModel.swapDate = DateTime.Now.ToString(DateFormat);
                if (_assetSwapInfoModel != null)
                {
                    requestString = JsonConvert.SerializeObject(_assetSwapInfoModel, Formatting.None, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                    });
                }
            }
            catch (Exception)
            {
            }
            return requestString;
        }
    }
}
