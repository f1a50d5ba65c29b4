using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ATSCPI;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using S = General.Local;
using G = RENRITIA.Const;

namespace RENRITIA
{
	public partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		public Config g_Config = new Config();

		public ComPort g_ComPort;

		/// <summary>Channels shown: the instrument's, or those of an opened history file.</summary>
		private int g_nChannels;

		/// <summary>Column groups of the live grid.</summary>
		private int m_nDataColumns;

		/// <summary>Channel rows per column group of the live grid.</summary>
		private int m_nGridChannels;

		/// <summary>Channel rows per module of the live grid.</summary>
		private int g_nModuleChannels = 10;

		/// <summary>Each channel's type, which sets how its readings are formatted and plotted.</summary>
		public List<string> m_sTypeList = new List<string>();

		/// <summary>The reading window of each channel; null where none is open.</summary>
		public FormChannel[] g_FormChannel = new FormChannel[G.MAX_CHANNELS];

		private System.Timers.Timer g_FetchTimer = new System.Timers.Timer();

		/// <summary>Slot of g_tBuffer holding the latest reading; -1 before a run's first reading.</summary>
		private int g_nBufferPtr = -1;

		/// <summary>Set where the instrument reports a type per channel.</summary>
		private bool g_bVarType;

		/// <summary>While false, choosing in cbiType or cbiUnit sends nothing to the instrument.</summary>
		private bool g_bComboClickEnable = true;

		/// <summary>Set while the log is scrolled away from its last row by hand.</summary>
		private bool g_bDgvLoggerChanged;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ribbonTop = new RibbonControl();
			this.ribbonPanel1 = new RibbonPanel();
			this.rbFilePath = new RibbonBar();
			this.lblPath = new LabelItem();
			this.btnFolder = new ButtonItem();
			this.btnOpenDataPath = new ButtonItem();
			this.rbFileName = new RibbonBar();
			this.labelItem1 = new LabelItem();
			this.txtPreffix = new TextBoxItem();
			this.lblSuffix = new LabelItem();
			this.cbiSuffix = new ComboBoxItem();
			this.biModifyFileName = new ButtonItem();
			this.rbFileView = new RibbonBar();
			this.biHistory = new ButtonItem();
			this.ribbonPanel2 = new RibbonPanel();
			this.rbComPort = new RibbonBar();
			this.cbiPorts = new ComboBoxItem();
			this.btnScan = new ButtonItem();
			this.rbBaud = new RibbonBar();
			this.cbiBaud = new ComboBoxItem();
			this.ribbonPanel3 = new RibbonPanel();
			this.rbModel = new RibbonBar();
			this.labelItem3 = new LabelItem();
			this.cbiType = new ComboBoxItem();
			this.rbUnit = new RibbonBar();
			this.labelItem4 = new LabelItem();
			this.cbiUnit = new ComboBoxItem();
			this.rbpnlMain = new RibbonPanel();
			this.bxStart = new ButtonX();
			this.rbRate = new RibbonBar();
			this.cbiRate = new ComboBoxItem();
			this.rbStarTime = new RibbonBar();
			this.lblStartingTime = new LabelItem();
			this.rbRunTime = new RibbonBar();
			this.lblRunningTime = new LabelItem();
			this.ribbonPanel4 = new RibbonPanel();
			this.rbLineStyle = new RibbonBar();
			this.cbiLineStyle = new ComboBoxItem();
			this.rbLineWidth = new RibbonBar();
			this.cbiTraceWidth = new ComboBoxItem();
			this.rbXaxe = new RibbonBar();
			this.cbiXTime = new ComboBoxItem();
			this.rbXdiv = new RibbonBar();
			this.cbiDiv = new ComboBoxItem();
			this.rbTrackStyle = new RibbonBar();
			this.cbiTrackStyle = new ComboBoxItem();
			this.rbYdiv = new RibbonBar();
			this.lblPlotLower = new LabelItem();
			this.cbiLower = new ComboBoxItem();
			this.lblPlotUpper = new LabelItem();
			this.cbiUpper = new ComboBoxItem();
			this.rbYdiv_V = new RibbonBar();
			this.rbDisplay = new RibbonBar();
			this.cbiDisplay = new ComboBoxItem();
			this.barBottom = new Bar();
			this.lblSta = new LabelItem();
			this.lblModel = new LabelItem();
			this.lblChs = new LabelItem();
			this.lblType_Unit = new LabelItem();
			this.lblTip = new LabelItem();
			this.PanelRight = new ExpandablePanel();
			this.gridResult = new DataGridViewX();
			this.PanelBottom = new ExpandablePanel();
			this.dgvLoger = new DataGridViewX();
			this.iPlot = new AxiPlotLibrary.AxiPlotX();
			this.timerTipOff = new Timer(this.components);
			this.tmUpdateGrid = new Timer(this.components);
			this.timerCheckCom = new Timer(this.components);
			this.timerCloseFile = new Timer(this.components);
			this.ribbonTop.SuspendLayout();
			this.PanelRight.SuspendLayout();
			this.PanelBottom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.gridResult).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.dgvLoger).BeginInit();
			this.SuspendLayout();
			//
			// ribbonTop
			//
			this.ribbonTop.Controls.Add(this.rbpnlMain);
			this.ribbonTop.Controls.Add(this.ribbonPanel1);
			this.ribbonTop.Controls.Add(this.ribbonPanel2);
			this.ribbonTop.Controls.Add(this.ribbonPanel3);
			this.ribbonTop.Controls.Add(this.ribbonPanel4);
			this.ribbonTop.Name = "ribbonTop";
			//
			// ribbonPanel1
			//
			this.ribbonPanel1.Controls.Add(this.rbFileView);
			this.ribbonPanel1.Controls.Add(this.rbFileName);
			this.ribbonPanel1.Controls.Add(this.rbFilePath);
			this.ribbonPanel1.Name = "ribbonPanel1";
			this.ribbonPanel1.Text = S.Text("File_文件", 0);
			//
			// rbFilePath
			//
			this.rbFilePath.Controls.AddRange(new Control[] { this.lblPath, this.btnFolder, this.btnOpenDataPath });
			this.rbFilePath.Name = "rbFilePath";
			this.rbFilePath.Text = S.Text("Data Folder_数据文件夹", 0);
			this.lblPath.AutoEllipsis = true;
			this.lblPath.AutoSize = false;
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new Size(200, 20);
			this.btnFolder.Name = "btnFolder";
			this.btnFolder.Text = S.Text("Folder..._选择文件夹...", 0);
			this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
			this.btnOpenDataPath.Name = "btnOpenDataPath";
			this.btnOpenDataPath.Text = S.Text("Open Folder_打开文件夹", 0);
			this.btnOpenDataPath.Click += new System.EventHandler(this.btnOpenDataPath_Click);
			//
			// rbFileName
			//
			this.rbFileName.Controls.AddRange(new Control[] { this.labelItem1, this.txtPreffix, this.lblSuffix, this.cbiSuffix, this.biModifyFileName });
			this.rbFileName.Name = "rbFileName";
			this.rbFileName.Text = S.Text("File Name_文件名", 0);
			this.labelItem1.Name = "labelItem1";
			this.labelItem1.Text = S.Text("Prefix_前缀", 0);
			this.txtPreffix.Enabled = false;
			this.txtPreffix.Name = "txtPreffix";
			this.txtPreffix.Tag = false;
			this.txtPreffix.Text = "DATA";
			this.txtPreffix.Width = 150;
			this.txtPreffix.GotFocus += new System.EventHandler(this.txtPreffix_GotFocus);
			this.txtPreffix.MouseUp += new MouseEventHandler(this.txtPreffix_MouseUp);
			this.txtPreffix.KeyPress += new KeyPressEventHandler(this.txtPreffix_KeyPress);
			this.txtPreffix.LostFocus += new System.EventHandler(this.txtPreffix_LostFocus);
			this.lblSuffix.Name = "lblSuffix";
			this.lblSuffix.Text = S.Text("Suffix_后缀", 0);
			this.FillCombo(this.cbiSuffix, G.G_Suffix, this.g_Config.nSuffix);
			this.cbiSuffix.Enabled = false;
			this.cbiSuffix.Name = "cbiSuffix";
			this.cbiSuffix.Click += new System.EventHandler(this.cbiSuffix_Click);
			this.biModifyFileName.Name = "biModifyFileName";
			this.biModifyFileName.Text = S.Text("Modify_修改", 0);
			this.biModifyFileName.Click += new System.EventHandler(this.biModifyFileName_Click);
			//
			// rbFileView
			//
			this.rbFileView.Controls.Add(this.biHistory);
			this.rbFileView.Name = "rbFileView";
			this.rbFileView.Text = S.Text("History_历史", 0);
			this.biHistory.Name = "biHistory";
			this.biHistory.Text = S.Text("Open File..._打开文件...", 0);
			this.biHistory.Click += new System.EventHandler(this.biHistory_Click);
			//
			// ribbonPanel2
			//
			this.ribbonPanel2.Controls.Add(this.rbBaud);
			this.ribbonPanel2.Controls.Add(this.rbComPort);
			this.ribbonPanel2.Name = "ribbonPanel2";
			this.ribbonPanel2.Text = S.Text("Port_串口", 0);
			this.rbComPort.Controls.AddRange(new Control[] { this.cbiPorts, this.btnScan });
			this.rbComPort.Name = "rbComPort";
			this.rbComPort.Text = S.Text("Port_串口", 0);
			this.cbiPorts.Name = "cbiPorts";
			this.cbiPorts.Width = 150;
			this.btnScan.Name = "btnScan";
			this.btnScan.Text = S.Text("Scan_扫描", 0);
			this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
			this.rbBaud.Controls.Add(this.cbiBaud);
			this.rbBaud.Name = "rbBaud";
			this.rbBaud.Text = S.Text("Baud Rate_波特率", 0);
			this.FillCombo(this.cbiBaud, G.G_Baud, 115200);
			this.cbiBaud.Name = "cbiBaud";
			//
			// ribbonPanel3
			//
			this.ribbonPanel3.Controls.Add(this.rbUnit);
			this.ribbonPanel3.Controls.Add(this.rbModel);
			this.ribbonPanel3.Name = "ribbonPanel3";
			this.ribbonPanel3.Text = S.Text("Instrument_仪器", 0);
			this.rbModel.Controls.AddRange(new Control[] { this.labelItem3, this.cbiType });
			this.rbModel.Name = "rbModel";
			this.labelItem3.Name = "labelItem3";
			this.labelItem3.Text = S.Text("Type_分度号", 0);
			this.FillCombo(this.cbiType, G.G_Type, 0);
			this.cbiType.Name = "cbiType";
			this.cbiType.Click += new System.EventHandler(this.cbiType_Click);
			this.rbUnit.Controls.AddRange(new Control[] { this.labelItem4, this.cbiUnit });
			this.rbUnit.Name = "rbUnit";
			this.labelItem4.Name = "labelItem4";
			this.labelItem4.Text = S.Text("Unit_单位", 0);
			this.FillCombo(this.cbiUnit, G.G_Unit, 0);
			this.cbiUnit.Name = "cbiUnit";
			this.cbiUnit.Click += new System.EventHandler(this.cbiUnit_Click);
			//
			// rbpnlMain
			//
			this.rbpnlMain.Controls.Add(this.rbRunTime);
			this.rbpnlMain.Controls.Add(this.rbStarTime);
			this.rbpnlMain.Controls.Add(this.rbRate);
			this.rbpnlMain.Controls.Add(this.bxStart);
			this.rbpnlMain.Name = "rbpnlMain";
			this.rbpnlMain.Text = S.Text("Measure_测量", 0);
			this.bxStart.Dock = DockStyle.Left;
			this.bxStart.Name = "bxStart";
			this.bxStart.Text = S.Text("Start_开始", 0);
			this.bxStart.Width = 90;
			this.bxStart.Click += new System.EventHandler(this.bxStart_Click);
			this.rbRate.Controls.Add(this.cbiRate);
			this.rbRate.Name = "rbRate";
			this.rbRate.Text = S.Text("Sample Rate_采样速率", 0);
			this.FillCombo(this.cbiRate, G.G_Rate, this.g_Config.Rate);
			this.cbiRate.Name = "cbiRate";
			this.cbiRate.Click += new System.EventHandler(this.cbiRate_Click);
			this.rbStarTime.Controls.Add(this.lblStartingTime);
			this.rbStarTime.Name = "rbStarTime";
			this.rbStarTime.Text = S.Text("Start Time_开始时间", 0);
			this.lblStartingTime.Name = "lblStartingTime";
			this.lblStartingTime.Text = "";
			this.rbRunTime.Controls.Add(this.lblRunningTime);
			this.rbRunTime.Name = "rbRunTime";
			this.rbRunTime.Text = S.Text("Time_时间", 0);
			this.lblRunningTime.Name = "lblRunningTime";
			//
			// ribbonPanel4
			//
			this.ribbonPanel4.Controls.Add(this.rbYdiv_V);
			this.ribbonPanel4.Controls.Add(this.rbYdiv);
			this.ribbonPanel4.Controls.Add(this.rbDisplay);
			this.ribbonPanel4.Controls.Add(this.rbTrackStyle);
			this.ribbonPanel4.Controls.Add(this.rbXdiv);
			this.ribbonPanel4.Controls.Add(this.rbXaxe);
			this.ribbonPanel4.Controls.Add(this.rbLineWidth);
			this.ribbonPanel4.Controls.Add(this.rbLineStyle);
			this.ribbonPanel4.Name = "ribbonPanel4";
			this.ribbonPanel4.Text = S.Text("Chart_图表", 0);
			this.rbLineStyle.Controls.Add(this.cbiLineStyle);
			this.rbLineStyle.Name = "rbLineStyle";
			this.rbLineStyle.Text = S.Text("Line Style_线型", 0);
			this.FillCombo(this.cbiLineStyle, G.G_LINESTYLE, this.g_Config.nLineStyle);
			this.cbiLineStyle.Name = "cbiLineStyle";
			this.cbiLineStyle.Click += new System.EventHandler(this.cbiLineStyle_Click);
			this.rbLineWidth.Controls.Add(this.cbiTraceWidth);
			this.rbLineWidth.Name = "rbLineWidth";
			this.rbLineWidth.Text = S.Text("Line Width_线宽", 0);
			this.FillCombo(this.cbiTraceWidth, G.G_TraceWidth, this.g_Config.nTraceWidth);
			this.cbiTraceWidth.Name = "cbiTraceWidth";
			this.cbiTraceWidth.Click += new System.EventHandler(this.cbiTraceWidth_Click);
			this.rbXaxe.Controls.Add(this.cbiXTime);
			this.rbXaxe.Name = "rbXaxe";
			this.rbXaxe.Text = S.Text("X Axis_X轴", 0);
			this.FillCombo(this.cbiXTime, G.G_XTime, this.g_Config.nXTime);
			this.cbiXTime.Name = "cbiXTime";
			this.cbiXTime.Click += new System.EventHandler(this.cbiXTime_Click);
			this.rbXdiv.Controls.Add(this.cbiDiv);
			this.rbXdiv.Name = "rbXdiv";
			this.rbXdiv.Text = S.Text("X Span_X轴跨度", 0);
			this.FillCombo(this.cbiDiv, G.G_Div, this.g_Config.Div);
			this.cbiDiv.Name = "cbiDiv";
			this.cbiDiv.Click += new System.EventHandler(this.cbiDiv_Click);
			this.rbTrackStyle.Controls.Add(this.cbiTrackStyle);
			this.rbTrackStyle.Name = "rbTrackStyle";
			this.rbTrackStyle.Text = S.Text("Tracking_跟踪", 0);
			this.FillCombo(this.cbiTrackStyle, G.G_TrackingStyle, this.g_Config.nTrackStyle);
			this.cbiTrackStyle.Name = "cbiTrackStyle";
			this.cbiTrackStyle.Click += new System.EventHandler(this.cbiTrackStyle_Click);
			this.rbDisplay.Controls.Add(this.cbiDisplay);
			this.rbDisplay.Name = "rbDisplay";
			this.rbDisplay.Text = S.Text("Y Axes_Y轴", 0);
			this.FillCombo(this.cbiDisplay, G.G_Display, 0);
			this.cbiDisplay.Name = "cbiDisplay";
			this.cbiDisplay.Click += new System.EventHandler(this.cbiDisplay_Click);
			this.rbYdiv.Controls.AddRange(new Control[] { this.lblPlotLower, this.cbiLower, this.lblPlotUpper, this.cbiUpper });
			this.rbYdiv.Name = "rbYdiv";
			this.lblPlotLower.Name = "lblPlotLower";
			this.lblPlotLower.Text = S.Text("Lower_下限", 0);
			this.FillCombo(this.cbiLower, G.G_Lower, 0);
			this.cbiLower.Name = "cbiLower";
			this.cbiLower.Click += new System.EventHandler(this.cbiLower_Click);
			this.lblPlotUpper.Name = "lblPlotUpper";
			this.lblPlotUpper.Text = S.Text("Upper_上限", 0);
			this.FillCombo(this.cbiUpper, G.G_Upper, 200);
			this.cbiUpper.Name = "cbiUpper";
			this.cbiUpper.Click += new System.EventHandler(this.cbiUpper_Click);
			this.rbYdiv_V.Name = "rbYdiv_V";
			this.rbYdiv_V.Text = S.Text("Voltage_电压", 0);
			//
			// barBottom
			//
			this.barBottom.BackColor = Color.FromArgb(48, 48, 48);
			this.barBottom.Controls.AddRange(new Control[] { this.lblSta, this.lblModel, this.lblChs, this.lblType_Unit, this.lblTip });
			this.barBottom.ForeColor = Color.White;
			this.barBottom.Name = "barBottom";
			this.lblSta.Name = "lblSta";
			this.lblSta.Text = S.Text("Offline_脱机", 0);
			this.lblModel.Name = "lblModel";
			this.lblChs.Name = "lblChs";
			this.lblType_Unit.Name = "lblType_Unit";
			this.lblTip.Name = "lblTip";
			this.lblTip.Text = S.Text("Ready_就绪", 0);
			//
			// PanelRight
			//
			this.PanelRight.Controls.Add(this.gridResult);
			this.PanelRight.Dock = DockStyle.Right;
			this.PanelRight.Name = "PanelRight";
			this.PanelRight.TitleText = S.Text("Channels_通道", 0);
			this.PanelRight.Width = 400;
			this.gridResult.AllowUserToAddRows = false;
			this.gridResult.AllowUserToDeleteRows = false;
			this.gridResult.AllowUserToResizeRows = false;
			this.gridResult.ColumnHeadersVisible = false;
			this.gridResult.DefaultCellStyle.BackColor = Color.Black;
			this.gridResult.DefaultCellStyle.SelectionBackColor = Color.DimGray;
			this.gridResult.Dock = DockStyle.Fill;
			this.gridResult.Name = "gridResult";
			this.gridResult.RowHeadersVisible = false;
			this.gridResult.CellClick += new DataGridViewCellEventHandler(this.GridResult_CellClick);
			this.gridResult.CellContentClick += new DataGridViewCellEventHandler(this.GridResult_CellContentClick);
			this.gridResult.CellDoubleClick += new DataGridViewCellEventHandler(this.GridResult_CellDoubleClick);
			//
			// PanelBottom
			//
			this.PanelBottom.Controls.Add(this.dgvLoger);
			this.PanelBottom.Dock = DockStyle.Bottom;
			this.PanelBottom.Height = 160;
			this.PanelBottom.Name = "PanelBottom";
			this.PanelBottom.TitleText = S.Text("Log_记录", 0);
			this.PanelBottom.ExpandedChanged += new System.EventHandler(this.PanelBottom_ExpandedChanged);
			this.dgvLoger.AllowUserToAddRows = false;
			this.dgvLoger.AllowUserToDeleteRows = false;
			this.dgvLoger.Dock = DockStyle.Fill;
			this.dgvLoger.Name = "dgvLoger";
			this.dgvLoger.ReadOnly = true;
			this.dgvLoger.RowHeadersVisible = false;
			this.dgvLoger.VirtualMode = true;
			this.dgvLoger.CellValueNeeded += new DataGridViewCellValueEventHandler(this.DgvLoger_CellValueNeeded);
			this.dgvLoger.Scroll += new ScrollEventHandler(this.dgvLoger_Scroll);
			//
			// iPlot
			//
			this.iPlot.get_YAxis(0).Name = "Y-TP";
			this.iPlot.get_YAxis(1).Name = "Y-V";
			this.iPlot.Name = "iPlot";
			//
			// timers
			//
			this.timerTipOff.Tick += new System.EventHandler(this.timerTipOff_Tick);
			this.tmUpdateGrid.Tick += new System.EventHandler(this.TmUpdateGrid_Tick);
			this.timerCheckCom.Interval = 1000;
			this.timerCheckCom.Tick += new System.EventHandler(this.timerCheckCom_Tick);
			this.timerCloseFile.Interval = 1000;
			this.timerCloseFile.Tick += new System.EventHandler(this.timerCloseFile_Tick);
			//
			// MainForm
			//
			this.ClientSize = new Size(1360, 860);
			this.Controls.Add(this.iPlot);
			this.Controls.Add(this.PanelRight);
			this.Controls.Add(this.PanelBottom);
			this.Controls.Add(this.barBottom);
			this.Controls.Add(this.ribbonTop);
			this.Name = "MainForm";
			this.Text = S.Text("Temperature Scanner Logger_多路温度巡检记录仪", 0);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.ribbonTop.ResumeLayout(false);
			this.PanelRight.ResumeLayout(false);
			this.PanelBottom.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.gridResult).EndInit();
			((System.ComponentModel.ISupportInitialize)this.dgvLoger).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
