using System;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Serialized Data 
    /// </summary> 
    [Serializable]
    public class ReferenceInfo
    {
        /// <summary>
        /// Property to hold the Product Reference as String
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Property to hold the MaxCurrent as string
        /// </summary>
        public string MaxCurrent { get; set; }

        /// <summary>
        /// Property to hold NCD as string
        /// </summary>
        public string NCD { get; set; }

        /// <summary>
        /// Property to hold SCAL as string
        /// </summary>
        public string SCAL { get; set; }
    }
}
