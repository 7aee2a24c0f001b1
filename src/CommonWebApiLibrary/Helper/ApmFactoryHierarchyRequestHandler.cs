/*
 * Builds the factory registration body for a panel: a root node of installation type Panel,
 * identified by the panel serial number and commercial reference. Its only child is the product
 * hierarchy produced by HierarchyRequestHandler. Null properties are omitted from the JSON, and
 * any exception yields an empty string.
 */
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Model.RequestInfo;
using Newtonsoft.Json;
using System;

namespace CommonWebApiLibrary.Helper
{
    public class ApmFactoryHierarchyRequestHandler : HierarchyRequestHandler
    {
        private ApmInfoModel _apmModel;

        public ApmFactoryHierarchyRequestHandler(ApmInfoModel apmModel) : base(apmModel)
        {
            _apmModel = apmModel;
        }

        public override string PrepareRequest()
        {
            string requestString = string.Empty;
            try
            {
                var ApmFactoryAssetHierarchy = new ApmFactoryAssetHierarchy();
                ApmFactoryAssetHierarchy.identification = CreateBrickIdentification(_apmModel?.RegistrationInfo?.PanelInfo?.PanelSerialNo, _apmModel?.RegistrationInfo?.PanelInfo?.PanelCommRef);
                ApmFactoryAssetHierarchy.installationType = "Panel";


                // The base call must run first because it fills _assetHierarchy as a side effect.
                // Its returned JSON is only checked for being non-empty, and an empty result
                // leaves the panel without children.
                if (!string.IsNullOrEmpty(base.PrepareRequest()))
                {
                    ApmFactoryAssetHierarchy.children.Add(_assetHierarchy);
                }

                requestString = JsonConvert.SerializeObject(ApmFactoryAssetHierarchy, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
            catch (Exception)
            {
            }
            return requestString;
        }
    }
}
