/*
 * Collects the addresses to watch in an editable grid and opens the options dialog. Start checks
 * each entered row for a parseable IP address and, only if every row passes, hands the grid to a
 * new Pinger2009 window and hides itself.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace Pinger2009
{
    public class ip_form : Form
    {
        internal System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_ip;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_desc;
        private System.Windows.Forms.Button btn_start;
        private System.Windows.Forms.Button btn_options;

        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.col_ip = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_desc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btn_start = new System.Windows.Forms.Button();
            this.btn_options = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_ip,
            this.col_desc});
            this.dataGridView1.Location = new System.Drawing.Point(12, 12);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(355, 160);
            this.dataGridView1.TabIndex = 0;
            // 
            // col_ip
            // 
            this.col_ip.HeaderText = "IP Address";
            this.col_ip.Name = "col_ip";
            this.col_ip.Width = 120;
            // 
            // col_desc
            // 
            this.col_desc.HeaderText = "Description";
            this.col_desc.Name = "col_desc";
            this.col_desc.Width = 170;
            // 
            // btn_start
            // 
            this.btn_start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_start.Location = new System.Drawing.Point(236, 178);
            this.btn_start.Name = "btn_start";
            this.btn_start.Size = new System.Drawing.Size(131, 42);
            this.btn_start.TabIndex = 1;
            this.btn_start.Text = "Start";
            this.btn_start.UseVisualStyleBackColor = true;
            this.btn_start.Click += new System.EventHandler(this.btn_start_Click);
            // 
            // btn_options
            // 
            this.btn_options.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_options.Location = new System.Drawing.Point(12, 178);
            this.btn_options.Name = "btn_options";
            this.btn_options.Size = new System.Drawing.Size(131, 42);
            this.btn_options.TabIndex = 2;
            this.btn_options.Text = "Options";
            this.btn_options.UseVisualStyleBackColor = true;
            this.btn_options.Click += new System.EventHandler(this.btn_options_Click);
            // 
            // ip_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 232);
            this.Controls.Add(this.btn_options);
            this.Controls.Add(this.btn_start);
            this.Controls.Add(this.dataGridView1);
            this.Name = "ip_form";
            this.Text = "Pinger2009 - IP Addresses";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        public ip_form()
        {
            InitializeComponent();
        }

        private void btn_start_Click(object sender, EventArgs e)
        {
            IPAddress ip;
            // The last row is the grid's new row, which Pinger2009 leaves out.
            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
            {
                // An empty cell holds null, which TryParse rejects; the first bad row ends the
                // check with a single box.
                if (IPAddress.TryParse(dataGridView1.Rows[i].Cells[0].Value as string, out ip) == false)
                {
                    MessageBox.Show("Row " + (i + 1) + " has no valid IP address.", "Wrong IP address", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            new Pinger2009(dataGridView1).Show();
            // Hidden rather than closed: this is the form given to Application.Run, and closing it
            // would end the message loop.
            this.Hide();
        }

        private void btn_options_Click(object sender, EventArgs e)
        {
            new options_form().ShowDialog();
        }
    }
}
