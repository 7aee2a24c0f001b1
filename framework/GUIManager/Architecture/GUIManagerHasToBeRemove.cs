namespace GUIManager.Architecture
{
    /// <summary>Names of the module that holds the GUI manager brick.</summary>
    public static class GUIManagerHasToBeRemove
    {
        /// <summary>Id of the GUI manager's module; its brick's full id is domain#GUIModule#GUIModule.CD.GUIManager.</summary>
        public const string GUIManagerName = "GUIModule";
    }
}
