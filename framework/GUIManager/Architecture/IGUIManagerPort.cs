using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Common;
using KernelInterfaces.Techno;

namespace GUIManager.Architecture
{
    /// <summary>The GUI manager's port: the panels it knows, created and shown on demand.</summary>
    public interface IGUIManagerPort : IFunctionalPort
    {
        PanelData GetPanelData(string panelId);

        /// <summary>Creates the panel, connected to its business presenter; null for an unknown id.</summary>
        PanelContainer CreatePanel(string panelId);

        /// <summary>Sets a property of the panels of that id, those shown and those created later.</summary>
        void SetFunctionalProperty(string panelId, string propertyName, object propertyValue);

        /// <summary>Sets a property of every panel shown (e.g. "HideColumn" of the compare column).</summary>
        void SetFunctionalProperty(string propertyName, object propertyValue);

        /// <summary>Stops creating panels (CreatePanel answers null) until EnablePanelsLoading.</summary>
        void DisablePanelsLoading();

        void EnablePanelsLoading();

        /// <summary>Shows a dialog box panel modally and returns its result; null for an unknown id.</summary>
        object[] DisplayComplexDialogBox(string panelId, bool showBorder, params object[] userData);

        /// <summary>The UI messaging between the panels and their business presenters (the DTM's UI messenger).</summary>
        IAKUIMessaging GetBusinessUiMessaging();
    }
}
