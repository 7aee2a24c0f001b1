// Stand-in for the frame's private control interfaces (namespace
// ZallanexPrivateControlInterface.Interop): modification control and communication channel
// callbacks between the frame and a DTM. Only the members the kernel implements or calls are declared.
namespace ZallanexPrivateControlInterface.Interop
{
    public interface ICetControlDtmCore
    {
        void GetLastModification(out string pbstrXmlModification, out bool pbRet);
        void OnChildValidateModification(string bstrSystemTag, string bstrXmlModification, out bool pbRet);
        void GetControlParameters(string bstrParameterPath, out string pbstrXmlControlParameter, out bool pbRet);
        void SetControlParameters(string bstrXmlControlParameter, out bool pbRet);
    }

    /// <summary>Second version of the control core; the kernel adds no member to it.</summary>
    public interface ICetControlDtmCore2 : ICetControlDtmCore
    {
    }

    public interface ICetControlDtmInformation
    {
        void GetControlInterfaceDescription(out string pbstrXmlControlInterfaceDescription, out bool pbRet);
    }

    public interface ICetControlDtmProfile
    {
        void GetActiveProfile(out string pbstrXmlActiveProfile, out bool pbRet);
        void GetProfileDesciption(out string pbstrXmlProfileDescription, out bool pbRet);
        void SetActiveProfile(string bstrXmlActiveProfile, out bool pbRet);
    }

    /// <summary>The frame's side: validates and applies a DTM's data set modification.</summary>
    public interface ICetControlFrameModification
    {
        void ValidateModification(string bstrSystemTag, string bstrXmlModification, out bool pbRet);
        void ApplyModification(string bstrSystemTag, string bstrXmlModification, out bool pbRet);
    }

    /// <summary>The frame's side: the communication channel data a DTM asks for.</summary>
    public interface ICetControlFrameComChannelCallback
    {
        void OnGetCommunicationChannelDescription(string bstrSystemTag, out string pbstrDescription, out bool pbRet);
        void OnUploadData(string bstrSystemTag, string bstrRequested, out string pbstrData, out string pbstrResult, out bool pbRet);
        void OnDownloadData(string bstrSystemTag, string bstrInfo, out string pbstrSent, out bool pbRet);
    }
}
