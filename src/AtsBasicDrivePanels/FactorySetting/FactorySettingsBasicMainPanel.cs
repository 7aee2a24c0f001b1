/*
 * Sets up the inherited factory settings main panel for this drive: it assigns two resource texts
 * to inherited properties and turns motor control support off.
 */
using CommonDtmPanels.FactorySettings.Execute;
using System;

namespace AtsBasicDrivePanels.FactorySetting
{
    public class FactorySettingsBasicMainPanel : FactorySettingsMainPanel
    {
        /// <summary>
        /// Constructor of factory settings main panel
        /// </summary>
        public FactorySettingsBasicMainPanel()
            : base()
        {
            try
            {
                this.DriveConfPb = Properties.Resources.DriveConfTooltip;
                this.MotorControlPb = Properties.Resources.MotorControlTooltip;
                // If either resource assignment throws, the exception is swallowed and this line
                // never runs, so SupportsMotorControl keeps its prior value.
                this.SupportsMotorControl = false;
            }
            catch (Exception)
            {
            }
        }
    }
}
