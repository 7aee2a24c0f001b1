using System.Collections.Generic;

namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>
    /// The menus of a wizard (the commissioning report's pages), as its business presenter reads
    /// them from a group of the parameter model: the main headers in order, and the context the
    /// group names.
    /// </summary>
    public class WizardHeaders : List<WizardMainHeader>
    {
        public WizardHeaders(string context)
        {
            Context = context;
        }

        public string Context { get; }

        public void AddPanel(WizardMainHeader header)
        {
            Add(header);
        }
    }
}
