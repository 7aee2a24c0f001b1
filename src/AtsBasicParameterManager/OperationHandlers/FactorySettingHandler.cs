/*
 * Runs two device-level operations through a shared GpHandler. The first resets the parameter
 * interpreter to factory values, with consistency checking switched off around the reset. The
 * second reads the device name from eight PAN parameters of the current configuration and writes
 * it into the environment model's project information. Both methods catch and drop every
 * exception, so callers get no signal when an operation fails.
 */
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Tools;
using System;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// The Factory Setting Handler class.
    /// </summary>
    public class FactorySettingHandler
    {
        private readonly GpHandler gpHandlerObj;
        private readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();
        private readonly ParametersManagerBrick pmBrickObj;
        private readonly UnitConversionHelper unitConversionObj;

        /// <summary>
        /// Number of PAN parameters read, PAN0 through PAN7, each holding one ushort of the name.
        /// </summary>
        private const int NameArraySize = 8;

        /// <summary>
        /// Initializes the instance of <see cref="FactorySettingHandler"/>.
        /// </summary>
        /// <param name="gpHandler">The Gp Handler object.</param>
        public FactorySettingHandler(GpHandler gpHandler)
        {
            // Construction fails on null, so every later member can use gpHandlerObj without
            // checking it.
            this.gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            this.pmBrickObj = this.gpHandlerObj.GetParametersManagerBrick();
            this.unitConversionObj = new UnitConversionHelper();
        }

        /// <summary>
        /// Resets the GP to factory settings.
        /// </summary>
        public void ResetToFactorySettings()
        {
            // Any exception from disabling consistency, the reset or re-enabling ends the method
            // silently.
            try
            {
                // Consistency is turned off during the reset and turned back on afterwards, even
                // if the reset throws.
                this.gpHandlerObj.GpConsistencyHandler.DisableConsistency();
                try
                {
                    this.gpHandlerObj.Ps3Interpreter.ResetToFactorySettings();
                }
                finally
                {
                    this.gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the device name to environment model.
        /// </summary>
        public void UpdateDeviceNameToEnvModel()
        {
            try
            {
                // The name is copied only when there is no kernel or the kernel is not a control
                // interface.
                if (this.gpHandlerObj.Kernel == null || !this.gpHandlerObj.Kernel.IsControlInterface)
                {
                    var radioChannelConfig = this.gpHandlerObj.GetCurrentConfiguration();
                    // The array starts zero-filled, so a missing configuration or a missing Value
                    // attribute leaves that slot at 0.
                    var panData = new ushort[NameArraySize];
                    if (radioChannelConfig != null)
                    {
                        for (int index = 0; index < panData.Length; index++)
                        {
                            var PANparam = radioChannelConfig.GetParameter("PAN" + index.ToString());
                            var param = PANparam.GetAttribute("Value");
                            if (param != null)
                            {
                                // Convert.ToUInt16 throws for values outside 0..65535, for example
                                // 70000, and the outer catch then drops the whole update.
                                panData[index] = Convert.ToUInt16(param.AsObject());
                            }
                        }
                    }

                    var deviceName = this.unitConversionObj.GetUintToString(panData);
                    var sysDevBrick = this.gpHandlerObj.GetSystemDevice() as IDeviceBrick;

                    var extensionPrmManager = sysDevBrick?.ExtraDataParametersManager;

                    // Each null-conditional step skips the write silently when the brick, its
                    // extra-data manager or the attribute is absent.
                    extensionPrmManager?.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName")?.ChangeFrom(this, deviceName, true);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
