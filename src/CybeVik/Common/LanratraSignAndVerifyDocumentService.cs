/*
 * Derives the base sign-and-verify document service, adding only an identifier built from this
 * assembly's version.
 */
using System;

namespace CybeVik.Common
{
    [ArchitectureLayer.Architecture.Attributes.DefaultService(true)]
    public class LanratraSignAndVerifyDocumentService : RENLAVO.SysDev.System.SignAndVerifyDocumentService
    {
        #region Constructor / Destructor

        public LanratraSignAndVerifyDocumentService(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            _Identifier = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "") + "04F32922-A428-439D-A46C-55A59E8A1D54";
        }

        #endregion
    }
}
