/*
 * Handles the main form's controls for a logging program that reads a serial instrument and plots
 * it. Combo handlers either send a new type or unit to the instrument through g_ComPort, or store
 * a chart or file setting in g_Config and apply it to iPlot or the log grid. A polling timer opens
 * the selected port, and SetInstrument then rebuilds the grids and chart for the instrument's
 * channels. The start button runs or stops g_FetchTimer. g_bComboClickEnable mutes the combo
 * handlers while code picks their entries, and g_nBufferPtr at -1 means the buffer holds no
 * readings.
 */
using System;
using System.IO.Ports;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.Editors;
using DevComponents.DotNetBar;

using iPlotLibrary;
using General;
using ATSCPI;
using System.Collections.Generic;
using System.Linq;

namespace RENRITIA
{
    public partial class MainForm : DevComponents.DotNetBar.OfficeForm
    {
        /// <summary>
        /// Toggles biModifyFileName and enables prefix and suffix editing only while it is checked;
        /// txtPreffix_LostFocus turns all three off again.
        /// </summary>
        private void biModifyFileName_Click(object sender, EventArgs e)
        {
            if(biModifyFileName.Checked)
            {
                biModifyFileName.Checked = false;

                txtPreffix.Enabled = false;
                cbiSuffix.Enabled = false;
            }
            else
            {
                biModifyFileName.Checked = true;
              
                txtPreffix.Enabled = true;
                cbiSuffix.Enabled = true;
            }
        }

        private void txtFileName_MouseUp(object sender, MouseEventArgs e)
        {
        }

        private void txtFileName_GotFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tag marks a fresh focus, so the mouse-up that ends the focusing click selects the whole
        /// prefix instead of leaving a caret.
        /// </summary>
        private void txtPreffix_GotFocus(object sender, EventArgs e)
        {
            txtPreffix.Tag = true;
            txtPreffix.TextBox.SelectAll();
        }

        private void txtPreffix_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == System.Windows.Forms.MouseButtons.Left) && (bool)txtPreffix.Tag)
            {
                txtPreffix.TextBox.SelectAll();
            }
            // Cleared after any mouse-up, so later clicks in the box place the caret normally.
            txtPreffix.Tag = false;
        }

        /// <summary>
        /// False for null or empty names and for any of the nine characters listed; "run:1" fails
        /// at ':', while "run1" passes.
        /// </summary>
        private bool IsValidFileName(string fileName)
        {
            bool bValid = true;
            string strInValidFileNameChars = "\\/:*?\"<>|";
            if (string.IsNullOrEmpty(fileName))
            {
                bValid = false;
            }
            else
            {
                foreach (char tag in strInValidFileNameChars)
                {
                    if (fileName.Contains(tag.ToString()))
                    {
                        bValid = false;
                        break;
                    }
                }
            }
            return bValid;
        }

        /// <summary>
        /// Typed characters from the same nine are swallowed; all other keys, backspace included,
        /// reach the box.
        /// </summary>
        private void txtPreffix_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strInValidFileNameChars = "\\/:*?\"<>|";
            if (strInValidFileNameChars.IndexOf(e.KeyChar) == -1) e.Handled = false;
            else e.Handled = true;
        }

        /// <summary>
        /// Leaving the prefix box ends editing, as if biModifyFileName had been clicked off.
        /// </summary>
        private void txtPreffix_LostFocus(object sender, EventArgs e)
        {
            biModifyFileName.Checked = false;
            txtPreffix.Enabled = false;
            cbiSuffix.Enabled = false;
        }

        /// <summary>
        /// While g_bComboClickEnable is false, SetInstrument is choosing the instrument's own type,
        /// and that choice must not be sent back to it.
        /// </summary>
        private void cbiType_Click(object sender, EventArgs e)
        {
            if (!g_bComboClickEnable)
                return;
            if (!g_ComPort.AT45_SetType(cbiType.Text))
            {
                // Time 0 keeps the red tip up until another tip replaces it; the success tip below
                // goes back to Ready after 5 s.
                PrintTip("Error: Cannot Set Type._错误: 无法设置仪器分度号类型。", Color.Red, 0);
                // lblTip now holds the localized text that PrintTip just set, so the box repeats
                // it.
                ErrorBox(lblTip.Text, null);
            }
            else
            {
                PrintTip("Set Type OK_设置分度号类型完成！", Color.White, 5000);
                lblType_Unit.Text = cbiType.Text + "[" + cbiUnit.Text + "]";
            }
        }

        /// <summary>
        /// One-shot: the timer turns itself off before putting Ready back.
        /// </summary>
        private void timerTipOff_Tick(object sender, EventArgs e)
        {
            timerTipOff.Enabled = false;
            lblTip.BackColor = Color.Transparent;
            PrintTip("Ready_就绪", Color.White, 0);
        }

        private void cbiUnit_Click(object sender, EventArgs e)
        {
            if (!g_bComboClickEnable)
                return;

            var select = cbiUnit.SelectedItem as DevComponents.Editors.ComboItem;
            if (select == null)
                return;
            var item = select.Value as General.type.ITEM;
            // The instrument gets the item's Aux value, not its display text; SetInstrument also
            // matches the instrument's unit by Aux.
            if (!g_ComPort.AT45_SetUnit(item.Aux))
            {
                PrintTip("Error: Cannot Set Unit._错误: 无法设置仪器温度单位。", Color.Red, 0);
                ErrorBox(lblTip.Text, null);
            }
            else
            {
                PrintTip("Set Unit OK_设置温度单位完成！", Color.White, 5000);
                lblType_Unit.Text = cbiType.Text + "[" + cbiUnit.Text + "]";
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

        }

        private void cbiLineStyle_Click(object sender, EventArgs e)
        {
            var select = cbiLineStyle.SelectedItem as DevComponents.Editors.ComboItem;
            var item = (select == null) ? null : select.Value as General.type.ITEM;
            // With nothing selected, the first G_LINESTYLE entry is used; the ID is cast straight
            // to the interpolation style, so IDs must be that enum's values.
            int nStyle = (select == null) ? Const.G_LINESTYLE[0].ID : item.ID;
            g_Config.nLineStyle = nStyle;
            // Applied to each of the g_nChannels channels.
            for (int i = 0; i < g_nChannels; i++)
                iPlot.get_Channel(i).InterpolationStyle = (TxiPlotInterpolationStyle)nStyle;
        }

        private void cbiXTime_Click(object sender, EventArgs e)
        {
            var select = cbiXTime.SelectedItem as DevComponents.Editors.ComboItem;
            var item = (select == null) ? null : select.Value as General.type.ITEM;
            int nStyle = (select == null) ? Const.G_XTime[0].ID : item.ID;
            g_Config.nXTime = nStyle;
            // X-time mode 2 hides the log's third column; every other mode shows it.
            dgvLoger.Columns[2].Visible = g_Config.nXTime != 2;

            Plot_SetXAxis();

            // With no buffer or no readings yet, only the axis changes.
            if ((g_tBuffer == null) || (g_nBufferPtr == -1))
                return;

            // Channels are rebuilt, titled 1 to n, and every logged row is replayed through
            // Plot_Update, so old points are placed by the new X mode.
            iPlot.RemoveAllChannels();
            for (int i = 0; i < g_nChannels; i++)
            {
                iPlot.AddChannel();
                iPlot.get_Channel(i).TitleText = (i + 1).ToString();
            }
            for (int i = 0; i < dgvLoger.Rows.Count; i++)
            {
                Plot_Update(g_nChannels, i);
            }
        }

        private void cbiDisplay_Click(object sender, EventArgs e)
        {
            var select = cbiDisplay.SelectedItem as DevComponents.Editors.ComboItem;
            var item = select.Value as General.type.ITEM;

            // ID 0 shows both Y axes, ID 1 only axis 0, and any other ID only axis 1.
            if (item.ID == 0)
            {
                this.iPlot.get_YAxis(0).Visible = true;
                this.iPlot.get_YAxis(1).Visible = true;

            }
            else if (item.ID == 1)
            {
                this.iPlot.get_YAxis(0).Visible = true;
                this.iPlot.get_YAxis(1).Visible = false;
            }
            else
            {
                this.iPlot.get_YAxis(0).Visible = false;
                this.iPlot.get_YAxis(1).Visible = true;

            }
        }
        private bool CheckComReady()
        {
            // Ports are enumerated on every check; the check fails when the port combo is empty or
            // InitSerialPort cannot open a port.
            g_ComPort.EnumPorts();

            if ((cbiPorts.Items.Count  == 0) ||
                !InitSerialPort())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Once a port is open, InitSerialPort returns at once, so each tick only repaints the
        /// status; after UpdateStatus closes the port, the next tick reopens it and reads the
        /// instrument again.
        /// </summary>
        private void timerCheckCom_Tick(object sender, EventArgs e)
        {
            if (CheckComReady())
            {
                lblSta.BackColor = Color.Green;
                lblSta.Text = General.Local.Text("Online_已联机", 0);
            }
            else
            {
                lblSta.BackColor = Color.Red;
                lblSta.Text = General.Local.Text("Offline_脱机", 0);
            }
        }

        private void biHistory_Click(object sender, EventArgs e)
        {
            // Starts in the data folder shown in lblPath, lists only CSV files, and imports the
            // chosen file with ImportFile.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.InitialDirectory = lblPath.Text;
            openFileDialog1.Filter = "CSV文件|*.csv";
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.FilterIndex = 1;

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportFile(openFileDialog1.FileName);
            }
            openFileDialog1.Dispose();
        }

        /// <summary>
        /// One-shot: flushes and closes both CSV streams; the catch still closes a stream whose
        /// flush threw.
        /// </summary>
        private void timerCloseFile_Tick(object sender, EventArgs e)
        {
            timerCloseFile.Enabled = false;
            if (g_fsWriteCSV != null)
            {
                try
                {
                    g_fsWriteCSV.Flush();
                    g_fsWriteCSV.Close();
                }
                catch
                {
                    g_fsWriteCSV.Close();
                }
            }

            if (g_fsWriteAuxCSV != null)
            {
                try
                {
                    g_fsWriteAuxCSV.Flush();
                    g_fsWriteAuxCSV.Close();
                }
                catch
                {
                    g_fsWriteAuxCSV.Close();
                }
            }
        }

        private void cbiSuffix_Click(object sender, EventArgs e)
        {
            var select = cbiSuffix.SelectedItem as DevComponents.Editors.ComboItem;
            // With nothing selected, the stored suffix stays as it was.
            if (select == null)
                return;
            var item = select.Value as General.type.ITEM;
            g_Config.nSuffix = item.ID;
        }

        private void cbiTrackStyle_Click(object sender, EventArgs e)
        {
            var select = cbiTrackStyle.SelectedItem as DevComponents.Editors.ComboItem;
            var item = (select == null) ? null : select.Value as General.type.ITEM;
            // Falls back to the first tracking style when nothing is selected; the X axis is then
            // laid out again for it.
            int nStyle = (select == null) ? Const.G_TrackingStyle[0].ID : item.ID;
            g_Config.nTrackStyle = nStyle;

            Plot_SetXAxis();
        }

        private void btnOpenDataPath_Click(object sender, EventArgs e)
        {
            // Opens the data folder in Explorer.
            System.Diagnostics.Process.Start("explorer.exe", lblPath.Text);
        }

        private void iPlot_OnClick(object sender, EventArgs e)
        {
        }

        private void bxStart_Click(object sender, EventArgs e)
        {
            // The same button starts and stops: a running fetch timer means this click is a stop.
            if (g_FetchTimer.Enabled)
            {
                Stop();
                return;
            }
            if (!g_ComPort.IsOpen)
            {
                PrintTip("Error: Offline._错误: 脱机。", Color.Red, 0);
                return;
            }
            // A history file may have replaced the channels; a run goes back to the instrument's.
            // SetInstrument also sets g_nBufferPtr to -1, so the first reading starts the run.
            SetInstrument();
            // Resetting g_bDgvLoggerChanged makes the log follow new rows from the first one.
            g_fLastOATime = 0;
            g_bDgvLoggerChanged = false;
            g_FetchTimer.Enabled = true;
            bxStart.Text = General.Local.Text("Stop_停止", 0);
        }

        private void cbiRate_Click(object sender, EventArgs e)
        {
            // Only stored here; nothing in this handler reapplies it.
            g_Config.Rate = SelectedID(cbiRate);
        }

        private void cbiDiv_Click(object sender, EventArgs e)
        {
            g_Config.Div = SelectedID(cbiDiv);
            Plot_SetXAxis();
        }

        /// <summary>
        /// Neither bound is stored here; Plot_Set is re-run, as on a resize.
        /// </summary>
        private void cbiLower_Click(object sender, EventArgs e)
        {
            Plot_Set();
        }

        private void cbiUpper_Click(object sender, EventArgs e)
        {
            Plot_Set();
        }

        private void cbiTraceWidth_Click(object sender, EventArgs e)
        {
            // Stored first, so the config and the plotted traces share one width.
            g_Config.nTraceWidth = SelectedID(cbiTraceWidth);
            Plot_SetLineWidth(g_Config.nTraceWidth);
        }

        private void btnFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.SelectedPath = lblPath.Text;
            // Only the label changes; the history dialog and the Explorer button both read lblPath
            // as the data folder.
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                lblPath.Text = folderBrowserDialog1.SelectedPath;
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            ScanPorts();
        }

        /// <summary>
        /// Keeps the chart layout in step with the form's new size.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            Plot_Set();
        }

        private void dgvLoger_Scroll(object sender, ScrollEventArgs e)
        {
            // Away from the last rows the log stops following new rows, until it is back there. One
            // row of slack, since a new row scrolls the log before TmUpdateGrid_Tick follows it.
            g_bDgvLoggerChanged = dgvLoger.FirstDisplayedScrollingRowIndex + dgvLoger.DisplayedRowCount(false) < dgvLoger.RowCount - 1;
        }

        /// <summary>
        /// Shows a tip in the status bar in the current language. After nTimeOff ms (where it is
        /// above 0) timerTipOff puts Ready back.
        /// </summary>
        public void PrintTip(string sText, Color color, int nTimeOff)
        {
            lblTip.ForeColor = color;
            lblTip.Text = General.Local.Text(sText, 0);
            // At 0 the tip stays until another tip replaces it.
            if (nTimeOff > 0)
            {
                timerTipOff.Interval = nTimeOff;
                timerTipOff.Enabled = true;
            }
        }

        private void ErrorBox(string sText, string sCaption)
        {
            // A null caption becomes the localized Error title.
            MessageBox.Show(this, sText, sCaption ?? General.Local.Text("Error_错误", 0), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// True at once while the port is open; else opens the selected port at the selected baud
        /// rate and shows the instrument it finds.
        /// </summary>
        private bool InitSerialPort()
        {
            if (g_ComPort.IsOpen)
                return true;
            // An empty port name fails without trying; the baud rate is the ID of the selected
            // cbiBaud entry.
            if (cbiPorts.Text == "" || !g_ComPort.Open(cbiPorts.Text, SelectedID(cbiBaud)))
                return false;
            SetInstrument();
            return true;
        }

        /// <summary>
        /// Takes the instrument's channels, types and unit, shows them in the combos (sending
        /// nothing back) and the status bar, and builds the grids and the chart for them.
        /// </summary>
        private void SetInstrument()
        {
            // The buffer's readings are not of these channels.
            g_nBufferPtr = -1;
            g_nChannels = g_ComPort.s45_Channels;
            g_bVarType = g_ComPort.s45_bVoltage;
            m_sTypeList = new List<string>(g_ComPort.s45_ChTypeList);
            // If the instrument's type or unit has no matching entry, that combo keeps its
            // previous selection.
            g_bComboClickEnable = false;
            SelectItem(cbiType, t => t.Name == g_ComPort.s45_Type);
            SelectItem(cbiUnit, t => t.Aux == g_ComPort.s45_Unit);
            g_bComboClickEnable = true;
            lblModel.Text = g_ComPort.s45_Model;
            lblChs.Text = g_nChannels + " CH";
            lblType_Unit.Text = cbiType.Text + "[" + cbiUnit.Text + "]";
            // The grids and chart are sized from g_nChannels, so they are built only after it is
            // taken from the instrument.
            ResultTable_Init(g_nChannels);
            LoggerTable_Init(g_nChannels);
            Plot_Init();
            Plot_Set();
            Plot_Rebuild();
        }

        /// <summary>
        /// Any reported status is shown as a lost connection.
        /// </summary>
        private void UpdateStatus(ComPort.eCOM_STATUS status)
        {
            PrintTip("Error: Instrument Connection Lost._错误: 仪器连接中断。", Color.Red, 0);
            lblSta.BackColor = Color.Red;
            lblSta.Text = General.Local.Text("Offline_脱机", 0);
            // Closed, so that the next check of timerCheckCom connects again.
            g_ComPort.Close();
        }

        private void FillCombo(ComboBoxItem cbi, General.type.ITEM[] list, int nID)
        {
            // Adds to any existing entries; each entry shows the localized name and keeps the ITEM
            // as its Value, which the handlers above read back.
            cbi.Items.AddRange(list.Select(t => new ComboItem { Text = General.Local.Text(t.Name, 0), Value = t }).ToArray());
            SelectItem(cbi, t => t.ID == nID);
        }

        /// <summary>Selects the first entry that matches; with none, the selection stays.</summary>
        private static void SelectItem(ComboBoxItem cbi, Func<General.type.ITEM, bool> match)
        {
            var select = cbi.Items.Cast<ComboItem>().FirstOrDefault(c => match((General.type.ITEM)c.Value));
            if (select != null)
                cbi.SelectedItem = select;
        }

        private static int SelectedID(ComboBoxItem cbi)
        {
            // Needs a selected entry whose Value is an ITEM; for example, the baud combo's
            // selected entry supplies the rate passed to g_ComPort.Open.
            return ((General.type.ITEM)((ComboItem)cbi.SelectedItem).Value).ID;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the form's designer components when disposing managed resources, then lets the
            // base form finish.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
