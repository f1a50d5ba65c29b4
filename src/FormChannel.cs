/*
 * Shows one channel's reading in large text in a small window titled with the channel's number and
 * name. Closing the window clears its slot in MainForm.g_FormChannel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENRITIA {
    /// <summary>
    /// A small window with one channel's reading, which MainForm.UpdateResultGrid keeps showing.
    /// </summary>
    public class FormChannel : Form {
        private MainForm m_parentContainer;
        /// <summary>
        /// Zero-based channel index.
        /// </summary>
        int m_ch;
        public Label lblResult;
        private IContainer components = null;

        public FormChannel(MainForm mf, int ch, Color color) {
            m_parentContainer = mf;
            m_ch = ch;
            InitializeComponent();

            // The title counts channels from 1: index 0 gives "CH1 " followed by the configured
            // name, which is empty by default.
            Text = "CH" + (ch + 1) + " " + m_parentContainer.g_Config.ChannelName[m_ch];
            lblResult.ForeColor = color;
        }

        private void FormChannel_FormClosed(object sender, FormClosedEventArgs e) {
            m_parentContainer.g_FormChannel[m_ch] = null;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            lblResult = new Label();
            SuspendLayout();

            lblResult.BackColor = Color.Black;
            lblResult.Dock = DockStyle.Fill;
            lblResult.Font = new Font("Arial", 36F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblResult.Name = "lblResult";
            lblResult.TextAlign = ContentAlignment.MiddleCenter;

            ClientSize = new Size(320, 120);
            Controls.Add(lblResult);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChannel";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FormClosed += new FormClosedEventHandler(FormChannel_FormClosed);
            ResumeLayout(false);
        }
    }
}
