namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the mode of Triggers which should be shown in GUI
    /// </summary>
    [Serializable]
    public sealed class EnumDataObject
    {
        #region Fields

        /// <summary>
        /// The id is the identity of the object: equality and the hash code depend only on it, so
        /// it must not change.
        /// </summary>
        private readonly string id;

        /// <summary>
        /// The label is display text only and may be null or empty; it never takes part in
        /// equality.
        /// </summary>
        private string label;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumDataObject"/> class.
        /// </summary>
        /// <param name="id">Id
        /// </param>
        /// <param name="label">Label
        /// </param>
        public EnumDataObject(string id, string label)
        {
            this.id = id;
            this.label = label;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets Id
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets/Sets Label
        /// </summary>
        public string Label
        {
            get
            {
                // With a null or empty label the id is shown instead, so the getter never returns
                // an empty label while the id is set.
                if (!string.IsNullOrEmpty(this.label))
                {
                    return this.label;
                }

                return this.id;
            }
            set
            {
                this.label = value;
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

            // An exact type check keeps equality symmetric, since the class is sealed and no
            // subtype can match.
            if (obj.GetType() != typeof(EnumDataObject))
            {
                return false;
            }

            return this.Equals((EnumDataObject)obj);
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
        public bool Equals(EnumDataObject obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Two objects with the same id but different labels are equal, so lists of these match
            // by id alone.
            return obj.Id == this.id;
        }

        /// <summary>
        /// Retrieves the Hash Code
        /// </summary>
        /// <returns>
        /// retVal HashCode
        /// </returns>
        public override int GetHashCode()
        {
            // Throws if the id is null, so an object built with a null id cannot be used as a
            // dictionary key or set member.
            return this.id.GetHashCode();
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
        public static bool operator ==(EnumDataObject left, EnumDataObject right)
        {
            bool retVal = false;

            // Covers two nulls and the same instance; a null on only the left side then falls
            // through and stays unequal.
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
        public static bool operator !=(EnumDataObject left, EnumDataObject right)
        {
            bool retVal = true;

            // The mirror of the equality operator, so that a != b is always the negation of a ==
            // b, including with nulls.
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
