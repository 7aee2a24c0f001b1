namespace ParametersManager.Valorizations.Attributes
{
    using System.Collections.Generic;
    using System.Linq;
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// A list of texts; AsString gives the items separated by ';'. Items are added one at a time
    /// and the list is emptied with Clear, each change raising ValueChanged like any attribute.
    /// </summary>
    public class ListOfStringsAttribute : Attribute
    {
        public const char ItemSeparator = ';';

        public ListOfStringsAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        protected override object EmptyValue => string.Empty;

        public IList<string> Values
        {
            get { return this.AsString().Split(ItemSeparator).Where(item => item.Length != 0).ToList(); }
        }

        /// <summary>Adds an item at the end of the list; false for a constant attribute.</summary>
        public bool Add(string item, bool persist)
        {
            List<string> items = new List<string>(this.Values) { item };
            return this.ChangeFrom(this, string.Join(ItemSeparator.ToString(), items), persist);
        }

        /// <summary>Empties the list, for good.</summary>
        public bool Clear()
        {
            return this.ChangeFrom(this, string.Empty, true);
        }
    }
}
