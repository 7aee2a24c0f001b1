namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// A data type built on a named list, whose item values have another data type.
    /// </summary>
    public interface IEnumDerivedType
    {
        IDataType GetInternalType();
    }
}
