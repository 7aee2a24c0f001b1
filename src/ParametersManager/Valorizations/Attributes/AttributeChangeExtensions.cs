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

    /// <summary>The same forced change under the name other callers give its flag.</summary>
    public static class AttributeNotificationExtensions
    {
        public static bool ChangeFrom(this IAttribute attribute, object sender, object newValue, bool forceNotification)
        {
            return AttributeChangeExtensions.ChangeFrom(attribute, sender, newValue, forceNotification);
        }

        /// <summary>Gives the attribute the value and tells its listeners, even when it stays the same.</summary>
        public static bool NotifyFrom(this IAttribute attribute, object sender, object value)
        {
            return AttributeChangeExtensions.ChangeFrom(attribute, sender, value, true);
        }
    }
}
