/*
 * A Generic Ethernet presenter whose counter reset deletes a different diagnostic file.
 */
namespace ValdaDor.Diagnostic
{
    public class OptionGenericEthernetPresenter: GenericEthernetPresenter
    {
        protected override string GetFilePath()
        {
            return "Proc:/Mod/Diag/A/ADV/UAP0/DiagBasic0.bin";
        }
    }
}
