using GUILibraryInterfaces.UIPresenter;

namespace HMIDeviceLibrary.SketchView
{
    /// <summary>A functional panel of the device's sketch view; SketchViewPresenter is its HMI presenter.</summary>
    public class SketchViewBase : GUILibraryInterfaces.FunctionalPanel.FunctionalPanel
    {
        /// <summary>The panel's HMI presenter, which CreateHMIPresenter makes.</summary>
        public HMIPresenter SketchViewPresenter
        {
            get { return hmiPresenter; }
            set { hmiPresenter = value; }
        }
    }
}
