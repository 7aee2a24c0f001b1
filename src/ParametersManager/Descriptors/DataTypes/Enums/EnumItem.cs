namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// One list entry: a label that can be changed and the value attribute it stands for.
    /// </summary>
    internal class EnumItem
    {
        #region Field
        /// <summary>
        /// The label.
        /// </summary>
        private readonly StringAttribute label;

        /// <summary>
        /// The value.
        /// </summary>
        private readonly IAttribute value;
        #endregion Field

        /// <summary>
        /// Constructor of the internal list item class for enums.
        /// </summary>
        /// <param name="labelAtt">The attribute's label.</param>
        /// <param name="valueAtt">The attribute's value.</param>
        public EnumItem(StringAttribute labelAtt, IAttribute valueAtt)
        {
            this.label = labelAtt;
            this.value = valueAtt;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <returns>The label.</returns>
        public string GetLabel()
        {
            // Read each time, so later label changes are seen.
            return this.label.AsString();
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        public IAttribute GetValue()
        {
            return value;
        }
    }
}
