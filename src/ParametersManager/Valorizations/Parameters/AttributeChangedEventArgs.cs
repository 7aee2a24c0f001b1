namespace ParametersManager.Valorizations.Parameters
{
    using System;

    /// <summary>
    /// Names the attribute of a custom parameter that changed.
    /// </summary>
    public class AttributeChangedEventArgs : EventArgs
    {
        public AttributeChangedEventArgs(string attributeName)
        {
            this.AttributeName = attributeName;
        }

        public string AttributeName { get; }
    }
}
