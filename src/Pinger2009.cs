/*
 * Runs a tray-resident window that pings a list of addresses taken from a grid, paints each
 * address's status into a list view, and logs and beeps on errors. The constructor builds one
 * IPPackage per grid row, passing each its index, and adds one list view row per package in the
 * same order, so array index and row index match. A 333 ms UI timer polls each package's LastReply
 * and LogQueue, repaints the rows, writes errors to the log window and to a file, and queues a
 * beep on the thread pool. Closing the window only hides it, while Exit from the tray menu or a
 * Windows shutdown stops the packages and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Pinger2009.Properties;


namespace Pinger2009
{
    public class Pinger2009 : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip cMS_notify;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip cMS_ListView;
        private System.Windows.Forms.ToolStripMenuItem cMS_ListView_Item_Start;
        private System.Windows.Forms.ToolStripMenuItem cMS_ListView_Item_Stop;
        private System.Windows.Forms.Button btn_startall;
        private System.Windows.Forms.Button btn_stopall;
        private System.Windows.Forms.ColumnHeader cH_IP;
        private System.Windows.Forms.ColumnHeader cH_desc;
        private System.Windows.Forms.ColumnHeader cH_stat;
        private System.Windows.Forms.Button btn_show_hide_log;
        internal System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button btn_sound;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
        private System.Windows.Forms.CheckBox cb_ignore;
        private System.Windows.Forms.Button btn_help;

        /// <summary>
        /// Matches log's signature so log can marshal itself onto the log window's thread through
        /// Invoke.
        /// </summary>
        private delegate void Log(string message);
        private log_form logForm;
        /// <summary>
        /// Kept in the same order as listView1's rows, so the timer and the context-menu handlers
        /// use one index for both.
        /// </summary>
        private IPPackage[] ips;
        /// <summary>
        /// Serializes appends to the log file.
        /// </summary>
        private object locker;

        public bool IsSoundEnabled;
        public bool AllPinging;
        /// <summary>
        /// Set only by the tray Exit item; FormClosing reads it to tell a real exit from a click on
        /// the window's close box.
        /// </summary>
        private Boolean ByNotifyIcon;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Pinger2009));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.cMS_notify = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cMS_ListView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cMS_ListView_Item_Start = new System.Windows.Forms.ToolStripMenuItem();
            this.cMS_ListView_Item_Stop = new System.Windows.Forms.ToolStripMenuItem();
            this.btn_startall = new System.Windows.Forms.Button();
            this.btn_stopall = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.cH_IP = new System.Windows.Forms.ColumnHeader();
            this.cH_desc = new System.Windows.Forms.ColumnHeader();
            this.cH_stat = new System.Windows.Forms.ColumnHeader();
            this.btn_show_hide_log = new System.Windows.Forms.Button();
            this.btn_sound = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.cb_ignore = new System.Windows.Forms.CheckBox();
            this.btn_help = new System.Windows.Forms.Button();
            this.cMS_notify.SuspendLayout();
            this.cMS_ListView.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.cMS_notify;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Pinger2009";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // cMS_notify
            // 
            this.cMS_notify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.cMS_notify.Name = "cMS_notify";
            this.cMS_notify.ShowImageMargin = false;
            this.cMS_notify.ShowItemToolTips = false;
            this.cMS_notify.Size = new System.Drawing.Size(79, 48);
            // 
            // showToolStripMenuItem
            // 
            this.showToolStripMenuItem.Name = "showToolStripMenuItem";
            this.showToolStripMenuItem.Size = new System.Drawing.Size(78, 22);
            this.showToolStripMenuItem.Text = "Show";
            this.showToolStripMenuItem.Click += new System.EventHandler(this.showToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(78, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // cMS_ListView
            // 
            this.cMS_ListView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cMS_ListView_Item_Start,
            this.cMS_ListView_Item_Stop});
            this.cMS_ListView.Name = "cMS_ListView";
            this.cMS_ListView.ShowImageMargin = false;
            this.cMS_ListView.ShowItemToolTips = false;
            this.cMS_ListView.Size = new System.Drawing.Size(74, 48);
            // 
            // cMS_ListView_Item_Start
            // 
            this.cMS_ListView_Item_Start.Name = "cMS_ListView_Item_Start";
            this.cMS_ListView_Item_Start.Size = new System.Drawing.Size(73, 22);
            this.cMS_ListView_Item_Start.Text = "Start";
            this.cMS_ListView_Item_Start.Click += new System.EventHandler(this.cMS_ListView_Item_Start_Click);
            // 
            // cMS_ListView_Item_Stop
            // 
            this.cMS_ListView_Item_Stop.Name = "cMS_ListView_Item_Stop";
            this.cMS_ListView_Item_Stop.Size = new System.Drawing.Size(73, 22);
            this.cMS_ListView_Item_Stop.Text = "Stop";
            this.cMS_ListView_Item_Stop.Click += new System.EventHandler(this.cMS_ListView_Item_Stop_Click);
            // 
            // btn_startall
            // 
            this.btn_startall.Location = new System.Drawing.Point(13, 13);
            this.btn_startall.Name = "btn_startall";
            this.btn_startall.Size = new System.Drawing.Size(131, 42);
            this.btn_startall.TabIndex = 0;
            this.btn_startall.Text = "Start All";
            this.btn_startall.UseVisualStyleBackColor = true;
            this.btn_startall.Click += new System.EventHandler(this.btn_startall_Click);
            // 
            // btn_stopall
            // 
            this.btn_stopall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_stopall.Location = new System.Drawing.Point(236, 12);
            this.btn_stopall.Name = "btn_stopall";
            this.btn_stopall.Size = new System.Drawing.Size(131, 43);
            this.btn_stopall.TabIndex = 1;
            this.btn_stopall.Text = "Stop All";
            this.btn_stopall.UseVisualStyleBackColor = true;
            this.btn_stopall.Click += new System.EventHandler(this.btn_stopall_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cH_IP,
            this.cH_desc,
            this.cH_stat});
            this.listView1.ContextMenuStrip = this.cMS_ListView;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(12, 61);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(355, 120);
            this.listView1.TabIndex = 2;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // cH_IP
            // 
            this.cH_IP.Text = "IP Address";
            this.cH_IP.Width = 100;
            // 
            // cH_desc
            // 
            this.cH_desc.Text = "Description";
            this.cH_desc.Width = 130;
            // 
            // cH_stat
            // 
            this.cH_stat.Text = "Status";
            this.cH_stat.Width = 130;
            // 
            // btn_show_hide_log
            // 
            this.btn_show_hide_log.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_show_hide_log.Location = new System.Drawing.Point(12, 187);
            this.btn_show_hide_log.Name = "btn_show_hide_log";
            this.btn_show_hide_log.Size = new System.Drawing.Size(303, 24);
            this.btn_show_hide_log.TabIndex = 3;
            this.btn_show_hide_log.Text = "Show/Hide Log";
            this.btn_show_hide_log.UseVisualStyleBackColor = true;
            this.btn_show_hide_log.Click += new System.EventHandler(this.btn_show_hide_log_Click);
            // 
            // btn_sound
            // 
            this.btn_sound.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_sound.Location = new System.Drawing.Point(321, 187);
            this.btn_sound.Name = "btn_sound";
            this.btn_sound.Size = new System.Drawing.Size(46, 24);
            this.btn_sound.TabIndex = 4;
            this.btn_sound.Text = "Sound";
            this.btn_sound.UseVisualStyleBackColor = true;
            this.btn_sound.Click += new System.EventHandler(this.btn_sound_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 333;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // cb_ignore
            // 
            this.cb_ignore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_ignore.AutoSize = true;
            this.cb_ignore.Location = new System.Drawing.Point(15, 214);
            this.cb_ignore.Name = "cb_ignore";
            this.cb_ignore.Size = new System.Drawing.Size(129, 17);
            this.cb_ignore.TabIndex = 5;
            this.cb_ignore.Text = "Don\'t pop up on error";
            this.cb_ignore.UseVisualStyleBackColor = true;
            // 
            // btn_help
            // 
            this.btn_help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_help.Location = new System.Drawing.Point(367, 0);
            this.btn_help.Name = "btn_help";
            this.btn_help.Size = new System.Drawing.Size(20, 20);
            this.btn_help.TabIndex = 6;
            this.btn_help.Text = "?";
            this.btn_help.UseVisualStyleBackColor = true;
            this.btn_help.Click += new System.EventHandler(this.btn_help_Click);
            // 
            // Pinger2009
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 232);
            this.Controls.Add(this.btn_help);
            this.Controls.Add(this.cb_ignore);
            this.Controls.Add(this.btn_sound);
            this.Controls.Add(this.btn_startall);
            this.Controls.Add(this.btn_stopall);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.btn_show_hide_log);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(395, 259);
            this.Name = "Pinger2009";
            this.ShowInTaskbar = false;
            this.Text = "Pinger2009";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Pinger2009_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Pinger2009_FormClosing);
            this.cMS_notify.ResumeLayout(false);
            this.cMS_ListView.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public Pinger2009(DataGridView dataGridView1)
        {
            InitializeComponent();
            
            // Asks for a thread pool of one worker and one completion-port thread, the pool that
            // Beep runs on.
            ThreadPool.SetMaxThreads(1, 1);
            ThreadPool.SetMinThreads(1, 1);
            ByNotifyIcon = false;

            IsSoundEnabled = true;

            // Takes every grid row but the last, so the grid must have at least one row. Cell 0 is
            // the address and cell 1 the description, both read with as, so a non-string value
            // becomes null.
            ips = new IPPackage[dataGridView1.Rows.Count - 1];
            for(int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                ips[i] = new IPPackage(dataGridView1.Rows[i].Cells[0].Value as string, dataGridView1.Rows[i].Cells[1].Value as string, this, i);
            }

            logForm = new log_form();
            logForm.Show();

            locker = new object();

            AllPinging = false;
            ListViewItem newitem;
            foreach (IPPackage ipp in ips)
            {
                // Each row reads "Fresh" until the first timer tick overwrites its status.
                newitem = listView1.Items.Add(ipp.IP.ToString());
                newitem.SubItems.Add(ipp.Description);
                newitem.SubItems.Add("Fresh");
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ByNotifyIcon = true;
            this.Close();
        }

        private void btn_show_hide_log_Click(object sender, EventArgs e)
        {
            if (logForm.Visible)
            {
                logForm.Visible = false;
            }
            else
            {
                logForm.Visible = true;
            }
        }

        private void btn_startall_Click(object sender, EventArgs e)
        { 
            // Starts only idle packages, so pressing Start All twice does not restart running
            // ones.
            this.AllPinging = true;

            foreach (IPPackage ipp in ips)
            {
                if (ipp.IsOperating == false)
                {
                    ipp.StartPing();
                }
            }

            timer1.Start();
        }

        private void btn_stopall_Click(object sender, EventArgs e)
        {
            // The timer keeps running after this, so the rows of stopped packages are still
            // repainted.
            this.AllPinging = false;

            foreach (IPPackage ipp in ips)
            {
                if (ipp.IsOperating)
                {
                    ipp.StopPing();
                }
            }
        }

        /// <summary>
        /// Writes the message to the log window with a date and time prefix, then appends it to
        /// Pinger2009_Log.txt in the working directory as Unicode text. When called off the log
        /// window's thread, it first re-enters itself there through Invoke.
        /// </summary>
        private void log(string message)
        {
            if (logForm.InvokeRequired)
            {
                logForm.Invoke(new Log(this.log), new object[] { message });
            }
            else
            {
                logForm.AddEntry(DateTime.Now.ToLongDateString() + "--" + DateTime.Now.ToLongTimeString() + "--"
                    + message + "\n");
            }
            // FileMode.Append creates the file if it does not exist, and the lock keeps two
            // writers from opening it at once.
            lock (locker)
            {

                using (FileStream fs = new FileStream("Pinger2009_Log.txt", FileMode.Append))
                {
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Unicode);
                    sw.WriteLine(DateTime.Now.ToLongDateString() + " -- " + DateTime.Now.ToLongTimeString() + " -- " 
                        + message);
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Sets the status text of row index and colours the row. Any status other than Success,
        /// Pinging... and Stopped brings the window back up unless the checkbox is ticked. For
        /// example, "Unknown Error" from the timer shows the window.
        /// </summary>
        private void VisualReport(string status, Color rowColor, Color txtColor, int index)
        {
            listView1.Items[index].SubItems[2].Text = status;
            listView1.Items[index].BackColor = rowColor;
            listView1.Items[index].ForeColor = txtColor;
            if (status != "Success" && status != "Pinging..." && status != "Stopped" && cb_ignore.Checked == false)
            {
                showToolStripMenuItem.PerformClick();
            }
        }

        private void cMS_ListView_Item_Start_Click(object sender, EventArgs e)
        {
            int index;
            if (listView1.SelectedIndices.Count == 0)
            {
                MessageBox.Show("Nothing selected.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            index = listView1.SelectedIndices[0];
            // StartPing returns false when the package is already running, and then the timer is
            // left as it is.
            if (ips[index].StartPing() == false)
            {
                MessageBox.Show("The IP you choosed is already pinging.", "Sorry");
                return;
            }
            // The timer paints the row and logs its errors, also when Start All was never pressed.
            timer1.Start();
        }

        private void cMS_ListView_Item_Stop_Click(object sender, EventArgs e)
        {
            int index;
            if (listView1.SelectedIndices.Count == 0)
            {
                MessageBox.Show("Nothing selected.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            index = listView1.SelectedIndices[0];
            if (ips[index].StopPing() == false)
            {
                MessageBox.Show("The IP you choosed is already stopped.", "Sorry");
                return;
            }
        }

        /// <summary>
        /// Returns true for an empty address list.
        /// </summary>
        public bool AreAllPinging()
        {
            foreach (IPPackage ipp in ips)
            {
                if (ipp.IsOperating == false)
                {
                    return false;
                }
            }
            return true;
        }

        private void Pinger2009_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Under Mono, a tray icon still shown at exit makes its finalizer crash the process.
            notifyIcon1.Visible = false;
            // Closing the log window here lets the application end while it is still hidden.
            logForm.Close();
            // Ends the message loop on this thread.
            Application.ExitThread();
        }

        private void btn_sound_Click(object sender, EventArgs e)
        {
            if (IsSoundEnabled)
            {
                IsSoundEnabled = false;
                btn_sound.Font = new System.Drawing.Font(btn_sound.Font, FontStyle.Strikeout);
            }
            else
            {
                IsSoundEnabled = true;
                // Back to the inherited font; the strikeout copy is disposed so toggling leaks none.
                System.Drawing.Font strikeout = btn_sound.Font;
                btn_sound.ResetFont();
                strikeout.Dispose();
            }
        }

        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            this.Activate();
        }

        private void Pinger2009_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the Exit path and a Windows logoff or shutdown stop the pings and let the form
            // close. Otherwise both windows are hidden, the close is cancelled, and the app keeps
            // running in the tray.
            if (ByNotifyIcon || e.CloseReason == CloseReason.WindowsShutDown)
            {
                // Unlike Stop All, this calls StopPing on every package without checking
                // IsOperating.
                foreach (IPPackage ipp in ips)
                {
                    ipp.StopPing();
                }
            }
            else
            {
                // Hides both windows and cancels the close, so the tray icon stays and pinging
                // continues.
                this.Hide();
                logForm.Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Maps each reply to a row look. The three normal replies are shown as they are on white.
        /// A reply that parses as an integer, such as "42", is shown as "Unknown Error" on red. Any
        /// other text is shown as it is on red.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            int i;
            for (i = 0; i < ips.Length; i++)
            {
                string reply = ips[i].LastReply;
                int dummy;
                if (reply == "Pinging..." || reply == "Stopped" || reply == "Success")
                {
                    VisualReport(ips[i].LastReply, Color.White, Color.Black, i);
                }
                else if (Int32.TryParse(reply, out dummy))
                {
                    VisualReport("Unknown Error", Color.Red, Color.White, i);
                }
                else
                {
                    VisualReport(reply, Color.Red, Color.White, i);
                }

                // Takes at most one queued error per package per tick, so a backlog of five
                // entries drains over five ticks. When nothing is queued, the
                // InvalidOperationException that an empty Queue's Dequeue throws is caught, and
                // nothing is logged and no beep is queued.
                try
                {
                    log(ips[i].ToString() + "    Error: " + ips[i].LogQueue.Dequeue());
                    // Queued so that the tones, about 600 ms in all, do not block the UI thread.
                    ThreadPool.QueueUserWorkItem(Beep);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private void Beep(object state)
        {
            // Plays three 200 ms tones at 5000, 2000 and 5000 Hz, each Console.Beep blocking until
            // its tone ends.
            int dwFre = 5000, dwDur = 200;
            if (IsSoundEnabled)
            {
                Console.Beep(dwFre, dwDur);
                Console.Beep(dwFre - 3000, dwDur);
                Console.Beep(dwFre, dwDur);
            }
        }

        private void showToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Reuses the Show menu item's handler, as VisualReport does.
            showToolStripMenuItem.PerformClick();
        }

        private void btn_help_Click(object sender, EventArgs e)
        {
            // Writes the help resource bytes to Pinghelp.exe in the working directory, overwriting
            // any earlier copy, and then starts it.
            FileStream fs = File.Create("Pinghelp.exe");
            fs.Write(Resources.help, 0, Resources.help.Length);
            fs.Close();
            System.Diagnostics.Process.Start("Pinghelp.exe");
        }


    }
}
