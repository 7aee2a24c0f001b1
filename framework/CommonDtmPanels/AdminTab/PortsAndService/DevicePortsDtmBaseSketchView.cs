using System.Collections.Generic;
using System.Windows.Forms;
using CommonDtmControls.PortsAndService;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;

namespace CommonDtmPanels.AdminTab.PortsAndService
{
    /// <summary>
    /// The device sketch of the ports and services screen: a device's sketch places one port status
    /// control per communication port on it, and a property named by a control's PortModelId (the
    /// model id of the drive channel) tells whether that port is active.
    /// </summary>
    public class DevicePortsDtmBaseSketchView : SketchViewBase
    {
        /// <summary>The panel's presenter, created once whatever id later calls pass.</summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            if (SketchViewPresenter == null)
            {
                SketchViewPresenter = new SketchViewBasePresenter(id, this);
            }
            return SketchViewPresenter;
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }

        /// <summary>The port status controls placed on the sketch, at any depth.</summary>
        protected IEnumerable<PortStatusControl> PortControls
        {
            get { return FindPortControls(Controls); }
        }

        /// <summary>A boolean value of a port's model id switches that port on or off on the sketch.</summary>
        public override bool UpdatePropertyValue(string propertyName, object propertyValue)
        {
            if (propertyValue is bool active)
            {
                foreach (PortStatusControl port in PortControls)
                {
                    if (port.PortModelId == propertyName)
                    {
                        port.IsPortActive = active;
                    }
                }
            }
            return base.UpdatePropertyValue(propertyName, propertyValue);
        }

        private static IEnumerable<PortStatusControl> FindPortControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control is PortStatusControl port)
                {
                    yield return port;
                }
                else
                {
                    foreach (PortStatusControl inner in FindPortControls(control.Controls))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
