using System;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Serializable class which contains the Topology data
    /// </summary>
    [Serializable]
    public class TopologyInformation
    {
        private bool? _standardMode;
        /// <summary>
        /// Gets or sets the reference of the configuration.
        /// </summary>
        public String Reference { get; set; }

        /// <summary>
        /// Gets or sets the firmware version of the configuration.
        /// </summary>
        public String FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the new firmware version to update.
        /// </summary>
        public String FwToUpdate { get; set; }

        /// <summary>
        /// Gets or sets the slot A of the configuration.
        /// </summary>
        public String SlotA { get; set; }

        /// <summary>
        /// Gets or sets the slot A Name of the configuration.
        /// </summary>
        public String SlotAName { get; set; }

        /// <summary>
        /// Gets or sets the MLFA Value of the configuration.
        /// </summary>
        public UInt16 MlfaValue { get; set; }

        /// <summary>
        /// Gets or sets the standard mode.
        /// </summary>
        public bool? IsStandardMode
        {
            get => _standardMode;
            set => _standardMode = value;
        }

        /// <summary>
        /// Determines whether the specified topology info is exact match.
        /// </summary>
        /// <param name="referenceTopologyInfo">The reference topology information.</param>
        /// <returns>
        ///   <c>true</c> if the specified topology info is exact match; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExactMatch(TopologyInformation referenceTopologyInfo )
        {
            bool isEqual = true;
            // Null properties on this instance make the match fail even when the other instance
            // also has null there.
            if (Reference == null || !Reference.Equals(referenceTopologyInfo.Reference))
            {
                isEqual = false;
            }
            else if (FirmwareVersion == null || !FirmwareVersion.Equals(referenceTopologyInfo.FirmwareVersion))
            {
                isEqual = false;
            }
            else if (SlotAName == null || !SlotAName.Equals(referenceTopologyInfo.SlotAName))
            {
                isEqual = false;
            }
            else
            {
                // Nullable comparison, so two unset standard modes are equal.
                if (IsStandardMode != referenceTopologyInfo.IsStandardMode)
                {
                    isEqual = false;
                }

            }
            return isEqual;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equals is overridden without GetHashCode, so equal instances can hash differently in
            // dictionaries and sets.
            bool success = false;

            try
            {
                if (obj == null)
                    success = false;
                else if (ReferenceEquals(this, obj))
                    success = true;
                else if (obj.GetType() != GetType())
                    success = false;
                else
                    success = IsExactMatch((TopologyInformation) obj);
            }
            catch (Exception)
            {
                //Do Nothing
            }
            return success;
        }

    }
}
