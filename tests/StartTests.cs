/*
 * Checks a freshly shown main window. Each listed ribbon combo must have more than one item and a
 * selection. The chart must have a sized plot area, a Y limit line at 100 and date-time X labels.
 * The port-check timer must be running, and with no instrument the status must read Offline within
 * 1.5 s.
 */
using System.Windows.Forms;
using AxiPlotLibrary;
using iPlotLibrary;
using Xunit;

namespace RENRITIA.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithFilledCombosLaidOutChartAndPortCheck()
        {
            var form = Harness.NewForm();
            try
            {
                foreach (string name in new[] { "cbiBaud", "cbiType", "cbiUnit", "cbiRate", "cbiSuffix", "cbiLineStyle", "cbiXTime",
                    "cbiDiv", "cbiTrackStyle", "cbiDisplay", "cbiLower", "cbiUpper", "cbiTraceWidth" })
                {
                    var combo = form.Get<ComboBox>(name);
                    Assert.True(combo.Items.Count > 1 && combo.SelectedIndex >= 0, name);
                }
                var plot = form.Get<AxiPlotX>("iPlot");
                Assert.Equal(TxiPlotLimitStyle.iplsLineY, plot.get_Limit(0).Style);
                Assert.Equal(100.0, plot.get_Limit(0).Line1Position);
                Assert.Equal(TxiPlotTextFormat.iptfDateTime, plot.get_XAxis(0).LabelsFormatStyle);
                Assert.True(plot.Width > 0 && plot.Height > 0);
                Assert.True(form.Get<Timer>("timerCheckCom").Enabled);
                // timerCheckCom ticks only while messages run.
                Harness.Pump(1500);
                Assert.Equal("Offline", form.Get<Label>("lblSta").Text);
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
