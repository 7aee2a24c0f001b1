/*
 * Decides whether a device's QR code tab and its parameters are shown in the HMI tree. The QR tab
 * is hidden only when the drive identification attribute reads one of two fixed values. For
 * parameter visibility, the ID lists of the ByPass and TimeDelaycontrol groups are loaded lazily
 * on first use. ByPass members then depend on bit 4 of AP11, and TimeDelaycontrol members on a
 * registered synchronous service or on AP25 reading "1". Every other parameter stays visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Parameters;

namespace LanlaRix.QrCode
{
    public class LanratraPersonalisationPresenter : PersonalisationPresenter
    {
        private List<string> _sytmGroupParameters = new List<string>();
        private bool _issytmGroupListUpdated = false;
        private bool _isTimDelayGroupListUpdated = false;
        private const string SYTMParametersGroup = "ByPass";
        private List<string> _timeDelayGroupParameters = new List<string>();
        private const string TimeDelayGroup = "TimeDelaycontrol";
        private const string TDCParameterService = "TimeDelayControlGroupVisibilityService";

        public override bool IsQrCodeTabToBeDisplayed()
        {
            // If the attribute is missing the value is null, which matches neither value, so the
            // tab is shown.
            string value = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_C1CT")?.AsString();
            if (value == "76" || value == "26956")
                return false;
            return  true;
        }
        /// <summary>
        /// This Function Handle parameters present in Two Groups (ByPass & TimeDelayControl (TDC)) , i.e.Parameters in SYTM and Time Delay Control Parameters 
        /// </summary>
        /// <param name="parameter">Parameter Object</param>
        public override bool IsParameterDisplayedInHmiNode(IParameter parameter)
        {
            // This starts as true, so a null parameter, a parameter outside both groups, or any
            // exception caught below leaves the parameter displayed.
            bool returnValue = true;
            try
            {
                // While UpdateParameterGroup returns null (no model or no such group), the load is
                // retried on the next call. An empty list is not null, so it counts as loaded.
                if (!(_issytmGroupListUpdated))
                {
                    _sytmGroupParameters = this.UpdateParameterGroup(SYTMParametersGroup);
                    if (_sytmGroupParameters != null) _issytmGroupListUpdated = true;
                }
                if (!(_isTimDelayGroupListUpdated))
                {
                    _timeDelayGroupParameters = this.UpdateParameterGroup(TimeDelayGroup);
                    if (_timeDelayGroupParameters != null) _isTimDelayGroupListUpdated = true;
                }
                if (parameter != null)
                {
                    // A parameter listed in both groups is decided by the ByPass rule alone,
                    // because of the else-if.
                    if (_sytmGroupParameters != null && _sytmGroupParameters.Contains(parameter?.Id.ToString()))
                    {
                        returnValue = GetAp11Value();
                    }
                    else if (_timeDelayGroupParameters != null && _timeDelayGroupParameters.Contains(parameter?.Id.ToString()))
                    {
                        // The service check runs first, so AP25 is read only when the service is
                        // absent.
                        returnValue = IsTDCParameterServiceRegistered() || GetAp25Value();
                    }
                }
            }
            catch (Exception)
            {
                //suppress
            }
            return returnValue;
        }

        private bool IsTDCParameterServiceRegistered()
        {
            return deviceBrick.SynchronousServiceExists(TDCParameterService);
        }

        private List<string> UpdateParameterGroup(string groupName)
        {
            // Gives the non-null IDs of the group's parameters, or null when the model or the
            // group is missing.
            var paramsToCheckRo = deviceModel?.GetGroup(groupName)?.GetParametersByLocalId().Select(groupParameter => groupParameter.Value?.Id).Where(parameterId => parameterId != null).ToList();
            _issytmGroupListUpdated = paramsToCheckRo?.Any() ?? false;
            return paramsToCheckRo;
        }

        private bool GetAp11Value()
        {
            bool returnValue = false;
            if (deviceModel != null)
            {
                IParameter baseConf = deviceModel?.GetConfiguration("RAM")?.GetParameter("AP11");
                if (baseConf != null)
                {
                    // A null value converts to 0, which gives false. A value outside the Int16
                    // range throws, and the caller catches it and leaves the parameter displayed.
                    int ap11Value = System.Convert.ToInt16(baseConf?.GetAttribute("Value")?.AsObject());
                    BitArray bitArray = new BitArray(new[] { ap11Value });

                    if (bitArray != null && bitArray.Length > 0)
                    {
                        // A BitArray built from one int holds 32 bits, least significant first.
                        // Bit 4 has weight 16, so AP11 = 18 (10010) gives true and AP11 = 15 gives
                        // false.
                        returnValue = bitArray[4];
                    }
                }
            }
            return returnValue;
        }

        private bool GetAp25Value()
        {//TDCControl() Map value -  AP25= 0001 (1 Decimal) Only One
            bool returnValue = false;
            if (deviceModel != null)
            {
                IParameter baseConf = deviceModel?.GetConfiguration("RAM")?.GetParameter("AP25");
                if (baseConf != null)
                {
                     // The displayed text is compared, so only a display of exactly "1" gives
                     // true.
                     returnValue = (baseConf?.GetAttribute("Value")?.AsDisplayedValue() == "1") ? true : false;
                }
            }
            return returnValue;
        }
    }
}
