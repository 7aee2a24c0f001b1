namespace ExtGUILibrary.Common
{
    /// <summary>What a grid element of the parameters model is; ElementType.Parse reads it from an attribute.</summary>
    public enum eElementType
    {
        Property
    }
}
