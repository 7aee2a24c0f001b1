using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace HMIDeviceLibraryV2.IdentifyPanel
{
    /// <summary>
    /// The HMI side of the identification panel: asks the device's business presenter for the
    /// DTM version, the drive name and the QR-code link, and shows the device and product range
    /// bitmaps, the product range name and a new QR-code link when they come as events.
    /// </summary>
    public class IdentifyInformationPresenter : HMIPresenter
    {
        private readonly IdentifyInformationPanel _panel;

        public IdentifyInformationPresenter(string panelId, IdentifyInformationPanel panel)
            : base(panelId, panel)
        {
            _panel = panel;
        }

        public string GetDtmVersion()
        {
            return GetInfo("GetDtmVersion")?.ToString() ?? string.Empty;
        }

        public string GetDriveName()
        {
            return GetInfo("GetDriveName")?.ToString() ?? string.Empty;
        }

        public string GetQRCodeLink()
        {
            return GetInfo("GetQRCodeLink")?.ToString() ?? string.Empty;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            foreach (UiEventMessage eventMessage in eventMessages ?? new UiEventMessage[0])
            {
                var eventInfo = eventMessage as EventInfo;
                switch (eventInfo?.InfoId)
                {
                    case "DeviceBitmap":
                        _panel.SetDeviceBitmap(eventInfo.Value?.ToString());
                        break;
                    case "Product_Range_Bitmap":
                        _panel.SetProductRangeBitMap(eventInfo.Value?.ToString());
                        break;
                    case "Product_Range_Name":
                        _panel.SetDtmRageValue(eventInfo.Value?.ToString());
                        break;
                    case "UpdateQRCodeLink":
                        _panel.SetQrCodeImage(eventInfo.Value?.ToString());
                        break;
                }
            }
            base.SetMessagesFromExternal(eventMessages);
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }
    }
}
