/*
 * Runs the form against the instrument script over a pseudo-terminal. Connecting sizes the result
 * grid and the log for the channels the script reports. Type and unit chosen in the ribbon are
 * sent and read back. A closed or silent port makes settings fail and turns the status Offline.
 * The last test puts socat behind a second link to count the queries the form sends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ATSCPI;
using DevComponents.DotNetBar;
using Xunit;

namespace RENRITIA.Tests
{
    public class InstrumentTests
    {
        [Fact]
        public void ConnectingBuildsGridsAndLogForTheInstrumentsChannels()
        {
            // Asks the script for 30 channels, each reporting its own type.
            using (var instrument = new Instrument("--channels 30 --channel-types"))
            {
                var form = instrument.Connect();
                try
                {
                    Assert.Equal("Online", form.Get<Label>("lblSta").Text);
                    Assert.Equal("SCANNER-30", form.Get<Label>("lblModel").Text);
                    Assert.Equal("K[°C]", form.Get<Label>("lblType_Unit").Text);
                    var grid = form.Get<DataGridView>("gridResult");
                    // 30 channels at 20 a column group: two groups of two modules, each a head and 10 rows.
                    Assert.Equal(2, form.Get<int>("m_nDataColumns"));
                    Assert.Equal(22, grid.RowCount);
                    // Column group 1 starts at channel 21, under the head of module 3.
                    Assert.Equal("MODULE 3", grid["result1", 0].Value);
                    Assert.Equal("021", grid["ch1", 1].Value);
                    // Group 1 holds only channels 21 to 30, so the rows of a second module there
                    // stay empty.
                    Assert.Null(grid["ch1", 12].Value);
                    Assert.Equal("K", Harness.Cell(form, "type", 4).Value);
                    var log = form.Get<DataGridView>("dgvLoger");
                    // 3 leading columns plus 30 channel columns; headers add the channel's type.
                    Assert.Equal(33, log.ColumnCount);
                    Assert.Equal("CH30[K]", log.Columns[32].HeaderText);
                }
                finally
                {
                    Harness.Close(form);
                }
            }
        }

        [Fact]
        public void TypeAndUnitChosenInTheRibbonAreConfirmedByTheInstrument()
        {
            using (var instrument = new Instrument())
            {
                var form = instrument.Connect();
                try
                {
                    form.Get<ComboBox>("cbiType").SelectedIndex = 1;
                    form.Get<ComboBox>("cbiUnit").SelectedIndex = 1;
                    // Values read back from the port after the combos changed, not the combo text.
                    Assert.Equal("J", form.g_ComPort.s45_Type);
                    Assert.Equal("F", form.g_ComPort.s45_Unit);
                    Assert.Equal("J[°F]", form.Get<Label>("lblType_Unit").Text);
                    string s = null;
                    Assert.True(form.g_ComPort.Fetch(ref s));
                    // The script without arguments answers 20 values.
                    Assert.Equal(20, s.Split(',').Length);
                }
                finally
                {
                    Harness.Close(form);
                }
            }
        }

        [Fact]
        public void WithNoInstrumentAnsweringSettingsFailAndTheStatusTurnsOffline()
        {
            // Never opened: settings and Fetch return false rather than throw.
            var unopened = new ComPort(new ComboBoxItem());
            string s = null;
            Assert.False(unopened.AT45_SetType("J"));
            Assert.False(unopened.Fetch(ref s));
            MainForm form;
            using (var instrument = new Instrument())
                form = instrument.Connect();
            try
            {
                Assert.False(form.g_ComPort.AT45_SetUnit("F"));
                Assert.False(form.g_ComPort.AT45_SetChType(0, "1V"));
                Assert.True(Harness.PumpUntil(() => form.Get<Label>("lblSta").Text == "Offline", 5000));

                // A port where nothing answers is asked once, not at every check of the port.
                var silent = Process.Start(new ProcessStartInfo("socat", "-u PTY,link=/dev/ttyUSB8,raw,echo=0 STDOUT") { UseShellExecute = false, RedirectStandardOutput = true });
                Assert.True(Harness.PumpUntil(() => File.Exists("/dev/ttyUSB8"), 5000));
                form.g_ComPort.EnumPorts();
                form.Get<ComboBox>("cbiPorts").SelectedItem = "/dev/ttyUSB8";
                Assert.False((bool)form.Call("CheckComReady"));
                // Both checks fail, yet the form sends its query only once.
                Assert.False((bool)form.Call("CheckComReady"));
                // Ending socat closes its stdout, so ReadToEnd can return.
                Process.Start("kill", "-TERM " + silent.Id).WaitForExit();
                // Counts *IDN?, the SCPI identification query.
                Assert.Single(Regex.Matches(silent.StandardOutput.ReadToEnd(), @"\*IDN\?"));
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
