/*
 * String ids for the attributes that configure one grid column, plus the extra attributes of an
 * image column.
 */
namespace ValdaDor.Diagnostics
{
    public class ColumnElementIdentifiers
    {
        public const string LabelAttributeId = "Label";
        public const string ColIndexAttributeId = "ColIndex";
        public const string ReadOnlyAttributeId = "ReadOnly";
        public const string VisibleAttributeId = "Visible";
        public const string ResizableAttributeId = "Resizable";
        public const string ColumnDisplayTypeAttributeId = "ColumnDisplayType";
        public const string IsSortableAttributeId = "IsSortable";
        public const string MutableAttributeId = "Mutable";
        public const string AutoSizeAttributeId = "AutoSizeMode";
        public const string FillWeightAttributeId = "FillWeight";
    }

    /// <summary>
    /// Image columns use these keys for the image layout and for the bitmap paths shown in the true
    /// and false states.
    /// </summary>
    public class ImageColumnElementIdentifiers
    {
        public const string ImageLayoutAttributeId = "ImageLayout";
        public const string StateTrueBmpPathAttributeId = "StateTrue_BmpPath";
        public const string StateFalseBmpPathAttributeId = "StateFalse_BmpPath";
    }
}
