/*
 * Factory-settings execution presenter that, once base initialisation succeeds without throwing,
 * builds an ActionRequestHandler around the system device.
 */
using System;
using CommonDtmPresenter.FactorySettings;
using ATVK2SystemServices.ServiceHelper;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumDrivePanelPresenters
{
    public class ExecFactSettingBusinessPresenter : ExecFactSettingsPresenter
    {
        private ActionRequestHandler actionRequestHandler;

        public override bool InitializePresenter(string dialogId)
        {
            bool result = false;

            try
            {
                result = base.InitializePresenter(dialogId);

                // An exception here still returns the base result already stored; the as cast
                // gives null when _systemDevice is not a DeviceBrick.
                actionRequestHandler = new ActionRequestHandler(_systemDevice as DeviceBrick);
            }
            catch (Exception)
            {
                // ignored
            }
            return result;
        }
    }
}
