using System;

namespace GUILibraryInterfaces.DataObjects.FlatGridModel
{
    /// <summary>A column whose boolean cells show one image when true and another when false.</summary>
    [Serializable]
    public class ImageColumnSetting : ColumnSetting
    {
        public string StatusTrueImgPath { get; set; }

        public string StatusFalseImgPath { get; set; }

        public ImageLayout ImageLayout { get; set; }
    }
}
