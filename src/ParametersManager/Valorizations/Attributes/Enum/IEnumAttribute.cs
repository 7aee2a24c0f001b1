namespace ParametersManager.Valorizations.Attributes.Enum
{
    /// <summary>
    /// An attribute whose value is always a code of its named list.
    /// </summary>
    public interface IEnumAttribute : IAttribute, IEnumerableAttribute
    {
    }
}
