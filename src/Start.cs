/*
 * Main runs the message loop on the start window, and its one button swaps that window for an
 * Excel Writer that is handed the window.
 */
using System;
using System.Windows.Forms;

namespace ExcelReader2
{
    /// <summary>
    /// The program's main window. Its button hides it and opens the Excel Writer, which shows it
    /// again when it closes.
    /// </summary>
    public class Start : Form
    {
        public Start()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the message
        /// loop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Start());
        }

        private void btnExcelWriter_Click(object sender, EventArgs e)
        {
            this.Hide();
            new Excel_Writer_alt(this).Show();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.btnExcelWriter = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnExcelWriter
            // 
            this.btnExcelWriter.Location = new System.Drawing.Point(12, 12);
            this.btnExcelWriter.Name = "btnExcelWriter";
            this.btnExcelWriter.Size = new System.Drawing.Size(160, 23);
            this.btnExcelWriter.TabIndex = 0;
            this.btnExcelWriter.Text = "Excel Writer";
            this.btnExcelWriter.UseVisualStyleBackColor = true;
            this.btnExcelWriter.Click += new System.EventHandler(this.btnExcelWriter_Click);
            // 
            // Start
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(184, 47);
            this.Controls.Add(this.btnExcelWriter);
            this.Name = "Start";
            this.Text = "Start";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Button btnExcelWriter;
    }
}
