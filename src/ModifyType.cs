using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RENRITIA {
    /// <summary>
    /// Sets one channel's type on the instrument; where the instrument confirms it, the grid, the
    /// log title and the chart legend show it.
    /// </summary>
    public class ModifyType : Form {
        private MainForm m_parentContainer;
        int m_ch;
        private LabelX lblCh;
        private LabelX lblType;
        private ComboBox cbType;
        private ButtonX btnCancel;
        private ButtonX btnOK;
        private IContainer components = null;

        public ModifyType(MainForm mf, int ch, Color color) {
            m_parentContainer = mf;
            m_ch = ch;
            InitializeComponent();

            // ch is zero-based, but the label counts from 1, so ch 2 shows "CH3".
            lblCh.Text = "CH" + (ch + 1);
            Text = General.Local.Text("Modify Channel Type_修改通道类型", 0);
            cbType.Items.AddRange(Const.G_ChType.Select(t => t.Name).ToArray());
            // ElementAtOrDefault gives null when m_sTypeList has no entry for this channel, so the
            // dialog then shows the one type that the port reports for every channel.
            cbType.SelectedItem = m_parentContainer.m_sTypeList.ElementAtOrDefault(m_ch) ?? m_parentContainer.g_ComPort.s45_Type;
            lblCh.BackColor = color;
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e) {
            string sType = cbType.Text;
            if (m_parentContainer.g_ComPort.AT45_SetChType(m_ch, sType)) {
                // The main form's list is replaced by a copy of the port's list before the grid,
                // title and legend are refreshed. Plot_SetName is given no type.
                m_parentContainer.m_sTypeList = new List<string>(m_parentContainer.g_ComPort.s45_ChTypeList);
                m_parentContainer.UpdateTypeGrid(m_ch, sType);
                m_parentContainer.UpdateLoggerTitle(m_ch, sType);
                m_parentContainer.Plot_SetName(m_ch);
                m_parentContainer.PrintTip("Set Type OK_设置类型完成！", Color.White, 5000);
            }
            else {
                // On refusal the grid, log title and legend keep the old type.
                m_parentContainer.PrintTip("Error: Cannot Set Type._错误: 无法设置类型。", Color.Red, 0);
            }
            Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            lblCh = new LabelX();
            lblType = new LabelX();
            cbType = new ComboBox();
            btnCancel = new ButtonX();
            btnOK = new ButtonX();
            SuspendLayout();

            lblCh.Font = new Font("Arial", 13.875F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblCh.ForeColor = Color.White;
            lblCh.Location = new Point(45, 35);
            lblCh.Name = "lblCh";
            lblCh.Size = new Size(350, 39);

            lblType.AutoSize = true;
            lblType.Location = new Point(45, 104);
            lblType.Name = "lblType";
            lblType.Text = "Type:";

            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.Location = new Point(165, 103);
            cbType.Name = "cbType";
            cbType.Size = new Size(210, 44);

            btnCancel.Location = new Point(247, 192);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(128, 61);
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);

            btnOK.Location = new Point(84, 192);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(128, 61);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            AutoScaleDimensions = new SizeF(192F, 192F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(447, 288);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(cbType);
            Controls.Add(lblType);
            Controls.Add(lblCh);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ModifyType";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
