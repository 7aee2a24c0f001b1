namespace ScopeGUI.IView
{
    /// <summary>The scope faceplate: it receives the controllers' information by id ("ReloadData", "UpdateTraceData", ...).</summary>
    public interface IScopeView
    {
        void ReceiveInfo(string infoId, object data);
    }
}
