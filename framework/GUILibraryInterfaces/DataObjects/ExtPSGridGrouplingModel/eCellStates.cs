namespace GUILibraryInterfaces.DataObjects.ExtPSGridGrouplingModel
{
    /// <summary>The states a grid cell goes through: shown, current (active), being edited.</summary>
    public enum eCellStates
    {
        Normal,
        NormalActive,
        Edition
    }
}
