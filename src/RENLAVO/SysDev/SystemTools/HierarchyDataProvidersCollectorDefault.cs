/*
 * Holds one hierarchy device data provider per device id. The map is filled through the collector
 * side and read through the provider side. Releasing and removing are separate steps: releasing
 * leaves the entries in place, and Reset empties the map without calling Release on anything. Null
 * or empty ids and null providers are ignored, or answered with null, rather than rejected.
 */
using System.Collections.Generic;

using GroupHierarchyTools.Tools;

namespace RENLAVO.SysDev.SystemTools
{
    public class HierarchyDataProvidersCollectorDefault : IHierarchyDataProvidersCollector,
                                                          IHierarchyDeviceDataProvidersProvider
    {
        #region CONSTANTS
        protected const string                                              _FunctionNameSetDeviceDataProvider      = "SetDeviceDataProvider";
        protected const string                                              _FunctionNameGetDeviceDataProvider      = "GetDeviceDataProvider";

        protected const string                                              _ParameterNameDeviceId                  = "deviceId";
        protected const string                                              _ParameterNameDataProvider              = "dataProvider";

        protected const string                                              _ErrorMsgParameterCanNotBeNull          = "{0}-{1} : parameter \"{2}\" can not be null.";
        protected const string                                              _ErrorMsgParameterCanNotBeNullOrEmpty   = "{0}-{1} : parameter \"{2}\" can not be null or empty.";
        #endregion CONSTANTS

        #region VARIABLES
        /// <summary>
        /// Keys are non-empty device ids and values are non-null, because SetDeviceDataProvider
        /// screens both before storing.
        /// </summary>
        private readonly Dictionary<string, IHierarchyDeviceDataProvider>   deviceDataProviders = new Dictionary<string, IHierarchyDeviceDataProvider>();
        #endregion VARIABLES

        #region IHierarchyDataProvidersCollector
        /// <summary>
        /// Adds a provider or replaces the existing one. A second call for the same id drops the
        /// earlier provider from the map without releasing it.
        /// </summary>
        public void                                                         SetDeviceDataProvider(string                     deviceId,
                                                                                                  IHierarchyDeviceDataProvider
                                                                                                                            deviceDataProvider)
        {
            // Id validity is computed first but tested only after the provider null check; either
            // failure leaves the map unchanged.
            bool                                                            isValidParameterDeviceId            = !string.IsNullOrEmpty(deviceId);

            if (deviceDataProvider != null)
            {
                if (isValidParameterDeviceId)
                {
                    if (deviceDataProviders.ContainsKey(deviceId))
                    {
                        deviceDataProviders[deviceId]                       = deviceDataProvider;
                    }
                    else
                    {
                        deviceDataProviders.Add(deviceId, deviceDataProvider);
                    }
                }
            }
        }

        /// <summary>
        /// Entries stay registered after Release, so GetDeviceDataProvider keeps returning the
        /// released providers until Reset.
        /// </summary>
        public void                                                         ReleaseDeviceDataProviders()
        {
            foreach (KeyValuePair<string, IHierarchyDeviceDataProvider> 
                     deviceIdDataProviderPair in deviceDataProviders)
            {
                deviceIdDataProviderPair.Value.Release();
            }
        }
        #endregion IHierarchyDataProvidersCollector

        #region IHierarchyDeviceDataProvidersProvider
        /// <summary>
        /// Returns null for a null, empty or unknown id.
        /// </summary>
        public IHierarchyDeviceDataProvider                                 GetDeviceDataProvider(string deviceId)
        {
            IHierarchyDeviceDataProvider                                    deviceDataProvider      = null;

            if (!string.IsNullOrEmpty(deviceId))
            {
                if (deviceDataProviders.ContainsKey(deviceId))
                {
                    deviceDataProvider                                      = deviceDataProviders[deviceId];
                }
            }

            return                                                          deviceDataProvider;
        }
        #endregion IHierarchyDeviceDataProvidersProvider

        #region RESET
        /// <summary>
        /// Calls no Release, so run ReleaseDeviceDataProviders first when the providers'
        /// subscriptions must be undone.
        /// </summary>
        public void Reset()
        {
            deviceDataProviders.Clear();
        }
        #endregion RESET
    }
}
