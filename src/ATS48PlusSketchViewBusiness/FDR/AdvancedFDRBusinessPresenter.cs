/*
 * Extends the base advanced FDR presenter for this drive by deciding when a requested FDR action
 * has finished. InitializePresenter runs the base setup and then caches the RAM configuration of
 * the DeviceParameters model. CheckFdrActionCompletion needs that cache to turn a device error
 * code into displayed text, so initialization must come first. Completion is judged by reading a
 * status parameter and an error parameter from the device in one communication call. The base
 * logic takes over when there is no device or its protocols manager is in timeout. The restore
 * button is always enabled, and the file path and requester id are fixed.
 */
using System;
using System.Globalization;
using System.Threading;
using CommonDtmPresenter.Ethernet.Settings;
using GUILibraryInterfaces.UIPresenter;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using DriveTransportServices.DriveTransportTypes;
using DriveTransportServices;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer;
using CommonDtmShared;
using CommonDtmShared.Ethernet;
using ParametersManager.Valorizations.Attributes;

namespace ATS48PlusSketchViewBusiness.FDR
{
    public class AdvancedFDRBusinessPresenter : FDRAdvancedBusinessPresenter
    {
        #region variables
        /// <summary>
        /// Set only by InitializePresenter. It stays null when the device parameter manager, the
        /// model or the RAM configuration is missing, and then no error text is produced.
        /// </summary>
        private ParametersManager.Valorizations.Configurations.IConfiguration _ramConfiguration;
        /// <summary>
        /// Both addresses are passed to ReadParamsNonCons in one call, status first, so the code
        /// reads result 0 as the status and result 1 as the error.
        /// </summary>
        private const ushort FdrStatusParamAdd = 64443;
        private const ushort FdrErrorParamAdd = 64442;
        /// <summary>
        /// Status codes are compared with the invariant-culture decimal string of the read value.
        /// </summary>
        private const string FdrOperational = "2";
        private const string FdrNotConfigured = "7";
        #endregion

        #region methods
        public override bool InitializePresenter(string fdrPanelId)
        {
            bool status = base.InitializePresenter(fdrPanelId);
            if (this._devicePm != null)
            {
                _ramConfiguration = _devicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
            }

            return status;
        }

        public override bool GetPushRestoreButtonState()
        {
            return true;
        }

        protected override string GetFilePath()
        {
            return @"Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin";
        }

        protected override string ExecuteManualFdrRequesterId
        {
            get
            {
                return "39172";
            }
        }

        protected override bool CheckFdrActionCompletion()
        {
            // The status is read only after a fixed 4000 ms pause, so every call blocks its thread
            // for at least that long.
            Thread.Sleep(4000);
            bool isFdrActionCompleted = false;
            if (this.systemDevice != null && !systemDevice.protocolsManager.IsInTimeout())
            {
                ReadParamResult[] readParamFilteringResult = null;
                object[] retObj = null;
                retObj = systemDevice?.ProtocolsManager?.ExecuteCommunicationService("ReadParamsNonCons", FdrStatusParamAdd, FdrErrorParamAdd);
                // A usable answer is a two-element array holding a success flag and the read
                // results. Any other shape reports the action as not completed and leaves
                // _fdrActionResult untouched.
                if (retObj != null && retObj.Length == 2)
                {
                    if (retObj[0] is bool && (bool)retObj[0] is true)
                    {
                        readParamFilteringResult = retObj[1] as ReadParamResult[];
                        if (readParamFilteringResult != null)
                        {
                            uint fdrStatus = readParamFilteringResult[0].value;
                            if (fdrStatus.ToString(CultureInfo.InvariantCulture).Equals(FdrOperational))
                            {
                                // A read status of 2 matches FdrOperational and ends the action as
                                // a success.
                                this._fdrActionResult = true;
                                isFdrActionCompleted = true;
                            }
                            else if (fdrStatus.ToString(CultureInfo.InvariantCulture).Equals(FdrNotConfigured))
                            {
                                // A status of FdrNotConfigured ends the action as a failure. The
                                // error code is written into the Value attribute of the RAM
                                // parameter FDR1, so that attribute's displayed value becomes the
                                // text kept in _fdrStatusOrError.
                                this._fdrActionResult = false;
                                isFdrActionCompleted = true;
                                uint fdrError = readParamFilteringResult[1].value;
                                IParameter fdrErrorParameter = _ramConfiguration?.GetParameter("FDR1");
                                if (fdrErrorParameter != null)
                                {
                                    IExtendedAttribute fdrErrorValueAttribute = fdrErrorParameter.GetAttribute("Value");
                                    fdrErrorParameter.GetAttribute("Value")?.ChangeFrom(this, fdrError, true);
                                    _fdrStatusOrError = fdrErrorValueAttribute?.AsDisplayedValue();
                                }
                            }
                            else
                            {
                                // Any other status means the action is still in progress.
                                this._fdrActionResult = false;
                                isFdrActionCompleted = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a device, or while communication is in timeout, the base class decides.
                isFdrActionCompleted = base.CheckFdrActionCompletion();
            }

            return isFdrActionCompleted;
        }
        #endregion
    }
}
