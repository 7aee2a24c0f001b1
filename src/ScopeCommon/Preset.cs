namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the Preset Rates and Durations defined through Preset Configurator
    /// </summary>
    [Serializable]
    public class Preset
    {
        #region Fields

        /// <summary>
        /// All fields are readonly, so a preset never changes after it is built and its hash code
        /// stays stable.
        /// </summary>
        private readonly string label;

        private readonly double duration;

        /// <summary>
        /// IsUserSet is left out of equality and hashing, so a user preset and a configured preset
        /// with the same values count as equal.
        /// </summary>
        private readonly bool isUserSet;

        private readonly double rate;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Preset"/> class.
        /// </summary>
        /// <param name="label">
        /// Preset Label
        /// </param>
        /// <param name="rate">
        /// Rate for Preset
        /// </param>
        /// <param name="duration">
        /// Duration for Preset
        /// </param>
        /// <param name="isUserSet">
        /// true/false for Is Preset defined by User
        /// </param>
        public Preset(string label, double rate, double duration, bool isUserSet)
        {
            this.label = label;
            this.rate = rate;
            this.duration = duration;
            this.isUserSet = isUserSet;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets label of a Preset.
        /// </summary>
        /// <returns>
        /// label
        /// </returns>
        public string Label
        {
            get
            {
                return this.label;
            }
        }

        /// <summary>
        /// Gets rate of a Preset.
        /// </summary>
        /// <returns>
        /// rate
        /// </returns>
        public double Rate
        {
            get
            {
                return this.rate;
            }
        }

        /// <summary>
        /// Gets duration of a Preset.
        /// </summary>
        /// <returns>
        /// duration
        /// </returns>
        public double Duration
        {
            get
            {
                return this.duration;
            }
        }

        /// <summary>
        /// Gets isUserSet information of a Preset.
        /// </summary>
        /// <returns>
        /// isUserSet
        /// </returns>
        public bool IsUserSet
        {
            get
            {
                return this.isUserSet;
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
            if (obj.GetType() != typeof(Preset))
            {
                return false;
            }

            return this.Equals((Preset)obj);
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
        public bool Equals(Preset obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Doubles are compared exactly, so a rate or duration that differs only by rounding
            // makes the presets unequal. Labels are compared by string value and two null labels
            // are equal.
            return obj.duration == this.duration && obj.rate == this.rate && Equals(obj.label, this.label);
        }

        /// <summary>
        /// Retrieves the Hash Code used to identify the unique Preset
        /// </summary>
        /// <returns>
        /// retVal HashCode
        /// </returns>
        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, with a null label adding 0, so equal presets
            // always hash alike. Overflow wraps silently.
            return ((this.duration.GetHashCode() * 397) ^ this.rate.GetHashCode()) * 397
                   ^ (this.label != null ? this.label.GetHashCode() : 0);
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
        public static bool operator ==(Preset left, Preset right)
        {
            bool retVal = false;

            // Two nulls or the same instance are equal; a null on only the left side is never
            // equal to a non-null object.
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
        /// Check the non-equality of 2 objects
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
        public static bool operator !=(Preset left, Preset right)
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
