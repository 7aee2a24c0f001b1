namespace TechnologicalKernel.Communication
{
    /// <summary>Formats the communication manager converts between the FDT buffers and the internal (PS3) ones.</summary>
    internal enum CommunicationFormatId
    {
        GetSupportedDevicesArgs,
        SupportedDevices,
        SetSupportedProtocolsArgs,
        ReleaseCurrentProtocolArgs,
        PrepareToReleaseCurrentProtocolArgs,
        ConnectRequest,
        ConnectResponse,
        DisconnectRequest,
        DisconnectResponse,
        TransactionRequest,
        TransactionResponse,
        AbortRequest,
        OnAbortedConnection,
        UploadRequest,
        DownloadRequest,
        CompareOnline
    }
}
