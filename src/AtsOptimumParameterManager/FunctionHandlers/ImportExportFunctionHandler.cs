/*
 * Enables and disables the ImportService, ExportService and ImportExport functions according to
 * the synchronization state, the modification permission and the connection status. It also hides
 * ImportExport whenever the system device's IsPS3FDT returns true. On top of the two Update
 * overrides, it subscribes to the connection-status attribute, the system device's TopologyApplied
 * event and the DtmGuiVisible attribute. InitializeHandler adds these subscriptions after base
 * initialization, and ReleaseHandler removes them before base release. The connection handler and
 * UpdateFunctionsOnAllowModification both decide from the base AllowModificationAttribute and the
 * connection text.
 */
using System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// 
    /// </summary>
    public class ImportExportFunctionHandler : DeviceFunctionsHandler
    {
        #region private fields

        /// <summary>
        /// Used both as the TopologyApplied event source and for the IsPS3FDT check.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private IAttribute _dtmViewVisibilityAttribute;
        /// <summary>
        /// Cached at registration; UpdateFunctionsOnAllowModification reads it again to choose
        /// between the ONLINE and OFFLINE branches.
        /// </summary>
        private IAttribute _connectionAttribute;

        #endregion private fields

        #region Public Methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pmBrick"></param>
        public ImportExportFunctionHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
            // Null when Kernel is null or the element is not a SystemDeviceBrick. Every later use
            // checks it for null first.
            _systemDeviceBrickInstance = Kernel?.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
        }

        /// <summary>
        /// Intializes the import export function.
        /// </summary>
        public override void InitializeHandler()
        {
            // The subscriptions run in this order after base initialization. The DtmGuiVisible
            // lookup comes last, so if it throws, the earlier subscriptions are already in place
            // and the exception is swallowed.
            try
            {
                base.InitializeHandler();
                RegisterForConnectionAttributeChange();
                RegisterForTopologyAppliedNotification();
                RegisterForDtmVisibilityChanged();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the functions
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                // Unsubscribes from the same three sources InitializeHandler subscribed to, each
                // one only if it was found.
                ReleaseSubscribedEvents();
                base.ReleaseHandler();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to update functions on synchronization attribute value change.
        /// </summary>
        /// <param name="isOnline"></param>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                // Online disables all three functions and offline enables all three. This includes
                // ExportService, which the allow-modification paths below never enable.
                if (isOnline)
                {
                    DisableFunctions("ImportService", "ExportService", "ImportExport");
                }
                else
                {
                    EnableFunctions("ImportService", "ExportService", "ImportExport");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to update functions on  allow modification value change.
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                if (isAllowModification)
                {
                    // With modification allowed, the connection text decides. ONLINE disables only
                    // ImportService, and OFFLINE enables ImportService and ImportExport. A null
                    // attribute or any other text changes nothing.
                    if (_connectionAttribute != null)
                    {
                        if (_connectionAttribute.AsString().Equals("ONLINE"))
                        {
                            DisableFunctions("ImportService");
                        }
                        else if (_connectionAttribute.AsString().Equals("OFFLINE"))
                        {
                            EnableFunctions("ImportService", "ImportExport");
                        }
                    }
                }
                else
                {
                    // Without modification allowed, all three functions are disabled.
                    DisableFunctions("ImportService", "ExportService", "ImportExport");
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion Public Methods

        #region private methods

        private void RegisterForConnectionAttributeChange()
        {
            // Looked up through the extra-data parameter manager. When it is not found, no
            // connection handler is subscribed and UpdateFunctionsOnAllowModification skips the
            // connection check.
            _connectionAttribute =
                GetAttributeFromExtraDataPm(
                    "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");

            if (_connectionAttribute != null)
            {
                _connectionAttribute.ValueChanged += ConnectionAttributeValueChanged;
            }
        }

        private void RegisterForTopologyAppliedNotification()
        {
            if (_systemDeviceBrickInstance != null)
            {
                _systemDeviceBrickInstance.TopologyApplied += SetImportExportFunctionVisibility;
            }
        }

        private void RegisterForDtmVisibilityChanged()
        {
            // A null Kernel leaves the port null, so no subscription is made.
            var extraDataPort = Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            _dtmViewVisibilityAttribute = extraDataPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible");

            if (_dtmViewVisibilityAttribute != null)
            {
                _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityAttributeValueChanged;
            }
        }

        private void ReleaseSubscribedEvents()
        {
            if (_connectionAttribute != null)
            {
                _connectionAttribute.ValueChanged -= ConnectionAttributeValueChanged;
            }

            if (_systemDeviceBrickInstance != null)
            {
                _systemDeviceBrickInstance.TopologyApplied -= SetImportExportFunctionVisibility;
            }

            if (_dtmViewVisibilityAttribute != null)
            {
                _dtmViewVisibilityAttribute.ValueChanged -= DtmViewVisibilityAttributeValueChanged;
            }
        }

        private void ConnectionAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Does nothing when AllowModificationAttribute is null. Unlike
            // UpdateFunctionsOnAllowModification, a refused modification here disables only
            // ImportService and leaves ExportService and ImportExport as they were.
            if (AllowModificationAttribute != null)
            {
                if (AllowModificationAttribute.AsBoolean())
                {
                    if ("ONLINE".Equals(attribute.AsString()))
                    {
                        DisableFunctions("ImportService");
                    }
                    else if ("OFFLINE".Equals(attribute.AsString()))
                    {
                        EnableFunctions("ImportService", "ImportExport");
                    }
                }
                else
                {
                    DisableFunctions("ImportService");
                }
            }
        }
        /// <summary>
        /// The function is only ever hidden here, never shown again. This method checks
        /// _systemDeviceBrickInstance for null, since it is reached through the TopologyApplied
        /// event of that instance or through a DtmGuiVisible change.
        /// </summary>
        private void SetImportExportFunctionVisibility()
        {
            // Nothing is hidden when the functions-manager brick or its functionsProvider is null.
            if (_systemDeviceBrickInstance != null && _systemDeviceBrickInstance.IsPS3FDT())
                GetFunctionsManagerBrick()?.functionsProvider?.HideFunctions("ImportExport");
        }

        private void DtmViewVisibilityAttributeValueChanged(object sender, IAttribute attribute)
        {
            // The new DtmGuiVisible value is ignored; the change only re-runs the IsPS3FDT check.
            SetImportExportFunctionVisibility();
        }
        #endregion private methods
    }
}
