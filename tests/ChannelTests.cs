using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AxiPlotLibrary;
using DevComponents.DotNetBar;
using Xunit;

namespace RENRITIA.Tests
{
    public class ChannelTests
    {
        private static void DoubleClick(MainForm form, string column, int ch)
        {
            var cell = Harness.Cell(form, column, ch);
            form.Call("GridResult_CellDoubleClick", null, new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex));
        }

        /// <summary>Chooses a type in the type cell's dialog and presses OK; answers the type that the dialog showed first.</summary>
        private static string ChooseType(MainForm form, int ch, string type)
        {
            // The handler is registered before the double click, because the double click is what
            // shows the dialog.
            string shown = null;
            Harness.WhenShown<ModifyType>(dialog =>
            {
                var combo = dialog.Get<ComboBox>("cbType");
                // This is read before the selection changes, so it is the type that the
                // constructor picked.
                shown = (string)combo.SelectedItem;
                combo.SelectedItem = type;
                dialog.Call("btnOK_Click", null, EventArgs.Empty);
            });
            DoubleClick(form, "type", ch);
            return shown;
        }

        private static void Rename(MainForm form, int ch, string name)
        {
            Harness.WhenShown<ModifyName>(dialog =>
            {
                dialog.Get<TextBox>("txtChName").Text = name;
                dialog.Call("btnOK_Click", null, EventArgs.Empty);
            });
            DoubleClick(form, "name", ch);
        }

        [Fact]
        public void NameColourEnableAndSelectionActOnGridAndChart()
        {
            using (var instrument = new Instrument())
            {
                var form = instrument.Connect();
                try
                {
                    var plot = form.Get<AxiPlotX>("iPlot");
                    Rename(form, 2, "Oven");
                    Assert.Equal("Oven", Harness.Cell(form, "name", 2).Value);
                    Assert.Equal("Oven", plot.get_Channel(2).TitleText);
                    // A blank name gives back the channel's default title, its one-based number in
                    // three digits: index 2 gives "003".
                    Rename(form, 2, "   ");
                    Assert.Equal("003", plot.get_Channel(2).TitleText);

                    Harness.WhenShown<Form>(dialog =>
                    {
                        // The colour dialog's window is matched by its type name, and its
                        // ColorDialog is reached through a private field. This test therefore
                        // depends on framework internals.
                        var colorDialog = (ColorDialog)dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                        colorDialog.Color = Color.FromArgb(10, 20, 30);
                        dialog.DialogResult = DialogResult.OK;
                    }, dialog => dialog.GetType().Name == "DialogForm");
                    DoubleClick(form, "ch", 4);
                    Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Harness.Cell(form, "result", 4).Style.ForeColor.ToArgb());
                    // The chart keeps a Win32 colour, 0x00BBGGRR: (10, 20, 30) becomes 0x1E140A.
                    Assert.Equal((uint)ColorTranslator.ToWin32(Color.FromArgb(10, 20, 30)), plot.get_Channel(4).Color);

                    var enable = Harness.Cell(form, "en", 5);
                    // The cell's value is set directly and then the content-click handler is
                    // called, standing in for a user's tick.
                    enable.Value = false;
                    form.Call("GridResult_CellContentClick", null, new DataGridViewCellEventArgs(enable.ColumnIndex, enable.RowIndex));
                    Assert.False(plot.get_Channel(5).Visible);
                    var values = new double[20];
                    form.Call("UpdateResultGrid", values);
                    Assert.Equal("0.0", Harness.Cell(form, "result", 4).Value);
                    // The disabled channel shows an empty result, while the enabled one shows
                    // "0.0".
                    Assert.Equal("", Harness.Cell(form, "result", 5).Value);

                    var number = Harness.Cell(form, "ch", 6);
                    // Clicking a channel's number cell widens its trace to 3, and the other
                    // channels stay at 1.
                    form.Call("GridResult_CellClick", null, new DataGridViewCellEventArgs(number.ColumnIndex, number.RowIndex));
                    Assert.Equal(3, plot.get_Channel(6).TraceLineWidth);
                    Assert.Equal(1, plot.get_Channel(7).TraceLineWidth);
                }
                finally
                {
                    Harness.Close(form);
                }
            }
        }

        [Fact]
        public void TypeCellSetsAChannelTypeThatTheInstrumentConfirms()
        {
            // With one type for all channels the dialog shows that type, and the instrument refuses a channel's own.
            using (var instrument = new Instrument())
            {
                var form = instrument.Connect();
                try
                {
                    // All channels share type K, so the dialog opens on "K" and the instrument
                    // refuses a channel-only type.
                    Assert.Equal("K", ChooseType(form, 2, "100mV"));
                    Assert.Equal("Error: Cannot Set Type.", form.Get<Label>("lblTip").Text);
                    Assert.Equal(Color.Red, form.Get<Label>("lblTip").ForeColor);
                    Assert.Equal("K", Harness.Cell(form, "type", 2).Value);
                    Assert.Equal("CH3", form.Get<DataGridView>("dgvLoger").Columns[5].HeaderText);
                    Assert.Equal("003", form.Get<AxiPlotX>("iPlot").get_Channel(2).TitleText);
                }
                finally
                {
                    Harness.Close(form);
                }
            }
            // This instrument accepts a type for each channel, so the grid, log header and legend
            // all carry "100mV".
            using (var instrument = new Instrument("--channel-types"))
            {
                var form = instrument.Connect();
                try
                {
                    Assert.Equal("K", ChooseType(form, 2, "100mV"));
                    Assert.Equal("100mV", form.g_ComPort.s45_ChTypeList[2]);
                    Assert.Equal("100mV", Harness.Cell(form, "type", 2).Value);
                    Assert.Equal("CH3[100mV]", form.Get<DataGridView>("dgvLoger").Columns[5].HeaderText);
                    Assert.Equal("003 [100mV]", form.Get<AxiPlotX>("iPlot").get_Channel(2).TitleText);
                    // A 100mV channel's reading is shown with two decimals: 1.23456 gives "1.23".
                    Assert.Equal("1.23", form.Call("FormatResult", 2, 1.23456));
                }
                finally
                {
                    Harness.Close(form);
                }
            }
        }

        [Fact]
        public void ResultCellOpensAWindowThatFollowsTheReadingUntilClosed()
        {
            var form = HistoryTests.OpenHistory();
            try
            {
                DoubleClick(form, "result", 1);
                var window = form.g_FormChannel[1];
                Assert.True(window.Visible);
                var values = new double[10];
                values[1] = 0.25;
                form.Call("UpdateResultGrid", values);
                // The channel window shows four decimals, so 0.25 gives "0.2500".
                Assert.Equal("0.2500", window.lblResult.Text);
                values[1] = -1500;
                form.Call("UpdateResultGrid", values);
                // A reading of -1500 appears as "OPEN" in the grid.
                Assert.Equal("OPEN", Harness.Cell(form, "result", 1).Value);
                window.Close();
                // Closing the window clears its slot, so later readings no longer reach it.
                Assert.Null(form.g_FormChannel[1]);
            }
            finally
            {
                Harness.Close(form);
            }
        }

        [Fact]
        public void CollapsingTheLogLaysThreeModulesPerColumnGroup()
        {
            var form = Harness.NewForm();
            try
            {
                form.g_ComPort.s45_Type = "K";
                form.Set("g_nChannels", 50);
                form.Call("ResultTable_Init", 50);
                // The two layouts both hold 66 cells: 22 rows × 3 data columns, then 33 rows × 2
                // once the log panel is collapsed.
                Assert.Equal(3, form.Get<int>("m_nDataColumns"));
                Assert.Equal(22, form.Get<DataGridView>("gridResult").RowCount);
                Assert.True((bool)form.Call("IsModuleHead", 11));
                Assert.False((bool)form.Call("IsModuleHead", 10));
                form.Get<ExpandablePanel>("PanelBottom").Expanded = false;
                Assert.Equal(2, form.Get<int>("m_nDataColumns"));
                Assert.Equal(33, form.Get<DataGridView>("gridResult").RowCount);
                // After the collapse, channel 50 sits in the first data column, row 21.
                Assert.Equal("050", form.Get<DataGridView>("gridResult")["ch1", 21].Value);
                Assert.Equal("050", form.Get<AxiPlotX>("iPlot").get_Channel(49).TitleText);
            }
            finally
            {
                Harness.Close(form);
            }
        }
    }
}
