/*
 * Answers HMI requests for an EthernetIp sketch-view panel. TreatCurrentRequest handles one info
 * id and one action id itself and passes every other request to the base presenter.
 */
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using System.Collections.Generic;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Architecture;

namespace ValdaDor
{
    public class EthernetIpBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string DEVICE_PARAM_MANAGER_BRICK_PATH = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string DEVICE_PARAMETERS = "DeviceParameters";

        #region BasePresenter

        /// <summary>
        /// Looks up the device parameter brick, then leaves all initialization to the base class
        /// and returns its result.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            string domainId = kernel.DomainId;
            ParametersManagerBrick deviceParamBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(domainId + DEVICE_PARAM_MANAGER_BRICK_PATH);
            return base.InitializePresenter(id);
        }

        /// <summary>
        /// An EthernetIpDiagnosticInfo GetInfo request gets a GetInfoRsp for panelId holding the
        /// list from GetEthernetIpInfo. A ResetCounters action is not forwarded and yields a null
        /// response. All other requests go to the base.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            GetInfoRqst getInfoRequest = null;
            PerformActionRqst performActionRqstMsg = null;
            UiResponseMessage response = null;

            if ((getInfoRequest = request as GetInfoRqst) != null)
            {
                if (getInfoRequest.InfoId == "EthernetIpDiagnosticInfo")
                {
                    response = new GetInfoRsp(this.panelId) { Value = GetEthernetIpInfo() };
                }
                else
                {
                    response = base.TreatCurrentRequest(request);
                }
            }
            else
            {
                if ((performActionRqstMsg = request as PerformActionRqst) != null)
                {
                    if (!"ResetCounters".Equals(performActionRqstMsg.ActionId))
                    {
                        response = base.TreatCurrentRequest(request);
                    }

                }
                else
                {
                    response = base.TreatCurrentRequest(request);
                }

            }

            return response;
        }

        /// <summary>
        /// Returns a new, empty list, so the info response carries no entries.
        /// </summary>
        private List<GetInfoRsp> GetEthernetIpInfo()
        {
            var ethernetIpInfoList = new List<GetInfoRsp>();
            return ethernetIpInfoList;
        }

        #endregion BasePresenter

    }
}
