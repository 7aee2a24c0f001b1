/*
 * String constants shared by the device conversion code: parameter model and service names,
 * summary report names, data set group names, and the configuration, parameter and template
 * identifiers that DeviceParameterConversion reads.
 */
namespace ValriZo.DeviceConversion
{
    internal class DeviceConversionConstants
    {
        #region parameter model

        public const string DeviceParameters = "DeviceParameters";
        public const string ConversionDriveService = "ConversionDriveService";
        public const string AllParameters = "AllParameters";
        #endregion

        #region Summary Report

        public const string DeviceConversionSummaryReport = "ConversionSummaryReportService";
        public const string DeviceConversionSummary = "DeviceConversionSummary";
        #endregion

        #region DataSet

        public const string ModifiedFS = "ModifiedFS";
        public const string ModifiedGroupId = "Modified";
        #endregion

        #region parameter

        public const string DeviceParameterDrive = "ATV71#DEV#Drive";
        /// <summary>
        /// Source and target DTM names, kept as plain strings.
        /// </summary>
        public const string SourceDtm = "ATV71";
        public const string TargetDtm = "ATV9xx";
        /// <summary>
        /// Id of the source configuration that DeviceParameterConversion reads from the saved
        /// model.
        /// </summary>
        public const string RamConfig = "RAM";
        /// <summary>
        /// DeviceParameterConversion takes the multi-configuration path when either CNF1 or CNF2
        /// exists in the source configuration, and treats CHM with value "YES" as multi-motor.
        /// </summary>
        public const string MultiConf1 = "CNF1";
        public const string MultiConf2 = "CNF2";
        public const string Motor = "CHM";
        /// <summary>
        /// Passed to UpdateMultiConfStatus together with either MultiConfStatus or
        /// MultiMotorStatus.
        /// </summary>
        public const string ActiveConf = "1";
        public const string MultiConfStatus = "2";
        public const string MultiMotorStatus = "3";
        /// <summary>
        /// Template ids a target-only parameter must have before CheckForNonModified validates it.
        /// </summary>
        public const string DisplayedDeviceParameter = "displayed device parameter";
        public const string DisplayedEnumDeviceParameter = "enumerate displayed parameter";
        #endregion

    }
}
