// Stand-in for the iPlot chart ActiveX control (not on any package registry). AxiPlotX is a Control
// with one X axis, two Y axes, one data view, one label, channels and limits. It draws the channels
// as lines scaled to the axes, the limit lines and a legend of channel titles; the X axis follows
// new points while tracking is on. Only the members that the program calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using iPlotLibrary;

namespace iPlotLibrary
{
    public enum TxiPlotTrackingStyle { iptsScaleMinMax = 0, iptsScaleMax = 1, iptsScaleMin = 2, iptsScrollSmooth = 3, iptsScrollPage = 4, iptsExpandCollapse = 5 }

    public enum TxiPlotInterpolationStyle { ipistStraightLine = 0, ipistCubicSpline = 1 }

    public enum TxiPlotTextFormat { iptfValue = 0, iptfDateTime = 3 }

    public enum TxiPrecisionStyle { ipsSignificantDigits = 0 }

    public enum TxiPlotLimitStyle { iplsLineX = 0, iplsLineY = 1 }

    public enum TxiPlotGridLineStyle { xgsSolid, xgsDotted }

    public class iPlotAxisX
    {
        public string Name;
        public double Min, Span = 100, LabelSeparation, LabelsMinLength, DesiredStart, DesiredIncrement;
        public bool Visible = true, Enabled = true, TitleShow, LabelsVisible = true, LabelsMinLengthAutoAdjust, TrackingEnabled;
        public int LabelsPrecision, MinorCount, MajorLength, MinorLength;
        public uint ScaleLinesColor = 0xFFFFFF;
        public TxiPlotTextFormat LabelsFormatStyle;
        public TxiPrecisionStyle LabelsPrecisionStyle;
        public TxiPlotTrackingStyle TrackingStyle;
        public string DateTimeFormat = "hh:nn:ss";

        /// <summary>Label text of a value: a date-time in the axis format (hh hour, nn minute, m month), else a number.</summary>
        public string Label(double v)
        {
            if (LabelsFormatStyle == TxiPlotTextFormat.iptfDateTime)
                return DateTime.FromOADate(v).ToString(DateTimeFormat.Replace("m", "M").Replace("nn", "mm").Replace("hh", "HH"));
            return v.ToString("0.###");
        }

        internal double Map(double v, float fFrom, float fLength)
        {
            return fFrom + Math.Max(-10.0, Math.Min(10.0, (v - Min) / Span)) * fLength;
        }

        /// <summary>Moves or widens the axis so that a new point at x is shown.</summary>
        internal void Track(double x)
        {
            if (!TrackingEnabled || Span <= 0 || (x >= Min && x <= Min + Span)) return;
            if (TrackingStyle == TxiPlotTrackingStyle.iptsScrollSmooth)
                Min = x - Span;
            else if (TrackingStyle == TxiPlotTrackingStyle.iptsScrollPage)
                Min += Math.Ceiling((x - Min - Span) / Span) * Span;
            else if (x > Min)
                Span = x - Min;
            else
            {
                Span += Min - x;
                Min = x;
            }
        }
    }

    public class iPlotChannelX
    {
        private readonly iPlotAxisX m_XAxis;
        internal readonly List<double> m_X = new List<double>(), m_Y = new List<double>();
        public uint Color = 0xFFFFFF;
        public string YAxisName, TitleText = "";
        public bool Visible = true;
        public int TraceLineWidth = 1;
        public TxiPlotInterpolationStyle InterpolationStyle;

        internal iPlotChannelX(iPlotAxisX xAxis) { m_XAxis = xAxis; }

        public int Count { get { return m_X.Count; } }

        public double GetXData(int i) { return m_X[i]; }

        public double GetYData(int i) { return m_Y[i]; }

        public void AddXY(double x, double y)
        {
            m_X.Add(x);
            m_Y.Add(y);
            m_XAxis.Track(x);
        }

        public void Clear()
        {
            m_X.Clear();
            m_Y.Clear();
        }
    }

    public class iPlotLimitX
    {
        public uint Color;
        public TxiPlotLimitStyle Style;
        public double Line1Position, Line2Position;
    }

    public class iPlotDataViewX
    {
        public TxiPlotGridLineStyle GridLineMajorStyle, GridLineMinorStyle, GridLineYMajorStyle;
        public bool GridLineShowXMajors, GridLineShowXMinors, GridLineShowYMajors, GridLineShowYMinors, GridLineYMajorCustom;
    }

    public class iPlotLabelX
    {
        public bool Visible = true;
    }
}

namespace AxiPlotLibrary
{
    public class AxiPlotX : Control
    {
        private readonly iPlotAxisX m_XAxis = new iPlotAxisX();
        private readonly iPlotAxisX[] m_YAxes = { new iPlotAxisX(), new iPlotAxisX() };
        private readonly List<iPlotChannelX> m_Channels = new List<iPlotChannelX>();
        private readonly List<iPlotLimitX> m_Limits = new List<iPlotLimitX>();
        private readonly iPlotDataViewX m_DataView = new iPlotDataViewX();
        private readonly iPlotLabelX m_Label = new iPlotLabelX();
        // Settings are plain fields, so the chart is redrawn a few times a second to show them.
        private readonly Timer m_Timer = new Timer { Interval = 250, Enabled = true };

        public bool TitleVisible;
        public Color BackGroundColor = Color.Black;

        public AxiPlotX()
        {
            DoubleBuffered = true;
            m_Timer.Tick += (s, e) => Invalidate();
        }

        /// <summary>
        /// Any index gives the single X axis here. The iPlot control keeps a list of X axes and
        /// picks one by index.
        /// </summary>
        public iPlotAxisX get_XAxis(int i) { return m_XAxis; }

        public iPlotAxisX get_YAxis(int i) { return m_YAxes[i]; }

        public iPlotChannelX get_Channel(int i) { return m_Channels[i]; }

        public iPlotLimitX get_Limit(int i) { return m_Limits[i]; }

        /// <summary>
        /// The index is ignored, and the same single data view and label are always returned.
        /// </summary>
        public iPlotDataViewX get_DataView(int i) { return m_DataView; }

        public iPlotLabelX get_Labels(int i) { return m_Label; }

        public int AddChannel()
        {
            m_Channels.Add(new iPlotChannelX(m_XAxis));
            return m_Channels.Count - 1;
        }

        public void RemoveAllChannels() { m_Channels.Clear(); }

        public int AddLimit()
        {
            m_Limits.Add(new iPlotLimitX());
            return m_Limits.Count - 1;
        }

        public void RemoveAllLimits() { m_Limits.Clear(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_Timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The data view's grid settings, the label's Visible and TitleVisible are stored but never
        /// read here. The grid is always a fixed dotted 10 × 10, whereas iPlot draws the grid that
        /// those settings choose.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackGroundColor);
            var rc = new Rectangle(60, 10, Width - 120, Height - 40);
            if (rc.Width <= 0 || rc.Height <= 0) return;
            using (var penGrid = new Pen(Color.FromArgb(70, 70, 70)) { DashStyle = DashStyle.Dot })
            {
                for (int i = 0; i <= 10; i++)
                {
                    float x = rc.Left + rc.Width * i / 10f, y = rc.Bottom - rc.Height * i / 10f;
                    g.DrawLine(penGrid, x, rc.Top, x, rc.Bottom);
                    g.DrawLine(penGrid, rc.Left, y, rc.Right, y);
                    if (m_XAxis.LabelsVisible && i % 2 == 0)
                        g.DrawString(m_XAxis.Label(m_XAxis.Min + m_XAxis.Span * i / 10), Font, Brushes.White, x - 25, rc.Bottom + 4);
                    for (int a = 0; a < 2; a++)
                        if (m_YAxes[a].Visible)
                            using (var brush = new SolidBrush(ColorTranslator.FromWin32((int)m_YAxes[a].ScaleLinesColor)))
                                g.DrawString(m_YAxes[a].Label(m_YAxes[a].Min + m_YAxes[a].Span * i / 10), Font, brush, a == 0 ? 2 : rc.Right + 4, y - 7);
                }
            }
            g.DrawRectangle(Pens.Gray, rc);
            g.SetClip(rc);
            foreach (var limit in m_Limits)
                using (var pen = new Pen(ColorTranslator.FromWin32((int)limit.Color)))
                {
                    if (limit.Style == TxiPlotLimitStyle.iplsLineY)
                    {
                        float y = (float)m_YAxes[0].Map(limit.Line1Position, rc.Bottom, -rc.Height);
                        g.DrawLine(pen, rc.Left, y, rc.Right, y);
                    }
                    else
                    {
                        float x = (float)m_XAxis.Map(limit.Line1Position, rc.Left, rc.Width);
                        g.DrawLine(pen, x, rc.Top, x, rc.Bottom);
                    }
                }
            float fLegendY = rc.Top + 4;
            foreach (var ch in m_Channels)
            {
                if (!ch.Visible) continue;
                var axis = ch.YAxisName == m_YAxes[1].Name ? m_YAxes[1] : m_YAxes[0];
                var points = new List<PointF>();
                for (int i = 0; i < ch.Count; i++)
                    if (ch.m_X[i] >= m_XAxis.Min - m_XAxis.Span && ch.m_X[i] <= m_XAxis.Min + 2 * m_XAxis.Span)
                        points.Add(new PointF((float)m_XAxis.Map(ch.m_X[i], rc.Left, rc.Width), (float)axis.Map(ch.m_Y[i], rc.Bottom, -rc.Height)));
                Color color = ColorTranslator.FromWin32((int)ch.Color);
                using (var pen = new Pen(color, ch.TraceLineWidth))
                {
                    if (points.Count == 1)
                        g.DrawRectangle(pen, points[0].X - 1, points[0].Y - 1, 2, 2);
                    else if (points.Count > 2 && ch.InterpolationStyle == TxiPlotInterpolationStyle.ipistCubicSpline)
                        g.DrawCurve(pen, points.ToArray());
                    else if (points.Count > 1)
                        g.DrawLines(pen, points.ToArray());
                }
                using (var brush = new SolidBrush(color))
                    g.DrawString(ch.TitleText, Font, brush, rc.Left + 6, fLegendY);
                fLegendY += Font.Height;
            }
        }
    }
}
