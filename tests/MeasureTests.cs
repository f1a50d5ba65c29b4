/*
 * Checks measuring from several sides. A run against the script writes the CSV header and rows and
 * fills the log, result grid and chart. A second click stops the run. Fetch is tested against a
 * socat responder that answers with a file's current content. FormatResult is tested for each
 * type's decimals and for OPEN. Start is tested for refusing a prefix with an invalid file-name
 * character.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AxiPlotLibrary;
using Xunit;
using C = General.Convert;

namespace RENRITIA.Tests
{
    public class MeasureTests
    {
        [Fact]
        public void RunWritesTheReadingsToCsvLogGridAndChart()
        {
            // Rows alternate between these two lines; channel 3 reads 2500, out of range.
            string[] readings = { "20.5,21,2500,-3.25,1,2,3,4,5,6", "22,23.5,2500,-3,1,2,3,4,5,6.5" };
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, readings);
            using (var instrument = new Instrument("--channels 10 --readings " + file))
            {
                var form = instrument.Connect();
                try
                {
                    var log = form.Get<DataGridView>("dgvLoger");
                    // The first click starts the run and the second, after at least 3 log rows,
                    // stops it.
                    form.Call("bxStart_Click", null, EventArgs.Empty);
                    Assert.True(Harness.PumpUntil(() => log.RowCount >= 3, 15000));
                    form.Call("bxStart_Click", null, EventArgs.Empty);
                    // Gives timerCloseFile time to close the file.
                    Harness.Pump(1500);
                    string path = form.Get<string>("g_sFilePath");
                    // Closed by timerCloseFile: another program may now write it.
                    new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                    string[] lines = File.ReadAllLines(path);
                    Assert.Equal("FILE NAME," + Path.GetFileName(path), lines[0]);
                    Assert.Equal(new[] { "IDN,Stand-in,SCANNER-10,00000001,1.0", "CHANNELS,10", "TYPE,K", "UNIT,C", "INTERVAL,1" },
                        new[] { lines[1], lines[3], lines[4], lines[5], lines[6] });
                    Assert.Equal("TRIGGER TIME," + form.Get<Label>("lblStartingTime").Text, lines[2]);
                    // Eight header lines precede the data rows.
                    Assert.Equal("NO.,ELAPSED TIME,DATE TIME,CH1,CH2,CH3,CH4,CH5,CH6,CH7,CH8,CH9,CH10", lines[7]);
                    Assert.Equal(log.RowCount, lines.Length - 8);
                    for (int i = 0; i < log.RowCount; i++)
                    {
                        string[] fields = lines[8 + i].Split(',');
                        // NO. is the 0-based row index, with elapsed time at one second per row.
                        Assert.Equal(new[] { i.ToString(), C.ElapsedTime(i) }, fields.Take(2));
                        // Each value is written with one decimal, 21 as 21.0 and 2500 as 2500.0;
                        // DATE TIME at index 2 is skipped.
                        Assert.Equal(readings[i % 2].Split(',').Select(v => double.Parse(v).ToString("f1")), fields.Skip(3));
                        // The log's CH1 shows the same text as the file.
                        Assert.Equal(fields[3], log[3, i].FormattedValue);
                    }
                    Assert.Equal("OPEN", Harness.Cell(form, "result", 2).Value);
                    var plot = form.Get<AxiPlotX>("iPlot");
                    Assert.Equal(log.RowCount, plot.get_Channel(0).Count);
                    // Channel 2's 2500 readings are all left off the chart.
                    Assert.Equal(0, plot.get_Channel(2).Count);
                    Assert.Equal("Start", form.Get<Button>("bxStart").Text);
                    // A full log takes no more readings.
                    log.RowCount = Const.TOTAL_BUFFER;
                    form.Call("UpdateData", new double[10]);
                    Assert.Equal("Memory OF!", form.Get<Label>("lblTip").Text);
                }
                finally
                {
                    Harness.Close(form);
                }
            }
        }

        [Fact]
        public void FetchDropsATrailingCommaAndRefusesAWrongCountOrNumber()
        {
            string dir = Path.Combine(Path.GetTempPath(), "renritia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string answer = Path.Combine(dir, "answer");
            // For every line the form sends, the responder prints the answer file's current
            // content, so rewriting the file changes the reply.
            File.WriteAllText(Path.Combine(dir, "responder.sh"), "while read l; do cat " + answer + "; done\n");
            var socat = Process.Start("socat", "PTY,link=" + Instrument.PORT + ",raw,echo=0 \"SYSTEM:sh " + dir + "/responder.sh\"");
            var form = Harness.NewForm();
            try
            {
                // The answer file exists before the port opens, so every line the responder reads
                // gets a reply.
                File.WriteAllText(answer, "2\n");
                Assert.True(Harness.PumpUntil(() => File.Exists(Instrument.PORT), 5000));
                Assert.True(form.g_ComPort.Open(Instrument.PORT, 9600));
                form.Set("g_nChannels", 2);
                var timer = form.Get<System.Timers.Timer>("g_FetchTimer");
                // Reflection writes the ref result back into args[0].
                object[] args = { null };
                foreach (var bad in new[] { "1.5,2.0,3.0", "1.5,x" })
                {
                    File.WriteAllText(answer, bad + "\n");
                    timer.Enabled = true;
                    // Three values for 2 channels, or a non-number, make Fetch fail and switch the
                    // fetch timer off.
                    Assert.False((bool)form.Call("Fetch", args));
                    Assert.False(timer.Enabled);
                }
                // The trailing comma leaves an empty last field that is dropped, so 2 values
                // remain.
                File.WriteAllText(answer, "1.5,-2.25,\n");
                Assert.True((bool)form.Call("Fetch", args));
                Assert.Equal(new[] { 1.5, -2.25 }, (double[])args[0]);
            }
            finally
            {
                Harness.Close(form);
                // The link is Instrument.PORT, so socat must end before another test uses it.
                Process.Start("kill", "-TERM " + socat.Id).WaitForExit();
                socat.WaitForExit(3000);
            }
        }

        [Fact]
        public void FormatResultGivesEachRangeItsDecimalsAndOpen()
        {
            var form = Harness.NewForm();
            try
            {
                Assert.Equal("1.2", form.Call("FormatResult", 0, 1.23456));
                // Before a type list is set, channel 0 gets one decimal and 2500 is not OPEN.
                Assert.Equal("2500.0", form.Call("FormatResult", 0, 2500.0));
                form.Set("m_sTypeList", new[] { "K", "10mV", "100mV", "1V", "10V", "100V" }.ToList());
                // K 2 decimals, 10mV 3, 100mV 2, 1V 4, 10V 3, 100V 2.
                Assert.Equal(new[] { "1.23", "1.235", "1.23", "1.2346", "1.235", "1.23" },
                    Enumerable.Range(0, 6).Select(ch => form.Call("FormatResult", ch, 1.23456)));
                Assert.Equal("OPEN", form.Call("FormatResult", 1, 2000.5));
                Assert.Equal("OPEN", form.Call("FormatResult", 0, -1000.0));
                // The OPEN limit for K lies between -1000 and -999.9.
                Assert.Equal("-999.90", form.Call("FormatResult", 0, -999.9));
            }
            finally
            {
                Harness.Close(form);
            }
        }

        [Fact]
        public void StartRefusesAFileNameWithAnInvalidCharacter()
        {
            var form = Harness.NewForm();
            try
            {
                // A slash cannot be part of a file name.
                form.Get<TextBox>("txtPreffix").Text = "oven/1";
                form.Get<Label>("lblRunningTime").Text = C.FormatNow();
                Assert.False((bool)form.Call("Start"));
                Assert.Equal(Color.Red, form.Get<Label>("lblTip").ForeColor);
                Assert.Empty(Directory.GetFiles(form.Get<Label>("lblPath").Text));
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
