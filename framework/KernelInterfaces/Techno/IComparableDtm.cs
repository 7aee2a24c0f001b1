namespace KernelInterfaces.Techno
{
    /// <summary>A DTM whose data another DTM of the same device type can compare with its own.</summary>
    public interface IComparableDtm
    {
        string GetDataToCompare();

        bool CompareData(string dataToCompare);
    }
}
