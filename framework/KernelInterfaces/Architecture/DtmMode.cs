using System;

namespace KernelInterfaces.Architecture
{
    /// <summary>
    /// Working mode of the DTM as the kernel reports it: the normal mode, offline (no frame
    /// connection; the frame is told of parameter changes), online with the device (workshop,
    /// direct), or standalone (no frame). The parts name the same modes under the spellings of
    /// their own versions, so each spelling is an alias of one mode.
    /// </summary>
    public enum DtmMode
    {
        Normal,
        Offline,
        Online,
        Standalone,

        NORMAL = Normal,
        DTM_MODE_NORMAL = Normal,
        eDiagnostic = Normal,
        CONFIGURATION = Normal,
        OFFLINE = Offline,
        Off = Offline,
        DtmOffline = Offline,
        UpdateState = Offline,
        ONLINE = Online,
        OnLine = Online,
        OnLineMode = Online,
        Direct = Online,
        Dmo = Online,
        Workshop = Online,
        DtmWorkshopMode = Online,
        [Obsolete("DTM4000 is the online mode.")]
        DTM4000 = Online,
        STANDALONE = Standalone,
        Stand_Alone = Standalone,
    }
}
