/*
 * Drives the measurement window's data side: a live grid of per-channel readings laid out in
 * module blocks, a virtual-mode log table, and the CSV file each run writes. Start opens the file,
 * writes its header lines and allocates g_tBuffer. UpdateData then stores each reading array in
 * the buffer slot equal to the log's current row count, appends it to the file and arms
 * tmUpdateGrid. That timer's tick plots the slot and adds one log row, whose cells
 * DgvLoger_CellValueNeeded pulls back out of g_tBuffer, so buffer slot and log row stay in step.
 * ImportFile reads the same layout back, and FormatResult decides the text of every reading in the
 * grid, the log and the file.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AxiPlotLibrary;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using General;
using General.DGVColorPicker;
using S = General.Local;
using C = General.Convert;
using G = RENRITIA.Const;
using ATSCPI;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
 
namespace RENRITIA
{
	public partial class MainForm : OfficeForm
	{
		private double g_fLastOATime;

		/// <summary>
		/// Full path of the run's CSV file, set by Start and shown in the status tip after each
		/// written row.
		/// </summary>
		private string g_sFilePath;

		private string g_sAuxFile;

		/// <summary>
		/// Opened by Start with FileShare.Read, so other programs can read the file while readings
		/// are still being appended.
		/// </summary>
		private FileStream g_fsWriteCSV;

		private FileStream g_fsWriteAuxCSV;

		/// <summary>
		/// One slot per log row, indexed by the same number as dgvLoger rows; Start and ImportFile
		/// replace it with a fresh array of G.TOTAL_BUFFER slots.
		/// </summary>
		private DataBuffer[] g_tBuffer;

		private StyleManager styleManager;

		private DotNetBarManager dotNetBarManager1;

		private DockSite dockSite4;

		private DockSite dockSite1;

		private DockSite dockSite2;

		private DockSite dockSite3;

		private DockSite dockSite5;

		private DockSite dockSite6;

		private DockSite dockSite7;

		private DockSite dockSite8;

		private RibbonControl ribbonTop;

		private RibbonPanel ribbonPanel1;

		private RibbonPanel ribbonPanel2;

		private RibbonTabItem rtiFile;

		private RibbonTabItem rtiComSet;

		private RibbonBar rbFilePath;

		private RibbonPanel ribbonPanel3;

		private RibbonTabItem rtiSetup;

		private RibbonBar rbComPort;

		private RibbonPanel ribbonPanel4;

		private RibbonTabItem rtiSystem;

		private ComboBoxItem cbiPorts;

		private ComboItem comboItem3;

		private ButtonItem btnScan;

		private RibbonBar rbUnit;

		private LabelItem labelItem4;

		private ComboBoxItem cbiUnit;

		private RibbonBar rbModel;

		private LabelItem labelItem3;

		private ComboBoxItem cbiType;

		private RibbonBar ribbonBar7;

		private ComboItem comboItem2;

		private ComboItem comboItem1;

		private ComboBoxItem cbiBaud;

		private RibbonBar rbBaud;

		private ButtonItem btnReConnect;

		private RibbonPanel rbpnlMain;

		private RibbonBar rbRate;

		private ComboBoxItem cbiRate;

		private RibbonTabItem rtiMeas;

		private ComboBoxItem cbiLineStyle;

		private RibbonBar rbLineStyle;

		private ExpandablePanel PanelRight;

		private ExpandablePanel PanelBottom;

		private DataGridViewX dgvLoger;

		private AxiPlotX iPlot;

		private Bar barBottom;

		private LabelItem lblTip;

		private LabelItem lblSta;

		private LabelItem lblChs;

		private ButtonItem biSkin;

		private ComboBoxItem cbiSkins;

		private RangeSlider rangeSlider1;

		private LabelItem lblModel;

		private LabelItem lblTime;

		private System.Windows.Forms.Timer timerSys;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

		private DataGridViewX gridResult;

		private DataGridViewColourPickerColumn dataGridViewColourPickerColumn;

		private DataGridViewColourPickerColumn dataGridViewColourPickerColumn1;

		private DataGridViewLabelXColumn Result;

		private DataGridViewColourPickerColumn Column3;

		private DataGridViewCheckBoxXColumn ch;

		private LabelItem lblType_Unit;

		private RibbonBar rbFileName;

		private TextBoxItem txtPreffix;

		private LabelItem labelItem1;

		private ComboBoxItem cbiSuffix;

		private LabelItem lblSuffix;

		private LabelItem lblPath;

		private ButtonItem btnFolder;

		private ButtonItem btnPrefix;

		private ButtonItem biModifyFileName;

		private System.Windows.Forms.Timer timerTipOff;

		private System.Windows.Forms.Timer tmUpdateGrid;

		private System.Windows.Forms.Timer timer1;

		private System.Windows.Forms.Timer timerCheckCom;

		private RibbonBar rbLineWidth;

		private ComboBoxItem cbiTraceWidth;

		private ComboBoxItem cbiXTime;

		private RibbonBar rbXaxe;

		private System.Windows.Forms.Timer timerCloseFile;

		private RibbonPanel ribbonPanel5;

		private RibbonTabItem ribbonTabItem1;

		private ComboBoxItem cbiLang;

		private RibbonBar ribbonBar9;

		private ComboItem cbiiiii;

		private ComboBoxItem cbiDiv;

		private RibbonBar rbXdiv;

		private ComboBoxItem cbiUpper;

		private LabelItem lblPlotUpper;

		private ComboBoxItem cbiLower;

		private LabelItem lblPlotLower;

		private RibbonBar rbYdiv;

		private RibbonBar rbStarTime;

		private LabelItem lblStartingTime;

		private RibbonBar rbRunTime;

		private LabelItem lblRunningTime;

		private ButtonItem btnOpenDataPath;

		private RibbonBar rbTrackStyle;

		private ComboBoxItem cbiTrackStyle;

		private ComboItem comboItem4;

		private RibbonBar rbYdiv_V;

		private LabelItem lblPlotLower_V;

		private ComboBoxItem cbiLower_V;

		private LabelItem lblPlotUpper_V;

		private ComboBoxItem cbiUpper_V;

		private RibbonBar rbRev;

		private LabelItem lblRev;

		private LabelItem lblInsVer;

		private DataGridViewLabelXColumn Column6;

		private RibbonBar rbDisplay;

		private ComboBoxItem cbiDisplay;

		private RibbonBar rbFileView;

		private ButtonItem biHistory;

		private RibbonBar rbSplit;

		private ComboBoxItem cbiSplit;

		private ButtonX bxStart;

		public MainForm()
		{
			this.InitializeComponent();
			this.g_ComPort = new ComPort(this.cbiPorts);
			// Data files go under Documents\RENRITIA by default; CreateDirectory does nothing when
			// the folder already exists.
			this.lblPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RENRITIA");
			Directory.CreateDirectory(this.lblPath.Text);
			this.Plot_Init();
			this.Plot_Set();
			this.InitFetchTimer();
			this.timerCheckCom.Enabled = true;
		}

		public void ScanPorts()
		{
			this.cbiPorts.Items.Clear();
		}

		private void ResultTable_Init(int nChannels)
		{
			// Rebuilds the live grid for nChannels, then redraws the last stored reading if the
			// buffer holds one.
			this.gridResult.GridColor = Color.DarkGray;
			this.gridResult.BackgroundColor = Color.Black;
			this.gridResult.Columns.Clear();
			this.gridResult.Rows.Clear();
			// GetModuleColumns also sets m_nGridChannels, which the row and channel arithmetic
			// below depends on.
			this.m_nDataColumns = this.GetModuleColumns(nChannels);
			for (int i = 0; i < this.m_nDataColumns; i++)
			{
				this.AddDataColumn(i);
				// A narrow grey column separates one group of five columns from the next; the last
				// group gets none.
				if (i < this.m_nDataColumns - 1)
				{
					DataGridViewLabelXColumn dataGridViewLabelXColumn = new DataGridViewLabelXColumn();
					dataGridViewLabelXColumn.Width = 5;
					dataGridViewLabelXColumn.DefaultCellStyle.BackColor = Color.DarkGray;
					this.gridResult.Columns.Add(dataGridViewLabelXColumn);
				}
			}
			int nWidth = 0;
			int nCol = 0;
			while (nCol < this.gridResult.ColumnCount)
			{
				nWidth += this.gridResult.Columns[nCol].Width;
				nCol++;
			}
			// The right panel is widened to fit every column plus a 20-pixel margin.
			this.PanelRight.Width = nWidth + 20;
			int rowHeight = MainForm.M_nRowHeight;
			int nGroupChannels;
			if (nChannels < this.m_nGridChannels)
			{
				nGroupChannels = nChannels;
			}
			else
			{
				nGroupChannels = this.m_nGridChannels;
			}
			// One extra head row per module. Example: 8 channels per module and 16 channels per
			// group give 16 + 16 / 8 = 18 rows.
			int nRows = nGroupChannels + nGroupChannels / this.g_nModuleChannels;
			// Rows shrink to fit the grid height when the default height would overflow, using
			// integer division.
			if (MainForm.M_nRowHeight * nRows > this.gridResult.Height)
			{
				rowHeight = this.gridResult.Height / nRows;
			}
			this.gridResult.RowTemplate.Height = rowHeight;
			this.gridResult.RowCount = nRows;
			int nGroup = 0;
			while (nGroup < this.m_nDataColumns)
			{
				int nRow = 0;
				while (nRow < this.gridResult.RowCount)
				{
					if (this.IsModuleHead(nRow))
					{
						// Module number of this head. Example with 8 channels per module and 16
						// per group: group 1, row 9 gives 16 / 8 + 9 / 9 + 1 = 4.
						int nModule = nGroup * this.m_nGridChannels / this.g_nModuleChannels + nRow / (this.g_nModuleChannels + 1) + 1;
						// With 40 channels (5 modules), group 2's second head works out as module
						// 6, so the rest of that group is left blank.
						if (nModule > nChannels / this.g_nModuleChannels)
						{
							break;
						}
						DataGridViewLabelXCell cellCh = (DataGridViewLabelXCell)this.gridResult["ch" + nGroup.ToString(), nRow];
						cellCh.Style.BackColor = Color.DimGray;
						cellCh.ToolTipText = "Double-Click to Change Color";
						DataGridViewLabelXCell cellName = (DataGridViewLabelXCell)this.gridResult["name" + nGroup.ToString(), nRow];
						cellName.Style.BackColor = Color.DimGray;
						cellName.Value = S.Text("NAME_名称", false);
						cellName.Style.Font = new Font("ARIAL", MainForm.M_fNameFontSize, FontStyle.Regular, GraphicsUnit.Pixel);
						cellName.Style.ForeColor = Color.White;
						DataGridViewCheckBoxCell cellEnable = (DataGridViewCheckBoxCell)this.gridResult["en" + nGroup.ToString(), nRow];
						cellEnable.Style.BackColor = Color.DimGray;
						cellEnable.Value = true;
						DataGridViewLabelXCell cellType = (DataGridViewLabelXCell)this.gridResult["type" + nGroup.ToString(), nRow];
						cellType.Style.BackColor = Color.DimGray;
						cellType.Value = S.Text("TYPE_型号", false);
						cellType.Style.Font = new Font("ARIAL", MainForm.M_fChFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
						cellType.Style.ForeColor = Color.White;
						DataGridViewLabelXCell cellResult = (DataGridViewLabelXCell)this.gridResult["result" + nGroup.ToString(), nRow];
						cellResult.Value = S.Text("MODULE_模块", false) + " " + nModule.ToString();
						cellResult.Style.ForeColor = Color.White;
						cellResult.Style.BackColor = Color.DimGray;
						cellResult.Style.Font = new Font("ARIAL", MainForm.M_fResultFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
					}
					else
					{
						// Heads above and including this row's module. Example with 8 per module:
						// row 10 has 2 heads, so group 0 row 10 is channel 8 (0-based), and group
						// 1 row 1 is 16 + 1 - 1 = 16.
						int nHeads = nRow / (this.g_nModuleChannels + 1) + 1;
						int nCh = nGroup * nGroupChannels + nRow - nHeads;
						// Rows past the last channel keep an empty ch cell; the update walks below
						// stop when they reach one.
						if (nCh < nChannels)
						{
							DataGridViewLabelXCell cellCh = (DataGridViewLabelXCell)this.gridResult["ch" + nGroup.ToString(), nRow];
							// The number is shown 1-based with three digits, e.g. channel 0 as
							// "001"; GetGridChannel and the update walks parse it back.
							cellCh.Value = (nCh + 1).ToString("D3");
							cellCh.Style.Font = new Font("Arial", MainForm.M_fChFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
							cellCh.Style.ForeColor = ColorTranslator.FromWin32(this.g_Config.ChannelColor[nCh]);
							cellCh.ToolTipText = S.Text("Double-Click to Change Color_双击修改颜色", false);
							DataGridViewLabelXCell cellName = (DataGridViewLabelXCell)this.gridResult["name" + nGroup.ToString(), nRow];
							cellName.Style.Font = new Font("Arial", MainForm.M_fNameFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
							cellName.Style.ForeColor = ColorTranslator.FromWin32(this.g_Config.ChannelColor[nCh]);
							cellName.Value = this.g_Config.ChannelName[nCh];
							cellName.ToolTipText = cellName.Value.ToString() + "\n" + this.NameToolTip();
							DataGridViewCheckBoxCell cellEnable = (DataGridViewCheckBoxCell)this.gridResult["en" + nGroup.ToString(), nRow];
							cellEnable.Value = this.g_Config.ChannelEnable[nCh];
							DataGridViewLabelXCell cellType = (DataGridViewLabelXCell)this.gridResult["type" + nGroup.ToString(), nRow];
							cellType.Style.Font = new Font("ARIAL", MainForm.M_fChFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
							cellType.Style.ForeColor = cellCh.Style.ForeColor;
							// Uses the channel's type when the port's list has one, and the
							// single instrument type otherwise.
							if (this.g_ComPort.s45_ChTypeList.Count > nCh)
							{
								cellType.Value = this.g_ComPort.s45_ChTypeList[nCh];
							}
							else
							{
								cellType.Value = this.g_ComPort.s45_Type;
							}
							cellType.ToolTipText = S.Text("Double-Click to Change Type_双击修改类型", false);
							DataGridViewLabelXCell cellResult = (DataGridViewLabelXCell)this.gridResult["result" + nGroup.ToString(), nRow];
							cellResult.Style.Font = new Font("ARIAL", MainForm.M_fResultFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
							cellResult.Value = "";
							cellResult.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
							cellResult.Style.ForeColor = cellCh.Style.ForeColor;
						}
					}
					nRow++;
				}
				nGroup++;
			}
			if (this.g_nBufferPtr != -1)
			{
				this.UpdateResultGrid(this.g_tBuffer[this.g_nBufferPtr].m_fValue);
			}
		}

		private void LoggerTable_Init(int channels)
		{
			// Rebuilds the log with three fixed columns (row number, elapsed time, date-time)
			// followed by one column per channel.
			this.dgvLoger.Columns.Clear();
			this.dgvLoger.Rows.Clear();
			DataGridViewLabelXColumn dataGridViewLabelXColumn = new DataGridViewLabelXColumn();
			dataGridViewLabelXColumn.Name = G.dgvLogger_No;
			dataGridViewLabelXColumn.Text = S.Text("No_记录", false);
			dataGridViewLabelXColumn.Frozen = true;
			dataGridViewLabelXColumn.DefaultCellStyle.BackColor = Color.Silver;
			this.dgvLoger.Columns.Add(dataGridViewLabelXColumn);
			dataGridViewLabelXColumn = new DataGridViewLabelXColumn();
			dataGridViewLabelXColumn.Name = G.dgvLogger_ElapsedTime;
			dataGridViewLabelXColumn.Text = S.Text("Elapsed_运行时间", false);
			dataGridViewLabelXColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewLabelXColumn.Frozen = true;
			dataGridViewLabelXColumn.DefaultCellStyle.BackColor = Color.Silver;
			this.dgvLoger.Columns.Add(dataGridViewLabelXColumn);
			dataGridViewLabelXColumn = new DataGridViewLabelXColumn();
			dataGridViewLabelXColumn.Name = G.dgvLogger_DateTime;
			dataGridViewLabelXColumn.Text = S.Text("Time_日期/时间", false);
			dataGridViewLabelXColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewLabelXColumn.Frozen = true;
			// The date-time column is hidden when the X-time setting is 2.
			dataGridViewLabelXColumn.Visible = (this.g_Config.nXTime != 2);
			dataGridViewLabelXColumn.DefaultCellStyle.BackColor = Color.Silver;
			this.dgvLoger.Columns.Add(dataGridViewLabelXColumn);
			int nCh = 1;
			while (nCh <= channels)
			{
				dataGridViewLabelXColumn = new DataGridViewLabelXColumn
				{
					AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells
				};
				string sType = null;
				// In voltage mode the channel's range is added to the column name, e.g. a name
				// ending in "[10V]".
				if (this.g_ComPort.s45_bVoltage && this.m_sTypeList.Count > 0)
				{
					sType = "[" + this.m_sTypeList[nCh - 1] + "]";
				}
				string sName = G.dgvLogger_Ch + nCh.ToString() + sType;
				// Name and header start out equal; DgvLoger_CellValueNeeded reads the channel
				// number from the name after its first two characters and before any '['.
				dataGridViewLabelXColumn.Name = (dataGridViewLabelXColumn.Text = sName);
				this.dgvLoger.Columns.Add(dataGridViewLabelXColumn);
				nCh++;
			}
		}

		public void UpdateLoggerTitle(int ch, string sType)
		{
			// The first channel column sits after the three fixed columns, hence 3 + ch. Only the
			// header changes, so the column name that DgvLoger_CellValueNeeded parses stays as it
			// was.
			this.dgvLoger.Columns[3 + ch].HeaderText = G.dgvLogger_Ch + (ch + 1).ToString() + "[" + sType + "]";
		}

		private void UpdateData(double[] fValueArray)
		{
			// The next free slot equals the log's row count, because the row for this reading is
			// added later by TmUpdateGrid_Tick.
			this.g_nBufferPtr = this.dgvLoger.Rows.Count;
			// Once the log holds G.TOTAL_BUFFER rows, further readings are dropped: they are
			// written to neither the buffer nor the file.
			if (this.g_nBufferPtr > G.TOTAL_BUFFER - 1)
			{
				this.PrintTip("Memory OF!_内存溢出！", Color.Red, 0);
				return;
			}
			// The slot's time is taken from the running-time label at the moment the reading
			// arrives.
			this.g_tBuffer[this.g_nBufferPtr].m_fOANow = C.ToOATime(this.lblRunningTime.Text);
			this.g_tBuffer[this.g_nBufferPtr].m_fValue = fValueArray;
			string sTip = "_[" + Path.GetFileName(this.g_sFilePath) + "] @";
			if (this.CSVFile_WriteLine(fValueArray))
			{
				sTip += this.lblRunningTime.Text;
				this.PrintTip(sTip, Color.White, 0);
			}
			else
			{
				sTip += "File Error!";
				this.PrintTip(sTip, Color.Red, 0);
			}
			// Plotting and the new log row are deferred 100 ms to the timer tick rather than done
			// here.
			this.tmUpdateGrid.Interval = 100;
			this.tmUpdateGrid.Enabled = true;
		}

		private void TmUpdateGrid_Tick(object sender, EventArgs e)
		{
			// One-shot: each UpdateData arms the timer again.
			this.tmUpdateGrid.Enabled = false;
			this.Plot_Update(this.g_nChannels, this.g_nBufferPtr);
			// Adding the row makes the row count g_nBufferPtr + 1, so the next UpdateData uses the
			// following slot.
			this.dgvLoger.Rows.Add();
			// The log follows the newest row only while the bottom panel is open and
			// g_bDgvLoggerChanged is false.
			if (this.PanelBottom.Expanded && !this.g_bDgvLoggerChanged)
			{
				this.dgvLoger.FirstDisplayedScrollingRowIndex = this.dgvLoger.RowCount - 1;
				this.dgvLoger.MultiSelect = false;
				this.dgvLoger.Rows[this.dgvLoger.RowCount - 1].Selected = true;
			}
		}

		private string FormatResult(int ch, double fValue)
		{
			// Text for one reading. Without a type list, every value gets one decimal and there is
			// no OPEN check, so a 9999 reading appears as "9999.0".
			string sType = null;
			if (this.m_sTypeList.Count > 0)
			{
				sType = this.m_sTypeList[ch];
			}
			else
			{
				return fValue.ToString("f1");
			}
			// Readings above 2000 or at or below -1000 show as OPEN, whatever the range.
			if (fValue > 2000.0 || fValue <= -1000.0)
			{
				return "OPEN";
			}
			else if (string.Compare(sType, "10mV", false) == 0)
			{
				return fValue.ToString("f3");
			}
			else if (string.Compare(sType, "100mV", false) == 0)
			{
				return fValue.ToString("f2");
			}
			else if (string.Compare(sType, "1V", false) == 0)
			{
				return fValue.ToString("f4");
			}
			else if (string.Compare(sType, "10V", false) == 0)
			{
				return fValue.ToString("f3");
			}
			else if (string.Compare(sType, "100V", false) == 0)
			{
				return fValue.ToString("f2");
			}
			return fValue.ToString("f2");
		}

		private void DgvLoger_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			// Cells are filled on demand from g_tBuffer; a request for the row index equal to the
			// row count is ignored.
			if (e.RowIndex == this.dgvLoger.RowCount)
			{
				return;
			}
			string name = this.dgvLoger.Columns[e.ColumnIndex].Name;
			if (string.Compare(name, G.dgvLogger_No, false) == 0)
			{
				e.Value = e.RowIndex;
				return;
			}
			if (string.Compare(name, G.dgvLogger_ElapsedTime, false) == 0)
			{
				// Elapsed time is worked out as row index times the sampling rate, not read from
				// the buffer.
				e.Value = C.ElapsedTime(e.RowIndex * this.g_Config.Rate);
				return;
			}
			if (string.Compare(name, G.dgvLogger_DateTime, false) == 0)
			{
				e.Value = C.OATimeToString(this.g_tBuffer[e.RowIndex].m_fOANow);
				return;
			}
			// The column name is the channel prefix plus a 1-based number, optionally followed by
			// "[type]".
			int nBracket = name.IndexOf('[');
			int nCh;
			if (nBracket == -1)
			{
				nCh = int.Parse(name.Substring(2));
			}
			else
			{
				nCh = int.Parse(name.Substring(2, nBracket - 2));
			}
			// Any exception here, such as a slot with no values, leaves the cell empty.
			try
			{
				e.Value = this.FormatResult(nCh - 1, this.g_tBuffer[e.RowIndex].m_fValue[nCh - 1]);
			}
			catch
			{
			}
		}

		private void UpdateTypeGrid()
		{
			// Walks every channel row. An empty ch cell returns from the whole method, because
			// such rows only trail the last group.
			for (int i = 0; i < this.m_nDataColumns; i++)
			{
				int nRow = 0;
				while (nRow < this.gridResult.RowCount)
				{
					if (!this.IsModuleHead(nRow))
					{
						DataGridViewCell cellCh = this.gridResult["ch" + i.ToString(), nRow];
						if (cellCh.Value == null)
						{
							return;
						}
						int nCh = int.Parse(cellCh.Value.ToString());
						nCh--;
						// Only enabled channels are touched, and their type text is refreshed only
						// when g_bVarType is set.
						if (nCh < this.g_nChannels && this.g_Config.ChannelEnable[nCh])
						{
							DataGridViewLabelXCell dataGridViewLabelXCell = (DataGridViewLabelXCell)this.gridResult["type" + i.ToString(), nRow];
							dataGridViewLabelXCell.Style.BackColor = Color.DimGray;
							if (this.g_bVarType)
							{
								dataGridViewLabelXCell.Value = this.g_ComPort.s45_ChTypeList[nCh];
							}
						}
					}
					nRow++;
				}
			}
		}

		public void UpdateTypeGrid(int channel, string sType)
		{
			// Same walk as UpdateTypeGrid, but it sets the type text of the one matching enabled
			// channel.
			for (int i = 0; i < this.m_nDataColumns; i++)
			{
				int nRow = 0;
				while (nRow < this.gridResult.RowCount)
				{
					if (!this.IsModuleHead(nRow))
					{
						DataGridViewCell cellCh = this.gridResult["ch" + i.ToString(), nRow];
						if (cellCh.Value == null)
						{
							return;
						}
						int nCh = int.Parse(cellCh.Value.ToString());
						nCh--;
						if (nCh == channel && this.g_Config.ChannelEnable[nCh])
						{
							DataGridViewLabelXCell dataGridViewLabelXCell = (DataGridViewLabelXCell)this.gridResult["type" + i.ToString(), nRow];
							dataGridViewLabelXCell.Style.BackColor = Color.DimGray;
							dataGridViewLabelXCell.Value = sType;
						}
					}
					nRow++;
				}
			}
		}

		private string NameToolTip()
		{
			return S.Text("[Double-Click to Change Name]_【双击修改名称】", false);
		}

		public void UpdateNameGrid(int channel, string sName)
		{
			// Same walk again; it sets the name and tooltip of the one matching enabled channel.
			for (int i = 0; i < this.m_nDataColumns; i++)
			{
				int nRow = 0;
				while (nRow < this.gridResult.RowCount)
				{
					if (!this.IsModuleHead(nRow))
					{
						DataGridViewCell cellCh = this.gridResult["ch" + i.ToString(), nRow];
						if (cellCh.Value == null)
						{
							return;
						}
						int nCh = int.Parse(cellCh.Value.ToString());
						nCh--;
						if (nCh == channel && this.g_Config.ChannelEnable[nCh])
						{
							DataGridViewLabelXCell dataGridViewLabelXCell = (DataGridViewLabelXCell)this.gridResult["name" + i.ToString(), nRow];
							dataGridViewLabelXCell.Style.BackColor = Color.DimGray;
							dataGridViewLabelXCell.Value = sName;
							dataGridViewLabelXCell.ToolTipText = sName + "\n" + this.NameToolTip();
						}
					}
					nRow++;
				}
			}
		}

		private void UpdateResultGrid(double[] fValueArray)
		{
			// Writes a reading into each enabled channel's result cell, using the same walk that
			// ends at the first empty ch cell.
			for (int i = 0; i < this.m_nDataColumns; i++)
			{
				int nRow = 0;
				while (nRow < this.gridResult.RowCount)
				{
					if (!this.IsModuleHead(nRow))
					{
						DataGridViewCell cellCh = this.gridResult["ch" + i.ToString(), nRow];
						if (cellCh.Value == null)
						{
							return;
						}
						int nCh = int.Parse(cellCh.Value.ToString());
						nCh--;
						if (nCh < this.g_nChannels && this.g_Config.ChannelEnable[nCh])
						{
							DataGridViewLabelXCell dataGridViewLabelXCell = (DataGridViewLabelXCell)this.gridResult["result" + i.ToString(), nRow];
							// Magnitudes above 2000 show as OPEN before FormatResult is asked.
							if (Math.Abs(fValueArray[nCh]) > 2000.0)
							{
								dataGridViewLabelXCell.Value = "OPEN";
							}
							else
							{
								string sOld = (string)dataGridViewLabelXCell.Value;
								string sNew = this.FormatResult(nCh, fValueArray[nCh]);
								dataGridViewLabelXCell.Value = sNew;
								// There is no comparison on the first fill or when either text is
								// OPEN, because that text is not a number. The channel form is not
								// updated on that pass either.
								if (!(string.Compare(sOld, "", false) == 0 | string.Compare(sOld, "OPEN", false) == 0 | string.Compare(sNew, "OPEN", false) == 0))
								{
									double fOld = double.Parse(sOld);
									double fNew = double.Parse(sNew);
									// A change of at least 1.0 between the previous and new text
									// marks the cell DimGray, else Black. Example: "23.4" to
									// "24.6" differs by 1.2, so DimGray.
									if (Math.Abs(fOld - fNew) >= 1.0)
									{
										dataGridViewLabelXCell.Style.BackColor = Color.DimGray;
									}
									else
									{
										dataGridViewLabelXCell.Style.BackColor = Color.Black;
									}
									// A channel window opened from the result cell mirrors the new
									// text.
									if (this.g_FormChannel[nCh] != null)
									{
										this.g_FormChannel[nCh].lblResult.Text = sNew;
									}
								}
							}
						}
					}
					nRow++;
				}
			}
		}

		private int GetModuleColumns(int nChCount)
		{
			// Two modules share a column group while the bottom panel is open, three when it is
			// closed.
			if (this.PanelBottom.Expanded)
			{
				this.m_nGridChannels = this.g_nModuleChannels * 2;
			}
			else
			{
				this.m_nGridChannels = this.g_nModuleChannels * 3;
			}
			// Ceiling division. Example: 8 channels per module, panel closed, gives 24 per group,
			// and 40 channels give 1 remainder 16, so 2 groups.
			int nColumns = nChCount / this.m_nGridChannels;
			if (nChCount % this.m_nGridChannels > 0)
			{
				nColumns++;
			}
			return nColumns;
		}

		/// <summary>
		/// Adds column group i of the live grid: channel number, name, enable box, type and result.
		/// </summary>
		private void AddDataColumn(int i)
		{
			// The prefixes ch, name, en, type and result followed by the group number are how
			// every other method finds these cells; GetGridChannel reads the group back from the
			// name's digits.
			this.gridResult.Columns.Add(new DataGridViewLabelXColumn { Name = "ch" + i, Width = MainForm.M_nColChWidth, ReadOnly = true });
			this.gridResult.Columns.Add(new DataGridViewLabelXColumn { Name = "name" + i, Width = MainForm.M_nColNameWidth, ReadOnly = true });
			this.gridResult.Columns.Add(new DataGridViewCheckBoxXColumn { Name = "en" + i, Width = MainForm.M_nColEnWidth });
			this.gridResult.Columns.Add(new DataGridViewLabelXColumn { Name = "type" + i, Width = MainForm.M_nColTypeWidth, ReadOnly = true });
			this.gridResult.Columns.Add(new DataGridViewLabelXColumn { Name = "result" + i, Width = MainForm.M_nColResultWidth, ReadOnly = true });
		}

		/// <summary>
		/// Each module starts with its header row, so row 0, g_nModuleChannels + 1, ... are heads.
		/// </summary>
		private bool IsModuleHead(int nRow)
		{
			// Example: with 8 channels per module, rows 0, 9, 18 and so on are heads.
			return nRow % (this.g_nModuleChannels + 1) == 0;
		}

		/// <summary>
		/// Opens the run's CSV file and writes its header, then clears the log and the chart. A file
		/// name that IsValidFileName rejects, or a file that can't be created, stops the run.
		/// </summary>
		private bool Start()
		{
			// Prefix plus the current time in the chosen suffix format, plus ".csv".
			string sName = this.txtPreffix.Text + DateTime.Now.ToString(G.G_Suffix[this.g_Config.nSuffix].Aux) + ".csv";
			if (!this.IsValidFileName(sName))
			{
				this.PrintTip("Error: Invalid File Name._错误: 文件名无效。", Color.Red, 0);
				this.Stop();
				return false;
			}
			this.g_sFilePath = Path.Combine(this.lblPath.Text, sName);
			try
			{
				// FileMode.Create replaces an existing file of the same name.
				this.g_fsWriteCSV = new FileStream(this.g_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch (Exception)
			{
				this.PrintTip("Error: Cannot Create File._错误: 无法创建文件。", Color.Red, 0);
				this.Stop();
				return false;
			}
			this.lblStartingTime.Text = this.lblRunningTime.Text;
			// Each header line is key,value in the fixed order that ImportFile checks, and the
			// FILE_NO title row must follow them.
			this.CSVFile_Write(MainForm.FILE_FILENAME, sName);
			this.CSVFile_Write(MainForm.FILE_IDN, this.g_ComPort.s45_IDN);
			this.CSVFile_Write(MainForm.FILE_TRIGGER_TIME, this.lblStartingTime.Text);
			this.CSVFile_Write(MainForm.FILE_CHANNELS, this.g_nChannels.ToString());
			// Each channel's type where the instrument has one per channel, else its one type.
			this.CSVFile_Write(MainForm.FILE_TYPE, (this.m_sTypeList.Count > 0) ? string.Join(",", this.m_sTypeList) : this.g_ComPort.s45_Type);
			this.CSVFile_Write(MainForm.FILE_UNIT, this.g_ComPort.s45_Unit);
			this.CSVFile_Write(MainForm.FILE_INTERVAL, this.g_Config.Rate.ToString());
			this.CSVFile_Write(new[] { MainForm.FILE_NO, MainForm.FILE_ELAPSEDTIME, MainForm.FILE_DATETIME }.Concat(Enumerable.Range(1, this.g_nChannels).Select(n => "CH" + n)).ToArray());
			// A new buffer and an empty log make the run's first reading go to slot 0.
			this.g_tBuffer = new DataBuffer[G.TOTAL_BUFFER];
			this.dgvLoger.Rows.Clear();
			for (int i = 0; i < this.g_nChannels; i++)
			{
				this.iPlot.get_Channel(i).Clear();
			}
			this.Plot_SetXAxis();
			return true;
		}

		private void Stop()
		{
			// The file is not closed here; that is left to timerCloseFile, which is enabled here.
			this.g_FetchTimer.Enabled = false;
			this.timerCloseFile.Enabled = true;
			this.bxStart.Text = S.Text("Start_开始", false);
		}

		/// <summary>
		/// Appends one row: number, elapsed time, date-time and each reading as FormatResult gives it.
		/// </summary>
		private bool CSVFile_WriteLine(double[] fValueArray)
		{
			// Three leading fields precede the readings, so a row has channels + 3 fields, as
			// ImportFile expects.
			string[] sFields = new string[fValueArray.Length + 3];
			// Row number and elapsed time come from g_nBufferPtr, so UpdateData must set it before
			// calling this.
			sFields[0] = this.g_nBufferPtr.ToString();
			sFields[1] = C.ElapsedTime(this.g_nBufferPtr * this.g_Config.Rate);
			sFields[2] = this.lblRunningTime.Text;
			for (int i = 0; i < fValueArray.Length; i++)
			{
				sFields[i + 3] = this.FormatResult(i, fValueArray[i]);
			}
			return this.CSVFile_Write(sFields);
		}

		private bool CSVFile_Write(params string[] sFields)
		{
			try
			{
				// Fields are joined with commas and no quoting and each line ends in CRLF.
				// GetBytes writes no byte-order mark.
				byte[] bytes = Encoding.UTF8.GetBytes(string.Join(",", sFields) + "\r\n");
				this.g_fsWriteCSV.Write(bytes, 0, bytes.Length);
				// Flushing after every line keeps the file current on disk while the run goes on.
				this.g_fsWriteCSV.Flush();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads back a CSV file in the layout that Start and CSVFile_WriteLine write, into the
		/// buffer, the log, the live grid and the chart. OPEN comes back as a reading above 2000. A
		/// file in another layout changes nothing.
		/// </summary>
		private void ImportFile(string sFile)
		{
			// The first seven lines and the column title row must start with these keys, in this
			// order.
			string[] sHeads = { MainForm.FILE_FILENAME, MainForm.FILE_IDN, MainForm.FILE_TRIGGER_TIME, MainForm.FILE_CHANNELS, MainForm.FILE_TYPE, MainForm.FILE_UNIT, MainForm.FILE_INTERVAL, MainForm.FILE_NO };
			// Everything is parsed into locals first, so a failure leaves the current buffer, grid
			// and settings untouched.
			DataBuffer[] tBuffer = new DataBuffer[G.TOTAL_BUFFER];
			string[][] sFields;
			int nChannels;
			int nRows;
			try
			{
				sFields = File.ReadAllLines(sFile).Select(s => s.Split(',')).ToArray();
				for (int i = 0; i < sHeads.Length; i++)
				{
					// A file shorter than these header lines also fails here, with an index error
					// caught below.
					if (sFields[i][0] != sHeads[i])
					{
						throw new FormatException();
					}
				}
				double fOAZero = C.ToOATime(sFields[2][1]);
				nChannels = int.Parse(sFields[3][1]);
				nRows = sFields.Length - sHeads.Length;
				// Channel count must be 1 to G.MAX_CHANNELS; the type line must hold a single type
				// or one per channel.
				if (nChannels < 1 || nChannels > G.MAX_CHANNELS || (sFields[4].Length != 2 && sFields[4].Length != nChannels + 1))
				{
					throw new FormatException();
				}
				for (int i = 0; i < nRows; i++)
				{
					string[] sa = sFields[sHeads.Length + i];
					// A data row with more or fewer fields than channels + 3 rejects the whole
					// file. A file with more data rows than G.TOTAL_BUFFER fails the same way, on
					// the slot index.
					if (sa.Length != nChannels + 3)
					{
						throw new FormatException();
					}
					RealData realData = new RealData(nChannels);
					realData.Add(int.Parse(sa[0]), fOAZero, sa[2]);
					realData.Add(sa.Skip(3).ToArray());
					tBuffer[i].m_fOANow = realData.m_fOANow;
					// OPEN becomes 9999, above 2000, so the grid shows it as OPEN again.
					tBuffer[i].m_fValue = realData.m_sValueArray.Select(s => (s == "OPEN") ? 9999.0 : double.Parse(s)).ToArray();
				}
				this.g_Config.Rate = int.Parse(sFields[6][1]);
			}
			catch (Exception)
			{
				this.PrintTip("Error: Not a Data File._错误: 不是数据文件。", Color.Red, 0);
				return;
			}
			// The rate list is set to the file's interval, so elapsed times in the log match the
			// file.
			MainForm.SelectItem(this.cbiRate, t => t.ID == this.g_Config.Rate);
			this.g_tBuffer = tBuffer;
			this.g_nChannels = nChannels;
			string[] sTypes = sFields[4].Skip(1).ToArray();
			// A per-channel type list is kept only when the file has one type per channel;
			// otherwise the list is emptied.
			this.m_sTypeList = (sTypes.Length == nChannels) ? sTypes.ToList() : new List<string>();
			// An empty file gives -1, so ResultTable_Init draws no reading.
			this.g_nBufferPtr = nRows - 1;
			this.lblStartingTime.Text = sFields[2][1];
			// The grid has to exist before the type cells can be set; m_sTypeList is set before
			// LoggerTable_Init because that method reads it.
			this.ResultTable_Init(nChannels);
			for (int i = 0; i < nChannels; i++)
			{
				this.UpdateTypeGrid(i, sTypes[(sTypes.Length == nChannels) ? i : 0]);
			}
			this.LoggerTable_Init(nChannels);
			// Setting the row count is enough: the cells are filled on demand from the new buffer.
			this.dgvLoger.RowCount = nRows;
			this.Plot_Rebuild();
			this.Plot_SetXAxis();
		}

		/// <summary>
		/// The 0-based channel of a cell of the live grid, or -1 for a module head, a separator or
		/// an empty row.
		/// </summary>
		private int GetGridChannel(int nCol, int nRow)
		{
			if (nCol < 0 || nRow < 0 || this.IsModuleHead(nRow))
			{
				return -1;
			}
			// Group number from the column name's digits, e.g. "result12" gives "12". Separator
			// columns have no name and give "".
			string sGroup = new string(this.gridResult.Columns[nCol].Name.Where(char.IsDigit).ToArray());
			if (sGroup == "" || this.gridResult["ch" + sGroup, nRow].Value == null)
			{
				return -1;
			}
			// The ch cell holds the 1-based channel text, e.g. "017" gives channel 16.
			return int.Parse(this.gridResult["ch" + sGroup, nRow].Value.ToString()) - 1;
		}

		/// <summary>
		/// Name cell: rename. Channel-number cell: colour. Type cell: per-channel type. Result
		/// cell: a window that shows the channel's reading.
		/// </summary>
		private void GridResult_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			int nCh = this.GetGridChannel(e.ColumnIndex, e.RowIndex);
			if (nCh == -1)
			{
				return;
			}
			string name = this.gridResult.Columns[e.ColumnIndex].Name;
			Color color = ColorTranslator.FromWin32(this.g_Config.ChannelColor[nCh]);
			if (name.StartsWith("name"))
			{
				new ModifyName(this, nCh, color).ShowDialog(this);
			}
			else if (name.StartsWith("ch"))
			{
				ColorDialog colorDialog = new ColorDialog();
				colorDialog.Color = color;
				if (colorDialog.ShowDialog(this) == DialogResult.OK)
				{
					// The colour is saved in Win32 form, then applied to the channel's ch, name,
					// type and result text and to its trace.
					this.g_Config.ChannelColor[nCh] = ColorTranslator.ToWin32(colorDialog.Color);
					// Removing "ch" leaves the group number used to address the row's other cells.
					string sGroup = name.Substring(2);
					foreach (string sColumn in new[] { "ch", "name", "type", "result" })
					{
						this.gridResult[sColumn + sGroup, e.RowIndex].Style.ForeColor = colorDialog.Color;
					}
					this.Plot_SetColor(nCh, this.g_Config.ChannelColor[nCh]);
				}
			}
			else if (name.StartsWith("type"))
			{
				new ModifyType(this, nCh, color).ShowDialog(this);
			}
			else if (name.StartsWith("result"))
			{
				// One channel window per channel, created on first use and shown again afterwards.
				if (this.g_FormChannel[nCh] == null)
				{
					this.g_FormChannel[nCh] = new FormChannel(this, nCh, color);
				}
				this.g_FormChannel[nCh].Show();
			}
		}

		private void GridResult_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			int nCh = this.GetGridChannel(e.ColumnIndex, e.RowIndex);
			if (nCh != -1 && this.gridResult.Columns[e.ColumnIndex].Name.StartsWith("en"))
			{
				// EditedFormattedValue is read because the check box's new state is not yet
				// committed to Value during this click.
				this.Plot_ShowChannel(nCh, (bool)this.gridResult[e.ColumnIndex, e.RowIndex].EditedFormattedValue);
			}
		}

		private void GridResult_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			int nCh = this.GetGridChannel(e.ColumnIndex, e.RowIndex);
			if (nCh != -1)
			{
				// A single click on any of a channel's cells highlights its trace by width.
				this.Plot_SetSelectLineWidth(nCh);
			}
		}

		/// <summary>
		/// GetModuleColumns lays the live grid out by PanelBottom.Expanded, so the grid and the
		/// chart are built again.
		/// </summary>
		private void PanelBottom_ExpandedChanged(object sender, EventArgs e)
		{
			// Laying the grid out again picks up the new number of modules per group.
			this.ResultTable_Init(this.g_nChannels);
			this.Plot_Rebuild();
			this.Plot_Size();
		}
	}
}
