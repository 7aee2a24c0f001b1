using CommonDtmControls.CustomControls;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The common DTM controls (019): the duration picker of the scheduler exceptions.
    /// </summary>
    public class CommonDtmControlsTests
    {
        [Fact]
        public void DurationPicker_ShowsAndReportsOneDaySetAfterClear()
        {
            using (var picker = new DurationNumericUpDown())
            {
                int changes = 0;
                picker.ValueChanged += (sender, e) => changes++;
                picker.Clear();

                picker.Value = 1;

                Assert.StartsWith("1 ", picker.DurationText);
                Assert.Equal(1, changes);
            }
        }
    }
}
