/*
 * Builds the body that records a panel's manufacturing plant: one asset with the panel's
 * identification and plant details, whose ERP plant id is looked up from the plant code. The model
 * is read without null checks, so a missing RegistrationInfo, PanelInfo or PlantDetails throws and
 * PrepareRequest returns an empty string.
 */
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Model.RequestInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CommonWebApiLibrary.Helper
{
    public class ApmPlantDetailsRequestHandler : ApmBaseRequestHandler
    {
        
        private const string PlantCodeEN = "EL";
        private const string PlantCodeID = "ID";

        private const string ErpIdAT05 = "AT05";
        private const string ErpIdXA01 = "XA01";

        private AssetPlantInfo _assetPlantInfo;
        private ApmInfoModel _apmModel;
        private const string PlantCodeCA = "CA";
        private const string PlantCodeDefault = "29";

        /// <summary>
        /// The lookup uses the default case-sensitive comparer: "EL" gives "AT05" and "ID" gives
        /// "XA01", while "29" and "CA" map to an empty id.
        /// </summary>
        private static readonly Dictionary<string, string> _plantCodeToErpIdMap = new Dictionary<string, string>()
        {
            { PlantCodeEN, ErpIdAT05 },
            { PlantCodeID, ErpIdXA01 },
            { PlantCodeDefault, string.Empty },
            { PlantCodeCA, string.Empty }
        };
        public ApmPlantDetailsRequestHandler(ApmInfoModel apmModel)
        {
            _apmModel = apmModel;
        }
        public override string PrepareRequest()
        {
            string requestString = string.Empty;
            try
            {
                _assetPlantInfo = new AssetPlantInfo();
                var Identification = CreateBrickIdentification(_apmModel.RegistrationInfo.PanelInfo.PanelSerialNo, _apmModel.RegistrationInfo.PanelInfo.PanelCommRef);
                ManufacturingPlantDetails manufacturingPlantDetails = new ManufacturingPlantDetails()
                {
                    erpPlantId = GetErpPlantId(_apmModel.RegistrationInfo.PlantDetails.PlantCode),
                    plantName = _apmModel.RegistrationInfo.PlantDetails.PlantName
                };
                var Asset = new Asset() {
                    identification = Identification,
                    manufacturingPlantDetails = manufacturingPlantDetails,
                };
                _assetPlantInfo.assets.Add(Asset);

                requestString = JsonConvert.SerializeObject(_assetPlantInfo, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
            catch (Exception)
            {
            }
            return requestString;
        }

        private string GetErpPlantId(string plantCode)
        {
            // Unknown codes also give an empty id, which is still serialized because only nulls
            // are ignored. A null plant code makes TryGetValue throw, and PrepareRequest's catch
            // turns that into an empty body.
            if (!_plantCodeToErpIdMap.TryGetValue(plantCode, out string erpPlantId))
            {
                return string.Empty;
            }

            return erpPlantId;
        }
    }
}
