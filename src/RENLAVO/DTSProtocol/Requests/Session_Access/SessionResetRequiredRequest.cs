using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;

namespace RENLAVO.DTSProtocol.Requests.Session_Access
{
    /// <summary>
    /// Sets whether the next request must open a new session (the argument), without talking to
    /// the device. Answers { true }, or { false } without a bool argument.
    /// </summary>
    public class SessionResetRequiredRequest : Request
    {
        private readonly DTSProtocol dtsProtocol;

        public SessionResetRequiredRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base("SessionResetRequired", ownerProtocol, kernel)
        {
            dtsProtocol = ownerProtocol;
        }

        public override object[] Execute(params object[] arguments)
        {
            if (arguments == null || arguments.Length == 0 || !(arguments[0] is bool))
            {
                return new object[] { false };
            }
            dtsProtocol.SessionResetRequired = (bool)arguments[0];
            return new object[] { true };
        }
    }
}
