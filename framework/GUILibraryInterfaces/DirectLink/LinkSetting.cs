using System;

namespace GUILibraryInterfaces.DirectLink
{
    /// <summary>Which data a panel shows: the data source, its owner and the representation asking for it.</summary>
    [Serializable]
    public class LinkSetting
    {
        public string ClientOwnerId { get; set; }

        public string DataSourceId { get; set; }

        public string RepresentationId { get; set; }
    }
}
