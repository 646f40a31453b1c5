/*
 * Shows the usage notes as scrolling, read-only text in a window that runs as a program of its own
 * through its Main.
 */
using System;
using System.Windows.Forms;

namespace Pinghelp
{
    public class help_form : Form
    {
        private System.Windows.Forms.TextBox tb_help;

        private void InitializeComponent()
        {
            this.tb_help = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tb_help
            // 
            this.tb_help.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_help.Multiline = true;
            this.tb_help.Name = "tb_help";
            this.tb_help.ReadOnly = true;
            this.tb_help.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_help.TabStop = false;
            this.tb_help.Text = "How to use Pinger2009\r\n\r\n"
                + "1. Type the IP addresses to watch, with a description each, into the grid and press Start.\r\n"
                + "2. Start All pings every address again and again; Stop All stops them. "
                + "Each row shows the last reply: white while it answers, red on an error.\r\n"
                + "3. Right-click a row for Start / Stop, to ping or stop that address alone.\r\n"
                + "4. Errors go into the log window and into Pinger2009_Log.txt; Show/Hide Log shows or hides the window.\r\n"
                + "5. Sound turns the error beeps off and on (struck out while off).\r\n"
                + "6. On an error the window pops up, unless \"Don't pop up on error\" is ticked.\r\n"
                + "7. Closing the window hides it in the tray: double-click the tray icon or pick Show to bring it back, and Exit to quit.\r\n"
                + "8. The Options button of the address window sets TTL, packet size, loop period, timeout and logging.";
            // 
            // help_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 260);
            this.Controls.Add(this.tb_help);
            this.Name = "help_form";
            this.Text = "Pinger2009 Help";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public help_form()
        {
            InitializeComponent();
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new help_form());
        }
    }
}
