/*
 * Shared constants plus the WCF contract through which local clients record and read product usage
 * values. SutGlobals builds the service data folder under the machine-wide CommonApplicationData
 * folder, places FncStorage inside it, and fixes the pipe address, service name and two value
 * names. ISutService splits its operations into setters (numeric and string values, counters,
 * min/max/avg samples, per-application values and characteristics) and getters that return a bool
 * and hand data back through out parameters. Almost every operation is keyed by a GroupSelector,
 * whose own checks require a ProductVersion for set use but not for get use.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO;

namespace JaldeMex.SutContracts
{
    public static class SutGlobals
    {
        /// <summary>
        /// Recomputed on every read, so a change to the machine's common application data location
        /// is picked up without restart; the backslash-separated tail makes the path
        /// Windows-specific.
        /// </summary>
        public static string ServiceDataFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "JaldeMex\\Software Update\\SutService");
            }
        }

        public static string FncStorageFolder
        {
            get
            {
                // Derived from ServiceDataFolder, so both folders move together if the base path
                // changes.
                return Path.Combine(ServiceDataFolder, "FncStorage");
            }
        }

        /// <summary>
        /// A net.pipe endpoint only accepts connections from processes on the same machine.
        /// </summary>
        public const string ServiceAddress = "net.pipe://localhost/SutService";
        public const string SutServiceName = "JaldeMex SUT Service";

        /// <summary>
        /// Shared key strings for valueName arguments, letting clients and service spell these
        /// names identically.
        /// </summary>
        public const string ValueNameProductLaunchTime = "ProductLaunchTime";
        public const string ValueNameInstallationType = "ProductInstallationType";
    }

    /// <summary>
    /// With SessionMode.Required, a host whose binding cannot carry sessions fails when it opens,
    /// and calls through one channel belong to one session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ISutService
    {
        #region Configuration methods

        [OperationContract]
        bool Ping(int pid);

        [OperationContract]
        bool SetNumericProductValue(GroupSelector groupSelector, string valueName, double value);

        [OperationContract]
        bool SetStringProductValue(GroupSelector groupSelector, string valueName, string value);

        /// <summary>
        /// The default increment of 1 exists only for callers compiling against this interface; it
        /// is not carried in service metadata.
        /// </summary>
        [OperationContract]
        bool IncreaseProductCounter(GroupSelector groupSelector, string valueName, double increment = 1);

        /// <summary>
        /// Each call feeds one sample; GetProductMinMaxAvgValue reads the accumulated MinMaxAvgNou
        /// back.
        /// </summary>
        [OperationContract]
        bool UpdateProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, double value);

        [OperationContract]
        bool SetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, double value);

        [OperationContract]
        bool SetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, string value);

        [OperationContract]
        void DumpDataToXml();

        #endregion

        #region Methods for SUT

        /// <summary>
        /// Getters report success through the bool and deliver the result in the out parameter,
        /// which WCF sends back in the reply message.
        /// </summary>
        [OperationContract]
        bool GetNumericProductValue(GroupSelector groupSelector, string valueName, out double value);

        [OperationContract]
        bool GetStringProductValue(GroupSelector groupSelector, string valueName, out string value);

        [OperationContract]
        bool GetProductCounter(GroupSelector groupSelector, string valueName, out double value);

        [OperationContract]
        bool GetProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, out MinMaxAvgNou minMaxAvg);

        [OperationContract]
        bool GetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, out double value);

        [OperationContract]
        bool GetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, out string value);

        /// <summary>
        /// Returns nothing directly; the list arrives only through the out parameter.
        /// </summary>
        [OperationContract]
        void GetGroupSelectors(out List<GroupSelector> groupSelectors);

        [OperationContract]
        bool GetRegisteredProductVersions(GroupSelector groupSelector, out List<string> versions);

        [OperationContract]
        void GetProductCounterNames(GroupSelector groupSelector, out List<string> names);

        [OperationContract]
        void GetNumericProductValueNames(GroupSelector groupSelector, out List<string> names);

        [OperationContract]
        void GetStringProductValueNames(GroupSelector groupSelector, out List<string> names);

        [OperationContract]
        void GetProductMinMaxAvgValueNames(GroupSelector groupSelector, out List<string> names);

        [OperationContract]
        void GetApplications(GroupSelector groupSelector, out List<string> applications);

        [OperationContract]
        void GetApplicationValueNames(GroupSelector groupSelector, string application, out List<string> names);

        [OperationContract]
        void GetApplicationCharacteristicNames(GroupSelector groupSelector, string application, out List<string> names);

        [OperationContract]
        DateTime GetLastSaveTime();

        [OperationContract]
        DateTime GetLastArchiveTime();

        [OperationContract]
        void SetSaveAndArchiveTime40DaysBack();

        /// <summary>
        /// Takes a base name rather than a single value, unlike UpdateProductMinMaxAvgValue.
        /// </summary>
        [OperationContract]
        void UpdateManyProductMinMaxAvgValues(GroupSelector groupSelector, string baseValueName);

        #endregion
    }
}
