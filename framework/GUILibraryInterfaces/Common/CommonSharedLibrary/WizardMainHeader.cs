using System.Collections.Generic;

namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>A main menu of a wizard: its page groups in order.</summary>
    public class WizardMainHeader : List<WizardPageGroup>
    {
        public string HeaderId { get; set; }

        public string HeaderName { get; set; }
    }
}
