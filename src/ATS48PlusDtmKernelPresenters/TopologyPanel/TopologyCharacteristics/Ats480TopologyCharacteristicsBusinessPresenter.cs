/*
 * Before running the base initialization, names the drive parameters "NCD" and "SCAL" as the
 * sources of current rating and voltage range, so the base presenter reads them.
 */
using CommonDtmPresenter.MyDevice.InformationTopology;

namespace ATS48PlusDtmKernelPresenters.TopologyPanel.TopologyCharacteristics
{
    public class Ats480TopologyCharacteristicsBusinessPresenter : MyDeviceTopologyCharacteristicsBusinessPresenter
    {
        #region Override methods

        public override bool InitializePresenter(string id)
        {
            ParameterLinkedToCurrentRating = "NCD";
            ParameterLinkedToVoltageRange = "SCAL";

            return base.InitializePresenter(id);
        }

        #endregion
    }
}
