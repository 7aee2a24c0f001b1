using System.ComponentModel;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUILibraryInterfaces.BaseClassContainer
{
    /// <summary>
    /// A place in a panel that shows another panel, named by PSReferencedPanelId; the layout
    /// steps it goes through are passed on to the panel it shows.
    /// </summary>
    public class ReferencedPanelContainer : PanelContainer
    {
        private PanelContainer child;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ReferencedPanelId PSReferencedPanelId { get; } = new ReferencedPanelId();

        public bool HasChild()
        {
            return child != null;
        }

        /// <summary>Shows the panel in the container, filling it.</summary>
        public void SetChild(PanelContainer panel)
        {
            if (child != null)
                Controls.Remove(child);
            child = panel;
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
        }

        /// <summary>Unloads the panel shown and takes it out of the container.</summary>
        public void ReleaseChild()
        {
            if (child == null)
                return;
            child.Unload();
            Controls.Remove(child);
            child.Dispose();
            child = null;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            child?.BuildLayout(context);
        }

        public override void DestroyLayout()
        {
            child?.DestroyLayout();
            base.DestroyLayout();
        }

        public override void Unload()
        {
            child?.Unload();
            base.Unload();
        }
    }
}
