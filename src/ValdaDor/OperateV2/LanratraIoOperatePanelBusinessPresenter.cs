/*
 * Keeps the IO terminal list in the operate panel in step with the option cards that the drive
 * reports in the RAM parameters O1CT, O2CT and O3CT. InitializePresenter looks up the IO standard
 * and IO relay card groups, subscribes one handler to all three card-type attributes and runs a
 * first update. ReleasePresenter removes those subscriptions before the base release. Each update
 * adds a card's parameters when any slot reports that card type and removes them when no slot
 * does. After an add it re-sorts the list by terminal prefix, and it always sends the group to the
 * HMI. Frequency and pulse parameters also get their assigned function shown next to its code.
 */
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValdaDor.OperateV2
{
    /// <summary>
    /// The three card-type attributes and the two card groups are filled by InitializePresenter and
    /// read again on every update, so updates depend on that call having run with a device model.
    /// </summary>
    public class LanratraIoOperatePanelBusinessPresenter : global::OperateV2.Model.IoPanelBusinessPresenter
    {
        // IO with which safety IOS operation happens
        private const string STOA = "STOA";
        private const string STOB = "STOB";

        // These are the strings which determine the option card inserted on the drive is an IO Std or IO Relay opt card
        private const string IOStandard = "IOSTD";
        private const string IORelay = "IOREL";

        /// <summary>
        /// Ids of the device model groups that hold the extra terminals for each card type;
        /// UpdateIOControl is the message name sent to the HMI with the refreshed terminal group.
        /// </summary>
        private const string OperateIOStdOptionBoardParameters = "OperateIOStdOptionBoardParameters";
        private const string OperateIORelayBoardParameters = "OperateIORelayBoardParameters";
        private const string UpdateIOControl = "UpdateIOControl";

        // This is the O1CT parameter and Value attribute which stores the string compared above
        private const string O1CTParameter = "O1CT";
        private const string O2CTParameter = "O2CT";
        private const string O3CTParameter = "O3CT";
        /// <summary>
        /// Each card type is read as the Value attribute of its parameter in the RAM configuration.
        /// </summary>
        private const string ValueAttribute = "Value";
        private const string RAM = "RAM";

        /// <summary>
        /// These stay null when the model has no such group, and then the add and remove helpers do
        /// nothing for that card type.
        /// </summary>
        private IGroup ioStandardOptionBoardGroup;
        private IGroup ioRelayOptionBoardGroup;

        // O1CT attribute which is used to register value change handler
        private IAttribute o1ctAttribute;

        //Attribute that we want to monitor for changes
        private IAttribute o2ctAttribute;
        //Attribute that we want to monitor for changes
        private IAttribute o3ctAttribute;
        /// <summary>
        /// Ids whose control info gets the assigned function appended by
        /// UpdateFrequencyPulseParameterInfo; List.Contains matches them exactly and
        /// case-sensitively.
        /// </summary>
        private static readonly List<string> FrequencyPulseParameterIds = new List<string>()
        {
            "PI7A",
            "PI8A",
            "PTO",
            "AV1A"
        };
        // =================================================================================================
        protected override bool CheckSafetyIosValue(string assignedParameterValues, string displayLabel, string code)
        {
            // Value must contain displayLabel and code must be STOA or STOB
            return assignedParameterValues.Contains(displayLabel) &&
                   (string.Equals(code, STOA, StringComparison.OrdinalIgnoreCase) || string.Equals(code, STOB, StringComparison.OrdinalIgnoreCase));
        }

        // =================================================================================================
        protected override void SetControlInfoValue(global::Operate.Common.ParamControlInfo paramControlInfo, IParameter parameter)
        {
            // The base fills the control info first, so the frequency and pulse handling below can
            // then override Assigned and Value.
            base.SetControlInfoValue(paramControlInfo, parameter);

            // Special handling for the frequency and pulse parameters: show the assigned function with its value
            if (paramControlInfo is global::Operate.Common.IOParamControlInfo ioParameter && FrequencyPulseParameterIds.Contains(ioParameter.Code))
            {
                UpdateFrequencyPulseParameterInfo(ioParameter);
            }
        }

        // =================================================================================================
        public override bool InitializePresenter(string id)
        {
            // If the base call throws, the catch swallows it and the method returns false.
            bool ret = false;

            // Update all the Optionboard params in the Io panel
            try
            {
                ret = base.InitializePresenter(id);

                // With no device model, nothing is looked up or subscribed and no terminal update
                // runs.
                if (DeviceModel != null)
                {
                    ioStandardOptionBoardGroup = DeviceModel.GetGroup(OperateIOStdOptionBoardParameters);
                    ioRelayOptionBoardGroup = DeviceModel.GetGroup(OperateIORelayBoardParameters);
                    // A missing RAM configuration, parameter or attribute leaves the field null,
                    // so that slot is neither subscribed nor matched as a card type.
                    o1ctAttribute = DeviceModel.GetConfiguration(RAM)?.GetParameter(O1CTParameter)?.GetAttribute(ValueAttribute);
                    if (o1ctAttribute != null)
                    {
                        // All three slots share one handler, so a change in any slot re-evaluates
                        // the whole terminal list.
                        o1ctAttribute.ValueChanged += OptionboardValueChanged;
                    }

                    o2ctAttribute = DeviceModel.GetConfiguration(RAM)?.GetParameter(O2CTParameter)?.GetAttribute(ValueAttribute);
                    if (o2ctAttribute != null)
                    {
                        o2ctAttribute.ValueChanged += OptionboardValueChanged;
                    }
                    o3ctAttribute = DeviceModel.GetConfiguration(RAM)?.GetParameter(O3CTParameter)?.GetAttribute(ValueAttribute);
                    if (o3ctAttribute != null)
                    {
                        o3ctAttribute.ValueChanged += OptionboardValueChanged;
                    }
                    // Runs once after subscribing so the list matches the cards already fitted,
                    // not only after the next change.
                    UpdateIOTerminalSectionBasedOnOptionBoard();
                }
            }
            catch (Exception ex)
            {

            }

            return ret;
        }

        // =================================================================================================
        public override bool ReleasePresenter()
        {
            try
            {
                // A null field means that slot was never subscribed, so only the attributes found
                // at initialization are detached.
                if (o1ctAttribute != null)
                {
                    o1ctAttribute.ValueChanged -= OptionboardValueChanged;
                }
                if (o2ctAttribute != null)
                {
                    o2ctAttribute.ValueChanged -= OptionboardValueChanged;
                }
                if (o3ctAttribute != null)
                {
                    o3ctAttribute.ValueChanged -= OptionboardValueChanged;
                }
            }
            catch (Exception ex)
            {

            }
            // The base release runs even if detaching threw, because the exception is caught
            // above.
            return base.ReleasePresenter();
        }

        // =================================================================================================
        private void UpdateIOTerminalSectionBasedOnOptionBoard()
        {
            // This is the list of IO that we have currently for the selected drive
            IGroup currentIOParameters = SelectedParameterGroup;

            // Check if the O1CT attribute has IORelay or IOStandard. This will Add the subgroup for IO relay or Io standard parameters to the possiblegroup for IO terminal Setup filter
            // If the selected IOs are not available it will simply not show up
            if (o1ctAttribute?.AsString() == IOStandard || o2ctAttribute?.AsString() == IOStandard ||
                o3ctAttribute?.AsString() == IOStandard)
            {
                // Comparisons use string ==, which is ordinal and case-sensitive, and a null
                // attribute never matches. For example, O1CT = IOSTD and O2CT = IOREL adds both
                // groups and removes neither.
                AddParametersInCurrentGroup(currentIOParameters, ioStandardOptionBoardGroup);
            }

            if (o1ctAttribute?.AsString() == IORelay || o2ctAttribute?.AsString() == IORelay ||
                o3ctAttribute?.AsString() == IORelay)
            {
                // With O1CT = IOSTD and the other slots holding neither value, the standard group
                // is added here and the relay group is removed below.
                AddParametersInCurrentGroup(currentIOParameters, ioRelayOptionBoardGroup);
            }

            // Remove the parameters
            if (o1ctAttribute?.AsString() != IOStandard && o2ctAttribute?.AsString() != IOStandard &&
                o3ctAttribute?.AsString() != IOStandard)
            {
                // Removal needs all three slots to differ from the card type. This check follows
                // the adds, so a type present in any slot keeps its terminals.
                RemoveParametersFromCurrentGroup(currentIOParameters, ioStandardOptionBoardGroup);
            }

            if (o1ctAttribute?.AsString() != IORelay && o2ctAttribute?.AsString() != IORelay &&
                o3ctAttribute?.AsString() != IORelay)
            {
                RemoveParametersFromCurrentGroup(currentIOParameters, ioRelayOptionBoardGroup);
            }

            // Sent on every evaluation, even when nothing was added or removed.
            SendInfoToHmi(UpdateIOControl, currentIOParameters);
        }
        // =================================================================================================
        private void RemoveParametersFromCurrentGroup(IGroup currentIOParameters, IGroup optionBoardGroup )
        {
            if (optionBoardGroup == null)
                return;

            // This will remove the parameters at once causing 1 HMI update
            foreach (var optionBoardParam in optionBoardGroup.GetParameters())
            {
                // Each card parameter is compared by Id with every parameter currently in the
                // group, and a match is removed by that Id.
                foreach (var currentIOParam in currentIOParameters.GetParameters())
                {
                    if (currentIOParam.Id == optionBoardParam.Id)
                    {
                        currentIOParameters.RemoveParameter(optionBoardParam.Id);
                    }
                }
            }
        }

        // =================================================================================================
        private void AddParametersInCurrentGroup(IGroup currentIOParameters, IGroup optionBoardGroup)
        {
            if (optionBoardGroup != null)
            {
                // This is going to add all the parameters in the optionboard IO group
                foreach (var optionBoardparam in optionBoardGroup.GetParameters())
                {
                    // Tested against the ids of the parameters already in the group, so a fitted
                    // terminal is added only once.
                    if (currentIOParameters.GetParameter(optionBoardparam.Id) == null)
                    {
                        // A card parameter is added only when its Id is not already in the group,
                        // keyed by its own Id.
                        currentIOParameters.AddParameter(optionBoardparam, optionBoardparam.Id);
                    }
                }

                // Re-sorting follows every add of an existing card group, even when no parameter
                // was new. The remove path does not re-sort.
                PopulateCurrentIODict(currentIOParameters);
            }
        }

        // =================================================================================================
        private void PopulateCurrentIODict(IGroup currentIOParameters)
        {
            // This will sort the list of IO terminals quick and dirty, however should not take much time
            var stParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("ST"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // L ids sort by their leading number, so L2 comes before L10, where an ordinal sort
            // would put L10 first. Ids with no digits after L get int.MaxValue, sort last and are
            // then ordered by Id.
            var lParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("L"))
                .OrderBy
                (
                    p =>
                    {
                        var match = Regex.Match(p.Id, @"^L(\d+)");
                        return match.Success ? int.Parse(match.Groups[1].Value) : int.MaxValue;
                    }
                )
                .ThenBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var aiParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("AI"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The prefixes do not overlap, so each id falls into at most one bucket. StartsWith
            // here is case-sensitive.
            var rParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("R"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var doParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("DO"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var aoParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("AO"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var piParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("PI"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var ptParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("PT"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var avParams = currentIOParameters.GetParameters()
                .Where(p => p.Id.StartsWith("AV"))
                .OrderBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The final order is ST, L, AI, R, DO, AO, PI, PT, AV.
            var newIOParameters = stParams
                .Concat(lParams)
                .Concat(aiParams)
                .Concat(rParams)
                .Concat(doParams)
                .Concat(aoParams)
                .Concat(piParams)
                .Concat(ptParams)
                .Concat(avParams)
                .ToList();

            // The group is cleared and rebuilt from the list above, so a parameter whose Id starts
            // with none of the nine prefixes is not added back.
            currentIOParameters.Clear();

            foreach (var param in newIOParameters)
            {
                currentIOParameters.AddParameter(param, param.Id);
            }
        }

        // =================================================================================================
        private void UpdateFrequencyPulseParameterInfo(global::Operate.Common.IOParamControlInfo controlInfo)
        {
            try
            {
                // Reads the Value attribute of the parameter behind this control. Without one, the
                // base values stay untouched.
                var assignAttribute = GetAttribute(controlInfo.ParameterFullPath, ValueAttribute);
                if (assignAttribute == null)
                    return;

               
                var currentIo = assignAttribute.AsString();
               
                // An empty value or NO in any case means unassigned, so NO gives Assigned false
                // and a null Value.
                if (!string.IsNullOrEmpty(currentIo) && !string.Equals(currentIo, "NO", StringComparison.OrdinalIgnoreCase))
                {
                    controlInfo.Assigned = true;
                    // When this display text is empty, Assigned is still true but Value keeps what
                    // the base set.
                    var detIo = GetDisplayModeValue(assignAttribute);

                    if (!string.IsNullOrEmpty(detIo))
                    {
                        // For example, display text "Speed" with code "SP1" gives "Speed(SP1)".
                        controlInfo.Value = detIo + "(" + currentIo + ")";
                    }
                }
                else
                {
                    controlInfo.Assigned = false;
                    controlInfo.Value = null;
                }
            }
            catch (Exception ex)
            {

            }
        }

        // =================================================================================================
        private void OptionboardValueChanged(object sender, IAttribute attribute)
        {
            // Whenever an option board type value changes, we should update the IO Terminal setup filter
            UpdateIOTerminalSectionBasedOnOptionBoard();
        }
    }
}
