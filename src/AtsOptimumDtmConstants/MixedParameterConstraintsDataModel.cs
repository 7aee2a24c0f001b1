namespace AtsOptimumDtmConstants
{
    /// <summary>
    /// To Hold The Min/Max Contraint Information for Mixed Parameters
    /// </summary>
    public class MixedParameterConstraintsDataModel
    {
        /// <summary>
        /// Id of the Paremeter to get the Constraint
        /// </summary>
        public string ParameterId { get; set; }

        /// <summary>
        /// Minmum of the PArameter
        /// </summary>
        public string MinimumRange { get; set; }

        /// <summary>
        /// Paremeter Id of the related parameter to Get the Constraint
        /// </summary>
        public string RelatedParameterId { get; set; }

        /// <summary>
        /// Expression to Calculate Scaling Parameter
        /// </summary>
        public double Expression { get; set; }
    }
}
