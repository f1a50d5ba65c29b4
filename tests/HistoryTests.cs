/*
 * Checks that a CSV the form writes during a run reads back through ImportFile into the buffer,
 * log grid, result grid and chart, and that files of another layout leave the form as it was.
 * WriteRun drives a form through Start, one CSVFile_WriteLine per row and the close-file timer
 * handler, then returns the file's path. OpenHistory builds on it so other tests can get a form
 * opened from a history file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxiPlotLibrary;
using Xunit;
using C = General.Convert;

namespace RENRITIA.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Writes a file through Start and CSVFile_WriteLine, as a run of ten channels of types K, 1V,
        /// 10mV, K, ... on a K instrument does. Channel 3 on read 4.5, channel 4 6.0, and so on.
        /// </summary>
        internal static string WriteRun(MainForm form, double[][] rows)
        {
            form.g_ComPort.s45_Type = "K";
            form.Set("g_nChannels", 10);
            // Types cycle by ch % 3: channel 0 K, 1 1V, 2 10mV, 3 K, and so on.
            form.Set("m_sTypeList", Enumerable.Range(0, 10).Select(ch => new[] { "K", "1V", "10mV" }[ch % 3]).ToList());
            // Sizes the result grid and chart for 10 channels, which connecting would otherwise
            // do.
            form.Call("ResultTable_Init", 10);
            form.Call("Plot_Rebuild");
            var time = form.Get<Label>("lblRunningTime");
            time.Text = C.FormatNow();
            Assert.True((bool)form.Call("Start"));
            for (int i = 0; i < rows.Length; i++)
            {
                // Each row is written with the buffer pointer at that row's index, 0, 1, 2, and so
                // on.
                form.Set("g_nBufferPtr", i);
                // Steps the time label C.OATime_1s forward for each row, so rows get rising times.
                time.Text = C.OATimeToString(C.ToOATime(time.Text) + C.OATime_1s);
                // Channels 3 to 9 get ch * 1.5, from 4.5 up to 13.5 for channel 9.
                Assert.True((bool)form.Call("CSVFile_WriteLine", rows[i].Concat(Enumerable.Range(3, 7).Select(ch => ch * 1.5)).ToArray()));
            }
            // Closes the file directly rather than waiting for the timer.
            form.Call("timerCloseFile_Tick", null, EventArgs.Empty);
            return form.Get<string>("g_sFilePath");
        }

        /// <summary>A window showing three logged samples of three channels, opened as a history file.</summary>
        internal static MainForm OpenHistory()
        {
            var writer = Harness.NewForm();
            string path = WriteRun(writer, new[] { new[] { 10.0, 0.5, 1.0 }, new[] { 20.0, 0.6, 2.0 }, new[] { 30.0, 0.7, 3.0 } });
            Harness.Close(writer);
            var form = Harness.NewForm();
            form.Call("ImportFile", path);
            return form;
        }

        [Fact]
        public void AFileTheProgramWroteReadsBackIntoBufferLogGridAndChart()
        {
            // The 2500 in channel 1 is out of range for 1V, so it must come back as 9999 and show
            // as OPEN.
            var rows = new[] { new[] { 21.25, 0.1234, 5.5 }, new[] { 22.5, 2500.0, -5.125 }, new[] { 23.75, 0.5, 6.0 } };
            var writer = Harness.NewForm();
            var form = Harness.NewForm();
            try
            {
                string path = WriteRun(writer, rows);
                // Connected to a smaller instrument that reports a type per channel.
                form.g_ComPort.s45_ChTypeList.AddRange(new[] { "T", "T" });
                form.Call("ImportFile", path);
                Assert.Equal(10, form.Get<int>("g_nChannels"));
                // Three rows leave the pointer on the last index, 2.
                Assert.Equal(2, form.Get<int>("g_nBufferPtr"));
                var buffer = form.Get<DataBuffer[]>("g_tBuffer");
                Assert.Equal(new[] { 22.5, 9999.0, -5.125, 4.5 }, buffer[1].m_fValue.Take(4));
                Assert.Equal(rows[2], buffer[2].m_fValue.Take(3));
                Assert.Equal(13.5, buffer[2].m_fValue[9]);
                // Import keeps the buffer's length.
                Assert.Equal(writer.Get<DataBuffer[]>("g_tBuffer").Length, buffer.Length);
                Assert.Equal(File.ReadAllLines(path)[2].Substring("TRIGGER TIME,".Length), form.Get<Label>("lblStartingTime").Text);
                var log = form.Get<DataGridView>("dgvLoger");
                Assert.Equal(3, log.RowCount);
                // Three leading columns come before CH1, so CH2 sits at index 4.
                Assert.Equal("CH2", log.Columns[4].Name);
                Assert.Equal("OPEN", log[4, 1].FormattedValue);
                Assert.Equal("-5.125", log[5, 1].FormattedValue);
                Assert.Equal("1V", Harness.Cell(form, "type", 1).Value);
                // Last row's 0.5 on a 1V channel, with four decimals.
                Assert.Equal("0.5000", Harness.Cell(form, "result", 1).Value);
                var plot = form.Get<AxiPlotX>("iPlot");
                Assert.Equal(3, plot.get_Channel(0).Count);
                // The out-of-range sample is left off the chart, so channel 1 has 2 points, not 3.
                Assert.Equal(2, plot.get_Channel(1).Count);
                // The 10mV reading -5.125 is plotted as -5.125 / 1000 = -0.005125.
                Assert.Equal(-0.005125, plot.get_Channel(2).GetYData(1), 9);
            }
            finally
            {
                Harness.Close(writer);
                Harness.Close(form);
            }
        }

        [Fact]
        public void AFileOfAnotherLayoutChangesNothing()
        {
            var form = Harness.NewForm();
            try
            {
                string path = WriteRun(form, new[] { new[] { 1.0, 2.0, 3.0 } });
                form.Call("ImportFile", path);
                var lines = File.ReadAllLines(path);
                lines[8] += ",4.0";
                File.WriteAllLines(path, lines);
                form.Call("ImportFile", path);
                File.WriteAllText(path, "time,value\n12:00,1.5\n");
                form.Call("ImportFile", path);
                // Only the first import loaded; neither the widened row nor the foreign header
                // changed the log or channel count.
                Assert.Equal(Color.Red, form.Get<Label>("lblTip").ForeColor);
                Assert.Equal(1, form.Get<DataGridView>("dgvLoger").RowCount);
                Assert.Equal(10, form.Get<int>("g_nChannels"));
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
