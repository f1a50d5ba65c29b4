/*
 * Sets up and feeds the live chart and polls the instrument for readings. PlotDefault gives a plot
 * its axes, grid and one limit line. Plot_AddChannels then creates one trace per channel and
 * styles each from the result grid, while Plot_Set and Plot_SetXAxis scale the axes from the combo
 * boxes and g_Config. A System.Timers timer calls FetchHandler, which paces reads by elapsed time,
 * parses one comma-separated line from the port in Fetch, and uses Invoke to pass the values, or a
 * connection error, to the form's thread. A g_nBufferPtr of -1 marks that logging has not started
 * and changes both the pacing and the start-up path.
 */
using DevComponents.DotNetBar;
using DevComponents.Editors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using ATSCPI;
using System.Data;
using System.Linq;

namespace RENRITIA {
    public partial class MainForm : OfficeForm {
        /// <summary>
        /// Column widths, row height and font sizes, public and static so other classes can read
        /// them without an instance.
        /// </summary>
        public static readonly int M_nColChWidth = 40;
        public static readonly int M_nColNameWidth = 80;
        public static readonly int M_nColEnWidth = 25;
        public static readonly int M_nColTypeWidth = 60;
        public static readonly int M_nColResultWidth = 80;
        public static readonly int M_nRowHeight = 60;
        public static readonly float M_fChFontSize = 16;
        public static readonly float M_fNameFontSize = 12;
        public static readonly float M_fResultFontSize = 18;

        public static readonly string FILE_FILENAME = "FILE NAME";
        public static readonly string FILE_IDN = "IDN";
        public static readonly string FILE_TRIGGER_TIME = "TRIGGER TIME";
        public static readonly string FILE_CHANNELS = "CHANNELS";
        public static readonly string FILE_TYPE = "TYPE";
        public static readonly string FILE_UNIT = "UNIT";
        public static readonly string FILE_NO = "NO.";
        public static readonly string FILE_ELAPSEDTIME = "ELAPSED TIME";
        public static readonly string FILE_DATETIME = "DATE TIME";
        public static readonly string FILE_INTERVAL = "INTERVAL";


        /// <summary>
        /// Resets a plot to the default look. Channels and limits are cleared first, so the method
        /// can run again on a plot already in use, and the single limit it adds is then index 0,
        /// which Plot_Set positions.
        /// </summary>
        public void PlotDefault(AxiPlotLibrary.AxiPlotX plot) {
            plot.TitleVisible = false;
            plot.BackGroundColor = Color.Black;

            plot.RemoveAllChannels();
            plot.RemoveAllLimits();

            plot.get_Labels(0).Visible = false;

            plot.get_XAxis(0).Min = 0.0;
            // Starts with ten one-second units of the OA time scale visible; Plot_SetXAxis later
            // replaces this span from the settings.
            plot.get_XAxis(0).Span = Const.OATime_1s * 10.0;
            plot.get_XAxis(0).TitleShow = false;
            plot.get_XAxis(0).LabelsVisible = true;
            plot.get_XAxis(0).LabelSeparation = 5.0;

            plot.get_XAxis(0).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfDateTime;
            plot.get_XAxis(0).LabelsMinLength = 1.0;
            plot.get_XAxis(0).LabelsMinLengthAutoAdjust = false;
            plot.get_XAxis(0).TrackingStyle = iPlotLibrary.TxiPlotTrackingStyle.iptsScrollPage;
            plot.get_XAxis(0).MinorCount = 4;
            plot.get_XAxis(0).MajorLength = 10;
            plot.get_XAxis(0).MinorLength = 2;
            plot.get_XAxis(0).TrackingEnabled = true;

            plot.get_DataView(0).GridLineMajorStyle = iPlotLibrary.TxiPlotGridLineStyle.xgsSolid;
            plot.get_DataView(0).GridLineMinorStyle = iPlotLibrary.TxiPlotGridLineStyle.xgsDotted;
            plot.get_DataView(0).GridLineShowXMajors = true;
            plot.get_DataView(0).GridLineShowXMinors = true;
            plot.get_DataView(0).GridLineShowYMajors = true;
            plot.get_DataView(0).GridLineShowYMinors = true;
            plot.get_DataView(0).GridLineYMajorCustom = true;
            plot.get_DataView(0).GridLineYMajorStyle = iPlotLibrary.TxiPlotGridLineStyle.xgsDotted;

            plot.get_YAxis(0).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfValue;
            plot.get_YAxis(0).LabelsPrecisionStyle = iPlotLibrary.TxiPrecisionStyle.ipsSignificantDigits;
            plot.get_YAxis(0).LabelsPrecision = 1;
            plot.get_YAxis(0).LabelsMinLength = 1.0;
            plot.get_YAxis(0).LabelSeparation = 0.0;

            plot.get_YAxis(0).LabelsMinLengthAutoAdjust = false;
            plot.get_YAxis(0).TrackingStyle = iPlotLibrary.TxiPlotTrackingStyle.iptsExpandCollapse;
            plot.get_YAxis(0).MinorCount = 1;
            plot.get_YAxis(0).MajorLength = 10;
            plot.get_YAxis(0).MinorLength = 2;
            plot.get_YAxis(0).TrackingEnabled = true;

            plot.AddLimit();
            // ToArgb packs the color as 0xAARRGGBB and the mask drops the alpha byte. Gray has
            // equal red, green and blue, so the value reads the same in the plot's color order.
            plot.get_Limit(0).Color = (uint)(Color.Gray.ToArgb() & 0xffffff);
            plot.get_Limit(0).Style = iPlotLibrary.TxiPlotLimitStyle.iplsLineY;



            plot.get_YAxis(1).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfValue;
            plot.get_YAxis(1).LabelsPrecisionStyle = iPlotLibrary.TxiPrecisionStyle.ipsSignificantDigits;
            plot.get_YAxis(1).LabelsPrecision = 3;
            plot.get_YAxis(1).LabelsMinLength = 1.0;
            plot.get_YAxis(1).LabelSeparation = 0.0;

            plot.get_YAxis(1).LabelsMinLengthAutoAdjust = false;
            plot.get_YAxis(1).TrackingStyle = iPlotLibrary.TxiPlotTrackingStyle.iptsExpandCollapse;
            plot.get_YAxis(1).ScaleLinesColor = 0xFF8000;
            plot.get_YAxis(1).MinorCount = 1;
            plot.get_YAxis(1).MajorLength = 10;
            plot.get_YAxis(1).MinorLength = 2;
            plot.get_YAxis(1).TrackingEnabled = true;
            // The second Y axis and its radio button rbYdiv_V appear only when the port reports
            // voltage support. The else branch hides the button but leaves its Enabled state as it
            // was.
            if (g_ComPort.s45_bVoltage) {
                plot.get_YAxis(1).Visible = true;
                plot.get_YAxis(1).Enabled = true;
                rbYdiv_V.Visible = true;
                rbYdiv_V.Enabled = true;
            }
            else {
                plot.get_YAxis(1).Visible = false;
                plot.get_YAxis(1).Enabled = false;
                rbYdiv_V.Visible = false;
            }


        }

        public void Plot_Init() {
            PlotDefault(iPlot);
        }

        /// <summary>
        /// Rebuilds one trace per channel. Then, for each data column pair "chN"/"typeN" in
        /// gridResult, it walks the rows downward, skips module header rows and stops at the first
        /// empty channel cell in that column.
        /// </summary>
        public void Plot_AddChannels() {
            iPlot.RemoveAllChannels();
            for (int i = 0; i < g_nChannels; i++) iPlot.AddChannel();

            for (int c = 0; c < m_nDataColumns; c++) {
                string sCol = "ch" + c;
                int r = 0;
                while (r < gridResult.RowCount) {
                    if (IsModuleHead(r)) {
                        r++;
                        continue;
                    }
                    var cell = gridResult.Rows[r].Cells[sCol];
                    if (cell.Value == null) break;
                    // The cell holds a 1-based channel number, so "3" styles trace index 2, and
                    // the trace takes the cell's text color.
                    int nCh = int.Parse(cell.Value.ToString());
                    nCh--;
                    int nColor = ColorTranslator.ToWin32(cell.Style.ForeColor);
                    iPlot.get_Channel(nCh).Color = (uint)nColor;
                    var cellType = gridResult.Rows[r].Cells["type" + c];
                    var sType = cellType.Value.ToString();
                    // A type ending in V, such as "mV" or "V", goes to the Y-V axis; every other
                    // type goes to Y-TP.
                    if (sType.Substring(sType.Length - 1, 1) == "V")
                        iPlot.get_Channel(nCh).YAxisName = "Y-V";
                    else
                        iPlot.get_Channel(nCh).YAxisName = "Y-TP";
                    Plot_SetName(nCh);
                    iPlot.get_Channel(nCh).Visible = g_Config.ChannelEnable[nCh];

                    r++;
                }
            }
        }

        /// <summary>
        /// Builds the traces again, applies the line width and style to them and plots every
        /// logged row again.
        /// </summary>
        private void Plot_Rebuild() {
            // The traces must exist before width and style are applied, because Plot_AddChannels
            // removes and recreates them.
            Plot_AddChannels();
            Plot_SetLineWidth(g_Config.nTraceWidth);
            for (int i = 0; i < g_nChannels; i++)
                iPlot.get_Channel(i).InterpolationStyle = (iPlotLibrary.TxiPlotInterpolationStyle)g_Config.nLineStyle;
            // Each logger grid row is replayed as buffer index i, so g_tBuffer must hold at least
            // as many entries as dgvLoger has rows.
            for (int i = 0; i < dgvLoger.Rows.Count; i++)
                Plot_Update(g_nChannels, i);
        }

        /// <summary>
        /// Widens the selected trace to two more than the configured width and sets every other
        /// trace back to that width. An index outside 0..g_nChannels-1 resets all traces.
        /// </summary>
        public void Plot_SetSelectLineWidth(int nSelCh) {
            for (int i = 0; i < g_nChannels; i++) {
                if (i == nSelCh)
                    iPlot.get_Channel(i).TraceLineWidth = g_Config.nTraceWidth + 2;
                else
                    iPlot.get_Channel(i).TraceLineWidth = g_Config.nTraceWidth;
            }
        }

        private void Plot_SetLineWidth(int nWidth) {
            for (int i = 0; i < g_nChannels; i++) {
                iPlot.get_Channel(i).TraceLineWidth = nWidth;
            }
        }

        /// <summary>
        /// Sets the first Y axis from the lower and upper combo boxes and places the limit line at
        /// the middle. For example, lower -10 and upper 50 give Min -10, Span 60, a tick every 6
        /// and the line at 20.
        /// </summary>
        public void Plot_Set() {
            Plot_Size();

            var cbi = (ComboItem)cbiLower.SelectedItem;
            var item = (General.type.ITEM)cbi.Value;
            var axis = iPlot.get_YAxis(0);
            double v;

            // An item whose fValue is INVALID_VALUE carries its number in ID instead.
            if (item.fValue == General.type.INVALID_VALUE)
                v = item.ID;
            else
                v = item.fValue;
            axis.Min = v;

            cbi = (ComboItem)cbiUpper.SelectedItem;
            item = (General.type.ITEM)cbi.Value;
            if (item.fValue == General.type.INVALID_VALUE)
                v = item.ID;
            else
                v = item.fValue;
            axis.Span = v - axis.Min;

            axis.DesiredStart = axis.Min;
            axis.DesiredIncrement = axis.Span / 10;

            iPlot.get_Limit(0).Line1Position = iPlot.get_Limit(0).Line2Position = axis.Span / 2 + axis.Min;
        }
        /// <summary>
        /// Also stores the choice in the configuration, so Plot_AddChannels applies it again after
        /// a rebuild.
        /// </summary>
        private void Plot_ShowChannel(int ch, bool bEn) {
            g_Config.ChannelEnable[ch] = bEn;
            iPlot.get_Channel(ch).Visible = bEn;
        }

        private void Plot_SetColor(int ch, int Win32Color) {
            iPlot.get_Channel(ch).Color = (uint)Win32Color;
        }

        public void Plot_SetName(int ch) {
            // A blank or whitespace-only name falls back to the 1-based channel number in three
            // digits, so index 4 shows "005".
            if (g_Config.ChannelName[ch].Trim() == "")
                iPlot.get_Channel(ch).TitleText = (ch + 1).ToString("D3");
            else
                iPlot.get_Channel(ch).TitleText = g_Config.ChannelName[ch];
            // Once m_sTypeList has any entries, it must have one for ch, because it is indexed
            // directly.
            if (m_sTypeList.Count > 0)
                iPlot.get_Channel(ch).TitleText += " [" + m_sTypeList[ch] + "]";
        }

        /// <summary>
        /// Fills the client area between the ribbon at the top and the bottom panel and bar,
        /// leaving room for the right panel.
        /// </summary>
        public void Plot_Size() {
            iPlot.Left = ClientRectangle.Left;
            iPlot.Top = ribbonTop.Height;
            iPlot.Height = ClientSize.Height - ribbonTop.Height - PanelBottom.Height - barBottom.Height;
            iPlot.Width = ClientSize.Width - PanelRight.Width;
        }

        /// <summary>
        /// Adds one sample, the buffer entry at nBufferPtr, to the first Ch_Count traces.
        /// </summary>
        public void Plot_Update(int Ch_Count, int nBufferPtr) {

            for (int ch = 0; ch < Ch_Count; ch++) {
                double x;
                // nXTime 1 plots against the stored timestamp. nXTime 0 plots against elapsed
                // time, computed as index × Rate seconds, so index 5 at Rate 2 is 10 s. Any other
                // value plots against the bare sample index.
                if (g_Config.nXTime == 1) {
                    x = g_tBuffer[nBufferPtr].m_fOANow;
                }
                else if (g_Config.nXTime == 0) {
                    x = nBufferPtr * g_Config.Rate * Const.OATime_1s;
                }
                else {
                    x = nBufferPtr;
                }
                double y = g_tBuffer[nBufferPtr].m_fValue[ch];
                // Readings outside the open range -1000 to 2000 are not plotted. The check uses
                // the raw value, so an mV reading is tested before it is divided by 1000; 1500 mV
                // passes and is plotted as 1.5.
                if (y > -1000.0 && y < 2000.0) {
                    if (m_sTypeList.Count > ch) {
                        var sType = m_sTypeList[ch];
                        if (sType.EndsWith("mV"))
                            y /= 1000;
                    }
                    iPlot.get_Channel(ch).AddXY(x, y);
                }
            }
        }

        /// <summary>
        /// Applies the X-axis mode from nXTime with a span of g_Config.Div. That is Div seconds of
        /// clock time for mode 1, Div samples for mode 2, and Div seconds of elapsed time from zero
        /// otherwise.
        /// </summary>
        private void Plot_SetXAxis() {
            if (g_Config.nXTime == 1) {
                iPlot.get_XAxis(0).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfDateTime;
                iPlot.get_XAxis(0).DateTimeFormat = "m/d hh:nn:ss";

                // With no start time shown yet, mode 1 stops after setting the label format,
                // leaving Min, Span and tracking unchanged.
                if (lblStartingTime.Text == "") return;
                iPlot.get_XAxis(0).Min = General.Convert.ToOATime(lblStartingTime.Text);
                iPlot.get_XAxis(0).Span = Const.OATime_1s * g_Config.Div;
                iPlot.get_XAxis(0).TrackingStyle = (iPlotLibrary.TxiPlotTrackingStyle)g_Config.nTrackStyle;
            }
            else if (g_Config.nXTime == 2) {
                iPlot.get_XAxis(0).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfValue;
                iPlot.get_XAxis(0).LabelsPrecision = 0;
                iPlot.get_XAxis(0).Min = 0;
                iPlot.get_XAxis(0).Span = g_Config.Div;
                iPlot.get_XAxis(0).TrackingStyle = (iPlotLibrary.TxiPlotTrackingStyle)g_Config.nTrackStyle;
            }
            else {
                iPlot.get_XAxis(0).LabelsFormatStyle = iPlotLibrary.TxiPlotTextFormat.iptfDateTime;
                iPlot.get_XAxis(0).DateTimeFormat = "hh:nn:ss";
                iPlot.get_XAxis(0).Min = 0;
                iPlot.get_XAxis(0).Span = Const.OATime_1s * g_Config.Div;
                iPlot.get_XAxis(0).TrackingStyle = (iPlotLibrary.TxiPlotTrackingStyle)g_Config.nTrackStyle;
            }
        }

        /// <summary>
        /// Call this once, because each call adds FetchHandler to Elapsed again. The timer stays
        /// off until something sets Enabled.
        /// </summary>
        public void InitFetchTimer() {
            g_FetchTimer.Elapsed += new ElapsedEventHandler(FetchHandler);
            g_FetchTimer.Interval = 100;
            g_FetchTimer.AutoReset = true;
            g_FetchTimer.Enabled = false;
        }

        private void Delegate_UpdateStatus(ComPort.eCOM_STATUS status) {//主线程调用
            Stop();
            UpdateStatus(status);
        }

        //数据更新到主界面
        private void Delegate_UpdateCtrl(double[] fValueArray) {
            lblRunningTime.Text = General.Convert.FormatNow();
            // While logging has not started, the first reading tries Start. If Start fails, the
            // timer is switched off and this reading is dropped.
            if (g_nBufferPtr == -1) {
                g_FetchTimer.Interval = 100;
                if (!Start()) {
                    g_FetchTimer.Enabled = false;
                    return;
                }
            }
            UpdateData(fValueArray);
            UpdateResultGrid(fValueArray);
        }

        /// <summary>
        /// Reads one line from the port and parses it into one value per channel. It returns true
        /// only when the field count matches g_nChannels and every field parses.
        /// </summary>
        private bool Fetch(ref double[] fValue) {
            string s = null;
            // retry starts at 1, so the loop runs once. A successful parse breaks with retry at 0;
            // any other outcome leaves the loop with retry at -1, which the check below turns into
            // false.
            int retry = 1;
            while (retry-- > 0) {
                if (g_ComPort.Fetch(ref s)) {
                    // A trailing comma is dropped first, so "1.5,2.0," for two channels splits
                    // into exactly two fields.
                    if (s.Last() == ',') s = s.Remove(s.Length - 1);
                    var sa = s.Split(',');
                    if (sa.Length == g_nChannels) {
                        fValue = new double[g_nChannels];
                        bool bFail = false;
                        for (int ch = 0; ch < g_nChannels; ch++) {
                            try {
                                fValue[ch] = float.Parse(sa[ch]);
                            }
                            catch {
                                bFail = true;
                                break;
                            }
                        }
                        if (!bFail) {
                            break;
                        }
                    }
                    // A line that arrived with the wrong count or a bad field switches the polling
                    // timer off; a failed port read does not.
                    g_FetchTimer.Enabled = false;
                }
            }
            if (retry < 0) return false;
            return true;
        }

        /// <summary>
        /// Runs on each timer tick and decides, from the whole seconds (rounded) since
        /// g_fLastOATime, whether to read now.
        /// </summary>
        public void FetchHandler(Object source, ElapsedEventArgs e) {
            int n;
            double fOATime = General.Convert.NowOATime();

            if (g_nBufferPtr == -1) {
                // Before logging, ticks come every 100 ms when Rate equals Const.__1s and every
                // 1000 ms otherwise. A read happens once about half a second has passed since the
                // first tick, because n rounds 0.5 s up to 1.
                g_FetchTimer.Interval = g_Config.Rate == Const.__1s ? 100 : 1000;
                if (g_fLastOATime == 0) g_fLastOATime = fOATime;
                double time = fOATime - g_fLastOATime;
                n = (int)(time / General.Convert.OATime_1s + 0.5);
                if (n <= 0) return;
                // Cleared so the logging branch starts timing from its own first tick.
                g_fLastOATime = 0;
            }
            else {
                if (g_fLastOATime == 0) g_fLastOATime = fOATime;
                // During logging, ticks come every second and the reference time is kept until n
                // reaches Rate. With Rate 5, the ticks at 1 to 4 s return, and the one near 5 s
                // reads and restarts the count.
                g_FetchTimer.Interval = 1000;
                double time = fOATime - g_fLastOATime;
                n = (int)(time / General.Convert.OATime_1s + 0.5);

                // A tick less than half a second after the reference moves the reference to now
                // instead of letting time build up.
                if (n <= 0) {
                    g_fLastOATime = fOATime;
                    return;
                }

                if (n < g_Config.Rate) return;
                g_fLastOATime = fOATime;
            }

            var fValue = new double[g_nChannels];
            // Invoke runs the handlers on the form's thread and waits for them. A failed read
            // reports a connection error, and Delegate_UpdateStatus then calls Stop.
            if (!Fetch(ref fValue)) {
                UpdateMainFormStatus u = new UpdateMainFormStatus(Delegate_UpdateStatus);
                Invoke(u, ComPort.eCOM_STATUS.STATUS_CONNECT_ERROR);
                return;
            }
            UpdateMainForm d = new UpdateMainForm(Delegate_UpdateCtrl);
            Invoke(d, new object[] { fValue });
        }
    }
}
