/*
 * Re-fires change handling on the "Value" attribute of scheduler-slot command parameters, picking
 * which command subgroup to touch from a card-type string. Subclasses supply the card-type values
 * and group ids through abstract properties. The public method gets the "DeviceParameters" model
 * from the brick and finds the scheduler slot output group. It then locates the chosen command
 * group by depth-first search and walks it recursively, calling ChangeFrom on each parameter's
 * Value attribute.
 */
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmComponent.Handlers
{
    public abstract class DtmUpdateSchedulerSlotCommandHandler
    {
        /// <summary>
        /// May be null; the public method then finds no model and does nothing.
        /// </summary>
        private readonly ParametersManagerBrick _parametersManagerBrick;

        protected abstract string CardTypeValueForRelay { get; }
        protected abstract string CardTypeValueForDigitalAndAnalog { get; }
        protected abstract string SchedulerSlotOutputGroup { get; }
        protected abstract string RelayCommandsGroup { get; }
        protected abstract string DigitalOutputCommandsGroup { get; }

        protected DtmUpdateSchedulerSlotCommandHandler(ParametersManagerBrick deviceBrick)
        {
            _parametersManagerBrick = deviceBrick;
        }

        protected Dictionary<string, string> CommandGroupMappings => new Dictionary<string, string>{
            {CardTypeValueForRelay, DigitalOutputCommandsGroup},
            {CardTypeValueForDigitalAndAnalog, RelayCommandsGroup}};

        /// <summary>
        /// A new set is built on each access; subclasses can override it to add more card-type
        /// values that take the relay branch.
        /// </summary>
        protected virtual HashSet<string> RelaySupportedCards => new HashSet<string> { CardTypeValueForRelay };

        protected virtual HashSet<string> DigitalOutputSupportedCards => new HashSet<string> { CardTypeValueForDigitalAndAnalog };

        /// <summary>
        /// If the value matches CardTypeValueForRelay, only DigitalOutputCommandsGroup is
        /// processed. If it matches CardTypeValueForDigitalAndAnalog, only RelayCommandsGroup is
        /// processed. A value in neither set, such as null, processes both groups. A value in both
        /// sets takes the relay branch.
        /// </summary>
        public virtual void UpdateSchedulerCommandGroupParameters(string o1ctValue)
        {
            try
            {
                // Null checks through the chain mean a missing brick, model or group ends the call
                // without any updates.
                var modelToProcess = _parametersManagerBrick?.GetModel("DeviceParameters");
                var mainGroup = modelToProcess?.GetGroup(SchedulerSlotOutputGroup);

                if (mainGroup != null)
                {
                    bool isRelayCard = RelaySupportedCards.Contains(o1ctValue);
                    bool isOutputCard = DigitalOutputSupportedCards.Contains(o1ctValue);

                    if (isRelayCard)
                    {
                        var digitalOutputCommandsGroup = FindGroupById(mainGroup, DigitalOutputCommandsGroup);
                        UpdateCommandValueBasedOnOptionModule(digitalOutputCommandsGroup);
                    }
                    else if (isOutputCard)
                    {
                        var relayCommandsSubGroup = FindGroupById(mainGroup, RelayCommandsGroup);
                        UpdateCommandValueBasedOnOptionModule(relayCommandsSubGroup);
                    }
                    else
                    {
                        var relayCommandsSubGroup = FindGroupById(mainGroup, RelayCommandsGroup);
                        var digitalOutputCommandsGroup = FindGroupById(mainGroup, DigitalOutputCommandsGroup);
                        UpdateCommandValueBasedOnOptionModule(relayCommandsSubGroup);
                        UpdateCommandValueBasedOnOptionModule(digitalOutputCommandsGroup);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first group whose Id equals groupId, which
        /// may be parentGroup itself. It returns null for a null parent, a null or empty id, or no
        /// match.
        /// </summary>
        private IGroup FindGroupById(IGroup parentGroup, string groupId)
        {
            IGroup foundGroup = null;

            if (parentGroup != null && !string.IsNullOrEmpty(groupId))
            {
                if (parentGroup.Id == groupId)
                {
                    foundGroup = parentGroup;
                }
                else
                {
                    var subGroups = parentGroup.GetSubgroups();
                    if (subGroups != null)
                    {
                        foreach (var subGroup in subGroups)
                        {
                            // Stops at the first subtree that yields a match, so sibling groups
                            // after it are never searched.
                            foundGroup = FindGroupById(subGroup, groupId);
                            if (foundGroup != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return foundGroup;
        }

        /// <summary>
        /// Handles this group's own parameters before recursing into its subgroups, so the whole
        /// subtree is covered. A null group, parameter list or subgroup list is skipped rather than
        /// treated as an error.
        /// </summary>
        private void UpdateCommandValueBasedOnOptionModule(IGroup group)
        {
            if (group != null)
            {
                var parameters = group.GetParameters();
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        if (parameter == null)
                        {
                            continue;
                        }
                        IExtendedAttribute attribute;
                        // Parameters without a "Value" attribute are skipped.
                        if ((attribute = parameter.GetAttribute("Value")) == null)
                        {
                            continue;
                        }
                        // Passes this handler as the change source.
                        attribute.ChangeFrom(this, false);
                    }
                }
                var subgroups = group.GetSubgroups();
                if (subgroups != null)
                {
                    foreach (var subGroup in subgroups)
                    {
                        UpdateCommandValueBasedOnOptionModule(subGroup);
                    }
                }
            }
        }

    }
}
