/*
 * Supplies the FDR status panel with fixed locations and readable text for two diagnostic
 * parameters. GetParameterPath maps the status and error parameter names to fixed attribute paths
 * in the DiagAdvancedFDR configuration, prefixed by the kernel domain id, and leaves other names
 * to the base class. When linked data changes, NotificationLinkedDataHasChanged finds the control
 * by id, fills in its value and sends the updated control to the HMI as one event. For the status
 * and error controls that value is the displayed text of the RAM parameters FDS1 and FDR1, not the
 * raw notified value.
 */
using CommonDtmPresenter.Diag;
using ParametersManager.Valorizations.Configurations;
using CommonDtmShared.Ethernet;
using System.Collections.ObjectModel;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusSketchViewBusiness.FDR
{
    public class AdvancedFDRStatusBusinessPresenter : FdrPresenter
    {
        #region variables
        private const string Value = "Value";
        private const string FdrStatusParam = "FDS1";
        private const string FdrErrorParam = "FDR1";
        private const string FdrStatus = "DiagFDRStatus";
        private const string FdrError = "DiagFDRError";
        private const string AdvancedFdrConfigurationName = "DiagAdvancedFDR";
        /// <summary>
        /// These paths lack the domain prefix; GetParameterPath prepends kernel.DomainId to form
        /// the complete id.
        /// </summary>
        private const string FdrStatusParamPath = @"#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedFDR|PRM#DiagFDRStatus|ATB#Value";
        private const string FdrErrorParamPath = @"#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedFDR|PRM#DiagFDRError|ATB#Value";
        #endregion

        protected override string GetParameterPath(string configurationName, string parameterName)
        {
            switch (parameterName)
            {
                case FdrStatus:
                    return this.kernel.DomainId + FdrStatusParamPath;

                case FdrError:
                    return this.kernel.DomainId + FdrErrorParamPath;

                default:
                    return base.GetParameterPath(configurationName, parameterName);
            }
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            string id = objectId as string;
            // Ids that are empty or not found in ControlInfos are ignored, and no event is raised
            // for them.
            if (!string.IsNullOrEmpty(id))
            {
                if (this.ControlInfos.TryGetValue(id, out DiagControlInfo controlInfoObj))
                {
                    switch (controlInfoObj.ParameterName)
                    {
                        // To Handle DiagFDRError Parameter as Inline Combobox.
                        case FdrError:
                            var parameterNumb = RamConfiguration?.GetParameter(FdrErrorParam);
                            // If the RAM parameter is missing, the control keeps its previous
                            // value but the event below is still sent.
                            if (parameterNumb != null)
                            {
                                controlInfoObj.Value = parameterNumb?.GetAttribute(Value)?.AsDisplayedValue();
                            }

                            break;

                        // To Handle DiagFDRStatus Parameter as Inline ComboBox.
                        case FdrStatus:
                            var parameter = RamConfiguration?.GetParameter(FdrStatusParam);
                            if (parameter != null)
                            {
                                controlInfoObj.Value = parameter?.GetAttribute(Value)?.AsDisplayedValue();
                            }

                            break;

                        default:
                            // New value of the Parameter.
                            controlInfoObj.Value = newValue.ToString();
                            break;
                    }

                    // Updated value of the Parameter.
                    EventInfo modifiedParametersEvent = new EventInfo(this.panelId) { InfoId = id, Value = controlInfoObj };
                    this.NotifyHMIEventOccured(new Collection<UiEventMessage>() { modifiedParametersEvent });
                }
            }
        }
        protected override string GetFilePath()
        {
            return @"Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin";
        }

        /// <summary>
        /// Makes the base presenter work on the DiagAdvancedFDR configuration.
        /// </summary>
        protected override string ConfigurationName
        {
            get
            {
                return AdvancedFdrConfigurationName;
            }
        }
    }
}
