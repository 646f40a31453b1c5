/*
 * Edits the shared ping options in a fixed dialog. The constructor copies the current OptionsVars
 * values into the controls. OK copies them back, saves them to the registry and closes; Cancel,
 * Escape or the close box discard the edits. Reset only refills the controls.
 */
using System;
using System.Windows.Forms;

namespace Pinger2009
{
    public class options_form : Form
    {
        private System.Windows.Forms.Label lbl_ttl;
        private System.Windows.Forms.NumericUpDown nud_ttl;
        private System.Windows.Forms.Label lbl_packetsize;
        private System.Windows.Forms.NumericUpDown nud_packetsize;
        private System.Windows.Forms.Label lbl_loopperiod;
        private System.Windows.Forms.NumericUpDown nud_loopperiod;
        private System.Windows.Forms.Label lbl_timeout;
        private System.Windows.Forms.NumericUpDown nud_timeout;
        private System.Windows.Forms.CheckBox cb_log;
        private System.Windows.Forms.Button btn_defaults;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        private void InitializeComponent()
        {
            this.lbl_ttl = new System.Windows.Forms.Label();
            this.nud_ttl = new System.Windows.Forms.NumericUpDown();
            this.lbl_packetsize = new System.Windows.Forms.Label();
            this.nud_packetsize = new System.Windows.Forms.NumericUpDown();
            this.lbl_loopperiod = new System.Windows.Forms.Label();
            this.nud_loopperiod = new System.Windows.Forms.NumericUpDown();
            this.lbl_timeout = new System.Windows.Forms.Label();
            this.nud_timeout = new System.Windows.Forms.NumericUpDown();
            this.cb_log = new System.Windows.Forms.CheckBox();
            this.btn_defaults = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ttl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_packetsize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_loopperiod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_timeout)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_ttl
            // 
            this.lbl_ttl.AutoSize = true;
            this.lbl_ttl.Location = new System.Drawing.Point(12, 14);
            this.lbl_ttl.Name = "lbl_ttl";
            this.lbl_ttl.Text = "TTL:";
            // 
            // nud_ttl
            // 
            this.nud_ttl.Location = new System.Drawing.Point(210, 12);
            this.nud_ttl.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nud_ttl.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_ttl.Name = "nud_ttl";
            this.nud_ttl.Size = new System.Drawing.Size(80, 20);
            this.nud_ttl.TabIndex = 0;
            // 
            // lbl_packetsize
            // 
            this.lbl_packetsize.AutoSize = true;
            this.lbl_packetsize.Location = new System.Drawing.Point(12, 40);
            this.lbl_packetsize.Name = "lbl_packetsize";
            this.lbl_packetsize.Text = "Packet size (bytes):";
            // 
            // nud_packetsize
            // 
            this.nud_packetsize.Location = new System.Drawing.Point(210, 38);
            this.nud_packetsize.Maximum = new decimal(new int[] {
            65500,
            0,
            0,
            0});
            this.nud_packetsize.Name = "nud_packetsize";
            this.nud_packetsize.Size = new System.Drawing.Size(80, 20);
            this.nud_packetsize.TabIndex = 1;
            // 
            // lbl_loopperiod
            // 
            this.lbl_loopperiod.AutoSize = true;
            this.lbl_loopperiod.Location = new System.Drawing.Point(12, 66);
            this.lbl_loopperiod.Name = "lbl_loopperiod";
            this.lbl_loopperiod.Text = "Loop period (seconds between pings):";
            // 
            // nud_loopperiod
            // 
            this.nud_loopperiod.Location = new System.Drawing.Point(210, 64);
            this.nud_loopperiod.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.nud_loopperiod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_loopperiod.Name = "nud_loopperiod";
            this.nud_loopperiod.Size = new System.Drawing.Size(80, 20);
            this.nud_loopperiod.TabIndex = 2;
            // 
            // lbl_timeout
            // 
            this.lbl_timeout.AutoSize = true;
            this.lbl_timeout.Location = new System.Drawing.Point(12, 92);
            this.lbl_timeout.Name = "lbl_timeout";
            this.lbl_timeout.Text = "Timeout (seconds):";
            // 
            // nud_timeout
            // 
            this.nud_timeout.Location = new System.Drawing.Point(210, 90);
            this.nud_timeout.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nud_timeout.Name = "nud_timeout";
            this.nud_timeout.Size = new System.Drawing.Size(80, 20);
            this.nud_timeout.TabIndex = 3;
            // 
            // cb_log
            // 
            this.cb_log.AutoSize = true;
            this.cb_log.Location = new System.Drawing.Point(15, 118);
            this.cb_log.Name = "cb_log";
            this.cb_log.TabIndex = 4;
            this.cb_log.Text = "Log errors";
            this.cb_log.UseVisualStyleBackColor = true;
            // 
            // btn_defaults
            // 
            this.btn_defaults.Location = new System.Drawing.Point(12, 148);
            this.btn_defaults.Name = "btn_defaults";
            this.btn_defaults.Size = new System.Drawing.Size(116, 24);
            this.btn_defaults.TabIndex = 5;
            this.btn_defaults.Text = "Reset to defaults";
            this.btn_defaults.UseVisualStyleBackColor = true;
            this.btn_defaults.Click += new System.EventHandler(this.btn_defaults_Click);
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(140, 148);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(72, 24);
            this.btn_ok.TabIndex = 6;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(218, 148);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(72, 24);
            this.btn_cancel.TabIndex = 7;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // options_form
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(302, 184);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_defaults);
            this.Controls.Add(this.cb_log);
            this.Controls.Add(this.nud_timeout);
            this.Controls.Add(this.lbl_timeout);
            this.Controls.Add(this.nud_loopperiod);
            this.Controls.Add(this.lbl_loopperiod);
            this.Controls.Add(this.nud_packetsize);
            this.Controls.Add(this.lbl_packetsize);
            this.Controls.Add(this.nud_ttl);
            this.Controls.Add(this.lbl_ttl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "options_form";
            this.ShowInTaskbar = false;
            this.Text = "Pinger2009 Options";
            ((System.ComponentModel.ISupportInitialize)(this.nud_ttl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_packetsize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_loopperiod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_timeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public options_form()
        {
            InitializeComponent();
            // Each saved value must lie in its control's range (TTL 1 to 255, packet size 0 to
            // 65500, period 1 to 3600, timeout 0 to 60), or setting Value throws.
            nud_ttl.Value = OptionsVars.TTL;
            nud_packetsize.Value = OptionsVars.PacketSize;
            nud_loopperiod.Value = OptionsVars.LoopPeriod;
            nud_timeout.Value = OptionsVars.TimeOut;
            cb_log.Checked = OptionsVars.Log;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            OptionsVars.TTL = nud_ttl.Value;
            OptionsVars.PacketSize = nud_packetsize.Value;
            OptionsVars.LoopPeriod = nud_loopperiod.Value;
            OptionsVars.TimeOut = nud_timeout.Value;
            OptionsVars.Log = cb_log.Checked;
            // Ping loops read OptionsVars on every round, so loops already running pick up the new
            // values on their next use.
            OptionsVars.WriteToRegistry();
            this.Close();
        }

        private void btn_defaults_Click(object sender, EventArgs e)
        {
            // The values OptionsVars starts with.
            nud_ttl.Value = 128;
            nud_packetsize.Value = 32;
            nud_loopperiod.Value = 32;
            nud_timeout.Value = 3;
            cb_log.Checked = true;
        }
    }
}
