namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>Creates and holds the data model of a commissioning report, and empties it for a new report.</summary>
    public interface ICRDataModelCreator
    {
        IComissioningDataModel CRDataModel { get; }

        void ClearModel();
    }
}
