/*
 * Feeds an identity panel with the device logo, the product range logo and the product range name.
 * InitializePresenter registers three link ids with Linker, each pointing to an attribute in the
 * extra data model under kernel.DomainId. ReleasePresenter unregisters the same ids. When a linked
 * value changes, NotificationLinkedDataHasChanged forwards it to the HMI as an EventInfo. Bitmap
 * values are first turned into absolute paths by the kernel.
 */
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.IdentifyInformation2
{
    public class IdentifyBusinessPresenter : FunctionalBusinessPresenter
    {
        #region Constants

        /// <summary>
        /// Path relative to the domain. LinkIdentifyInterface adds kernel.DomainId in front of it.
        /// </summary>
        private const string deviceBitmapAttributePath =
                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.DeviceLogo.bitmapPath";

        private const string productRangeBitmapAttributePath =
                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.ProductRange.bitmapPath";

        private const string productRangeAttributePath =
                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.ProductRange.name";

        #endregion

        #region public methods

        /// <summary>
        /// Always returns true. kernel must already be set because LinkIdentifyInterface reads
        /// kernel.DomainId.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            panelId = id;
            LinkIdentifyInterface(true);

            return true;
        }

        public override bool ReleasePresenter()
        {
            LinkIdentifyInterface(false);

            return true;
        }


        /// <summary>
        /// Matches the exact GetInfoRqst type only, because the GetType comparison leaves out
        /// subclasses. request must not be null. The response echoes the InfoId with no value.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;

            if (request.GetType() == typeof (GetInfoRqst))
            {
                string infoId = ((GetInfoRqst) request).InfoId;

                response = GetInfoIdValue(infoId);
            }

            return response;
        }

        /// <summary>
        /// Handles only the three ids registered in LinkIdentifyInterface. Non-string ids and other
        /// ids are ignored. newValue must not be null for the bitmap cases.
        /// </summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId is string)
            {
                var id = objectId as string;
                switch (id)
                {
                    case "DeviceBitmap":
                        // The linked value is a relative bitmap path, so it is made absolute
                        // before it reaches the HMI.
                        SendInfoToHMI(id, kernel.GetFullAbsoluteBinPath(newValue.ToString()));
                        break;
                    case "Product_Range_Bitmap":
                        SendInfoToHMI(id, kernel.GetFullAbsoluteBinPath(newValue.ToString()));
                        break;

                    case "Product_Range_Name":
                        SendInfoToHMI(id, newValue);
                        break;
                }
            }
        }

        #endregion

        #region private methods

        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            var result = new GetInfoRsp(panelId) {InfoId = infoId};

            return result;
        }

        private void LinkIdentifyInterface(bool linkState)
        {
            if (linkState)
            {
                Linker.RegisterLink("DeviceBitmap", kernel.DomainId + deviceBitmapAttributePath);

                Linker.RegisterLink("Product_Range_Bitmap", kernel.DomainId + productRangeBitmapAttributePath);

                Linker.RegisterLink("Product_Range_Name", kernel.DomainId + productRangeAttributePath);
            }
            else
            {
                Linker.UnRegisterLink("DeviceBitmap");

                Linker.UnRegisterLink("Product_Range_Bitmap");

                Linker.UnRegisterLink("Product_Range_Name");
            }
        }

        /// <summary>
        /// Wraps one value in an EventInfo tagged with the control id and sends it as a
        /// single-event batch.
        /// </summary>
        private void SendInfoToHMI(string controlId, object newValue)
        {
            var wpfEventV2 = new EventInfo(panelId) {InfoId = controlId, Value = newValue};
            UiEventMessage[] notifyHMIEvents = {wpfEventV2};
            NotifyHMIEventOccured(notifyHMIEvents);
        }

        #endregion
    }
}
