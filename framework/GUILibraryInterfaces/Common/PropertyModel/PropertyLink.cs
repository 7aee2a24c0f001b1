namespace GUILibraryInterfaces.Common.PropertyModel
{
    /// <summary>
    /// Links one widget property (visibility, back colour, label...) to a model attribute: the
    /// attribute's path, its type and the operation that turns its value into the property's.
    /// </summary>
    public class PropertyLink
    {
        public string AttributeName { get; set; } = string.Empty;

        public string AttributeType { get; set; } = string.Empty;

        public OperationValue Operation { get; set; }
    }
}
