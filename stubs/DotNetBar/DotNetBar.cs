// Stand-in for the DotNetBar control suite (not on any package registry): each type is the nearest
// Windows Forms control, with only the members that the program calls.
using System;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eCornerType { Square }

    public enum eDotNetBarStyle { StyleManagerControlled }

    public enum eButtonColor { OrangeWithBackground }

    public class OfficeForm : Form { }

    public class StyleManager { }

    public class DotNetBarManager { }

    public class DockSite { }

    public class RibbonTabItem { }

    /// <summary>The ribbon: a strip of tabs.</summary>
    public class RibbonControl : TabControl
    {
        public RibbonControl() { Dock = DockStyle.Top; Height = 112; }
    }

    /// <summary>One ribbon tab; its RibbonBars line up from the left.</summary>
    public class RibbonPanel : TabPage { }

    /// <summary>A group of items on a ribbon tab, laid out top to bottom over its title.</summary>
    public class RibbonBar : FlowLayoutPanel
    {
        public RibbonBar()
        {
            Dock = DockStyle.Left;
            AutoSize = true;
            FlowDirection = FlowDirection.TopDown;
            BorderStyle = BorderStyle.FixedSingle;
            MinimumSize = new System.Drawing.Size(100, 0);
            Padding = new Padding(2, 2, 2, 18);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, new System.Drawing.Point(2, Height - 18), System.Drawing.Color.DimGray);
        }
    }

    /// <summary>The status bar.</summary>
    public class Bar : FlowLayoutPanel
    {
        public Bar() { Dock = DockStyle.Bottom; Height = 26; }
    }

    public class LabelItem : Label
    {
        public LabelItem() { AutoSize = true; Margin = new Padding(3, 5, 3, 3); }
    }

    public class ButtonItem : Button
    {
        public ButtonItem() { AutoSize = true; }

        public bool Checked { get; set; }
    }

    public class TextBoxItem : TextBox
    {
        public TextBox TextBox { get { return this; } }
    }

    /// <summary>A drop-down list whose Click is raised when the selection changes.</summary>
    public class ComboBoxItem : ComboBox
    {
        public ComboBoxItem() { DropDownStyle = ComboBoxStyle.DropDownList; }

        public new event EventHandler Click;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (Click != null) Click(this, e);
        }
    }

    public class ElementStyle
    {
        public eCornerType CornerType { get; set; }
    }

    public class LabelX : Label
    {
        private readonly ElementStyle m_BackgroundStyle = new ElementStyle();

        public ElementStyle BackgroundStyle { get { return m_BackgroundStyle; } }

        public eDotNetBarStyle Style { get; set; }
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }

        public eDotNetBarStyle Style { get; set; }
    }

    /// <summary>A panel under a title button that collapses it to the title and expands it again.</summary>
    public class ExpandablePanel : Panel
    {
        private readonly Button m_btnTitle = new Button { Dock = DockStyle.Top, Height = 24, FlatStyle = FlatStyle.Flat };
        private bool m_bExpanded = true;
        private int m_nExpandedHeight;

        public event EventHandler ExpandedChanged;

        public ExpandablePanel()
        {
            Controls.Add(m_btnTitle);
            m_btnTitle.Click += (s, e) => Expanded = !Expanded;
        }

        public string TitleText { get { return m_btnTitle.Text; } set { m_btnTitle.Text = value; } }

        public bool Expanded
        {
            get { return m_bExpanded; }
            set
            {
                if (value == m_bExpanded) return;
                if (!value) m_nExpandedHeight = Height;
                m_bExpanded = value;
                Height = value ? m_nExpandedHeight : m_btnTitle.Height;
                if (ExpandedChanged != null) ExpandedChanged(this, EventArgs.Empty);
            }
        }

        // The title is docked before the content, so the content fills what is left below it.
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            m_btnTitle.SendToBack();
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class DataGridViewX : DataGridView { }

    public class DataGridViewLabelXCell : DataGridViewTextBoxCell { }

    public class DataGridViewLabelXColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewLabelXColumn() { CellTemplate = new DataGridViewLabelXCell(); }

        public string Text { get { return HeaderText; } set { HeaderText = value; } }
    }

    public class DataGridViewCheckBoxXColumn : DataGridViewCheckBoxColumn { }

    public class RangeSlider { }
}

namespace DevComponents.Editors
{
    public class ComboItem
    {
        public string Text { get; set; }

        public object Value { get; set; }

        public override string ToString() { return Text; }
    }
}
