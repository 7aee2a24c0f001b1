using System;
using System.Collections.Generic;
using System.Threading;
using DriveTransportServices.DriveTransportTypes;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The FDR page of an Ethernet option board: an action is asked by writing its code (1: push,
    /// 2: restore) to the drive's FDR request parameter, whose address ExecuteManualFdrRequesterId
    /// names; the page then waits, up to 50 s, until CheckFdrActionCompletion sees it over.
    /// </summary>
    public class FDRAdvancedBusinessPresenter : FDRBusinessPresenter
    {
        private const int WaitingTimeMs = 50000;

        /// <summary>The address of the drive parameter that takes the FDR request.</summary>
        protected virtual string ExecuteManualFdrRequesterId => null;

        protected override bool LaunchFDRAction(string actionId)
        {
            _fdrActionResult = false;
            ushort code = actionId == PushConfigurationAction ? (ushort)1 : actionId == RestoreConfigurationAction ? (ushort)2 : (ushort)0;
            if (code == 0 || !ushort.TryParse(ExecuteManualFdrRequesterId, out ushort address) || systemDevice?.protocolsManager == null)
                return false;
            var request = new Dictionary<ushort, WriteParamArgs> { { address, new WriteParamArgs { type = eType.UINT16, value = code } } };
            object[] written = systemDevice.protocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { request });
            if (written == null || written.Length == 0 || !(written[0] is bool ok) || !ok)
                return false;
            int start = Environment.TickCount;
            while (!CheckFdrActionCompletion() && IsOnline && Environment.TickCount - start < WaitingTimeMs)
                Thread.Sleep(1000);
            return _fdrActionResult;
        }
    }
}
