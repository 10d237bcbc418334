using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace ExcelReader2
{
    /// <summary>
    /// The dialog shown while ConvertFiles runs. Its bar counts the converted files out of all the
    /// files in the lists; Cancel closes it with DialogResult.Cancel.
    /// </summary>
    public class FrmProgress : Form
    {
        public FrmProgress(ArrayList[] fileArray)
        {
            InitializeComponent();
            progressBar1.Maximum = fileArray.Sum(files => files.Count);
        }

        /// <summary>
        /// Shows count on the bar. It is called from the conversion thread, so once the form has a
        /// handle the update is handed to the form's thread.
        /// </summary>
        public void UpdateProgress(int count)
        {
            if (InvokeRequired)
                BeginInvoke(new Action(() => progressBar1.Value = count));
            else
                progressBar1.Value = count;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(280, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(217, 41);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FrmProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(304, 76);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FrmProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Converting Files";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button cancelButton;
    }
}
