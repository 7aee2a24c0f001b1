/*
 * Overrides the shared cause/remedy presenter with methods that do nothing: every request gets a
 * null response, and initialize and release always report success.
 */
using CommonFmkBusinessLib.CauseRemedy;
using KernelInterfaces.Techno;

namespace ValdaDor.Diagnostics
{
    public class CauseRemedyBusinessPresenter : CommonFmkBusinessLib.CauseRemedy.CauseRemedyBusinessPresenter
    {
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            return null;
        }

        public override bool InitializePresenter(string pnlId)
        {
            return true;
        }

        public override bool ReleasePresenter()
        {
            return true;
        }
    }
}
