// Stand-in for the FDT frame's interface library (namespace Jigfdt.Fdt100): the DTM-side interfaces
// that the kernel implements and the frame-side interfaces that it calls. The frame program itself
// is outside code; only the members the kernel implements or calls are declared here.
namespace Jigfdt.Fdt100
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>The DTM's main interface, called by the frame.</summary>
    public interface IDtm
    {
        bool Environment(string systemTag, IFdtContainer container);
        bool InitNew(string deviceType);
        bool Config(string userInfo);
        bool SetLanguage(int languageId);
        string GetFunctions(string operationState);
        bool InvokeFunctionRequest(string invokeId, string functionCall);
        bool PrivateDialogEnabled(bool enabled);
        bool SetCommunication(IFdtCommunication communication);
        bool ReleaseCommunication();
        bool PrepareToReleaseCommunication();
        bool PrepareToDelete();
        bool PrepareToRelease();
    }

    public interface IDtm2
    {
        bool SetSystemGuiLabel(string systemGuiLabel);
    }

    public interface IDtmActiveXInformation
    {
        string GetActiveXGuid(string functionCall);
        string GetActiveXProgId(string functionCall);
    }

    public interface IDtmInformation
    {
        string GetInformation();
    }

    public interface IDtmInformation2
    {
        string GetDeviceIdentificationInformation(string request, string protocolId);
    }

    public interface IDtmChannel
    {
        IFdtChannelCollection GetChannels();
    }

    public interface IDtmOnlineParameter
    {
        bool DownloadRequest(string invokeId, string parameterPath);
        bool UploadRequest(string invokeId, string parameterPath);
        bool CancelAction(string invokeId);
    }

    public interface IDtmParameter
    {
        string GetParameters(string parameterPath);
        bool SetParameters(string parameterPath, string fdtXmlDocument);
    }

    public interface IDtmDiagnosis
    {
        bool Compare();
        bool InitCompare(string toCompareSystemTag);
        bool ReleaseCompare();
        bool Verify();
    }

    public interface IDtmImportExport
    {
        bool Import(UCOMIStream stream);
        bool Export(UCOMIStream stream);
    }

    public interface IDtmDocumentation
    {
        string GetDocumentation(string functionCall);
    }

    public interface IDtmApplication
    {
        bool StartApplication(string invokeId, string functionCall, string windowTitle);
        bool ExitApplication(string invokeId);
    }

    public interface IDtmSingleDeviceDataAccess
    {
        void ItemListRequest(string invokeId);
        void ReadRequest(string invokeId, string itemSelectionList);
        void WriteRequest(string invokeId, string itemList);
        bool CancelRequest(string invokeId);
    }

    public interface IDtmSingleInstanceDataAccess
    {
        string GetItemList();
        string Read(string itemSelectionList);
        string Write(string itemList);
    }

    /// <summary>Notifications the frame sends to the DTM.</summary>
    public interface IFdtEvents
    {
        void OnChildParameterChanged(string systemTag);
        void OnParameterChanged(string systemTag, string parameter);
        void OnLockDataSet(string systemTag, string userName);
        bool OnUnlockDataSet(string systemTag, string userName);
    }

    /// <summary>Answers of a communication channel to the requests sent through it.</summary>
    public interface IFdtCommunicationEvents
    {
        void OnAbort(string communicationReference);
        void OnConnectResponse(string invokeId, string response);
        void OnDisconnectResponse(string invokeId, string response);
        void OnTransactionResponse(string invokeId, string response);
    }

    /// <summary>The frame's container of a DTM instance.</summary>
    public interface IFdtContainer
    {
        bool LockDataSet(string systemTag);
        bool UnlockDataSet(string systemTag);
        void SaveRequest(string systemTag);
    }

    /// <summary>Events the DTM sends to its frame.</summary>
    public interface IDtmEvents
    {
        void OnOnlineStateChanged(string systemTag, bool online);
        void OnFunctionChanged(string systemTag);
        void OnErrorMessage(string systemTag, string errorMessage);
        void OnParameterChanged(string systemTag, string parameter);
        void OnPreparedToRelease(string systemTag);
        void OnPreparedToReleaseCommunication(string systemTag);
        void OnProgress(string systemTag, string title, short percent, bool indeterminate);
        void OnInvokedFunctionFinished(string invokeId, bool success);
        void OnApplicationClosed(string invokeId);
        void OnUploadFinished(string invokeId, bool success);
        void OnDownloadFinished(string invokeId, bool success);
    }

    public interface IDtmEvents2
    {
        void OnStateChanged(string systemTag, string stateTransition);
    }

    public interface IDtmSingleDeviceDataAccessEvents
    {
        void OnItemListResponse(string invokeId, string itemListResponse);
    }

    public interface IFdtTopology
    {
        IDtm GetDtmForSystemTag(string systemTag);
        void ReleaseDtmForSystemTag(string systemTag);
    }

    public interface IFdtActiveX
    {
        bool OpenActiveXControlRequest(string systemTag, string functionCall);
        void CloseActiveXControlRequest(string invokeId);
    }

    public interface IFdtActiveX2
    {
        bool OpenDialogActiveXControlRequest(string systemTag, string functionCall);
    }

    public interface IFdtDialog
    {
        string UserDialog(string systemTag, string userMessage);
    }

    /// <summary>A communication channel the frame hands to the DTM; requests are answered through IFdtCommunicationEvents.</summary>
    public interface IFdtCommunication
    {
        string GetSupportedProtocols();
        bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string request);
        bool DisconnectRequest(IFdtCommunicationEvents callback, string invokeId, string request);
        bool TransactionRequest(IFdtCommunicationEvents callback, string invokeId, string request);
        bool AbortRequest(string request);
    }

    public interface IFdtChannel
    {
        string GetChannelPath();
        string GetChannelParameters(string parameterPath);
    }

    public interface IFdtChannelCollection : IEnumerable
    {
        int Count { get; }
        IFdtChannel this[string channelPath] { get; }
    }
}
