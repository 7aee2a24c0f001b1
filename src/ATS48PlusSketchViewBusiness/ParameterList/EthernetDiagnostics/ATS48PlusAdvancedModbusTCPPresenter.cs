/*
 * Reuses the Modbus TCP diagnostics presenter unchanged except for the diagnostic file path, which
 * matches the generic Ethernet presenter's.
 */
using System.Windows.Forms;
using CommonDtmPresenter.Diag;
using CommonDtmShared;
using CommonDtmShared.Ethernet;
using CommonDtmPresenter.Ethernet.Settings;

namespace ATS48PlusSketchViewBusiness.ParameterList.EthernetDiagnostics
{
    public class ATS48PlusAdvancedModbusTCPPresenter : ModbusTCPPresenter
    {
        protected override string GetFilePath()
        {
            return @"Proc:/Mod/Diag/A/ADV/IPCL/DiagBasic0.bin";
        }
    }
}
