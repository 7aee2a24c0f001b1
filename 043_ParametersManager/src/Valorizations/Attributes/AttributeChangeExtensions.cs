namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>The forced change of an attribute's value.</summary>
    public static class AttributeChangeExtensions
    {
        /// <summary>
        /// Changes the value as ChangeFrom does; when forceChange is set, the listeners are told
        /// even when the value stays the same.
        /// </summary>
        public static bool ChangeFrom(this IAttribute attribute, object sender, object newValue, bool forceChange)
        {
            object before = attribute.AsObject();
            bool changed = attribute.ChangeFrom(sender, newValue);
            if (changed && forceChange && Equals(before, attribute.AsObject()))
            {
                (attribute as Attribute)?.ForceValueChanged(sender);
            }
            return changed;
        }
    }
}
