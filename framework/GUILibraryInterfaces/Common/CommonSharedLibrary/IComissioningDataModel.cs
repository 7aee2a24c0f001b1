namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>The data a commissioning report's wizard pages fill in; each drive's report defines its own.</summary>
    public interface IComissioningDataModel
    {
    }
}
