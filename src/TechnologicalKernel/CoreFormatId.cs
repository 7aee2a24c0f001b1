namespace TechnologicalKernel
{
    /// <summary>Formats the core manager converts between the FDT buffers and the internal (PS3) ones.</summary>
    internal enum CoreFormatId
    {
        DeviceInfo,
        UserInfo,
        DtmInfo,
        Parameters,
        DtmDocumentation
    }
}
