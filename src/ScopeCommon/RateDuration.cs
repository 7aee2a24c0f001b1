namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the Rates or Durations which should be shown in GUI
    /// </summary>
    [Serializable]
    public class RateDuration
    {
        #region Fields

        /// <summary>
        /// Optional; it stays null when the two-argument constructor is used.
        /// </summary>
        private readonly string description;

        /// <summary>
        /// The label.
        /// </summary>
        private readonly string label;

        /// <summary>
        /// The value.
        /// </summary>
        private readonly double value;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RateDuration"/> class.
        /// </summary>
        /// <param name="label">Label
        /// </param>
        /// <param name="value">Value
        /// </param>
        public RateDuration(string label, double value)
        {
            // Label and description stay out of equality, so entries are identified by their value
            // alone.
            this.label = label;
            this.value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RateDuration"/> class.
        /// </summary>
        /// <param name="label">
        /// Label
        /// </param>
        /// <param name="value">
        /// Value
        /// </param>
        /// <param name="description">
        /// Description
        /// </param>
        public RateDuration(string label, double value, string description)
        {
            this.label = label;
            this.value = value;
            this.description = description;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets Value.
        /// </summary>
        /// <returns>
        /// retVal value
        /// </returns>
        public double Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Gets Label
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
        }

        /// <summary>
        /// Gets Description
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs an equals check on the objects
        /// </summary>
        /// <param name="obj">
        /// An object to be compared
        /// </param>
        /// <returns>
        /// retVal True/False
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check keeps equality symmetric for any derived class.
            if (obj.GetType() != typeof(RateDuration))
            {
                return false;
            }

            return this.Equals((RateDuration)obj);
        }

        /// <summary>
        /// Performs an equals check on the objects
        /// </summary>
        /// <param name="obj">
        /// An object to be compared
        /// </param>
        /// <returns>
        /// retVal True/False
        /// </returns>
        public bool Equals(RateDuration obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only the numeric value is compared, exactly. Two entries labelled differently but
            // with the same value are equal, so a list search by value finds the first such entry.
            return obj.value == this.value;
        }

        /// <summary>
        /// Retrieves the Hash Code
        /// </summary>
        /// <returns>
        /// retVal HashCode
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only the value, in step with Equals.
            return this.value.GetHashCode();
        }

        /// <summary>
        /// Check the equality of 2 objects
        /// </summary>
        /// <param name="left">
        /// Left Object to be compared
        /// </param>
        /// <param name="right">
        /// Right Object to be compared
        /// </param>
        /// <returns>
        /// retVal True/False
        /// </returns>
        public static bool operator ==(RateDuration left, RateDuration right)
        {
            bool retVal = false;

            // Two nulls or the same instance are equal; a null on only the left side stays
            // unequal.
            if (ReferenceEquals(left, right))
            {
                retVal = true;
            }
            else if (!ReferenceEquals(left, null))
            {
                retVal = left.Equals(right);
            }

            return retVal;
        }

        /// <summary>
        /// Check the non equality of 2 objects
        /// </summary>
        /// <param name="left">
        /// Left Object to be compared
        /// </param>
        /// <param name="right">
        /// Right Object to be compared
        /// </param>
        /// <returns>
        /// retVal True/False
        /// </returns>
        public static bool operator !=(RateDuration left, RateDuration right)
        {
            bool retVal = true;

            // The negation of the equality operator, handling nulls the same way.
            if (ReferenceEquals(left, right))
            {
                retVal = false;
            }
            else if (!ReferenceEquals(left, null))
            {
                retVal = !left.Equals(right);
            }

            return retVal;
        }

        #endregion
    }
}
