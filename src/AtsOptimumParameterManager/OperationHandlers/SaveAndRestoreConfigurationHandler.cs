using System;
using System.Collections.Generic;
using System.Text;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    /// Class to handle save and restore of configuration
    /// </summary>
    public class SaveAndRestoreConfigurationHandler
    {
        #region PrivateMembers
        /// <summary>
        /// The device name is read from parameters PAN0 to PAN7.
        /// </summary>
        private const int NameArraySize = 8;
        private readonly GpHandler gpHandlerObj;
        private readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();
        #endregion

        #region PrivateMethods

        /// <summary>
        /// To handle save configuration
        /// </summary>
        /// <param name="targetConfName"></param>
        public void SaveConfiguration(string targetConfName)
        {
            // Consistency is re-enabled after the copy, also when the copy throws; the exception
            // is then passed on to the caller.
            try
            {
                if (modelCopier != null)
                {
                    CopyConfiguration("Value", targetConfName);
                    // Re-enable the consistency handler after the copy
                    gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
            }
            catch (Exception)
            {
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }

        /// <summary>
        /// To handle restore configuration
        /// </summary>
        /// <param name="sourceConfName"></param>
        public void RestoreConfiguration(string sourceConfName)
        {
            try
            {
                // The named attribute is copied into "Value" in the same configuration. Save
                // copies in the opposite direction.
                CopyConfiguration(sourceConfName, "Value");
                //Update the model tree
                UpdateDeviceNameToEnvModel();
                // As the configuration has been restored, the GP should be in the same state as the currently loaded configuration
                // Therefore, update the GP communication layer to reflect the parameters present in the host
                // Call to Initialize will do that automatically, so, instead we
                // set the consistency handler active, so the modification in configuration are really applied in the data layers
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
            }
            catch (Exception)
            {
                gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                throw;
            }
        }

        /// <summary>
        /// Copies the values of one attribute to another attribute within the current configuration, with consistency disabled.
        /// </summary>
        private void CopyConfiguration(string attributeName, string targetAttributeName)
        {
            // Consistency is disabled before copying so the bulk change is not checked or applied
            // entry by entry. Both callers re-enable it afterwards.
            var gpConfiguration = gpHandlerObj.GetCurrentConfiguration();
            //disable consistancy
            gpHandlerObj.GpConsistencyHandler.DisableConsistency();
            // Reset clears earlier mappings, so each copy uses only the single attribute pair
            // added next.
            modelCopier?.Reset();
            modelCopier?.AddAttributeToCopy(attributeName, targetAttributeName);
            modelCopier?.CopyConfiguration(gpConfiguration, gpConfiguration, true);
        }	
		/// <summary> 
        /// Update Device name to model- Only Standalone mode 
        /// </summary> 
        private void UpdateDeviceNameToEnvModel() 
        { 
            // The device name is written only when there is no kernel or the kernel is not a
            // control interface.
            if (gpHandlerObj.Kernel == null || !gpHandlerObj.Kernel.IsControlInterface) 
            { 
                var gpConfiguration = gpHandlerObj.GetCurrentConfiguration(); 
                var nameArray = new ushort[NameArraySize]; 
                if (gpConfiguration != null) 
                { 
                    for (int i = 0; i < nameArray.Length; i++) 
                    { 
                        // A missing PANi parameter leaves its slot at zero.
                        IAttribute attr = gpConfiguration.GetParameter("PAN" + i)?.GetAttribute("Value"); 
                        if (attr != null) 
                        { 
                            // The cast assumes each value is a boxed ushort.
                            nameArray[i] = (ushort)attr.AsObject(); 
                        } 
                    } 
                } 
                 // Convert the Uint array to string 
                var name = GetUintToString(nameArray); 
                 // Get the handle to the Extradata parameter manager on which the event should be handled. 
                var extraDataparamManagerPort = (gpHandlerObj.GetSystemDevice() as IDeviceBrick)?.ExtraDataParametersManager;
                if (extraDataparamManagerPort != null)
                {
                    // The attribute path to update the Extradata model - The device name
                    const string deviceNameAttribute =
                        "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
                     // Gets the attribute 
                    var attrToUpdate = extraDataparamManagerPort.GetAttribute(deviceNameAttribute);
                    // Change the attribute value 
                    attrToUpdate?.ChangeFrom(this, name, true);
                }
            } 
        }
        /// <summary>
        /// It converts the ushort array to string.
        /// </summary>
        /// <param name="nameArray"></param>
        private string GetUintToString(ushort[] nameArray)
        {
            // The high byte comes first, then the low byte, and zero bytes are dropped. For
            // example, 0x4142 gives 0x41, 0x42, and 0x0041 gives only 0x41.
            var byteArrayList = new List<byte>();
            foreach (ushort con in nameArray)
            {
                // GetBytes returns little-endian order on the usual platforms, so b[1] is the high
                // byte.
                var b = BitConverter.GetBytes((short)con);
                if (b[1] != 0)
                {
                    byteArrayList.Add(b[1]);
                }
                if (b[0] != 0)
                {
                    byteArrayList.Add(b[0]);
                }
            }
            // ASCII decoding turns bytes above 0x7F into '?'.
            return Encoding.ASCII.GetString(byteArrayList.ToArray());
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Class constructor
        /// </summary>
        public SaveAndRestoreConfigurationHandler(GpHandler gpHandler)
        {
            // The constructor fails fast, so later members need no null check on gpHandlerObj.
            if (gpHandler == null)
                throw new NullReferenceException("GpHandler object can not be null.");

            gpHandlerObj = gpHandler;
        }
        #endregion
    }
}
