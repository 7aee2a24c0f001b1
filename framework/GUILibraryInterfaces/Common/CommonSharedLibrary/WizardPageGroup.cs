using System.Collections.Generic;

namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>A sub menu of a wizard: its own sub menus and its pages.</summary>
    public class WizardPageGroup
    {
        public string SubHeaderId { get; set; }

        public string SubHeaderName { get; set; }

        public List<WizardPageGroup> SubGroups { get; } = new List<WizardPageGroup>();

        public List<PanelHeader> Panels { get; } = new List<PanelHeader>();

        public void Add(WizardPageGroup subGroup)
        {
            SubGroups.Add(subGroup);
        }

        public void Add(PanelHeader panel)
        {
            Panels.Add(panel);
        }
    }
}
