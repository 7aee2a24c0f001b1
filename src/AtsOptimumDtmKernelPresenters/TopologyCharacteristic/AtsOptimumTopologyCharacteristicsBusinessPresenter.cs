/*
 * Sets "NCD" as the parameter linked to current rating and "SCAL" as the one linked to voltage
 * range, then returns the base initialization result.
 */
using CommonDtmPresenter.MyDevice.InformationTopology;

namespace AtsOptimumDtmKernelPresenters.TopologyCharacteristic
{
    public class AtsOptimumTopologyCharacteristicsBusinessPresenter : MyDeviceTopologyCharacteristicsBusinessPresenter
    {
        public override bool InitializePresenter(string id)
        {
            ParameterLinkedToCurrentRating = "NCD";
            ParameterLinkedToVoltageRange = "SCAL";
            return base.InitializePresenter(id);
        }
    }
}
