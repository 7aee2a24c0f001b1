namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// The text an enum member stands for (the model path of a topology model, the name of a
    /// compatibility word).
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class StringValueAttribute : System.Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
