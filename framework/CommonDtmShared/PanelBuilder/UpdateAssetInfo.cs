using CommonWebApiLibrary.Model.RequestInfo;

namespace CommonDtmShared.PanelBuilder
{
    /// <summary>
    /// One entry of a bulk asset update; a partly applied update echoes it back as the failed
    /// input (identification and installation type).
    /// </summary>
    public class UpdateAssetInfo
    {
        public Identification identification { get; set; }
        public string installationType { get; set; }
    }
}
