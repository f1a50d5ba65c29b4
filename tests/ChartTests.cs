using System.Windows.Forms;
using AxiPlotLibrary;
using iPlotLibrary;
using Xunit;
using C = General.Convert;

namespace RENRITIA.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// Selects by exact item text. With no match, FindStringExact gives -1, which clears the
        /// selection rather than failing here.
        /// </summary>
        private static void Choose(MainForm form, string combo, string text)
        {
            var cbi = form.Get<ComboBox>(combo);
            cbi.SelectedIndex = cbi.FindStringExact(text);
        }

        [Fact]
        public void LowerUpperAndDisplaySetTheYAxes()
        {
            var form = HistoryTests.OpenHistory();
            try
            {
                var plot = form.Get<AxiPlotX>("iPlot");
                Choose(form, "cbiLower", "-50");
                Choose(form, "cbiUpper", "150");
                Assert.Equal(-50.0, plot.get_YAxis(0).Min);
                // The span of 200 is 150 minus -50, and the increment of 20 is a tenth of it. The
                // limit line sits midway between the bounds, at 50.
                Assert.Equal(200.0, plot.get_YAxis(0).Span);
                Assert.Equal(20.0, plot.get_YAxis(0).DesiredIncrement);
                Assert.Equal(50.0, plot.get_Limit(0).Line1Position);
                Choose(form, "cbiDisplay", "Temperature");
                // Temperature shows only axis 0, Voltage only axis 1, and All shows both.
                Assert.True(plot.get_YAxis(0).Visible && !plot.get_YAxis(1).Visible);
                Choose(form, "cbiDisplay", "Voltage");
                Assert.True(!plot.get_YAxis(0).Visible && plot.get_YAxis(1).Visible);
                Choose(form, "cbiDisplay", "All");
                Assert.True(plot.get_YAxis(0).Visible && plot.get_YAxis(1).Visible);
            }
            finally
            {
                Harness.Close(form);
            }
        }

        [Fact]
        public void XModeDivisionAndTrackingSetTheXAxisAndReplotTheLog()
        {
            var form = HistoryTests.OpenHistory();
            try
            {
                var plot = form.Get<AxiPlotX>("iPlot");
                var log = form.Get<DataGridView>("dgvLoger");
                Choose(form, "cbiDiv", "10");
                // Ten divisions of OATime_1s each, compared to 12 decimal places because products
                // of a fractional constant need not match exactly.
                Assert.Equal(10 * C.OATime_1s, plot.get_XAxis(0).Span, 12);
                // WriteRun spaces rows one OATime_1s apart, so sample 2 sits at twice that from
                // the first sample.
                Assert.Equal(2 * C.OATime_1s, plot.get_Channel(0).GetXData(2), 12);
                // Index mode hides the DATE TIME column and plots sample numbers: a span of 10,
                // and sample 2 at x 2 with its logged 30.
                Choose(form, "cbiXTime", "Index");
                Assert.False(log.Columns[2].Visible);
                Assert.Equal(10.0, plot.get_XAxis(0).Span);
                Assert.Equal(TxiPlotTextFormat.iptfValue, plot.get_XAxis(0).LabelsFormatStyle);
                Assert.Equal(2.0, plot.get_Channel(0).GetXData(2));
                Assert.Equal(30.0, plot.get_Channel(0).GetYData(2));
                Choose(form, "cbiXTime", "Date Time");
                Assert.True(log.Columns[2].Visible);
                // Date Time mode uses absolute times: the axis starts at the trigger time, and
                // each point sits at its sample's m_fOANow.
                Assert.Equal(C.ToOATime(form.Get<Label>("lblStartingTime").Text), plot.get_XAxis(0).Min);
                Assert.Equal(form.Get<DataBuffer[]>("g_tBuffer")[2].m_fOANow, plot.get_Channel(0).GetXData(2));
                Choose(form, "cbiTrackStyle", "Smooth");
                Assert.Equal(TxiPlotTrackingStyle.iptsScrollSmooth, plot.get_XAxis(0).TrackingStyle);
            }
            finally
            {
                Harness.Close(form);
            }
        }

        [Fact]
        public void TraceWidthAndLineStyleApplyToEveryTrace()
        {
            var form = HistoryTests.OpenHistory();
            try
            {
                var plot = form.Get<AxiPlotX>("iPlot");
                Choose(form, "cbiTraceWidth", "3");
                Choose(form, "cbiLineStyle", "Smooth");
                for (int ch = 0; ch < 3; ch++)
                {
                    Assert.Equal(3, plot.get_Channel(ch).TraceLineWidth);
                    Assert.Equal(TxiPlotInterpolationStyle.ipistCubicSpline, plot.get_Channel(ch).InterpolationStyle);
                }
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
