using System.Runtime.InteropServices;
using TechnologicalKernel.Functions;

namespace ATS48PlusDtm.Kernel
{
  /// <summary>
  /// The COM controls of the dialogs of ATS48PlusDtmKernel's panel map that show a registered panel:
  /// each has the GUID and ProgId the kernel gives for its panel id, and shows that panel.
  /// </summary>
  [Guid("47D8D40D-78C2-423E-8EEF-28C29DFB525E")]
  [ProgId("ATS480.ExecuteFactorySettingsId.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusExecuteFactorySettingsHMIActiveX : HMIActiveX
  {
  }

  [Guid("26DE0C5D-06A4-43BC-9ECF-7E44176FE802")]
  [ProgId("ATS480.AlarmGroupSettingsDialogBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusAlarmGroupSettingsHMIActiveX : HMIActiveX
  {
  }
}
