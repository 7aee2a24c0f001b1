namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Duration-Rate Pair Configuration
    /// </summary>
    [Serializable]
    public class Rdc : IEquatable<Rdc>
    {
        #region Fields

        /// <summary>
        /// The pair is immutable once built, so it can be used as a dictionary key or set member.
        /// </summary>
        private readonly double duration;

        private readonly double rate;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Rdc"/> class.
        /// </summary>
        /// <param name="rate">Rate
        /// </param>
        /// <param name="duration">Duration
        /// </param>
        public Rdc(double rate, double duration)
        {
            // The constructor order is rate, then duration; a swapped call compiles but builds a
            // different pair.
            this.rate = rate;
            this.duration = duration;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets Rate
        /// </summary>
        public double Rate
        {
            get
            {
                return this.rate;
            }
        }

        /// <summary>
        /// Gets Duration
        /// </summary>
        public double Duration
        {
            get
            {
                return this.duration;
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
            if (obj.GetType() != typeof(Rdc))
            {
                return false;
            }

            return this.Equals((Rdc)obj);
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
        public bool Equals(Rdc obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Both values must match exactly as doubles, so values that differ only by rounding
            // produce distinct pairs.
            return obj.duration == this.duration && obj.rate == this.rate;
        }

        /// <summary>
        /// Retrieves the Hash Code
        /// </summary>
        /// <returns>
        /// retVal HashCode
        /// </returns>
        public override int GetHashCode()
        {
            // Duration is weighted by 397 before the XOR, so swapping rate and duration usually
            // changes the hash. Example: when both hashes are h, the result is (h*397)^h rather
            // than 0.
            return (this.duration.GetHashCode() * 397) ^ this.rate.GetHashCode();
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
        public static bool operator ==(Rdc left, Rdc right)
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
        public static bool operator !=(Rdc left, Rdc right)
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
