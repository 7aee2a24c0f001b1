/*
 * Lists the relay and digital output names for multi-configuration settings, read from the system
 * device's Topology model. The list is empty when the model or the Drive_Family attribute is
 * missing. Otherwise it holds the seven base outputs, plus DO11 and DO12 once when either option
 * slot reports code "133".
 */
using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;

namespace LanlaRix.src.MultiConfiguration
{
    /// <summary>
    /// Presenter class of FortisMultiConfigurationSettingPresenter
    /// </summary>
    public class FortisMultiConfigurationSettingPresenter : MultiConfigurationSettingPresenter
    {
        /// <summary>
        /// Method: GetRelayList To Get Supporting the Relay List
        /// </summary>
        /// <returns>List of String Which supported Relays</returns>
        public override List<string> GetRelayList()
        {
            List<string> relayList = new List<string>();
            // A null ParametersManager or missing Topology model returns an empty list.
            IModel topologyModel = _systemDevice.ParametersManager?.GetModel("Topology");
            if (topologyModel != null)
            {
                IParameter driveIdenParam = topologyModel.GetConfiguration("System_Current")?.GetSubConfiguration("Drive_Current")?.GetParameter("Drive_Identification");
                // Only the presence of Drive_Family is checked. Its value is not used.
                if (driveIdenParam?.GetAttribute("Drive_Family") != null)
                {
                    relayList.AddRange(new List<string> { "R1", "R2", "R3", "R4", "R5", "R6", "DO1" });
                    IAttribute driveO1CTAttribute = driveIdenParam.GetAttribute("Drive_O1CT");
                    // Slot 1 reporting "133" extends the list to nine names: R1 to R6, DO1, DO11
                    // and DO12.
                    if (driveO1CTAttribute != null && driveO1CTAttribute.AsString().Equals("133"))
                    {
                        relayList.AddRange(new List<string>
                        {
                            "DO11", "DO12"
                        });
                    }
                    IAttribute driveO2CTAttribute = driveIdenParam.GetAttribute("Drive_O2CT");
                    // Option code 133 in slot 2 adds the same DO11 and DO12, unless slot 1 already did.
                    if (driveO2CTAttribute != null && driveO2CTAttribute.AsString().Equals("133") && !relayList.Contains("DO11"))
                    {
                        relayList.AddRange(new List<string>
                        {
                            "DO11", "DO12"
                        });
                    }
                }
            }
            return relayList;
        }
    }
}
