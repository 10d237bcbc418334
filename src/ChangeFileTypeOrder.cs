/*
 * Shows a dialog where the user reorders a list of output file extensions and reads the result
 * back. The constructor stores the array and selects the first combo entry, which fills the list
 * box with either readable series descriptions or the raw extensions. The up and down handlers
 * move the selected entries one slot and restore the selection. They then rebuild the extensions
 * array from the list, mapping descriptions back to extensions when descriptions are shown.
 * GetExtensions returns that array, and the two static switch tables translate between extensions
 * and descriptions, both falling back to "Sheet1" for anything they do not list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace ExcelReader2
{
    public class ChangeFileTypeOrder : Form
    {
        /// <summary>
        /// myExtensions must not be null, because selecting the first combo entry below runs the
        /// list-filling handler, which iterates the array at once.
        /// </summary>
        public ChangeFileTypeOrder(string[] myExtensions)
        {
            InitializeComponent();
            xmf = Application.StartupPath;
            // The arrow captions are set here from code points, replacing the designer's
            // placeholder text on btnDown and the missing caption on btnUp.
            btnDown.Text = Char.ConvertFromUtf32(0x2C5);
            btnUp.Text = Char.ConvertFromUtf32(0x2C4);
            extensions = myExtensions;
            // Changing the index from its initial -1 to 0 raises cbxFileType_SelectedIndexChanged,
            // which fills fileList in description mode. This is why extensions has to be assigned
            // on the line above.
            cbxFileType.SelectedIndex = 0;
            // length fixes the size of the arrays the move handlers rebuild. It equals the list's
            // item count because the list is filled with one item per extension.
            length = extensions.Length;
        }
        /// <summary>
        /// Holds designer components for disposal; InitializeComponent never assigns it, so it
        /// stays null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the component container only on an explicit dispose, not from a finalizer, and
        /// then lets Form release the window and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>   
        private System.Windows.Forms.ListBox fileList;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button saveBtn;
        private System.Windows.Forms.Button cancelBtn;
        /// <summary>
        /// Index 0 means the list shows descriptions and any other index means raw extensions; the
        /// handlers compare SelectedIndex against 0 to decide.
        /// </summary>
        private System.Windows.Forms.ComboBox cbxFileType;
        private string xmf;
        /// <summary>
        /// Holds the current order, always in extension form. It starts as the caller's own array,
        /// not a copy, and each move replaces it with a newly built array.
        /// </summary>
        private string[] extensions;
        private int length;

        #region initialize
        /// <summary>
        /// Creates the controls and wires their handlers. fileList uses MultiExtended selection, so
        /// several entries can be moved at once. Save and Cancel carry DialogResult OK and Cancel,
        /// so a caller using ShowDialog gets that result when either is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeFileTypeOrder));
            this.fileList = new System.Windows.Forms.ListBox();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.cbxFileType = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // fileList
            // 
            this.fileList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.fileList.FormattingEnabled = true;
            this.fileList.Location = new System.Drawing.Point(12, 38);
            this.fileList.Name = "fileList";
            this.fileList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.fileList.Size = new System.Drawing.Size(199, 290);
            this.fileList.TabIndex = 0;
            this.fileList.SelectedIndexChanged += new System.EventHandler(this.fileList_SelectedIndexChanged);
            // 
            // btnUp
            // 
            this.btnUp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnUp.Location = new System.Drawing.Point(228, 123);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(61, 23);
            this.btnUp.TabIndex = 1;
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnDown.Location = new System.Drawing.Point(228, 168);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(61, 23);
            this.btnDown.TabIndex = 2;
            this.btnDown.Text = "button2";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // saveBtn
            // 
            this.saveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.saveBtn.Location = new System.Drawing.Point(228, 272);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(75, 23);
            this.saveBtn.TabIndex = 3;
            this.saveBtn.Text = "Save";
            this.saveBtn.UseVisualStyleBackColor = true;
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(228, 305);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 4;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // cbxFileType
            // 
            this.cbxFileType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFileType.FormattingEnabled = true;
            this.cbxFileType.Items.AddRange(new object[] {
            "File Descriptions",
            "File Extensions"});
            this.cbxFileType.Location = new System.Drawing.Point(12, 12);
            this.cbxFileType.Name = "cbxFileType";
            this.cbxFileType.Size = new System.Drawing.Size(199, 21);
            this.cbxFileType.TabIndex = 5;
            this.cbxFileType.SelectedIndexChanged += new System.EventHandler(this.cbxFileType_SelectedIndexChanged);
            // 
            // ChangeFileTypeOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 333);
            this.Controls.Add(this.cbxFileType);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.fileList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ChangeFileTypeOrder";
            this.Text = "Change File Type Order";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ChangeFileTypeOrder_Closing);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
        /// <summary>
        /// Maps an output file extension to a readable series description. Matching is exact and
        /// case-sensitive, and any unknown extension returns "Sheet1".
        /// </summary>
        public static string seriesName(string ext)
        {
            // The lookup is a plain switch over string literals; a null ext matches no case and
            // also falls through to "Sheet1".
            switch(ext)
            {
            case "a1": return "Original Series";
            case "a2": return "Prior Adjustment Factors";
            case "a3": return "Prior Adjusted Series";
            case "a18": return "Calendar Adjusted Series";
            case "a19": return "Outlier Adjusted Series";
            case "b1": return "Prior Adjusted Original Series";
            case "d11": return "Final Seasonally Adjusted Series";
            case "ref": return "Regression Effects";
            case "rsd": return "Residuals";
            case "fct": return "Forecasts";
            case "ftr": return "Transformed Forecasts";
            case "fvr": return "Forecast Variances";
            case "che": return "Change Estimates";
            case "chr": return "Change Revisions";
            case "fce": return "Forecast Errors";
            case "fch": return "Forecast History";
            case "lkh": return "Likelihood History";
            case "sae": return "Seasonal Adjustment Estimates";
            case "sar": return "Seasonal Adjustment Revisions";
            case "tce": return "Trend Change Estimates";
            case "tcr": return "Trend Change Revisions";
            case "tre": return "Trend Estimates";
            case "trr": return "Trend Revisions";
            case "fts": return "Final Outlier Tests";
            case "ao": return "Additive Outlier Component";
            case "hol": return "Holiday Component";
            case "ls": return "Level Shift";
            case "otl": return "Outlier";
            case "rmx": return "Regression Matrix";
            case "td": return "Trading Day";
            case "chs": return "Change Spans";
            case "sfs": return "SF Spans";
            case "ycs": return "Y Change Spans";
            case "trn": return "Transformed Series";
            case "c1": return "Modified Original Series, C Iteration";
            case "d1": return "Modified Original Series, D Iteration";
            case "d16": return "Combined Adjustment Factors";
            case "e18": return "Final Adjustment Ratios";
            case "d18": return "Combined Calendar Adjustment Factors";
            case "e8": return "Percent Change in Original Series Adjusted for Calendar Factors";
            case "chl": return "Combined Holiday";
            case "c20": return "Final Extreme Value Adjustment Factors";
            case "b20": return "Preliminary Extreme Value Adjustment Factors, B Iteration";
            case "d13": return "Final Irregular Component";
            case "iao": return "Irregular Adjusted for Additive Outliers";
            case "b13" : return "Irregular Component, B Iteration";
            case "c13" : return "Irregular Component, C Iteration";
            case "c17" : return "Final Weights for Irregular Component";
            case "b17" : return "Preliminary Weights for Irregular Component, B Iteration";
            case "f1" : return "MCD Moving Average";
            case "e3" : return "Modified Irregular Series";
            case "e1" : return "Original Data Modified for Extremes";
            case "e2" : return "Modified Seasonally Adjusted Series";
            case "c4" : return "Modified SI Ratios, C Iteration";
            case "d4" : return "Modified SI Ratios, D Iteration";
            case "e5" : return "Percent Change in the Original Series";
            case "d9" : return "Final Replacement Values for SI Ratios";
            case "e11" : return "Seasonally Adjusted Series with Alternative Extreme Value Modification";
            case "e6" : return "Percent Change in Seasonally Adjusted Series";
            case "b11" : return "Seasonally Adjusted Series, B Iteration";
            case "b6" : return "Preliminary Seasonally Adjusted Series, B6";
            case "c11" : return "Seasonally Adjusted Series, C Iteration";
            case "c6" : return "Preliminary Seasonally Adjusted Series, C6";
            case "d6" : return "Preliminary Seasonally Adjusted Series, D6";
            case "d10" : return "Final Seasonal Factors";
            case "b10" : return "Seasonal Factors B10";
            case "b5" : return "Preliminary Seasonal Factors, B Iteration";
            case "c10" : return "Seasonal Factors, C Iteration";
            case "c5" : return "Preliminary Seasonal Factors, C Iteration";
            case "d5" : return "Preliminary Seasonal Factors, D Iteration";
            case "b3" : return "Unmodified SI ratios, B3";
            case "b8" : return "Unmodified SI ratios, B8";
            case "tad" : return "Total Adjustment Factors";
            case "d12" : return "Final Trend Cycle";
            case "tal" : return "Trendadjls";
            case "b2" : return "Preliminary Trend Cycle, B2";
            case "b7" : return "Preliminary Trend Cycle, B7";
            case "c2" : return "Preliminary Trend Cycle, C2";
            case "c7" : return "Preliminary Trend Cycle, C7";
            case "e7" : return "Percent Change in Final Trend Cycle";
            case "d2" : return "Preliminary Trend Cycle, D2";
            case "d7" : return "Preliminary Trend Cycle, D7";
            case "d8" : return "Final Unmodified SI ratios";
            case "e4" : return "Ratios of Annual Totals";
            case "d8b" : return "Final Unmodified SI ratios, with labels for outliers and extreme values";
            case "bct" : return "Backcasts";
            case "btr" : return "Transformed Backcasts";
            case "s12" : return "Final SEATS Trend Component";
            case "s10" : return "Final SEATS Seasonal Component";
            case "s13" : return "Final SEATS Irregular Component";
            case "s14" : return "Final SEATS Transitory Component";
            case "s11" : return "Final SEATS Seasonal Adjustment Component";
            case "s16" : return "Final SEATS Combined Adjustment Factors";
            case "s18" : return "Final SEATS Adjustment Ratio";
            case "tfd" : return "Forecast of Trend Component";
            case "sfd" : return "Forecast of Seasonal Component";
            case "ofd" : return "Forecast of Series Component";
            case "afd" : return "Forecast of Final SEATS Seasonal Adjustment";
            case "yfd" : return "Forecast of Transitory Component";
            case "sec" : return "Final SEATS Seasonal Adjustment with Constant Term";
            case "stc" : return "Final SEATS Trend Component with Constant Term";
            case "sta" : return "Total Adjustment Factors for SEATS Seasonal Adjustment";
            case "dsa" : return "Fully Differenced Transformed SEATS Seasonal Adjustment";
            case "dtr" : return "Fully Differenced Transformed SEATS Trend";
            case "ssm" : return "Seasonal-Period-Length Sums of Final SEATS Seasonal Component";
            case "cyc" : return "Cycle Component";
            case "ltt" : return "Long Term Trend";
            case "pss" : return "Final Seasonal Factors, as percentage";
            case "psi" : return "Final Irregular Component, as percentage";
            case "psc" : return "Final Transitory Component, as percentage";
            case "psa" : return "Combined Adjustment Factors, as percentage";
            default: return "Sheet1";
            }
        }

        /// <summary>
        /// Reverse table of seriesName, matched exactly and case-sensitively, with "Sheet1"
        /// returned for an unknown description. seriesName also returns "Sheet1" for unknown input,
        /// so an unrecognised extension is not recovered: for example, "xyz" becomes "Sheet1" on
        /// the way out and stays "Sheet1" on the way back.
        /// </summary>
        public static string seriesExt(string description)
        {
            switch (description)
            {
                case "Original Series": return "a1";
                case "Prior Adjustment Factors": return "a2";
                case "Prior Adjusted Series": return "a3";
                case "Calendar Adjusted Series": return "a18";
                case "Outlier Adjusted Series": return "a19";
                case "Prior Adjusted Original Series": return "b1";
                case "Final Seasonally Adjusted Series": return "d11";
                case "Regression Effects": return "ref";
                case "Residuals": return "rsd";
                case "Forecasts": return "fct";
                case "Transformed Forecasts": return "ftr";
                case "Forecast Variances": return "fvr";
                case "Change Estimates": return "che";
                case "Change Revisions": return "chr";
                case "Forecast Errors": return "fce";
                case "Forecast History": return "fch";
                case "Likelihood History": return "lkh";
                case "Seasonal Adjustment Estimates": return "sae";
                case "Seasonal Adjustment Revisions": return "sar";
                case "Trend Change Estimates": return "tce";
                case "Trend Change Revisions": return "tcr";
                case "Trend Estimates": return "tre";
                case "Trend Revisions": return "trr";
                case "Final Outlier Tests": return "fts";
                case "Additive Outlier Component": return "ao";
                case "Holiday Component": return "hol";
                case "Level Shift": return "ls";
                case "Outlier": return "otl";
                case "Regression Matrix": return "rmx";
                case "Trading Day": return "td";
                case "Change Spans": return "chs";
                case "SF Spans": return "sfs";
                case "Y Change Spans": return "ycs";
                case "Transformed Series": return "trn";
                case "Modified Original Series, C Iteration": return "c1";
                case "Modified Original Series, D Iteration": return "d1";
                case "Combined Adjustment Factors": return "d16";
                case "Final Adjustment Ratios": return "e18";
                case "Combined Calendar Adjustment Factors": return "d18";
                case "Percent Change in Original Series Adjusted for Calendar Factors": return "e8";
                case "Combined Holiday": return "chl";
                case "Final Extreme Value Adjustment Factors": return "c20";
                case "Preliminary Extreme Value Adjustment Factors, B Iteration": return "b20";
                case "Final Irregular Component": return "d13";
                case "Irregular Adjusted for Additive Outliers": return "iao";
                case "Irregular Component, B Iteration": return "b13";
                case "Irregular Component, C Iteration": return "c13";
                case "Final Weights for Irregular Component": return "c17";
                case "Preliminary Weights for Irregular Component, B Iteration": return "b17";
                case "MCD Moving Average": return "f1";
                case "Modified Irregular Series": return "e3";
                case "Original Data Modified for Extremes": return "e1";
                case "Modified Seasonally Adjusted Series": return "e2";
                case "Modified SI Ratios, C Iteration": return "c4";
                case "Modified SI Ratios, D Iteration": return "d4";
                case "Percent Change in the Original Series": return "e5";
                case "Final Replacement Values for SI Ratios": return "d9";
                case "Seasonally Adjusted Series with Alternative Extreme Value Modification": return "e11";
                case "Percent Change in Seasonally Adjusted Series": return "e6";
                case "Seasonally Adjusted Series, B Iteration": return "b11";
                case "Preliminary Seasonally Adjusted Series, B6": return "b6";
                case "Seasonally Adjusted Series, C Iteration": return "c11";
                case "Preliminary Seasonally Adjusted Series, C6": return "c6";
                case "Preliminary Seasonally Adjusted Series, D6": return "d6";
                case "Final Seasonal Factors": return "d10";
                case "Seasonal Factors B10": return "b10";
                case "Preliminary Seasonal Factors, B Iteration": return "b5";
                case "Seasonal Factors, C Iteration": return "c10";
                case "Preliminary Seasonal Factors, C Iteration": return "c5";
                case "Preliminary Seasonal Factors, D Iteration": return "d5";
                case "Unmodified SI ratios, B3": return "b3";
                case "Unmodified SI ratios, B8": return "b8";
                case "Total Adjustment Factors": return "tad";
                case "Final Trend Cycle": return "d12";
                case "Trendadjls": return "tal";
                case "Preliminary Trend Cycle, B2": return "b2";
                case "Preliminary Trend Cycle, B7": return "b7";
                case "Preliminary Trend Cycle, C2": return "c2";
                case "Preliminary Trend Cycle, C7": return "c7";
                case "Percent Change in Final Trend Cycle": return "e7";
                case "Preliminary Trend Cycle, D2": return "d2";
                case "Preliminary Trend Cycle, D7": return "d7";
                case "Final Unmodified SI ratios": return "d8";
                case "Ratios of Annual Totals": return "e4";
                case "Final Unmodified SI ratios, with labels for outliers and extreme values": return "d8b";
                case "Backcasts": return "bct";
                case "Transformed Backcasts": return "btr";
                case "Final SEATS Trend Component": return "s12";
                case "Final SEATS Seasonal Component": return "s10";
                case "Final SEATS Irregular Component": return "s13";
                case "Final SEATS Transitory Component": return "s14";
                case "Final SEATS Seasonal Adjustment Component": return "s11";
                case "Final SEATS Combined Adjustment Factors": return "s16";
                case "Final SEATS Adjustment Ratio": return "s18";
                case "Forecast of Trend Component": return "tfd";
                case "Forecast of Seasonal Component": return "sfd";
                case "Forecast of Series Component": return "ofd";
                case "Forecast of Final SEATS Seasonal Adjustment": return "afd";
                case "Forecast of Transitory Component": return "yfd";
                case "Final SEATS Seasonal Adjustment with Constant Term": return "sec";
                case "Final SEATS Trend Component with Constant Term": return "stc";
                case "Total Adjustment Factors for SEATS Seasonal Adjustment": return "sta";
                case "Fully Differenced Transformed SEATS Seasonal Adjustment": return "dsa";
                case "Fully Differenced Transformed SEATS Trend": return "dtr";
                case "Seasonal-Period-Length Sums of Final SEATS Seasonal Component": return "ssm";
                case "Cycle Component": return "cyc";
                case "Long Term Trend": return "ltt";
                case "Final Seasonal Factors, as percentage": return "pss";
                case "Final Irregular Component, as percentage": return "psi";
                case "Final Transitory Component, as percentage": return "psc";
                case "Combined Adjustment Factors, as percentage": return "psa";
                default: return "Sheet1";
            }
        }
        #region Handlers

        /// <summary>
        /// Enables an arrow only when every selected item can move that way. Up is off if item 0 is
        /// selected and Down is off if the last item is selected. The move handlers depend on this
        /// because they do not check the bounds themselves.
        /// </summary>
        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fileList.SelectedIndices.Count == 0)
            {
                btnDown.Enabled = false;
                btnUp.Enabled = false;
            }
            else
            {
                // With item 0 selected nothing can move up. Down also turns off if the selection
                // reaches the last item, for example in a one-item list where index 0 is also the
                // last. With five items and {0,2} selected, Down stays on.
                if (fileList.SelectedIndices.Contains(0))
                {
                    btnDown.Enabled = !fileList.SelectedIndices.Contains(fileList.Items.Count - 1);
                    btnUp.Enabled = false;
                }
                else if (fileList.SelectedIndices.Contains(fileList.Items.Count - 1))
                {
                    btnDown.Enabled = false;
                    btnUp.Enabled = true;
                }
                else
                {
                    // The selection touches neither end, so a one-slot move in either direction
                    // stays in range.
                    btnDown.Enabled = true;
                    btnUp.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Moves every selected entry up one slot, keeping the selection, and then writes the new
        /// order back to extensions.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            // Snapshot the selected indices first, because each RemoveAt and Insert below changes
            // fileList's selection, and reading the live collection mid-loop would give shifted
            // values.
            int[] selectedIndexes = new int[fileList.SelectedIndices.Count];
            for (int i = 0; i < fileList.SelectedIndices.Count; i++)
            {
                selectedIndexes[i] = fileList.SelectedIndices[i];
            }
            // The indices come in ascending order, which keeps neighbouring selections together.
            // With {2,3} selected, item 2 swaps with item 1, then item 3 swaps with the item now
            // at 2, so both end one slot higher in the same relative order.
            for (int j = 0; j < selectedIndexes.Length; j++)
            {
                if (selectedIndexes[j] > 0)
                {
                    // Entries are re-added as their text, so the list only ever holds strings and
                    // ToString below returns the shown text.
                    string text = fileList.Items[selectedIndexes[j]].ToString();
                    this.fileList.Items.RemoveAt(selectedIndexes[j]);
                    this.fileList.Items.Insert(selectedIndexes[j] - 1, text);
                }
            }
            // Removing an item drops its selection, so the moved items are selected again at their
            // new positions. Each Add raises fileList_SelectedIndexChanged, which updates the
            // arrow buttons for the new selection.
            this.fileList.SelectedIndices.Clear();
            for (int j = 0; j < selectedIndexes.Length; j++)
                this.fileList.SelectedIndices.Add(selectedIndexes[j] - 1);
            // Rebuild the array from the list in display order, so that extensions always holds
            // extensions whichever mode the combo box shows. The array has length slots, one per
            // list item.
            string[] newOrder = new string[length];
            int position = 0;
            foreach (object item in this.fileList.Items)
            {
                // In description mode each entry is mapped back to its extension.
                if(this.cbxFileType.SelectedIndex.Equals(0))
                    newOrder[position] = Excel_Writer_alt.seriesExt(item.ToString());
                else
                    newOrder[position] = item.ToString();
                ++position;
            }
            // Replacing the field means a later mode switch or GetExtensions call sees the new
            // order.
            this.extensions = newOrder;
        }
        /// <summary>
        /// Returns the order as it stands. Moves take effect as they happen, so after Cancel this
        /// still returns the reordered array, and a caller that wants to discard changes must act
        /// on the dialog result. If nothing was moved, it is the same array passed to the
        /// constructor.
        /// </summary>
        public string[] GetExtensions()
        {
            return extensions;
        }

        /// <summary>
        /// Moves every selected entry down one slot. It mirrors btnUp_Click but has no index check,
        /// so it relies on Down being disabled whenever the last item is selected.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            int[] selectedIndexes = new int[fileList.SelectedIndices.Count];
            int index = 0;

            // Fills the snapshot back to front so the highest index is handled first. With {1,2}
            // selected the array is [2,1], so item 2 moves to 3 before item 1 moves to 2. The pair
            // keeps its order instead of the second move undoing the first.
            for (int i = fileList.SelectedIndices.Count - 1; i >= 0; --i)
            {
                selectedIndexes[i] = fileList.SelectedIndices[index];
                index++;
            }

            // Each entry is removed and reinserted one slot lower; because higher indices go
            // first, the slot it lands on has already been vacated by any selected neighbour.
            for (int j = 0; j < selectedIndexes.Length; j++)
            {
                String text = fileList.Items[selectedIndexes[j]].ToString();
                this.fileList.Items.RemoveAt(selectedIndexes[j]);
                this.fileList.Items.Insert(selectedIndexes[j] + 1, text);
            }
            // Same reselection as in btnUp_Click, one slot lower, which also refreshes the arrow
            // buttons through the selection event.
            this.fileList.SelectedIndices.Clear();
            for (int j = 0; j < selectedIndexes.Length; j++)
                this.fileList.SelectedIndices.Add(selectedIndexes[j] + 1);

            // Same rebuild as in btnUp_Click; in description mode each entry is translated back
            // before storing, so extensions never holds descriptions.
            string[] newOrder = new string[length];
            int position = 0;
            foreach (object item in this.fileList.Items)
            {
                if (this.cbxFileType.SelectedIndex.Equals(0))
                    newOrder[position] = Excel_Writer_alt.seriesExt(item.ToString());
                else
                    newOrder[position] = item.ToString();
                ++position;
            }
            this.extensions = newOrder;
        }

        private void saveBtn_Click(object sender, EventArgs e)
        {

        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {

        }

        private void ChangeFileTypeOrder_Closing(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the list from extensions in the chosen mode. Because the move handlers keep
        /// extensions in extension form and in the current order, switching modes keeps the user's
        /// ordering. The list is cleared first, so any selection is lost and the items are not
        /// duplicated.
        /// </summary>
        private void cbxFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            fileList.Items.Clear();
            // Index 0 shows one description per extension; an extension missing from the table is
            // shown as "Sheet1".
            if (cbxFileType.SelectedIndex.Equals(0))
            {
                foreach (string t in extensions)
                {
                    fileList.Items.Add(Excel_Writer_alt.seriesName(t));
                }
            }
            else
            {
                // Any other index shows the stored extensions unchanged, in the same order.
                foreach (string t in extensions)
                {
                    fileList.Items.Add(t);
                }
            }
        }
        #endregion
    }
}
