/*
 * Tracks whether gating off is active and makes the drive's mutable parameters read-only while it
 * is. InitializeHandler finds the EditingMode, CurrentInjection and MotorRunning attributes in the
 * Environment model and subscribes to them. A change in either device state, or EditingMode
 * turning true, calls UpdateGatingOffStatus. That method treats gating off as active when current
 * injection or motor running is true, and only when the state changes does it write the new state
 * to the UIManagement parameters and to each mutable parameter's ReadOnly property, while the
 * status bar shows a rolling progress and an operation label. ReleaseHandler removes the three
 * subscriptions.
 */
using System;
using AtsOptimumParameterManager.Properties;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;

namespace AtsOptimumParameterManager.OperationHandlers
{
    public class GatingOffStateHandler : BaseHandler
    {
        /// <summary>
        /// Subscribed in InitializeHandler, detached during each UpdateGatingOffStatus and
        /// unsubscribed in ReleaseHandler.
        /// </summary>
        private IAttribute _editingMode;
        private readonly AtlasParameterManagerBrick _atlasParameterManagerBrick;
        /// <summary>
        /// Starts false, so nothing is written until a status first reads true.
        /// </summary>
        private bool _gatingOffActivated;
        private IAttribute _motorRunningStatus;
        private IAttribute _currentInjectionStatus;
        private StringAttribute _currentOperationLabelAttribute;
        private BooleanAttribute _rollingAttribute;

        public GatingOffStateHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Null when the brick is not an AtlasParameterManagerBrick; the per-parameter ReadOnly
            // update is then skipped.
            _atlasParameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        /// <summary>
        /// Holds the last state computed by UpdateGatingOffStatus, which is the only place it is
        /// set.
        /// </summary>
        public bool GatingOffActivated
        {
            get { return _gatingOffActivated; }
        }

        private void StatusAttributeChanged(object sender, IAttribute attribute)
        {
            UpdateGatingOffStatus();
        }

        /// <summary>
        /// Only a change to true triggers the update; EditingMode turning false is ignored.
        /// </summary>
        private void _editingMode_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsBoolean())
            {
                UpdateGatingOffStatus();
            }
        }

        public override void InitializeHandler()
        {
            // With no Environment model, none of the attributes are found and no event is
            // subscribed.
            IModel applicativeStates = GetExtraDataParameterManagerPort()?.GetModel("Environment");
            if (applicativeStates != null)
            {
                var apci = applicativeStates.GetConfiguration("ApplicativeStates");
                _editingMode = apci?.GetAttribute("EditingMode");

                if (_editingMode != null)
                {
                    _editingMode.ValueChanged += _editingMode_ValueChanged;
                }

                var statesConfiguration = applicativeStates.GetConfiguration("DeviceStates");
                DeviceStateParametersSubscription(statesConfiguration);

                // The status bar attributes are kept only if they have the expected
                // StringAttribute or BooleanAttribute type; otherwise they stay null.
                IConfiguration statusBarConfiguration = applicativeStates.GetConfiguration("DTMStatusBar");
                if (statusBarConfiguration != null)
                {
                    _currentOperationLabelAttribute = statusBarConfiguration.GetParameter("CurrentOperation_Area")?.GetAttribute("label.Text") as StringAttribute;
                    _rollingAttribute = statusBarConfiguration.GetParameter("ProgressAction_Area")?.GetAttribute("progressBar.UseRollingMode") as BooleanAttribute;
                }
            }
        }

        /// <summary>
        /// Unsubscribes only what InitializeHandler found, then lets the base class release its own
        /// state.
        /// </summary>
        public override void ReleaseHandler()
        {
            if (_editingMode != null)
            {
                _editingMode.ValueChanged -= _editingMode_ValueChanged;
            }
            if (_currentInjectionStatus != null)
            {
                _currentInjectionStatus.ValueChanged -= StatusAttributeChanged;
            }
            if (_motorRunningStatus != null)
            {
                _motorRunningStatus.ValueChanged -= StatusAttributeChanged;
            }
            base.ReleaseHandler();
        }
        
        public void UpdateGatingOffStatus()
        {
            // The handler is detached during the update so changes made here cannot call back into
            // it, when _editingMode is set.
            if (_editingMode != null)
            {
                _editingMode.ValueChanged -= _editingMode_ValueChanged;
            }
            // A missing status attribute counts as false. Example: injection false and motor
            // running true give true; both attributes missing give false.
            bool gatingOffStatus = (_currentInjectionStatus?.AsBoolean() ?? false) || (_motorRunningStatus?.AsBoolean() ??
                                                                                       false);

            // The state is stored whenever it changes; the status bar attributes are updated only
            // if they exist.
            if (_gatingOffActivated != gatingOffStatus)
            {
                _gatingOffActivated = gatingOffStatus;
                // The label and rolling mode are set before the parameter update and cleared after
                // it, so the status bar shows progress only while the update runs.
                _currentOperationLabelAttribute?.ChangeFrom(this, Resources.Update_GatingOff);
                _rollingAttribute?.ChangeFrom(this, true);
                UpdateGatingOffStatusForParameters();
                _currentOperationLabelAttribute?.ChangeFrom(this, string.Empty);
                _rollingAttribute?.ChangeFrom(this, false);
            }
            if (_editingMode != null)
            {
                _editingMode.ValueChanged += _editingMode_ValueChanged;
            }
        }

        private void UpdateGatingOffStatusForParameters()
        {
            IDeviceBrick dtm = GetDtmDeviceBrick();
            if (dtm != null)
            {
                // LockUI is set to true for the whole update and back to false at the end,
                // bracketing the ReadOnly changes.
                var readonlyAttribute = dtm.ParametersManager.GetModel("DeviceParameters").GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");

                if (readonlyAttribute != null)
                {
                    readonlyAttribute.ChangeFrom(this, true);
                    // Publishes the new state through the GatingOffActivated parameter of the
                    // UIManagement configuration.
                    dtm.ParametersManager.GetModel("DeviceParameters").GetConfiguration("UIManagement").GetParameter("GatingOffActivated").GetAttribute("Value")?.ChangeFrom(this, _gatingOffActivated);
                    IConfiguration ramConfiguration = GetDtmDeviceBrick()?.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM");
                    if (ramConfiguration != null && _atlasParameterManagerBrick != null)
                    {
                        // Ids with no RAM parameter, no Value attribute or no ReadOnly property
                        // are skipped.
                        foreach (string parameAmeterId in _atlasParameterManagerBrick.GetMutableParameterIds())
                        {
                            IAttribute readOnly = ramConfiguration.GetParameter(parameAmeterId)?.GetAttribute("Value")?.GetProperty("ReadOnly");
                            // ReadOnly is written as the text form of the boolean, True or False.
                            readOnly?.ChangeFrom(this, _gatingOffActivated.ToString());
                        }
                    }
                    readonlyAttribute.ChangeFrom(this, false);
                }
            }
        }
        
        /// <summary>
        /// Stores the CurrentInjection and MotorRunning value attributes and subscribes
        /// StatusAttributeChanged to each one found; with a null configuration, both stay null and
        /// count as false.
        /// </summary>
        private void DeviceStateParametersSubscription(IConfiguration statesConfig)
        {
            string attributeId = "value";
            if (statesConfig != null)
            {
                _currentInjectionStatus = statesConfig.GetParameter("CurrentInjection")?.GetAttribute(attributeId);
                if (_currentInjectionStatus != null)
                {
                    _currentInjectionStatus.ValueChanged += StatusAttributeChanged;
                }
                _motorRunningStatus = statesConfig.GetParameter("MotorRunning")?.GetAttribute(attributeId);
                if (_motorRunningStatus != null)
                {
                    _motorRunningStatus.ValueChanged += StatusAttributeChanged;
                }
            }
        }
    }
}
