/*
 * Controls ImportService, ExportService and the ImportExport function group from several inputs.
 * The synchronization and allow-modification overrides and the connection-status attribute enable
 * or disable them. The system device's TopologyApplied event and the DtmGuiVisible attribute hide
 * the group when the system device reports IsPS3FDT. InitializeHandler subscribes to all three
 * sources after base initialization, and ReleaseHandler unsubscribes them before the base release.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class ImportExportFunctionHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// This field and _connectionAttribute receive the same attribute. The event is attached
        /// and detached through this one, while UpdateFunctionsOnAllowModification reads the other.
        /// </summary>
        private IAttribute _connectionAttb;
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        /// <summary>
        /// Appended to Kernel.DomainId to form the element id of the system device.
        /// </summary>
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private readonly string importService = "ImportService";
        private readonly string exportService = "ExportService";
        private readonly string importExportFunctionGroup = "ImportExport";
        private IAttribute _dtmViewVisibilityAttribute;
        private IAttribute _connectionAttribute;
        public ImportExportFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // The cast yields null when the element is not a SystemDeviceBrick; registration
            // and SetImportExportFunctionVisibility check for null.
            _systemDeviceBrickInstance = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
        }
        
        public override void InitializeHandler()
        {
            base.InitializeHandler();
            RegisterForConnectionAttributeChange();
            RegisterForTopologyAppliedNotification();
            RegisterForDtmVisibilityChanged();
        }
        
        public override void ReleaseHandler()
        {
            ReleaseSubscribedEvents();
            base.ReleaseHandler();
        }

        /// <summary>
        /// Online disables all three names and offline enables all three, without consulting the
        /// allow-modification state.
        /// </summary>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            if (isOnline)
            {
                DisableFunctions(new[] { importService, exportService, importExportFunctionGroup });
            }
            else
            {
                EnableFunctions(new[] { importService, exportService, importExportFunctionGroup});
            }
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                // Only the exact, case-sensitive values "ONLINE" and "OFFLINE" act here. Any other
                // value, or a missing connection attribute, leaves the functions as they are.
                if (_connectionAttribute != null)
                {
                    if (_connectionAttribute.AsString().Equals("ONLINE"))
                    {
                        // Only import is disabled; export and the group keep their current state.
                        DisableFunctions(new[] { importService });
                    }
                    else if (_connectionAttribute.AsString().Equals("OFFLINE"))
                    {
                        // ExportService is not part of this enable, so it stays in whatever state
                        // synchronization last left it.
                        EnableFunctions(new[] { importService,  importExportFunctionGroup});
                    }
                }
            }
            else
            {
                // Without modification rights, all three names are disabled.
                DisableFunctions(new[] { importService, exportService,  importExportFunctionGroup});
            }
        }
        
        private void TopologyApplied()
        {
            if (_systemDeviceBrickInstance.IsPS3FDT())
            {
                this.GetFunctionsManagerBrick()?.functionsProvider?.HideFunctions(new[] { importExportFunctionGroup });
            }

        }
        private void RegisterForConnectionAttributeChange()
        {
            _connectionAttb = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
            _connectionAttribute = _connectionAttb;
            if (_connectionAttb != null)
            {
                _connectionAttb.ValueChanged += ConnectionAttributeValueChanged;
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
            // The DtmGuiVisible attribute is read from the system device module's extra-data
            // parameter model, found by element id, not from this handler's own extra-data port.
            var dtmUiParamManger = Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            _dtmViewVisibilityAttribute = dtmUiParamManger?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible");
            if (_dtmViewVisibilityAttribute != null)
            {
                _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityAttributeValueChanged;
            }
        }
        
        /// <summary>
        /// Mirrors the connection branch of UpdateFunctionsOnAllowModification, using the new value
        /// from the event argument. When modification is not allowed, only ImportService is
        /// disabled. A null AllowModificationAttribute changes nothing. For example, allowed with
        /// "OFFLINE" enables ImportService and ImportExport.
        /// </summary>
        private void ConnectionAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (AllowModificationAttribute != null)
            {
                if (AllowModificationAttribute.AsBoolean())
                {
                    if("ONLINE".Equals(attribute.AsString()))
                    {
                        DisableFunctions(new[] { importService});
                    }
                    else if ("OFFLINE".Equals(attribute.AsString()))
                    {
                        EnableFunctions(new[] { importService, importExportFunctionGroup});
                    }
                }
                else
                {
                    DisableFunctions(new[] { importService });
                }
            }
        }
        
        /// <summary>
        /// Each unsubscribe uses the same null check as its subscription, so release does nothing
        /// for a source that was never found.
        /// </summary>
        private void ReleaseSubscribedEvents()
        {
            if (_connectionAttb != null)
            {
                _connectionAttb.ValueChanged -= ConnectionAttributeValueChanged;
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

        /// <summary>
        /// Only hides, and only when the system device exists and reports IsPS3FDT; otherwise
        /// visibility is left unchanged. A null functions brick or provider skips the call.
        /// </summary>
        private void SetImportExportFunctionVisibility()
        {
            if (_systemDeviceBrickInstance != null && _systemDeviceBrickInstance.IsPS3FDT())
            {
                this.GetFunctionsManagerBrick()?.functionsProvider?.HideFunctions(new[] { importExportFunctionGroup });
            }
        }
        
        /// <summary>
        /// Every DtmGuiVisible change reruns the same check as TopologyApplied, whatever the new
        /// value.
        /// </summary>
        private void DtmViewVisibilityAttributeValueChanged(object sender, IAttribute attribute)
        {
            SetImportExportFunctionVisibility();
        }
    }
}
