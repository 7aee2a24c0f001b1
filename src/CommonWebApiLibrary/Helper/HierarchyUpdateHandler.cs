/*
 * Sends the given list of asset updates as a JSON array in a PUT request, leaving out null
 * properties.
 */
using CommonDtmShared.PanelBuilder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CommonWebApiLibrary.Helper
{
    public class HierarchyUpdateHandler : ApmBaseRequestHandler
    {
        private List<UpdateAssetInfo> _assetUpdateList;
        protected override string HttpVerb { get; set; } = "PUT";

        public HierarchyUpdateHandler(List<UpdateAssetInfo> updateInfoModels)
        {
            _assetUpdateList = new List<UpdateAssetInfo>();
            // The caller's list is stored by reference, so changes made to it before ExecuteAction
            // runs are included in the body. The list allocated above is discarded.
            _assetUpdateList = updateInfoModels;
        }

        public override string PrepareRequest()
        {
            string requestString = string.Empty;
            try
            {
                // A null or empty list gives an empty string rather than "[]", and ExecuteAction
                // still sends it because only null stops the send.
                if (_assetUpdateList != null && _assetUpdateList.Count > 0)
                {
                    requestString = JsonConvert.SerializeObject(_assetUpdateList, Formatting.None, new JsonSerializerSettings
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
