/*
 * Dialog for renaming one channel. The constructor shows "CH" with the 1-based number on the given
 * color and loads the current name from the parent's configuration. OK, or Enter in the text box,
 * trims the text, stores it there, updates the parent's name grid and plot title, then closes;
 * Cancel or Escape closes without saving.
 */
using DevComponents.DotNetBar;
using ATSCPI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA {
    public class ModifyName : Form {
        private MainForm m_parentContainer;
        int m_ch;
        private LabelX lblCh;
        private LabelX lblName;
        private TextBox txtChName;
        private ButtonX btnCancel;
        private ButtonX btnOK;
        private IContainer components = null;

        public ModifyName(MainForm mf, int ch, Color color) {

            m_parentContainer = mf;
            m_ch = ch;
            InitializeComponent();

            lblCh.Text = "CH" + (ch + 1);
            Text = General.Local.Text("Modify Channel Name_修改通道名称", 0);
            txtChName.Text = m_parentContainer.g_Config.ChannelName[m_ch];
            lblCh.BackColor = color;
        }
        private void ModifyName_Load(object sender, EventArgs e) {
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// The name is written to the configuration before Plot_SetName runs, because that method
        /// reads it back from g_Config. A blank entry makes the plot show the channel number.
        /// </summary>
        private void CloseWindow() {
            m_parentContainer.g_Config.ChannelName[m_ch] = txtChName.Text.Trim();
            m_parentContainer.UpdateNameGrid(m_ch, txtChName.Text.Trim());
            m_parentContainer.Plot_SetName(m_ch);
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e) {
            CloseWindow();
        }

        private void txtChName_TextChanged(object sender, EventArgs e) {

        }

        private void txtChName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                CloseWindow();
            }
        }

        /// <summary>
        /// Escape closes the dialog on any key-down message. Returning false lets every key, Escape
        /// included, go on through normal processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            int WM_SYSKEYDOWN = 0x104;
            int WM_KEYDOWN = 0x100;
            //键盘消息 WParam 表示键码，LParam 表示附加信息
            if (msg.Msg == WM_KEYDOWN | msg.Msg == WM_SYSKEYDOWN) {
                switch (keyData) {
                    case Keys.Escape:
                        Close();
                        break;
                    default:
                        break;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            lblCh = new LabelX();
            lblName = new LabelX();
            txtChName = new TextBox();
            btnCancel = new ButtonX();
            btnOK = new ButtonX();
            SuspendLayout();

            lblCh.BackColor = Color.FromArgb(0, 0, 64);
            lblCh.BackgroundStyle.CornerType = eCornerType.Square;
            lblCh.Font = new Font("Arial", 13.875F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblCh.ForeColor = Color.White;
            lblCh.Location = new Point(45, 35);
            lblCh.Name = "lblCh";
            lblCh.Size = new Size(350, 39);
            lblCh.Style = eDotNetBarStyle.StyleManagerControlled;
            lblCh.TabIndex = 5;
            lblCh.Text = "CH1";

            lblName.AutoSize = true;
            lblName.BackgroundStyle.CornerType = eCornerType.Square;
            lblName.Font = new Font("微软雅黑", 10.5F, FontStyle.Regular, GraphicsUnit.Point, 134);
            lblName.Location = new Point(45, 104);
            lblName.Name = "lblName";
            lblName.Size = new Size(102, 43);
            lblName.Style = eDotNetBarStyle.StyleManagerControlled;
            lblName.TabIndex = 6;
            lblName.Text = "Name:";

            txtChName.Font = new Font("微软雅黑", 10.5F, FontStyle.Regular, GraphicsUnit.Point, 134);
            txtChName.Location = new Point(165, 103);
            txtChName.Name = "txtChName";
            txtChName.Size = new Size(210, 44);
            txtChName.TabIndex = 0;
            txtChName.TextChanged += new EventHandler(txtChName_TextChanged);
            txtChName.KeyUp += new KeyEventHandler(txtChName_KeyUp);

            btnCancel.AccessibleRole = AccessibleRole.PushButton;
            btnCancel.ColorTable = eButtonColor.OrangeWithBackground;
            btnCancel.Font = new Font("微软雅黑", 10.5F, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnCancel.Location = new Point(247, 192);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(128, 61);
            btnCancel.Style = eDotNetBarStyle.StyleManagerControlled;
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);

            btnOK.AccessibleRole = AccessibleRole.PushButton;
            btnOK.ColorTable = eButtonColor.OrangeWithBackground;
            btnOK.Font = new Font("微软雅黑", 10.5F, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnOK.Location = new Point(84, 192);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(128, 61);
            btnOK.Style = eDotNetBarStyle.StyleManagerControlled;
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            AutoScaleDimensions = new SizeF(192F, 192F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(447, 288);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtChName);
            Controls.Add(lblName);
            Controls.Add(lblCh);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ModifyName";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Modify Name";
            Load += new EventHandler(ModifyName_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
