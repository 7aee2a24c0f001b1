namespace TechnologicalKernel.DtmCore
{
    /// <summary>
    /// The FDT interface functions and communication transitions that move the DTM automaton.
    /// The values are dense from zero: they index the columns of the automaton's tables.
    /// </summary>
    public enum DtmFunctions
    {
        NoDtmFunction,
        ComInitNew,
        ComLoad,
        ComSave,
        Environment,
        SetFrameCallback,
        InitNew,
        Config,
        SetLanguage,
        SetSystemGuiLabel,
        GetFunctions,
        InvokeFunctionRequest,
        GetActiveXGuid,
        GetActiveXProgId,
        GetInformation,
        GetDocumentation,
        GetDeviceIdentificationInformation,
        PrivateDialogEnabled,
        GetParameters,
        SetParameters,
        GetChannels,
        SetCommunication,
        ReleaseCommunication,
        PrepareToReleaseCommunication,
        PrepareToRelease,
        PrepareToDelete,
        InitCompare,
        Compare,
        Verify,
        UploadRequest,
        DownloadRequest,
        DownloadAll,
        CancelAction,
        GoOnline,
        GoOffline,
        Connecting,
        ConnectSucceeded,
        ConnectFailed,
        Disconnecting,
        DisconnectSucceeded,
        DisconnectFailed,
        ConnectionLost,
        ComError,
        OnAbort
    }
}
