namespace CommonDtmServices.BaseTransferService.Utilities
{
    /// <summary>
    /// Each path is a string of '|'-separated segments in the form tag, '#', name. All four paths
    /// start at MDL#Environment and end in an ATB# segment. These values are public const, so they
    /// are copied into calling assemblies at compile time. A change reaches those callers only
    /// after they are rebuilt.
    /// </summary>
    public static class DtmServiceConstants
    {
        /// <summary>
        /// Title attribute name
        /// </summary>
        public const string TitleAttributeName = "title";

        /// <summary>
        /// Percent attribute name
        /// </summary>
        public const string PercentAttributeName = "percent";

        /// <summary>
        /// GUI message on progress.
        /// </summary>
        public const string OnProgress = "OnProgress";

        #region Control board specific
        /// <summary>
        /// unity-id (for a specific hardware card)
        /// </summary>
        public const string Unity = "Unity";

        /// <summary>
        /// Device parameters id
        /// </summary>
        public const string DeviceParameters = "DeviceParameters";

        /// <summary>
        /// FDT tool identification path on the control board
        /// </summary>
        public const string FdtToolIdentificationPath =
            @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";

        /// <summary>
        /// The relative path of current UC reference (consumed by ILTool).
        /// </summary>
        public const string CurrentUcPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";

        /// <summary>
        /// The relative path of current operation label.
        /// </summary>
        public const string CurrentOperationLabel = @"MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";

        /// <summary>
        /// The relative path of current operate time stamp.
        /// </summary>
        public const string OperateTimeStamp = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#OperateSettingPanelTimeStamp|ATB#value";
        #endregion
    }

}
