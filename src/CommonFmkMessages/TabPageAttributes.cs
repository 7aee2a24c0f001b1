/*
 * Serializable message payloads for operations on tab pages: adding, removing, enabling, showing,
 * activating and reporting visibility changes. Every payload names its target by OwnerID and
 * TabPageID. Only the add payload carries layout and presentation data. The classes hold no logic
 * and share no state.
 */
namespace CommonFmkMessages
{
    using System;

    [Serializable]
    public class AddTabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
        public string PanelID { get; set; }
        public int TabOrder { get; set; }
        public bool Visible { get; set; }
        public string HelpContext { get; set; }
        public string TitleAttributeID { get; set; }
        /// <summary>
        /// The title and the bitmap each come as an ID and a value, and nothing here requires
        /// either one to be set.
        /// </summary>
        public string TitleAttribute { get; set; }
        public string BitmapAttributeID { get; set; }
        public string BitmapAttribute { get; set; }
        public bool Closable { get; set; }
    }

    [Serializable]
    public class RemoveTabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
    }

    [Serializable]
    public class TabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
    }

    [Serializable]
    public class EnableTabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
        public bool EnableState { get; set; }
    }

    [Serializable]
    public class TabPageVisibilityChangeAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
        /// <summary>
        /// This class has the same members as ShowTabPageAttribute, so only the type tells the two
        /// messages apart.
        /// </summary>
        public bool ShowedState { get; set; }
    }

    [Serializable]
    public class ShowTabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
        public bool ShowedState { get; set; }
    }

    [Serializable]
    public class ActivateTabPageAttribute
    {
        public string OwnerID { get; set; }
        public string TabPageID { get; set; }
    }
}
