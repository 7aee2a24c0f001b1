namespace ATVK2SystemServices.Dialogs
{
	using static RENLAVO.FM.Architecture.SafetyParams;
	using GUIDeviceLibrary.SafetyPopup;
	

    /// <summary>
	/// Implement safety pop-up
	/// </summary>
    public partial class ModifyTopologySafetyDialogBox : GenericSafetyDialogBox
    {
     
    }
}
