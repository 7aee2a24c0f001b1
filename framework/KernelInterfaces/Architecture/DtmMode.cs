namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// Working mode of the DTM as the kernel reports it. The parts name the same modes under the
    /// spellings of their own versions, so each spelling is an alias of one mode.
    /// </summary>
    public enum DtmMode
    {
        Offline,
        Online,
        Standalone,
        Workshop,
        Diagnostic,
        Direct,
        UpdateState,

        OFFLINE = Offline,
        Off = Offline,
        DtmOffline = Offline,
        NORMAL = Offline,
        DTM_MODE_NORMAL = Offline,
        CONFIGURATION = Offline,
        ONLINE = Online,
        OnLine = Online,
        OnLineMode = Online,
        STANDALONE = Standalone,
        Stand_Alone = Standalone,
        DTM4000 = Standalone,
        DtmWorkshopMode = Workshop,
        Dmo = Workshop,
        eDiagnostic = Diagnostic,
    }
}
