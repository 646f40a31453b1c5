/*
 * Shows the error entries the monitor appends, in a read-only box, and answers its close box by
 * hiding, so the same window can be shown again.
 */
using System;
using System.Windows.Forms;

namespace Pinger2009
{
    public class log_form : Form
    {
        private System.Windows.Forms.RichTextBox rtb_log;

        private void InitializeComponent()
        {
            this.rtb_log = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtb_log
            // 
            this.rtb_log.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtb_log.Name = "rtb_log";
            this.rtb_log.ReadOnly = true;
            this.rtb_log.TabIndex = 0;
            this.rtb_log.Text = "";
            // 
            // log_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 160);
            this.Controls.Add(this.rtb_log);
            this.Name = "log_form";
            this.ShowInTaskbar = false;
            this.Text = "Pinger2009 Log";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.log_form_FormClosing);
            this.ResumeLayout(false);
        }

        public log_form()
        {
            InitializeComponent();
        }

        public void AddEntry(string entry)
        {
            // Adds the text exactly as given, with no line break of its own; callers supply any.
            rtb_log.AppendText(entry);
        }

        private void log_form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A Windows logoff or shutdown closes the log for real.
            if (e.CloseReason == CloseReason.WindowsShutDown)
                return;
            // The close box only hides the log, so Show/Hide Log can bring it back.
            this.Hide();
            e.Cancel = true;
        }
    }
}
