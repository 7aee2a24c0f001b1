using UIMessagesLibrary.UISpecificMessages;

namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>The business presenter of a functional panel (a panel of the device's main view).</summary>
    public class FunctionalBusinessPresenter : BusinessPresenter
    {
        /// <summary>Gives a property of the panel a new value.</summary>
        protected void SetPropertyValue(string targetPanelId, string propertyName, object value)
        {
            NotifyHMIEventOccured(new NotificationLinkedPropertyChanged(targetPanelId) { PropertyName = propertyName, PropertyValue = value });
        }
    }
}
