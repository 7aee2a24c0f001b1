namespace DriveTransportServices.DriveTransportTypes
{
    /// <summary>The DTS services: the first byte of every request, echoed by the reply.</summary>
    public enum eDTSService : byte
    {
        ReadParamsNonCons = 0x01,
        WriteParamsNonCons = 0x02,
        ReadObjects = 0x03,
        WriteObjects = 0x04,
        GetParamDesc = 0x05,
        OpenSession = 0x06,
        CloseSession = 0x07,
        GetSessionInfo = 0x08,
        LockDevice = 0x09,
        UnlockDevice = 0x0A,
        ExecuteService = 0x0B,
        GetServiceStatus = 0x0C,
        HeartBeat = 0x0D,
        GetCommandStatus = 0x0E,
        DeletePresetConfig = 0x0F,
        DeleteSavedConfig = 0x10,
        ExecuteManualFdr = 0x11,
        MasterSlaveMonitor = 0x12,
        FileManager = 0x13
    }
}
