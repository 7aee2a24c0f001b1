using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.Common.PropertyModel;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;

namespace GUILibraryInterfaces.BaseClassContainer
{
    /// <summary>
    /// Base of every panel and dialog box: holds the panel id, its HMI presenter, the properties
    /// the host sets on it, and the steps the host runs (presenter, user data, layout, unload).
    /// </summary>
    public class PanelContainer : UserControl, IPanelContainer
    {
        protected string panelId;
        protected HMIPresenter hmiPresenter;
        protected IKernel kernel;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public PanelContainer()
        {
            PSBackColor = new PropertyLink();
            PSVisible = new PropertyLink();
            PSWidgetIdentifer = new PropertyLink();
        }

        [Browsable(false)]
        public string PanelId => panelId;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSBackColor { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSVisible { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PropertyLink PSWidgetIdentifer { get; }

        /// <summary>Whether the user may modify what the panel shows.</summary>
        [Browsable(false)]
        public bool AllowModification { get; private set; } = true;

        /// <summary>The context of the last BuildLayout, null while no layout is built.</summary>
        [Browsable(false)]
        public string LayoutContext { get; private set; }

        [Browsable(false)]
        public object[] UserData { get; private set; }

        [Browsable(false)]
        public string Configuration { get; private set; }

        /// <summary>Creates the panels this one shows in its ReferencedPanelContainers.</summary>
        [Browsable(false)]
        public IPanelProvider PanelProvider { get; set; }

        /// <summary>
        /// Creates the panel's HMI presenter for the panel id and connects it to the messaging.
        /// </summary>
        public HMIPresenter Connect(string id, IAKUIMessaging uiMessaging)
        {
            panelId = id;
            HMIPresenter presenter = CreateHMIPresenter(id);
            if (presenter != null)
            {
                hmiPresenter = presenter;
                presenter.UIMessaging = uiMessaging;
            }
            return presenter;
        }

        /// <summary>Creates the presenter of the panel; a panel without its own keeps none.</summary>
        public virtual HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return hmiPresenter;
        }

        public virtual HMIPresenter GetHMIPresenter(string id)
        {
            return id == panelId ? hmiPresenter : null;
        }

        /// <summary>Gives the panel the kernel of the device it shows.</summary>
        public virtual void SetKernel(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public virtual void SetUserData(params object[] userData)
        {
            UserData = userData;
        }

        public virtual void SetConfiguration(string buffer)
        {
            Configuration = buffer;
        }

        public virtual void BuildLayout(string context)
        {
            LayoutContext = context ?? string.Empty;
        }

        public virtual void DestroyLayout()
        {
            LayoutContext = null;
        }

        /// <summary>Disconnects the presenter from the messaging when the panel is closed.</summary>
        public virtual void Unload()
        {
            if (hmiPresenter != null)
                hmiPresenter.UIMessaging = null;
        }

        public virtual void SetAllowModificationValue(bool allowModification)
        {
            AllowModification = allowModification;
        }

        /// <summary>The user interface language changed: the panel shows its texts in the new culture.</summary>
        public virtual void ChangeUICulture(System.Globalization.CultureInfo newCulture)
        {
        }

        public virtual void SetPropertyValue(string propertyName, object propertyValue)
        {
            properties[propertyName] = propertyValue;
        }

        public virtual object GetPropertyValue(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) ? value : null;
        }

        /// <summary>Stores a new value of a property; false when the value is the same.</summary>
        public virtual bool UpdatePropertyValue(string propertyName, object propertyValue)
        {
            object current;
            if (properties.TryGetValue(propertyName, out current) && Equals(current, propertyValue))
                return false;
            properties[propertyName] = propertyValue;
            return true;
        }

        /// <summary>
        /// Puts in the container the panel its PSReferencedPanelId names, created for the given
        /// UI owner, unless it already shows one.
        /// </summary>
        public void GetReferencedPanel(string uiOwner, ReferencedPanelContainer container)
        {
            if (container.HasChild() || PanelProvider == null)
                return;
            PanelContainer panel = PanelProvider.CreatePanel(container.PSReferencedPanelId.identifierPanel);
            if (panel == null)
                return;
            panel.SetPropertyValue(UiOwnerProperty, uiOwner);
            container.PanelProvider = PanelProvider;
            container.SetChild(panel);
        }

        /// <summary>Takes out of the container, and unloads, the panel GetReferencedPanel put in it for the UI owner.</summary>
        public void ReleaseReferencedPanel(string uiOwner, ReferencedPanelContainer container)
        {
            container.ReleaseChild();
        }

        /// <summary>The property holding the owner a panel is shown for.</summary>
        public const string UiOwnerProperty = "UI_OWNER_ID_NAME_PROPERTY";

        /// <summary>
        /// The sub-panel with that panel id (or control name) inside this panel; else the panel of
        /// that id created by the panel provider, or null.
        /// </summary>
        public PanelContainer GetPanel(string id)
        {
            return FindPanel(Controls, id) ?? PanelProvider?.CreatePanel(id);
        }

        private static PanelContainer FindPanel(Control.ControlCollection controls, string id)
        {
            foreach (Control control in controls)
            {
                if (control is PanelContainer panel && (panel.PanelId == id || panel.Name == id))
                    return panel;
                PanelContainer found = FindPanel(control.Controls, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Help asked on the panel (F1): the business side is asked to show the panel's help;
        /// Cancel is set when it did, which keeps the default help away.
        /// </summary>
        protected virtual void OnDTMHelpRequested(CancelEventArgs helpEventArgs)
        {
            helpEventArgs.Cancel = hmiPresenter != null && hmiPresenter.ShowHelp2(panelId);
        }

        /// <summary>Asks the business side to show the help of a key; true when it did.</summary>
        protected bool ShowHelp(string helpKey)
        {
            return hmiPresenter != null && hmiPresenter.ShowHelp2(helpKey);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            var helpEventArgs = new CancelEventArgs();
            OnDTMHelpRequested(helpEventArgs);
            hevent.Handled = helpEventArgs.Cancel;
            if (!hevent.Handled)
                base.OnHelpRequested(hevent);
        }
    }
}
