/*
 * Answers the panel's info requests with the string value of the drive's VGP attribute, read from
 * the system device's parameters manager; every info id gets that same value.
 */
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATVK2SketchViewBusiness.ParameterLayout
{
    public class MotorControlBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        private const string VgpPath =  "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";

        #region Overrides of SketchViewBaseBusinessPresenter

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage returnResponse = null;

            // Request types other than GetInfoRqst get a null response.
            if (request is GetInfoRqst getInfoRqst)
            {
                returnResponse = GetInfoIdValue(getInfoRqst.InfoId);
            }

            return returnResponse;
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetVgpInfo() };
        }

        #endregion

        private string GetVgpInfo()
        {
            // Each step is null-conditional, so a missing manager or attribute gives a null Value
            // instead of an exception.
            return ((DeviceBrick)SystemDevice)?.ParametersManager?.GetAttribute(VgpPath)?.AsString();
        }
    }
}
