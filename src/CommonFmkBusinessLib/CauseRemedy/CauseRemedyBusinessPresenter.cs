/*
 * Abstract base for cause/remedy presenters that forces each subclass to implement its own request
 * handling.
 */
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;

namespace CommonFmkBusinessLib.CauseRemedy
{
    public abstract class CauseRemedyBusinessPresenter : FunctionalBusinessPresenter
    {
        public abstract override UiResponseMessage TreatCurrentRequest(UiRequestMessage request);
    }
}
