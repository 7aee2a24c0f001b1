using System.Reflection;
using CommonDtmServices.CyberSecurity;
using RENLAVO.SysDev.Architecture;
using Newtonsoft.Json.Linq;

namespace ATVK2SystemServices.Common
{
    /// <summary>
    /// Extended K2ProfilePasswordKeyDecryptionService to set DTMIdentifier properly
    /// </summary>
    public class K2ProfilePasswordKeyDecryptionService : ProfilePasswordKeyDecryptionService
    {
        public K2ProfilePasswordKeyDecryptionService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
            // If reading the version fails, the exception is swallowed and DtmIdentifier keeps
            // whatever value the base constructor left.
            try
            {
                /* DtmIdentifier */
                DtmIdentifier = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "") + "1E884F54-3AEF-4C3A-AAED-7FF00E095353";
            }
            catch (System.Exception)
            {
            }
        }
    }
}
