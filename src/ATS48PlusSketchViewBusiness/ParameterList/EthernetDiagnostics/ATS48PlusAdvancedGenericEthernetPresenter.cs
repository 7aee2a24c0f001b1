/*
 * Reuses the generic advanced Ethernet diagnostics presenter and only points it at a fixed
 * diagnostic file.
 */
using CommonDtmPresenter.Diag;

namespace ATS48PlusSketchViewBusiness.ParameterList.EthernetDiagnostics
{
    public class ATS48PlusAdvancedGenericEthernetPresenter : AdvancedGenericEthernetPresenter
    {
        protected override string GetFilePath()
        {
            return @"Proc:/Mod/Diag/A/ADV/IPCL/DiagBasic0.bin";
        }
    }
}
