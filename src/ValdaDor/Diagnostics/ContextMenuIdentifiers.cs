/*
 * String ids for the context menu configuration, its per-item attributes, and the parameter ids of
 * its items.
 */
namespace ValdaDor.Diagnostics
{
    public class ContextMenuIdentifiers
    {
        public const string ContextMenuConfigId = "ContextMenu";
        public const string MenuElementTypeAttributeId = "MenuElementType";
        public const string MenuTextAttributeId = "MenuText";
        public const string MenuImageAttributeId = "MenuImage";
        public const string MenuEnabledAttributeId = "MenuEnabled";

        /// <summary>
        /// Parameter ids of the menu items: update, a separator, and clear.
        /// </summary>
        public class MenuItems
        {
            public const string UpdateParameterId = "Update";
            public const string Separator1ParameterId = "Separator1";
            public const string ClearParameterId = "Clear";
        }
    } 
}
