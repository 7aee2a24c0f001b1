namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the FFT Settings
    /// </summary>
    [Serializable]
    public class FftSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FftSettings"/> class.
        /// </summary>
        /// <param name="startingPoint">
        /// The starting Point
        /// </param>
        /// <param name="numberOfPoints">
        /// The number of points.
        /// </param>
        /// <param name="fftDisplayMode">
        /// The fft Display Mode.
        /// </param>
        public FftSettings(int startingPoint, int numberOfPoints, FftDisplayMode fftDisplayMode)
        {
            this.StartingPoint = startingPoint;
            this.NumberOfPoints = numberOfPoints;
            this.FftDisplayMode = fftDisplayMode;
        }

        /// <summary>
        /// Initializes a new instance of the class with existing fft settings
        /// </summary>
        /// <param name="fftSettings">FFT settings to be copied
        /// </param>
        public FftSettings(FftSettings fftSettings)
        {
            // A null source yields the defaults 0, 128 and Linear, which match FFT_STARTING_POINT
            // and FFT_NUMBER_POINT in Constants.
            if (fftSettings != null)
            {
                this.StartingPoint = fftSettings.StartingPoint;
                this.NumberOfPoints = fftSettings.NumberOfPoints;
                this.FftDisplayMode = fftSettings.FftDisplayMode;
            }
            else
            {
                // These defaults must stay in step with the FFT constants if either one changes.
                this.StartingPoint = 0;
                this.NumberOfPoints = 128;
                this.FftDisplayMode = FftDisplayMode.Linear;
            }
        }

        /// <summary>
        /// Gets or sets the starting Point.
        /// </summary>
        public int StartingPoint { get; set; }

        /// <summary>
        /// Gets or sets the number of points.
        /// </summary>
        public int NumberOfPoints { get; set; }

        /// <summary>
        /// Gets or sets the FFT Display Mode.
        /// </summary>
        public FftDisplayMode FftDisplayMode { get; set; }

        /// <summary>
        /// Checks for object Equalities
        /// </summary>
        /// <param name="obj">
        /// An object to be compared
        /// </param>
        /// <returns>
        /// retVal true or false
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

            // An exact type check means an instance of a derived class never equals a base
            // FftSettings, keeping Equals symmetric.
            if (obj.GetType() != typeof(FftSettings))
            {
                return false;
            }

            return this.Equals((FftSettings)obj);
        }

        /// <summary>
        /// Checks for object Equalities
        /// </summary>
        /// <param name="obj">
        /// An object to be compared
        /// </param>
        /// <returns>
        /// retVal true or false
        /// </returns>
        public bool Equals(FftSettings obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // All three fields take part, so changing the display mode alone makes the settings
            // count as different.
            return obj.FftDisplayMode == this.FftDisplayMode
                   && obj.StartingPoint == this.StartingPoint
                   && obj.NumberOfPoints == this.NumberOfPoints;
        }

        /// <summary>
        /// Checking for equality
        /// </summary>
        /// <param name="left">
        /// left operand to compare
        /// </param>
        /// <param name="right">
        /// right operand to compare
        /// </param>
        /// <returns>
        /// retVal true or false
        /// </returns>
        public static bool operator ==(FftSettings left, FftSettings right)
        {
            var bRet = false;

            // Two nulls or the same instance are equal; a null left operand with a non-null right
            // one stays false.
            if (ReferenceEquals(left, right))
            {
                bRet = true;
            }
            else if (!ReferenceEquals(left, null))
            {
                bRet = left.Equals(right);
            }

            return bRet;
        }

        /// <summary>
        /// Checking for non-equality
        /// </summary>
        /// <param name="left">
        /// left operand to compare
        /// </param>
        /// <param name="right">
        /// right operand to compare
        /// </param>
        /// <returns>
        /// retVal true or false
        /// </returns>
        public static bool operator !=(FftSettings left, FftSettings right)
        {
            var bRet = true;

            if (ReferenceEquals(left, right))
            {
                bRet = false;
            }
            else if (!ReferenceEquals(left, null))
            {
                bRet = !left.Equals(right);
            }

            return bRet;
        }

        /// <summary>
        /// Gets a hash code to be used to idenfity a uniqe object
        /// </summary>
        /// <returns>
        /// retVal hash code value
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the same three fields as Equals. The multiply overflows silently in the
            // default unchecked context, which is harmless for a hash. Example: start 0, points
            // 128, Linear gives ((0*397)^128)*397 ^ 0 = 50816.
            return (((this.StartingPoint * 397) ^ this.NumberOfPoints) * 397) ^ this.FftDisplayMode.GetHashCode();
        }
    }
}
