namespace CommonWebApiLibrary.Model.RequestInfo
{
    /**
     * This class is for asset swap request json.
     */
    public class AssetSwapInfoModel
    {       
        /// <summary>
        /// Commercial Reference
        /// </summary>
        public string commRef { get; set; }

        /// <summary>
        /// Serial Number
        /// </summary>
        public string serialNumber { get; set; }

        public string swapComments { get; set; }

        /// <summary>
        /// A plain string, so the date format is whatever the caller supplies.
        /// </summary>
        public string swapDate { get; set; }
    }
}
