namespace GUILibraryInterfaces.Common.PropertyModel
{
    /// <summary>How a widget property is derived from the model attribute it is linked to.</summary>
    public enum OperationValue
    {
        UnedfinedOperation,
        None,
        NONE,
        none,
        osDefaultOperation,
        Not,
        Replace,
        Increase,
        DIRECT,
        EQ,
        GET,
        IDENTITY,
        NA,
        READ_WRITE,
        Read,
        Set
    }
}
