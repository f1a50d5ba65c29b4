/*
 * Fixed values and the choice lists behind the ribbon combo boxes. Each list holds ITEMs whose ID
 * is the stored or sent number and whose Name is a two-language text that Local.Text splits at the
 * first '_'. The designer fills each combo from one list, with a starting value from Config or a
 * constant.
 */
using System.Linq;
using General;

namespace RENRITIA
{
    public static class Const
    {
        /// <summary>
        /// Sizes Config's per-channel arrays and MainForm's array of reading windows.
        /// </summary>
        public const int MAX_CHANNELS = 100;
        public const int TOTAL_BUFFER = 100000;

        /// <summary>The 1-second sample rate (g_Config.Rate counts seconds per sample).</summary>
        public const int __1s = 1;
        /// <summary>
        /// One day over 86400, so a span of n seconds is n times this in OLE-date units; for
        /// example, 60 s gives about 0.000694.
        /// </summary>
        public const double OATime_1s = General.Convert.OATime_1s;

        /// <summary>
        /// Column names of the log grid.
        /// </summary>
        public static readonly string dgvLogger_No = "No";
        public static readonly string dgvLogger_ElapsedTime = "Elapsed";
        public static readonly string dgvLogger_DateTime = "DateTime";
        // Two characters: DgvLoger_CellValueNeeded skips them to read the channel number.
        public static readonly string dgvLogger_Ch = "CH";

        /// <summary>
        /// Each ID is the baud rate itself; the designer preselects 115200.
        /// </summary>
        public static readonly type.ITEM[] G_Baud = {
            new type.ITEM(9600, "9600"), new type.ITEM(19200, "19200"), new type.ITEM(38400, "38400"),
            new type.ITEM(57600, "57600"), new type.ITEM(115200, "115200") };

        public static readonly type.ITEM[] G_Type = {
            new type.ITEM(0, "K"), new type.ITEM(1, "J"), new type.ITEM(2, "T"), new type.ITEM(3, "E"),
            new type.ITEM(4, "N"), new type.ITEM(5, "S"), new type.ITEM(6, "R"), new type.ITEM(7, "B") };

        /// <summary>Per-channel types: the thermocouples and the voltage ranges.</summary>
        public static readonly type.ITEM[] G_ChType = G_Type.Concat(new[] {
            new type.ITEM(8, "10mV"), new type.ITEM(9, "100mV"), new type.ITEM(10, "1V"), new type.ITEM(11, "10V"),
            new type.ITEM(12, "100V") }).ToArray();

        /// <summary>
        /// Aux holds the letter without the degree sign.
        /// </summary>
        public static readonly type.ITEM[] G_Unit = {
            new type.ITEM(0, "°C", "C"), new type.ITEM(1, "°F", "F"), new type.ITEM(2, "K", "K") };

        /// <summary>Seconds per sample.</summary>
        public static readonly type.ITEM[] G_Rate = {
            new type.ITEM(1, "1s"), new type.ITEM(2, "2s"), new type.ITEM(5, "5s"), new type.ITEM(10, "10s"),
            new type.ITEM(30, "30s"), new type.ITEM(60, "60s") };

        /// <summary>File name suffixes; Aux is the date-time format.</summary>
        public static readonly type.ITEM[] G_Suffix = {
            new type.ITEM(0, "_yyyyMMdd_HHmmss", "_yyyyMMdd_HHmmss"), new type.ITEM(1, "_HHmmss", "_HHmmss") };

        /// <summary>
        /// Outside a Chinese UI, Local.Text shows the part before '_', such as Straight here.
        /// </summary>
        public static readonly type.ITEM[] G_LINESTYLE = {
            new type.ITEM(0, "Straight_直线"), new type.ITEM(1, "Smooth_平滑") };

        /// <summary>
        /// ID 2 plots by sample index, where G_Div counts samples instead of seconds.
        /// </summary>
        public static readonly type.ITEM[] G_XTime = {
            new type.ITEM(0, "Elapsed Time_运行时间"), new type.ITEM(1, "Date Time_日期时间"), new type.ITEM(2, "Index_序号") };

        /// <summary>X-axis span: seconds, or samples in the index mode.</summary>
        public static readonly type.ITEM[] G_Div = {
            new type.ITEM(10, "10"), new type.ITEM(30, "30"), new type.ITEM(60, "60"), new type.ITEM(300, "300"),
            new type.ITEM(600, "600"), new type.ITEM(1800, "1800"), new type.ITEM(3600, "3600") };

        /// <summary>
        /// The IDs are not in list order; Config.nTrackStyle defaults to 4, the Page entry.
        /// </summary>
        public static readonly type.ITEM[] G_TrackingStyle = {
            new type.ITEM(4, "Page_翻页"), new type.ITEM(3, "Smooth_平滑"), new type.ITEM(1, "Scale_缩放") };

        public static readonly type.ITEM[] G_Display = {
            new type.ITEM(0, "All_全部"), new type.ITEM(1, "Temperature_温度"), new type.ITEM(2, "Voltage_电压") };

        /// <summary>
        /// The designer preselects 0 here and 200 from G_Upper, which gives a default plot range of
        /// 0 to 200.
        /// </summary>
        public static readonly type.ITEM[] G_Lower = {
            new type.ITEM(-200, "-200"), new type.ITEM(-100, "-100"), new type.ITEM(-50, "-50"), new type.ITEM(0, "0"),
            new type.ITEM(50, "50"), new type.ITEM(100, "100") };

        public static readonly type.ITEM[] G_Upper = {
            new type.ITEM(50, "50"), new type.ITEM(100, "100"), new type.ITEM(150, "150"), new type.ITEM(200, "200"),
            new type.ITEM(500, "500"), new type.ITEM(1000, "1000"), new type.ITEM(1800, "1800") };

        /// <summary>
        /// Each ID is the trace width itself.
        /// </summary>
        public static readonly type.ITEM[] G_TraceWidth = {
            new type.ITEM(1, "1"), new type.ITEM(2, "2"), new type.ITEM(3, "3"), new type.ITEM(4, "4"), new type.ITEM(5, "5") };
    }
}
