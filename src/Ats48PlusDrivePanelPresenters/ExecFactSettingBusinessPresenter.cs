/*
 * Factory-settings presenter that answers the communication-option query by asking the device's
 * action handler whether a board other than "None" is in use.
 */
using CommonDtmPresenter.FactorySettings;
using Ats48PlusSystemServices;
using KernelInterfaces.Techno;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace Ats48PlusDrivePanelPresenters
{
    public class ExecFactSettingBusinessPresenter : ExecFactSettingsPresenter
    {
        #region Fields

        ActionRequestHandler actionRequestHandler;
        #endregion Fields

        #region Methods

        public override bool InitializePresenter(string dialogId)
        {

            var res = base.InitializePresenter(dialogId);
            // Created after base initialisation; a _systemDevice that is not a DeviceBrick passes
            // null to the handler.
            actionRequestHandler = new ActionRequestHandler((DeviceBrick)(_systemDevice as DeviceBrick));
            
            return res;
        }

        #endregion Methods

        protected override UiResponseMessage IsCommOptionPresent()
        {
            var retVal = new GetInfoRsp(panelId);
            // Without a handler, the response keeps GetInfoRsp's default Value.
            if(actionRequestHandler!=null)
                retVal.Value = !actionRequestHandler.IsBoardUsed("None");
            return retVal;
        }
    }
}
