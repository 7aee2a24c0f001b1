using System.Runtime.InteropServices;
using TechnologicalKernel.Functions;

namespace AtsBasicDtm.Kernel
{
    /// <summary>
    /// The COM control of the EditTopologyDialog dialog: its GUID and ProgId are those that
    /// AtsBasicDtmKernel gives for that panel id, and the control shows that panel.
    /// </summary>
    [Guid("69FCAD16-DC0C-4997-83C7-2468A22A483E")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.EditTopologyDialog.ActiveX")]
    public class Ats430EditTopologyDialogHMIActiveX : HMIActiveX
    {
    }
}
