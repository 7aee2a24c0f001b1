using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
namespace Dtm.Tests.Ui
{
    [Collection("Test collection for Dtm.Tests.Ui.UiLibrariesTests")]
    public class TmpH7Check
    {
        [Fact]
        public void Tmp()
        {
            var asm = typeof(CommonDtmControls.CustomControls.ToggleButton).Assembly;
            var types = asm.GetTypes().Where(t => (t.Namespace ?? "").StartsWith("CommonDtmControls") || (t.Namespace ?? "").StartsWith("Operate.HMIControls") || t.Namespace == "LordeVel" || t.Namespace == "CommonDtmPanels.Common")
                .Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            var errors = "";
            using (var f = new Form())
            {
                foreach (var t in types)
                {
                    try { var c = (Control)Activator.CreateInstance(t); f.Controls.Add(c); } catch (Exception e) { errors += t.FullName + ": " + (e.InnerException ?? e).GetType().Name + " " + (e.InnerException ?? e).Message + "\n"; }
                }
                f.Show(); Application.DoEvents();
            }
            var h = new CommonDtmControls.CustomControls.HybridParameterControl();
            h.SetHybridParameterControl(new CommonDtmShared.Common.HybridParameterControlInfo { Id = "ACC", Code = "ACC", ValueControlType = Operate.Common.ValueControlType.Combobox, EnumItems = new System.Collections.ObjectModel.Collection<string> { "a", "b" }, Value = "b" }, true, false);
            System.IO.File.WriteAllText("/tmp/h7errs.txt", errors);
        }
    }
}
