using System;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// Topology information class
    /// </summary>
    [Serializable]
    public class TopologyInformation
    {
        private bool? _standardMode;

        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>The reference.</value>
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        /// <value>The firmware version.</value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the fw to update.
        /// </summary>
        /// <value>The fw to update.</value>
        public string FWToUpdate { get; set; }

        /// <summary>
        /// Gets or sets the vgp.
        /// </summary>
        /// <value>The vgp</value>
        public ushort MLFAValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is standard mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is standard mode; otherwise, <c>false</c>.
        /// </value>
        public bool? IsStandardMode
        {
            get
            {
                return this._standardMode;
            }

            set
            {
                this._standardMode = value;
            }
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="referenceTopologyInfo">The reference topology info.</param>
        /// <returns>true if the both are equal</returns>
        public bool IsExactMatch(TopologyInformation referenceTopologyInfo)
        {
            bool isEqual = true;
            // A null Reference or FirmwareVersion here never matches, even against null. A null
            // argument throws, and Equals catches that as false.
            if (this.Reference == null || !this.Reference.Equals(referenceTopologyInfo.Reference))
            {
                isEqual = false;
            }
            else if (this.FirmwareVersion == null || !this.FirmwareVersion.Equals(referenceTopologyInfo.FirmwareVersion))
            {
                isEqual = false;
            }
            else if (this.IsStandardMode != referenceTopologyInfo.IsStandardMode)
            {
                isEqual = false;
            }

            return isEqual;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            bool isEqual = false;
            try
            {
                if (obj == null)
                {
                    isEqual = false;
                }
                else if (ReferenceEquals(this, obj))
                {
                    isEqual = true;
                }
                else if (obj.GetType() != this.GetType())
                {
                    isEqual = false;
                }
                else
                {
                    isEqual = this.IsExactMatch((TopologyInformation)obj);
                }
            }
            catch (Exception)
            {
            }

            return isEqual;
        }
    }
}
