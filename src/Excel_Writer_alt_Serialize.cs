/*
 * Gathers tab-separated output files from a folder chosen in a tree and writes them into an Excel
 * workbook through COM interop. The user picks series (base file names) or metafiles that list
 * them, and then output types. goButton_Click turns that selection into fileArray, one list of
 * file paths per worksheet, with periodFlags and multOrsing alongside it. It then starts
 * ConvertFiles on a worker thread while a progress form is shown modally. ConvertFiles lays each
 * list out side by side on its own sheet, aligns rows by date and saves to the chosen path. The
 * last folder and the type order are read from config.txt and FileTypeOrder.xml beside the
 * executable in the constructor, and are written back when the form closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelReader2
{
    /// <summary>
    /// Holds both the selection state built by the UI handlers and the worker method ConvertFiles.
    /// ConvertFiles reads fileArray, periodFlags, multOrsing and saveFile, which goButton_Click
    /// fills just before starting the thread, so those fields must be complete before it runs.
    /// </summary>
    public class Excel_Writer_alt_Serialize : System.Windows.Forms.Form
    {
        /// <summary>
        /// Form shown again when this one closes; both the Closing handler and cancelButton_Click
        /// call its Show.
        /// </summary>
        private Start s_parent;
        /// <summary>
        /// Ordered extension list, loaded from FileTypeOrder.xml in the constructor and saved back
        /// on closing. PopulateFileTypeList walks its extensions array, so that array sets the
        /// order of the type list.
        /// </summary>
        private FileTypeOrder fileTypeOrder;
        /// <summary>
        /// Full path of FileTypeOrder.xml in the startup folder, built once so that the Closing
        /// handler writes to the same file the constructor read.
        /// </summary>
        private string xmf;

        /// <summary>
        /// Starting folder for oDirInfo; browseButton_Click overwrites it with the folder of the
        /// chosen save file.
        /// </summary>
        private string directory;
        /// <summary>
        /// Folder remembered between handlers. It is set from the tree selection in
        /// outputFileExplorer_ExpTreeNodeSelected and goButton_Click, used as the browse dialog's
        /// start folder and written to config.txt on closing. Several handlers declare a local with
        /// the same name, which leaves this field untouched.
        /// </summary>
        private System.IO.DirectoryInfo oDirInfo;
        /// <summary>
        /// Resolved output workbook path, chosen in goButton_Click and read by ConvertFiles on the
        /// worker thread for SaveAs and for opening the result.
        /// </summary>
        private string saveFile;
        /// <summary>
        /// The four metafile lists run in parallel: ParseMetaFile appends one entry to each per
        /// metafile line, so index i in all four describes the same line. goButton_Click clears
        /// them after a run.
        /// </summary>
        private ArrayList alMetaFilesIn      = new ArrayList();
        private ArrayList alMetaDirectoriesIn  = new ArrayList(); 
        private ArrayList alMetaDirectoriesOut = new ArrayList();
        private ArrayList alMetaFilesOut     = new ArrayList();
        /// <summary>
        /// Worker thread running ConvertFiles; goButton_Click aborts it if the progress dialog
        /// returns Cancel while the thread is still alive.
        /// </summary>
        private System.Threading.Thread threadX12A;
        private FrmProgress progressForm;
        /// <summary>
        /// Path of config.txt in the startup folder, whose first line holds the last folder. It is
        /// static, so every instance of this form shares it.
        /// </summary>
        public static string Config;
        /// <summary>
        /// One list of full file paths per worksheet, in sheet order. goButton_Click builds it and
        /// drops the empty lists, and ConvertFiles writes list k to sheet k + 1.
        /// </summary>
        ArrayList[] fileArray;
        /// <summary>
        /// Missing.Value fills the optional COM arguments in the interop calls.
        /// </summary>
        private System.Reflection.Missing misValue = System.Reflection.Missing.Value;
        /// <summary>
        /// Period of each sheet (12, 4, 2 or 1) in by-type mode. ConvertFiles reads it to suffix a
        /// sheet name when the matching multOrsing entry is "M".
        /// </summary>
        ArrayList periodFlags;
        /// <summary>
        /// Per-sheet marker: "S" when a sheet keeps its plain name, "M" when a type was split by
        /// period and the sheet name needs the period appended. ConvertFiles indexes it with the
        /// same k as fileArray.
        /// </summary>
        ArrayList multOrsing;
        private ExpTreeLib.ExpTree outputFileExplorer;
        private System.Windows.Forms.ListBox seriesList;
        /// <summary>
        /// Index 0 is "Series" and index 1 is "Metafile". goButton_Click tests the index, while
        /// PopulateSeriesForMetafile and PopulateFileTypeList compare the item text, so both must
        /// change together.
        /// </summary>
        private System.Windows.Forms.ComboBox cbxFileFilter;
        private System.Windows.Forms.TextBox txtSaveFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button goButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.CheckBox cbxViewFile;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbtnByType;
        private System.Windows.Forms.RadioButton rbtnBySeries;
        private System.Windows.Forms.ListBox fileList;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        /// <summary>
        /// Index 0 shows type descriptions from seriesName and index 1 shows raw extensions;
        /// goButton_Click turns index-0 entries back into extensions with seriesExt.
        /// </summary>
        private ComboBox cbxFileType;

        /// <summary>
        /// Builds the layout: the folder tree on the left, then the series and type lists side by
        /// side, each under its combo box, and the save path, buttons and grouping radios below. Go
        /// starts disabled, and only checkInputs enables it. By Series and View File start checked.
        /// Both list boxes allow extended multi-selection, which goButton_Click relies on when it
        /// loops over SelectedItems.
        /// </summary>
        private void InitializeComponent()
        {
            this.outputFileExplorer = new ExpTreeLib.ExpTree();
            this.seriesList = new System.Windows.Forms.ListBox();
            this.cbxFileFilter = new System.Windows.Forms.ComboBox();
            this.txtSaveFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.browseButton = new System.Windows.Forms.Button();
            this.goButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.cbxViewFile = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbtnByType = new System.Windows.Forms.RadioButton();
            this.rbtnBySeries = new System.Windows.Forms.RadioButton();
            this.fileList = new System.Windows.Forms.ListBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.cbxFileType = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // outputFileExplorer
            // 
            this.outputFileExplorer.AccessibleName = "Select a directory ";
            this.outputFileExplorer.AllowFolderRename = false;
            this.outputFileExplorer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.outputFileExplorer.Cursor = System.Windows.Forms.Cursors.Default;
            this.outputFileExplorer.Location = new System.Drawing.Point(4, 3);
            this.outputFileExplorer.Name = "outputFileExplorer";
            this.outputFileExplorer.ShowRootLines = false;
            this.outputFileExplorer.Size = new System.Drawing.Size(240, 298);
            this.outputFileExplorer.StartUpDirectory = ExpTreeLib.ExpTree.StartDir.MyComputer;
            this.outputFileExplorer.TabIndex = 0;
            this.outputFileExplorer.ExpTreeNodeSelected += new ExpTreeLib.ExpTree.ExpTreeNodeSelectedEventHandler(this.outputFileExplorer_ExpTreeNodeSelected);
            // 
            // seriesList
            // 
            this.seriesList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.seriesList.FormattingEnabled = true;
            this.seriesList.Location = new System.Drawing.Point(3, 24);
            this.seriesList.Name = "seriesList";
            this.seriesList.SelectionMode = SelectionMode.MultiExtended;
            this.seriesList.Size = new System.Drawing.Size(216, 277);
            this.seriesList.TabIndex = 1;
            this.seriesList.SelectedIndexChanged += new System.EventHandler(this.seriesList_SelectedIndexChanged);
            // 
            // cbxFileFilter
            // 
            this.cbxFileFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxFileFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFileFilter.FormattingEnabled = true;
            this.cbxFileFilter.Items.AddRange(new object[] {
            "Series",
            "Metafile"});
            this.cbxFileFilter.Location = new System.Drawing.Point(3, 3);
            this.cbxFileFilter.Name = "cbxFileFilter";
            this.cbxFileFilter.Size = new System.Drawing.Size(228, 21);
            this.cbxFileFilter.TabIndex = 0;
            this.cbxFileFilter.SelectedIndexChanged += new System.EventHandler(this.fileFilter_SelectedIndexChanged);
            // 
            // txtSaveFile
            // 
            this.txtSaveFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSaveFile.Location = new System.Drawing.Point(77, 391);
            this.txtSaveFile.Name = "txtSaveFile";
            this.txtSaveFile.Size = new System.Drawing.Size(459, 20);
            this.txtSaveFile.TabIndex = 3;
            this.txtSaveFile.TextChanged += new System.EventHandler(this.txtSaveFile_TextChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 394);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Save File";
            // 
            // browseButton
            // 
            this.browseButton.AccessibleName = "browse button";
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(542, 389);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 4;
            this.browseButton.Text = "&Browse";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // goButton
            // 
            this.goButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.goButton.Enabled = false;
            this.goButton.Location = new System.Drawing.Point(623, 389);
            this.goButton.Name = "goButton";
            this.goButton.Size = new System.Drawing.Size(75, 23);
            this.goButton.TabIndex = 5;
            this.goButton.Text = "&Go";
            this.goButton.UseVisualStyleBackColor = true;
            this.goButton.Click += new System.EventHandler(this.goButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(704, 389);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // cbxViewFile
            // 
            this.cbxViewFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxViewFile.AutoSize = true;
            this.cbxViewFile.Checked = true;
            this.cbxViewFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxViewFile.Location = new System.Drawing.Point(558, 364);
            this.cbxViewFile.Name = "cbxViewFile";
            this.cbxViewFile.Size = new System.Drawing.Size(152, 17);
            this.cbxViewFile.TabIndex = 1;
            this.cbxViewFile.Text = "View File Upon Completion";
            this.cbxViewFile.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.groupBox1.Controls.Add(this.rbtnByType);
            this.groupBox1.Controls.Add(this.rbtnBySeries);
            this.groupBox1.Location = new System.Drawing.Point(271, 322);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 63);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Group";
            // 
            // rbtnByType
            // 
            this.rbtnByType.AutoSize = true;
            this.rbtnByType.Location = new System.Drawing.Point(43, 42);
            this.rbtnByType.Name = "rbtnByType";
            this.rbtnByType.Size = new System.Drawing.Size(64, 17);
            this.rbtnByType.TabIndex = 1;
            this.rbtnByType.TabStop = true;
            this.rbtnByType.Text = "By Type";
            this.rbtnByType.UseVisualStyleBackColor = true;
            // 
            // rbtnBySeries
            // 
            this.rbtnBySeries.AutoSize = true;
            this.rbtnBySeries.Checked = true;
            this.rbtnBySeries.Location = new System.Drawing.Point(43, 19);
            this.rbtnBySeries.Name = "rbtnBySeries";
            this.rbtnBySeries.Size = new System.Drawing.Size(69, 17);
            this.rbtnBySeries.TabIndex = 0;
            this.rbtnBySeries.TabStop = true;
            this.rbtnBySeries.Text = "By Series";
            this.rbtnBySeries.UseVisualStyleBackColor = true;
            // 
            // fileList
            // 
            this.fileList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileList.FormattingEnabled = true;
            this.fileList.Location = new System.Drawing.Point(3, 27);
            this.fileList.Name = "fileList";
            this.fileList.SelectionMode = SelectionMode.MultiExtended;
            this.fileList.Size = new System.Drawing.Size(204, 277);
            this.fileList.TabIndex = 1;
            this.fileList.SelectedIndexChanged += new System.EventHandler(this.fileList_SelectedIndexChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(18, 12);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.outputFileExplorer);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(743, 304);
            this.splitContainer1.SplitterDistance = 247;
            this.splitContainer1.TabIndex = 11;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.seriesList);
            this.splitContainer2.Panel1.Controls.Add(this.cbxFileFilter);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.fileList);
            this.splitContainer2.Panel2.Controls.Add(this.cbxFileType);
            this.splitContainer2.Size = new System.Drawing.Size(492, 304);
            this.splitContainer2.SplitterDistance = 218;
            this.splitContainer2.TabIndex = 0;
            // 
            // cbxFileType
            // 
            this.cbxFileType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFileType.FormattingEnabled = true;
            this.cbxFileType.Items.AddRange(new object[] {
            "File Descriptions",
             "File Extensions",
            });
            this.cbxFileType.Location = new System.Drawing.Point(3, 3);
            this.cbxFileType.Name = "cbxFileType";
            this.cbxFileType.Size = new System.Drawing.Size(203, 21);
            this.cbxFileType.TabIndex = 0;
            this.cbxFileType.SelectedIndexChanged += new System.EventHandler(this.cbxFileType_SelectedIndexChanged);
            // 
            // Excel_Writer_alt_Serialize
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(791, 424);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cbxViewFile);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.goButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtSaveFile);
            this.Name = "Excel_Writer_alt_Serialize";
            this.Text = "X-13-Data: Excel Writer";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Excel_Writer_alt_Closing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disposes the designer container when called from Dispose(), then lets the base form
        /// release its own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters here: InitializeComponent must run before any control is touched. Setting
        /// the combo indexes fires their change handlers, which read the tree selection inside
        /// their own try blocks.
        /// </summary>
        public Excel_Writer_alt_Serialize(Start parent)
        {
            s_parent = parent;
            InitializeComponent();

            // Default starting folder, replaced as soon as the user selects a node in the tree.
            directory = @"c:\";

            oDirInfo = new DirectoryInfo(directory);

            Config = Application.StartupPath + @"\config.txt";
            cbxFileFilter.SelectedIndex = 0;
            cbxFileType.SelectedIndex = 0;


            // When config.txt exists, its first line is the folder to expand in the tree, and an
            // empty file falls back to the startup folder. If ExpandANode throws, the error
            // details are written only to the console and construction carries on.
            if (File.Exists(Config))
            {
                StreamReader r = new StreamReader(Config);
                string line = r.ReadLine();
                if (line != null)
                {
                    try
                    {
                        outputFileExplorer.ExpandANode(line, true);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("\nMessage ---\n{0}", e.Message);
                        Console.WriteLine("\nSource ---\n{0}", e.Source);
                        Console.WriteLine("\nStackTrace ---\n{0}", e.StackTrace);
                        Console.WriteLine("\nTargetSite ---\n{0}", e.TargetSite);
                        Console.WriteLine("\nHelpLink ---\n{0}", e.HelpLink);
                    }
                }
                else
                {
                    outputFileExplorer.ExpandANode(Application.StartupPath, true);
                }
                r.Close();
            }


            // Adds a backslash only when StartupPath lacks one, so "C:\app" and "C:\app\" both
            // give "C:\app\FileTypeOrder.xml".
            xmf = Application.StartupPath;
            if (!xmf.EndsWith(@"\")) xmf = xmf.Trim() + @"\";
            xmf += @"FileTypeOrder.xml";

            // Any failure to read or deserialize the XML falls back to a fresh FileTypeOrder, just
            // like a missing file does.
            try
            {
                FileInfo fi = new FileInfo(xmf);
                if (fi.Exists)
                {
                    System.Xml.Serialization.XmlSerializer x =
                        new System.Xml.Serialization.XmlSerializer(
                        typeof(FileTypeOrder));
                    using (TextReader r =
                        new StreamReader(xmf))
                        fileTypeOrder = (FileTypeOrder)x.Deserialize(r);

                }
                else
                    fileTypeOrder = new FileTypeOrder();
            }
            catch
            {
                fileTypeOrder = new FileTypeOrder();
            }

            // Setting the index that is already selected raises no change event, so the series
            // list is filled explicitly here for the tree's current selection.
            cbxFileFilter.SelectedIndex = 0;
            PopulateSeriesForMetafile();

        }

            /// <summary>
            /// Closes the workbook without saving, quits Excel, and releases the sheet, workbook
            /// and application wrappers in that order, inner objects first. Any exception, such as
            /// one from a null argument, is caught and only traced.
            /// </summary>
            private void ExcelClose(Microsoft.Office.Interop.Excel.Application anApp, Excel.Workbook aWorkbook, Excel.Worksheet aWorksheet)
        {
            try {
                aWorkbook.Close(false, misValue, misValue);
                anApp.Quit();
                releaseObject(aWorksheet);
                releaseObject(aWorkbook);
                releaseObject(anApp);
            } catch (Exception)
            {
                          Trace.WriteLine("Null Reference Exception");
            }
        }
            /// <summary>
            /// Treats a path as valid when its containing folder exists; the file itself need not
            /// exist. A bare name such as "out.xlsx" resolves against the process's current
            /// directory, and a path that FileInfo rejects returns false.
            /// </summary>
            public bool IsFileNameValid(string fileName)
            {
                try
                {
                    FileInfo fileinfo = new FileInfo(fileName);
                    return System.IO.Directory.Exists(fileinfo.DirectoryName);
                }
                catch (Exception)
                {
                    return false;
                }

            }
        /// <summary>
        /// Saves the session: the remembered folder goes to the first line of a recreated
        /// config.txt, and fileTypeOrder is serialized back to FileTypeOrder.xml. Errors while
        /// writing the XML are swallowed, so they do not stop the parent form from being shown.
        /// </summary>
        private void Excel_Writer_alt_Closing(Object sender, CancelEventArgs e)
        {
            if (File.Exists(Config))
            {
                File.Delete(Config);
            }

            System.IO.StreamWriter sw = new System.IO.StreamWriter(Config);
            sw.WriteLine(oDirInfo.ToString());
            sw.Close();

            try
            {
                System.Xml.Serialization.XmlSerializer x =
                    new System.Xml.Serialization.XmlSerializer(
                    typeof(FileTypeOrder));
                TextWriter t =
                     new StreamWriter(xmf);

                x.Serialize(t, fileTypeOrder);
                t.Close();
            }
            catch
            {
            }
            s_parent.Show();
        }
        /// <summary>
        /// Close raises the Closing handler, which saves the settings and shows the parent form
        /// before this handler's own Show call.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
            s_parent.Show();
        }
        /// <summary>
        /// The dialog opens in the remembered folder and lists Excel files first. Setting the text
        /// box fires txtSaveFile_TextChanged, so checkInputs reruns with the new path.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {

            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.InitialDirectory = oDirInfo.ToString();
            dlgSave.FilterIndex = 1;
            dlgSave.Filter =
              "Microsoft Excel Files (*.xls;*.xlsx)|*.xlsx;*.xls|All files (*.*)|*.*";

            if (dlgSave.ShowDialog() == DialogResult.OK)
            {
                txtSaveFile.Text = dlgSave.FileName;
                directory = Path.GetDirectoryName(dlgSave.FileName);
            }
        }
        /// <summary>
        /// Switching between Series and Metafile empties the type list and refills the series list
        /// for the selected tree folder. The local oDirInfo shadows the field, so the remembered
        /// folder does not change here. With no tree node selected, the null access lands in the
        /// catch and the series list is cleared.
        /// </summary>
        private void fileFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            fileList.Items.Clear();
            try
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);

                if (oDirInfo.Exists)
                {
                    PopulateSeriesForMetafile();

                    checkInputs();
                }
            }
            catch(Exception ex)
            {
                seriesList.Items.Clear();
            }
        }
        /// <summary>
        /// Rebuilding fileList drops any type selection, so after every change in the series list
        /// checkInputs finds no type picked and disables Go until types are chosen again.
        /// </summary>
        private void seriesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            PopulateFileTypeList();
            checkInputs();
        }
        /// <summary>
        /// Turns a 1-based column number into Excel letters, counting in base 26 with no zero
        /// digit; 65 + modulo maps 0 to 'A' and 25 to 'Z'. For 28: modulo is 27 % 26 = 1, giving
        /// "B", and dividend becomes (28 - 1) / 26 = 1; then modulo 0 gives "A", so the result is
        /// "AB". Zero or a negative number gives an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
        /// <summary>
        /// Resolves the save path, builds fileArray, periodFlags and multOrsing from the selections
        /// and drops the empty sheet lists. It then runs ConvertFiles on a worker thread while the
        /// progress form is shown modally. The ArrayLists are recreated on each click, so no sheet
        /// data carries over from an earlier run.
        /// </summary>
        private void goButton_Click(object sender, EventArgs e)
        {
            string directoryOut;
            int numSel = 0;
            int numSeriesSel = 0;
            int rowColFlags = 1;
            periodFlags = new ArrayList();
            multOrsing = new ArrayList();

            //Directory that the original files are located at
            oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);


            // The save text is tried first relative to the selected source folder and then as
            // typed; the first test that finds an existing folder decides saveFile. For example,
            // "out.xlsx" with the folder C:\data becomes C:\data\out.xlsx.
            directoryOut = txtSaveFile.Text;
            //Check to see if the Excel file name is valid, if so promt then overwrite
            if (IsFileNameValid(oDirInfo + @"\" + directoryOut) || IsFileNameValid(directoryOut))
            {
                if (IsFileNameValid(oDirInfo + @"\" + directoryOut))
                {
                    saveFile = oDirInfo + @"\" + directoryOut;
                }
                else if (IsFileNameValid(directoryOut))
                {
                    saveFile = directoryOut;
                }
                // An existing file is replaced only after the user answers Yes; No returns before
                // any list is built.
                if (File.Exists(saveFile))
                {
                    //Prompt the user for overwriting
                    DialogResult saveSeriesResult = MessageBox.Show(saveFile + " already exists.\nWould you like to overwrite this file?\nSelect yes to overwrite the file or no to return and select a new file name.", "Save File Exists", MessageBoxButtons.YesNo);
                    if (saveSeriesResult == DialogResult.No)
                    {
                        return;
                    }

                }

                // getFileExtension lowercases, so "Book.XLSX" passes this check.
                if (getFileExtension(saveFile).Equals(@"xls") || getFileExtension(saveFile).Equals(@"xlsx"))
                {
                    // numSel is the number of selected types, which is the number of sheet lists
                    // that by-type grouping starts with before any split by period.
                    numSel = fileList.SelectedIndices.Count;
                    //All selected files
                    if (cbxFileFilter.SelectedIndex.Equals(0))
                    {
                        // By series, each selected series gets one sheet holding its file for
                        // every selected type that exists on disk, in the order the types appear
                        // in fileList.
                        numSeriesSel = seriesList.SelectedIndices.Count;

                        //If grouping by series
                        if (rbtnBySeries.Checked)
                        {
                            fileArray = new ArrayList[numSeriesSel];
                            //Initalize the fileArray
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int f = 0;
                            // f counts the series, so fileArray[f] is the list for the series at
                            // that position in SelectedItems.
                            foreach (String s_name in seriesList.SelectedItems)
                            {
                                string fileName = s_name;
                                directoryOut = fileName;
                                //Add first column data
                                foreach (String s in fileList.SelectedItems)
                                {
                                    string multipleFiles = s;
                                    string ext;
                                    // Descriptions are turned back into extensions. An unknown
                                    // description maps to "Sheet1", and the resulting path is
                                    // skipped unless such a file exists.
                                    if (cbxFileType.SelectedIndex.Equals(0))
                                        ext = seriesExt(multipleFiles);
                                    else
                                        ext = multipleFiles;

                                    // Files are expected at folder\series.ext, for example
                                    // C:\data\gdp.d11. Missing combinations are skipped, so a
                                    // sheet list can be shorter than the type selection, or empty.
                                    multipleFiles = oDirInfo + @"\" + fileName + @"." + ext;
                                    if (File.Exists(multipleFiles))
                                    {
                                        fileArray[f].Add(multipleFiles);
                                    }
                                }
                                f++;
                                // Every by-series sheet is marked "S", so ConvertFiles never reads
                                // periodFlags, which stays empty in this mode.
                                multOrsing.Add("S");
                            }

                        }
                        //Group by type instead
                        else if (rbtnByType.Checked)
                        {
                            //Create an array list of the SAME length as in by single the number of types
                            fileArray = new ArrayList[numSel];
                            //Initalize the fileArray
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            // j is the slot for the current type. It does not simply follow the
                            // loop count, because a type whose files have mixed periods takes one
                            // slot per period and pushes later types along.
                            int j = 0;
                            foreach (String s_ext in fileList.SelectedItems)
                            {
                                rowColFlags = 1;
                                string multipleFiles, ext;
                                string fileExt = s_ext;
                                if (cbxFileType.SelectedIndex.Equals(0))
                                    ext = seriesExt(fileExt);
                                else
                                    ext = fileExt;

                                //loop through all series
                                foreach (String s in seriesList.SelectedItems)
                                {
                                    string fileName = s;
                                    multipleFiles = oDirInfo + @"\" + fileName + @"." + ext;
                                    if (File.Exists(multipleFiles))
                                    {
                                        fileArray[j].Add(multipleFiles);
                                    }
                                }
                                // periodSpacing[k] holds the period of fileArray[j][k], so the two
                                // stay index-aligned for the split that follows.
                                int[] periodSpacing = new int[fileArray[j].Count];
                                int k = 0;
                                //Check to see if there are more than 1 period spacing 
                                foreach (String s in fileArray[j])
                                {
                                    int period;
                                    period = findPeriod(s);
                                    periodSpacing[k] = period;
                                    k++;
                                }
                                //check for duplicate entries in periodSpacing
                                int[] distinctPS = periodSpacing.Distinct().ToArray();
                                //If the length of the distinctPS array is greater than 1 
                                //Have to create a new array list of array lists
                                if (distinctPS.Length > 1)
                                {
                                    // findPeriod only returns 12, 4, 2 or 1, so each file lands in
                                    // exactly one of these four lists, kept in the order the
                                    // series were selected.
                                    ArrayList M = new ArrayList();
                                    ArrayList Q = new ArrayList();
                                    ArrayList SA = new ArrayList();
                                    ArrayList A = new ArrayList();
                                    ArrayList selectFile = fileArray[j];
                                    for (int i = 0; i < periodSpacing.Length; i++)
                                    {
                                        if (periodSpacing[i].Equals(12))
                                        {
                                            M.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(4))
                                        {
                                            Q.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(2))
                                        {
                                            SA.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(1))
                                        {
                                            A.Add(selectFile[i]);
                                            continue;
                                        }
                                    }
                                    //recreate the fileArray so that it's length is older + distinctPS.Length
                                    ArrayList[] tempArray = new ArrayList[fileArray.Length + (distinctPS.Length)];
                                    //copy the array values up until the position where it's still the origional array
                                    for (int i = 0; i < j; i++)
                                    {
                                        // Slots before j are finished sheets from earlier types
                                        // and are carried over unchanged. Slot j and everything
                                        // after it start empty, because later types have not been
                                        // filled yet.
                                        tempArray[i] = fileArray[i];
                                    }
                                    for (int i = j; i < tempArray.Length; i++)
                                    {
                                        tempArray[i] = new ArrayList();
                                    }
                                    //Which row/column
                                    rowColFlags = 0;
                                    // Worked example: types a1 and d11 with three series, where
                                    // two a1 files are monthly and one is quarterly. distinctPS is
                                    // {12, 4} and tempArray has 2 + 2 = 4 slots. Slot 0 gets the
                                    // monthly pair and slot 1 the quarterly file, and rowColFlags
                                    // ends at 2. d11 then goes into slot 2, and slot 3 stays empty
                                    // until empty lists are dropped. Periods are laid out in the
                                    // order 12, 4, 2, 1.
                                    if (M.Count > 0)
                                    {
                                        periodFlags.Add(12);
                                        multOrsing.Add("M");
                                        tempArray[j] = M;
                                        rowColFlags++;
                                    }
                                    if (Q.Count > 0)
                                    {
                                        periodFlags.Add(4);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = Q;
                                        rowColFlags++;
                                    }
                                    if (SA.Count > 0)
                                    {
                                        periodFlags.Add(2);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = SA;
                                        rowColFlags++;
                                    }
                                    if (A.Count > 0)
                                    {
                                        periodFlags.Add(1);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = A;
                                        rowColFlags++;
                                    }
                                    fileArray = tempArray;
                                }
                                else
                                {
                                    // A single-period type keeps its slot and records its period.
                                    // It advances j by one, since rowColFlags was reset to 1 for
                                    // this type.
                                    periodFlags.Add(distinctPS[0]);
                                    multOrsing.Add("S");
                                }
                                // j advances by the number of sheets this type produced.
                                j = j + rowColFlags;
                            }
                        }
                    }
                    //Metafile
                    else if (cbxFileFilter.SelectedIndex.Equals(1))
                    {
                        // In metafile mode the series list holds FileInfo items for .mta files,
                        // and the code joins each item's ToString text to the source folder to
                        // reach the metafile. ParseMetaFile appends that metafile's names and
                        // directories to the four metafile lists.
                        ArrayList file_list = new ArrayList();
                        //loop thought the selected files and put them into a string ArrayList
                        foreach (System.IO.FileInfo s in seriesList.SelectedItems)
                        {
                            directoryOut = s.ToString();
                            string metafile = oDirInfo + @"\" + directoryOut;
                            file_list.Add(ParseMetaFile(metafile, false));
                        }
                        // The by-series sheet count is the total number of lines across all
                        // selected metafiles, because each line adds one entry to alMetaFilesOut.
                        numSeriesSel = alMetaFilesOut.Count;
                        //If grouping by series
                        if (rbtnBySeries.Checked)
                        {
                            //Create a new arraylist array for each of the metafiles and fill it with the correct files
                            fileArray = new ArrayList[numSeriesSel];
                            //Initalize the fileArray
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            //Go through each series and add the file types that are in the list box
                            int j = 0;

                            foreach (String s_name in alMetaFilesOut)
                            {
                                string fileName = s_name;
                                //Get the directory
                                fileName = alMetaDirectoriesOut[j] + fileName;
                                //Add first column data
                                foreach (String file_type in fileList.SelectedItems)
                                {
                                    string multipleFiles = file_type;
                                    string ext;
                                    if (cbxFileType.SelectedIndex.Equals(0))
                                        ext = seriesExt(multipleFiles);
                                    else
                                        ext = multipleFiles;

                                    multipleFiles = fileName + "." + ext;
                                    if (File.Exists(multipleFiles))
                                    {
                                        fileArray[j].Add(multipleFiles);
                                    }
                                }
                                j++;
                                multOrsing.Add("S");
                            }
                        }
                        //Must group by type
                        else if (rbtnByType.Checked)
                        {
                            //Create an array list of the SAME length as in by single the number of types
                            fileArray = new ArrayList[numSel];
                            //Initalize the fileArray
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int j = 0;
                            foreach (String f in fileList.SelectedItems)
                            {
                                rowColFlags = 1;
                                string fileExt = f;
                                string multipleFiles, ext;
                                if (cbxFileType.SelectedIndex.Equals(0))
                                    ext = seriesExt(fileExt);
                                else
                                    ext = fileExt;
                                //loop through all series
                                int o = 0;
                                // Uses the output names and directories from the metafiles,
                                // indexed together by o; the input lists are not read here.
                                foreach (String s in alMetaFilesOut)
                                {
                                    string fileName = s;
                                    // This branch adds a backslash after the directory, unlike the
                                    // by-series branch. The stored directories already end in one,
                                    // so the path gets a doubled separator, which Windows accepts.
                                    multipleFiles = alMetaDirectoriesOut[o] + @"\" + fileName + @"." + ext;
                                    if (File.Exists(multipleFiles))
                                    {
                                        fileArray[j].Add(multipleFiles);
                                    }
                                    o++;
                                }
                                int[] periodSpacing = new int[fileArray[j].Count];
                                int k = 0;
                                // A type with no existing files skips the split and advances j by
                                // one.
                                if (fileArray[j].Count.Equals(0))
                                {
                                    j = j + rowColFlags;
                                    continue;
                                }
                                //Check to see if there are more than 1 period spacing 
                                foreach (String s in fileArray[j])
                                {
                                    int period;
                                    period = findPeriod(s);
                                    periodSpacing[k] = period;
                                    k++;
                                }
                                //check for duplicate entries in periodSpacing
                                int[] distinctPS = periodSpacing.Distinct().ToArray();
                                //If the length of the distinctPS array is greater than 1 
                                //Have to create a new array list of array lists
                                if (distinctPS.Length > 1)
                                {
                                    ArrayList M = new ArrayList();
                                    ArrayList Q = new ArrayList();
                                    ArrayList SA = new ArrayList();
                                    ArrayList A = new ArrayList();
                                    ArrayList selectFile = fileArray[j];
                                    for (int i = 0; i < periodSpacing.Length; i++)
                                    {
                                        if (periodSpacing[i].Equals(12))
                                        {
                                            M.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(4))
                                        {
                                            Q.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(2))
                                        {
                                            SA.Add(selectFile[i]);
                                            continue;
                                        }
                                        else if (periodSpacing[i].Equals(1))
                                        {
                                            A.Add(selectFile[i]);
                                            continue;
                                        }
                                    }
                                    //recreate the fileArray so that it's length is older + distinctPS.Length
                                    ArrayList[] tempArray = new ArrayList[fileArray.Length + (distinctPS.Length)];
                                    //copy the array values up until the position where it's still the origional array
                                    for (int i = 0; i < j; i++)
                                    {
                                        tempArray[i] = fileArray[i];
                                    }
                                    for (int i = j; i < tempArray.Length; i++)
                                    {
                                        tempArray[i] = new ArrayList();
                                    }
                                    //Which row/column
                                    rowColFlags = 0;
                                    if (M.Count > 0)
                                    {
                                        periodFlags.Add(12);
                                        multOrsing.Add("M");
                                        tempArray[j] = M;
                                        rowColFlags++;
                                    }
                                    if (Q.Count > 0)
                                    {
                                        periodFlags.Add(4);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = Q;
                                        rowColFlags++;
                                    }
                                    if (SA.Count > 0)
                                    {
                                        periodFlags.Add(2);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = SA;
                                        rowColFlags++;
                                    }
                                    if (A.Count > 0)
                                    {
                                        periodFlags.Add(1);
                                        multOrsing.Add("M");
                                        tempArray[j + rowColFlags] = A;
                                        rowColFlags++;
                                    }
                                    fileArray = tempArray;
                                }
                                else
                                {
                                    periodFlags.Add(distinctPS[0]);
                                    multOrsing.Add("S");
                                }
                                j = j + rowColFlags;
                            }
                        }
                    }
                    // Walking backwards lets RemoveAt shift later entries without skipping any,
                    // and num_arrays sums the files in all lists. For lists of sizes 2, 0 and 1,
                    // fileArray ends with two lists and num_arrays is 3.
                    int num_arrays = 0;
                    for (int i = fileArray.Length - 1; i >= 0; i--)
                    {

                        num_arrays = num_arrays + fileArray[i].Count;

                        if (fileArray[i].Count.Equals(0))
                        {
                            fileArray = RemoveAt(fileArray, i);
                        }
                    }
                    if (num_arrays > 0)
                    {
                        // ShowDialog blocks here until the progress form closes. ConvertFiles
                        // closes it through BeginInvoke both after a save and after a save error,
                        // and a Cancel result aborts the worker if it is still running.
                        progressForm = new FrmProgress(fileArray);
                        progressForm.Owner = this;
                        threadX12A = new Thread(new ThreadStart(ConvertFiles));
                        threadX12A.Start();
                        if (progressForm.ShowDialog() == DialogResult.Cancel)
                        {
                            try
                            {
                                if (threadX12A.IsAlive)
                                    threadX12A.Abort();
                            }
                            catch
                            {
                            }
                        }

                    }
                    else
                    {
                        // Reached when every selected combination was missing on disk, so no Excel
                        // instance is started.
                        MessageBox.Show("Files selected for conversion do not exist. Please select again.",
                            "File Error", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                }
                else
                {
                    MessageBox.Show("Invalid file extension on save file. Please change the extension to .xls, .xlsx or .xlsm",
                        "File Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show(directoryOut + " is not a valid file name. \nEnter a new name for the Excel file. ", "Invalid File Name Error",
                             MessageBoxButtons.OK);
                return;

            }
            // The metafile lists are cleared after a run so that the next click parses the
            // selected metafiles afresh; ParseMetaFile only appends.
            alMetaFilesIn.Clear();
            alMetaDirectoriesIn.Clear();
            alMetaFilesOut.Clear();
            alMetaDirectoriesOut.Clear();
        }

        //Universal conversion method
        public void ConvertFiles()
        {
            // Runs on the worker thread. For each list k in fileArray it names a sheet, then reads
            // every file line by line. The first file's dates go into column A, and each file's
            // data columns sit to the right of the previous file's, so one row holds one date
            // across all files. Rows 1 and 2 carry the titles. Data starts at row 3, or at row 4
            // when a multi-column type puts its column headers in row 3.
            string line;
            Excel.Application excelApp;
            Excel.Workbook workbook;
            Excel.Worksheet worksheet;
            int selIndex = 0;
            line = "";
            //File types whose date column starts with the year
            string[] m_periodicities = {"fct", "fts", "ftr", "bct", "btr", "fvr", "fch", "fce" };
            int num_columns = 0;
            int iYr = 0;
            int iMo = 0;
            int iYrPrev = 0;
            DateTime dPrev = DateTime.MinValue;
            string cName = "";

            worksheet = null;
            Excel.Range dateColumn = null;
            Excel.Range column = null;
            int fileCounter = 1;
            string series = "";
            bool isSaved2Excel = false;
            bool isMultCol = false;

            string confMsg = "The following files were successfully converted: \n";

            // period starts at 12 but is replaced by findPeriod for every file before it is used.
            int period = 12;

            //Start Excel and get Application object.
            excelApp = new Excel.ApplicationClass();

            // With DisplayAlerts off, Excel raises none of its own prompts, for example when
            // SaveAs replaces a file the user already agreed to overwrite.
            excelApp.DisplayAlerts = false;
            // Create a new, empty workbook and add it to the collection returned 
            // by property Workbooks. The new workbook becomes the active workbook.
            workbook = excelApp.Workbooks.Add(misValue);
            //Loop through each ArrayList of files in fileArray and write it to its own sheet
            for (int k = 0; k < fileArray.Length; k++)
            {
                
                // isMultCol is per sheet: once a multi-column type has been written, the files
                // that follow on that sheet keep their data from row 4.
                isMultCol = false;

                // For k == 0 the new workbook's first sheet is reused. Otherwise a sheet is added
                // after Worksheets[k]; that collection is 1-based, so with no skipped lists this
                // is the previous sheet.
                if (k == 0)
                {
                    //Set first spreadsheet name
                    worksheet = (Excel.Worksheet)workbook.Worksheets[1];
                    ArrayList file_list = fileArray[k];
                    if (file_list.Count > 0)
                    {
                    }
                    else
                    {
                        continue;
                    }
                    // x is the last dot and y the last backslash, so for C:\data\gdp.d11 the text
                    // between them is "gdp". Excel caps sheet names at 31 characters, hence the
                    // cut.
                    string firstFile = (string)file_list[0];
                    int x = firstFile.LastIndexOf(".");
                    int y = firstFile.LastIndexOf(@"\");
                    //Full file names
                    if (rbtnBySeries.Checked)
                    {
                        series = firstFile.Substring(y + 1, x - y - 1);

                        if (series.Length > 31)
                            series = series.Substring(0, 31);
                    }
                    else if (rbtnByType.Checked)
                    {
                        // By type, the sheet takes the short description of the extension; for
                        // example "b11" gives "Seasonally Adj Series, B Iter", which fits the
                        // 31-character limit.
                        series = seriesName31(firstFile.Substring(x + 1));
                    }

                    //Some files are monthly other files need to spaced out
                    //To avoid the problem of sheets having the same name. Have the option
                    //to edit names
                    if (multOrsing[k].Equals("M"))
                    {
                        // An "M" sheet gets its period appended, so "Original Series" and 12 give
                        // "Original Series12". If Excel rejects the longer name, the bare name is
                        // used.
                        try
                        {
                            worksheet.Name = series + periodFlags[k];
                        }
                        catch
                        {
                            worksheet.Name = series;
                        }

                    }
                    else
                    {
                        worksheet.Name = series;
                    }

                }
                else
                {
                    //The next spreadsheet
                    worksheet = (Excel.Worksheet)workbook.Worksheets.Add(misValue,
                        workbook.Worksheets[k],
                        misValue, misValue); ;

                    ArrayList file_list = fileArray[k];
                    //Name the new spreadsheet according to the first file
                    if (file_list.Count > 0)
                    {
                        string firstFile = (string)file_list[0];
                        int x = firstFile.LastIndexOf(".");
                        int y = firstFile.LastIndexOf(@"\");
                        //Full file names
                        if (rbtnBySeries.Checked)
                        {
                            series = firstFile.Substring(y + 1, x - y - 1);
                        if (series.Length > 31)
                            series = series.Substring(0, 31);
                        }
                        else if (rbtnByType.Checked)
                        {
                            series = seriesName31(firstFile.Substring(x + 1));
                        }

                        // For example, "Final Seasonally Adj Series" has 27 characters; with "12"
                        // appended it has 29 and needs no cut.
                        if (multOrsing[k].Equals("M"))
                        {
                            // Unlike the first sheet, later sheets have no fallback. The name is
                            // cut so that it still fits Excel's 31 characters with the period.
                            worksheet.Name = series.Substring(0, Math.Min(series.Length, 31 - periodFlags[k].ToString().Length)) + periodFlags[k];
                        }
                        else
                        {
                            worksheet.Name = series;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                //Get each file and write it to its own sheet
                selIndex = 0;
                //Current file
                foreach (String filename in fileArray[k])
                {
                    // series is reused here as the bare name of the current file, which by-type
                    // mode writes as that file's column title.
                    int x = filename.LastIndexOf(".");
                    int y = filename.LastIndexOf(@"\");
                    //Full file names
                    series = filename.Substring(y + 1, x - y - 1);
                    // Each file is read twice: findPeriod opens it separately to check its first
                    // dates, and then this reader walks it from the top.
                    StreamReader sr = new StreamReader(filename);

                    //Find the periodSpacing of the current file
                    period = findPeriod(filename);
                    // row_count counts the header lines and, from the data lines on, is the sheet
                    // row that the next line goes to.
                    int row_count = 1;
                    

                    //Write series name on first row and series/data title on second
                    //First column is the date column
                    //Cell name is ex. A1

                    int firstDataRow = 3;
                    if (isMultCol)
                        firstDataRow = 4;

                    //Read each line of the input file
                    while ((line = sr.ReadLine()) != null)
                    //Do stuff for first line
                    {
                       
                        if (row_count == 1)
                        {
                            // The tab count of the first line sets num_columns for the header
                            // handling: the first field sits over the date column and the rest
                            // over the data columns.
                            string[] buffer = line.Split('\t');

                            num_columns = buffer.Length;


                                // selIndex 0 means this is the first file on the sheet, which
                                // writes the sheet titles. By type, B1 gets the type description
                                // and B2 the series name; by series, it is the other way round.
                                if (selIndex.Equals(0))
                                {
                                    //Write the series name and the file name
                                    if (rbtnByType.Checked)
                                    {
                                        worksheet.Cells[1, 2] = seriesName(getFileExtension(filename));
                                        worksheet.Cells[2, 2] = series;
                                    }
                                    else if (rbtnBySeries.Checked)
                                    {
                                        worksheet.Cells[1, 2] = series;
                                        worksheet.Cells[2, 2] = seriesName(getFileExtension(filename));
                                    }

                                    // A multi-column type writes its whole header line into row 3,
                                    // date column included, which moves the first data row to 4.
                                    // Other types write "date" into A2.
                                    if (MultCol(getFileExtension(filename)))
                                    {
                                        isMultCol = true;
                                        for (int i = 0; i < num_columns; i++)
                                        {
                                            worksheet.Cells[3, i + 1] = buffer[i];
                                        }
                                    }
                                    else
                                    {
                                        worksheet.Cells[2, 1] = "date";
                                    }
                                }
                                else
                                {
                                    // For later files, selIndex is the last used column, so
                                    // selIndex + 1 is this file's first column. After a first file
                                    // with a date and one value column, selIndex is 2 and the next
                                    // file starts in column C.
                                    if (rbtnByType.Checked)
                                    {
                                        //Write title of ext to second row
                                       
                                        worksheet.Cells[2, selIndex + 1] = series;

                                        if (MultCol(getFileExtension(filename)))
                                        {
                                            //Write header data to first row
                                            for (int i = 1; i < num_columns; i++)
                                            {
                                                // buffer[0] is skipped, since it is the header over
                                                // the date and column A already has one.
                                                worksheet.Cells[3, selIndex + i] = buffer[i];
                                            }
                                        }
                                    }
                                    else if (rbtnBySeries.Checked)
                                    {
                                        // By series, the first multi-column file after
                                        // single-column ones switches the sheet to the four-row
                                        // layout.
                                        if(MultCol(getFileExtension(filename)))
                                        {
                                            worksheet.Cells[2, selIndex + 1] = seriesName(getFileExtension(filename));
                                            if (isMultCol)
                                            {
                                                //Write header data to first row
                                                for (int i = 1; i < num_columns; i++)
                                                {
                                                    worksheet.Cells[3, selIndex + i] = buffer[i];
                                                }
                                            }
                                            else
                                            {
                                                // To switch layouts, a row is inserted at the first
                                                // data row and this file's header goes to row 3.
                                                // "date" moves from A2 to A3, and each earlier
                                                // file's title moves from row 2 to row 3, so all
                                                // titles sit on one row.
                                                isMultCol = true;
                                                //Write header data to first row
                                                //Insert a row above the first row
                                                Excel.Range modRow = ((Excel.Range)worksheet.get_Range("A" + firstDataRow.ToString(), "A" + firstDataRow.ToString())).EntireRow;
                                                modRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);
                                                for (int i = 1; i < num_columns; i++)
                                                {
                                                    worksheet.Cells[3, selIndex + i] = buffer[i];
                                                }

                                                //Move everything else down a row
                                                //Move the date, and single entr variables down a row if it's the first line
                                                worksheet.Cells[2, 1] = "";
                                                worksheet.Cells[3, 1] = "date";

                                                // Columns 2 through selIndex belong to the earlier
                                                // files; copying each value down and clearing row 2
                                                // leaves one title per column.
                                                for (int i = 2; i < selIndex+1; i++)
                                                {
                                                    worksheet.Cells[3, i] = ((Excel.Range)worksheet.Cells[2, i]).get_Value();
                                                    worksheet.Cells[2, i] = "";
                                                    
                                                }

                                            }
                                        }
                                        else if (isMultCol)
                                        {
                                            // Once the sheet uses four rows, a single-column file
                                            // puts its title in row 3 beside the other titles.
                                            worksheet.Cells[3, selIndex + 1] = seriesName(getFileExtension(filename));
                                        }
                                        else
                                        {
                                            worksheet.Cells[2, selIndex + 1] = seriesName(getFileExtension(filename));
                                        }
                                        
                                    }
                                }
                            
                            //This if column writes header data if the has more than one row of header data
                            if (isMultCol)
                                firstDataRow = 4;

                            row_count++;
                        }
                        //Do stuff for second line
                        else if (row_count == 2)
                        {
                            // The second line of each file is skipped. In the four-row layout one
                            // more is added to row_count, so data starts at row 4 instead of 3.
                            row_count++;
                            //isMultCol gets rid of the second line of multcol metafiles
                            row_count = row_count + Convert.ToInt32(isMultCol);
                        }
                        //Do everything else
                        else
                        {
                            // Annual files (period 1) hold a year in the first field. Other
                            // periods hold the year followed by a period number and are handled in
                            // the else branch.
                            if (period.Equals(1))
                            {
                                string[] buffer = line.Split('\t');

                                //Parse date based on if the next line is equal to it

                                string sy = buffer[0];
                                // x_series is the file's extension. For the types listed in
                                // m_periodicities, only the first four characters of the first
                                // field are the year; for other types the whole field is parsed.
                                string x_series = filename.Substring(x + 1);
                                
                                //Check file type and to see if the 4 is a year or next data point
                                if (!Array.IndexOf(m_periodicities, x_series).Equals(-1))
                                {
                                    string annual = sy.Substring(0, 4);
                                    iYr = Convert.ToInt32(annual);
                                }
                                else
                                    iYr = Convert.ToInt32(sy);

                                num_columns = buffer.Length;

                                //Missing data write, based on counter
                                if (selIndex > 0 && row_count.Equals(3 + Convert.ToInt32(isMultCol)))
                                {
                                    //The smallest year should always be the first series
                                    object r;
                                    // Only on a later file's first data line: the first date
                                    // already in column A, at row 3 or 4, is compared with this
                                    // file's first year to line the rows up.
                                    if (isMultCol)
                                    {
                                        r = ((Excel.Range)worksheet.Cells[4, 1]).get_Value();
                                        iYrPrev = Convert.ToInt32(r);
                                    }
                                    else
                                    {
                                        r = ((Excel.Range)worksheet.Cells[3, 1]).get_Value();
                                        iYrPrev = Convert.ToInt32(r);
                                    }
                                        
                                    if (iYr.Equals(iYrPrev))
                                    {
                                            //No missing data write
                                            cName = GetExcelColumnName(selIndex + 1) + "3";
                                    }
                                    else if (iYr > iYrPrev)
                                    {
                                        // When this file starts later, its columns get "x" row by
                                        // row until column A's year is no longer earlier. A cell
                                        // value that cannot be cast to int ends the loop through
                                        // the catch.
                                        do
                                        {
                                            //Current series
                                            for (int j = 1; j < num_columns; j++)
                                            {
                                                worksheet.Cells[row_count, selIndex + j] = "x";
                                            }
                                            row_count++;

                                            try
                                            {
                                                r = ((Excel.Range)worksheet.Cells[row_count, 1]).get_Value();

                                                iYrPrev = (int)r;
                                            }
                                            catch
                                            {
                                                iYrPrev = iYr;
                                            }

                                        } while (iYr > iYrPrev && line != null);
                                    }
                                    else
                                    {
                                        // When this file starts earlier, rows are inserted above
                                        // the existing data and this file's lines are written into
                                        // them, with "x" in the earlier files' columns 2 to
                                        // selIndex. This goes on until its year reaches the first
                                        // year already on the sheet, and the last line read then
                                        // falls through to the normal write.
                                        do
                                        {
                                            //Current series
                                            //Insert a row above the first row
                                            Excel.Range modRow = ((Excel.Range)worksheet.get_Range("A" + row_count.ToString(), "A" + row_count.ToString())).EntireRow;
                                            modRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);

                                            //Move date variables down a row if it's the first line
                                            worksheet.Cells[row_count, 1] = iYr;
                                            for (int j = 2; j <= selIndex; j++)
                                            {
                                                worksheet.Cells[row_count, j] = "x";
                                            }
                                            for (int j = 1; j < num_columns; j++)
                                            {
                                                worksheet.Cells[row_count, selIndex + j] = buffer[j];
                                            }
                                            row_count++;
                                            line = sr.ReadLine();
                                            // At the end of the file nothing is left to write.
                                            if (line == null) break;
                                            buffer = line.Split('\t');
                                            sy = buffer[0];
                                            iYr = Convert.ToInt32(sy);
                                            num_columns = buffer.Length;

                                        } while (iYr < iYrPrev && line != null);
                                        // continue re-tests the while condition, and ReadLine
                                        // keeps returning null at the end of the file, so the file
                                        // loop ends.
                                        if (line == null) continue;
                                    }
                                }    
                                // The first file writes the year in column A and its values from
                                // column B on; the extra 1 added to j shifts them past the date
                                // column.
                                if (selIndex.Equals(0))
                                {
                                    worksheet.Cells[row_count, 1] = iYr;
                                    for (int j = 1; j < num_columns; j++)
                                    {
                                        worksheet.Cells[row_count, selIndex + j + 1] = buffer[j];
                                    }
                                }
                                else
                                {
                                    // A later file writes the date only when column A is empty,
                                    // which happens for rows past the end of every earlier file.
                                    for (int j = 1; j < num_columns; j++)
                                    {
                                        worksheet.Cells[row_count, selIndex + j] = buffer[j];
                                    }

                                    //Check for presense of date.....
                                    Excel.Range yearCell = (Excel.Range)worksheet.Cells[row_count, 1];
                                    object yearNCell = yearCell.Value2;
                                    //If the year is empty write the date.
                                    if (yearNCell == null)
                                    {
                                        worksheet.Cells[row_count, 1] = iYr;
                                    }
                                }

                                row_count++;
                            } 
                            else
                            {
                                // For periodic files the first field is year then period, so
                                // "199003" gives 1990 and 3. The period number is stored as the
                                // month of a DateTime, so quarter 3 becomes 1 March 1990, and the
                                // files are compared by these dates.
                                string[] buffer = line.Trim().Split('\t');
                                //Parse date
                                string sy1 = buffer[0].Substring(0,4);
                                string sm = buffer[0].Substring(4);
                                iYr = Convert.ToInt32(sy1);
                                iMo = Convert.ToInt32(sm);
                                DateTime dt = new DateTime(iYr, iMo, 1);
                                num_columns = buffer.Length;

                                //If the date is missing
                                if (selIndex > 0 && row_count.Equals(3+Convert.ToInt32(isMultCol)))
                                {
                                    //The smallest year should always be the first series
                                    object r;
                                    // The casts expect the first date cell in column A to read
                                    // back as a DateTime, as written there by the first file.
                                    if (isMultCol)
                                    {
                                        r = ((Excel.Range)worksheet.Cells[4, 1]).get_Value();
                                        dPrev = (DateTime)r;

                                    }
                                    else
                                    {
                                        r = ((Excel.Range)worksheet.Cells[3, 1]).get_Value();
                                        dPrev = (DateTime)r;
                                    }
                                    if (dt.Equals(dPrev))
                                    {
                                        //No missing data write
                                        cName = GetExcelColumnName(selIndex + 1) + "3";
                                    }
                                    else if (dt > dPrev)
                                    {
                                        // Worked example: column A starts at January 1990 in row 3
                                        // and this file starts in March 1990. Rows 3 and 4 get "x"
                                        // in its columns, row_count reaches 5, where column A
                                        // holds March, and the loop ends, so the line is written
                                        // at row 5.
                                        do
                                        {
                                            for (int j = 1; j < num_columns; j++)
                                            {
                                                worksheet.Cells[row_count, selIndex + j] = "x";
                                            }
                                            row_count++;
                                            try
                                            {
                                                r = ((Excel.Range)worksheet.Cells[row_count, 1]).get_Value();

                                                dPrev = (DateTime)r;
                                            }
                                            catch
                                            {
                                                dPrev = dt;
                                            }

                                        } while (dt > dPrev && line != null);
                                    }
                                    else
                                    {
                                        // This is the dated version of the row-insert loop. The
                                        // date of the next line is parsed after the current row is
                                        // written.
                                        do
                                        {
                                            //Current series
                                            //Insert a row above the first row
                                            Excel.Range modRow = ((Excel.Range)worksheet.get_Range("A" + row_count.ToString(), "A" + row_count.ToString())).EntireRow;
                                            modRow.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);

                                            //Move date variables down a row if it's the first line
                                            worksheet.Cells[row_count, 1] = dt;
                                            for (int j = 2; j <= selIndex; j++)
                                            {
                                                worksheet.Cells[row_count, j] = "x";
                                            }
                                            for (int j = 1; j < num_columns; j++)
                                            {
                                                worksheet.Cells[row_count, selIndex + j] = buffer[j];
                                            }
                                            row_count++;
                                            line = sr.ReadLine();
                                            if (line == null) break;
                                            buffer = line.Split('\t');
                                            sy1 = buffer[0].Substring(0, 4);
                                            sm = buffer[0].Substring(4);
                                            iYr = Convert.ToInt32(sy1);
                                            iMo = Convert.ToInt32(sm);
                                            dt = new DateTime(iYr, iMo, 1);

                                        } while (dt < dPrev && line != null);
                                        if (line == null) continue;
                                    }
                                }   
                                //First file
                                if (selIndex.Equals(0))
                                {
                                    // Dates go into column A as DateTime values and are shown with
                                    // the mmm-yyyy format set once the sheet is done.
                                    worksheet.Cells[row_count, 1] = dt;

                                    for (int j = 1; j < num_columns; j++)
                                    {
                                        worksheet.Cells[row_count, selIndex + j + 1] = buffer[j];
                                    }
                                }
                                else
                                {
                                    for (int j = 1; j < num_columns; j++)
                                    {
                                        worksheet.Cells[row_count, selIndex + j] = buffer[j];
                                    }

                                    //Check for presense of date.....
                                    Excel.Range dCell = (Excel.Range)worksheet.Cells[row_count, 1];
                                    object dNCell = dCell.Value2;
                                    //If the year is empty write the date.
                                    if (dNCell == null)
                                    {
                                        worksheet.Cells[row_count, 1] = dt;
                                    }
                                }
                                row_count++;
                            }
                        }//Done with everything but first row
                    }

                    // Each file's data columns get two decimals. The first file's columns are 2 to
                    // num_columns. A later file's are selIndex + 1 to selIndex + num_columns - 1,
                    // computed before selIndex moves.
                    if (selIndex.Equals(0))
                    {
                        for (int i = 1; i < num_columns; i++)
                        {
                            column = ((Excel.Range)worksheet.Cells[2, selIndex + i+1]);
                            column.EntireColumn.NumberFormat = "0.00";
                        }
                    }
                    else
                    {
                        for (int i = 1; i < num_columns; i++)
                        {
                            column = ((Excel.Range)worksheet.Cells[2, selIndex + i]);
                            column.EntireColumn.NumberFormat = "0.00";
                        }
                    }

                    // selIndex becomes the last column used so far. A first file with 3 fields
                    // takes columns A to C, making selIndex 3; a second file with 2 fields adds
                    // column D, making it 4.
                    if (selIndex > 0)
                    {
                        selIndex = selIndex + num_columns - 1;
                    }
                    else
                        selIndex += num_columns;

                    sr.Close();
                    // Passes the 1-based count of files written so far, across all sheets, to the
                    // progress form.
                    progressForm.UpdateProgress(fileCounter);
                    fileCounter++;

                    //Nextcolumn
                    confMsg = confMsg + filename + "\n";
                }
                // period holds the value from the last file written on this sheet, and it decides
                // the format of the whole date column.
                dateColumn = ((Excel.Range)worksheet.Cells[2, 1]);

                if (period.Equals(1))
                {
                    dateColumn.EntireColumn.NumberFormat = "General";
                }
                else
                {
                    //set date column to the correct format
                    dateColumn.EntireColumn.NumberFormat = "mmm-yyyy";
                }
                //Insert a column
                if (period.Equals(4) || period.Equals(2))
                {
                    // Quarterly and semiannual sheets get text labels instead of dates. A column
                    // is inserted at A, pushing the dates into B, labels are built from each date,
                    // and column B is then deleted. On a quarterly sheet, 1 March 1990 gives month
                    // 3 and so "Q3-1990".
                    Excel.Range newFirstColumn = worksheet.get_Range("A1", misValue);
                    newFirstColumn.EntireColumn.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, misValue);

                    int rowNumber = 3;
                    if (isMultCol)
                        rowNumber = 4;
                    worksheet.Cells[rowNumber - 1, 1] = "date";
                    //Loop until a blank line is found
                    if (period.Equals(2))
                    {
                        // Walks down column B until the first empty cell.
                        while (((Excel.Range)worksheet.Cells[rowNumber, 2]).Value2 != null)
                        {
                            DateTime mcell = (DateTime)((Excel.Range)worksheet.Cells[rowNumber, 2]).get_Value();
                            iYr = mcell.Year;
                            series = iYr.ToString();
                            iMo = mcell.Month;
                            worksheet.Cells[rowNumber, 1] = "P" + iMo + "-" + series;
                            rowNumber++;
                        }
                    }
                    else if (period.Equals(4))
                    {
                        while (((Excel.Range)worksheet.Cells[rowNumber, 2]).Value2 != null)
                        {
                            DateTime mcell = (DateTime)((Excel.Range)worksheet.Cells[rowNumber, 2]).get_Value();
                            iYr = mcell.Year;
                            series = iYr.ToString();
                            iMo = mcell.Month;
                            worksheet.Cells[rowNumber, 1] = "Q" + iMo + "-" + series;
                            rowNumber++;
                        }
                        
                    }

                    //Remove the and insert the column data
                    Excel.Range workSheet_range = worksheet.get_Range("B1", misValue);
                    workSheet_range.EntireColumn.Delete(misValue);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(workSheet_range);
                }

                // Releases this sheet's COM wrapper before the next sheet is made; the same
                // variable is reassigned on the next pass.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(worksheet);

            }

            //Save the file
            try
            {
                // SaveAs writes to the path picked in goButton_Click, in the format of its
                // extension. If the save fails, for example because the file is open in Excel, the
                // catch shows a message and closes the workbook without saving it.
                excelApp.ActiveWorkbook.SaveAs(saveFile, getFileExtension(saveFile).Equals("xls") ? Excel.XlFileFormat.xlExcel8 : Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);

                //Must dispose or the object won't let go of the file!!!!
                System.GC.Collect();
                // Collecting and then waiting for finalizers lets runtime wrappers release their
                // Excel objects before the workbook and application are closed.
                System.GC.WaitForPendingFinalizers();

                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(dateColumn);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(column);
                workbook.Close(Type.Missing,
                     Type.Missing, Type.Missing);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(workbook);
                excelApp.Quit();
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(excelApp);

                Console.ReadLine();
                MessageBox.Show(confMsg,
                            "Success", MessageBoxButtons.OK,
                            MessageBoxIcon.None);
                // The progress form belongs to the UI thread, so this worker closes it through
                // BeginInvoke, which ends ShowDialog in goButton_Click.
                progressForm.BeginInvoke((Action)(() => progressForm.Close()));
                isSaved2Excel = true;
            }
            catch
            {
                MessageBox.Show("Error in writing the Excel File. Make sure the Excel file you " +
                                "are trying to save to is not open.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                workbook.Close(false, misValue, misValue);
                excelApp.Quit();
                releaseObject(workbook);
                releaseObject(excelApp);
                progressForm.BeginInvoke((Action)(() => progressForm.Close()));
            }
            //Open the file
            if (cbxViewFile.Checked && isSaved2Excel)
            {
                // Opens the saved workbook through the shell; the path is quoted so that spaces in
                // it stay part of one argument.
                Process p = new Process();
                p.StartInfo.FileName = "Excel";
                p.StartInfo.Arguments = ('"' + saveFile.ToString() + '"');
                p.StartInfo.UseShellExecute = true;

                p.Start();
            }
        }

        //Determine the periodicity of a data file from the first dates
        public static int findPeriod(string aFile)
        {
            // Works out the period from up to five data lines after the two header lines. A first
            // field of four characters means annual and returns 1 at once. Otherwise the digits
            // after the year are taken as the period number, and the largest one decides: above 4
            // gives 12, 3 or 4 gives 4, 1 or 2 gives 2, and no data lines give 1. For quarters 1,
            // 2, 3, 4, 1 the largest is 4, so the result is 4.
            int[] months = new int[5];
            int count = 0;
            using (StreamReader sr = new StreamReader(aFile))
            {
                //Skip the two header lines
                string line = sr.ReadLine();
                line = sr.ReadLine();
                // count < 5 is tested after ReadLine, so at most five data lines are stored and
                // the array stays in bounds.
                while ((line = sr.ReadLine()) != null && count < 5)
                {
                    string[] buffer = line.Split('\t');
                    if (buffer[0].Length.Equals(4))
                    {
                        return 1;
                    }
                    int year = Convert.ToInt32(buffer[0].Substring(0, 4));
                    int month = Convert.ToInt32(buffer[0].Substring(4));
                    months[count] = month;
                    count++;
                }
            }
            int maxMonth = months.Max();
            if (maxMonth > 4)
                return 12;
            else if (maxMonth.Equals(0))
                return 1;
            else if (maxMonth < 3)
                return 2;
            else
                return 4;
        }

        //Parse meta file for each Excel workbook
        private bool ParseMetaFile(string pMetaFile, bool isDTA)
        {
            // Reads a metafile in which each line names an input file and optionally an output
            // file, and appends one entry per line to each of the four metafile lists. Names
            // without a folder get the metafile's own folder, and every stored directory ends with
            // a backslash. On a missing file or a failing line it shows a message and returns
            // false; lines read before the failing one stay in the lists.
            System.IO.FileInfo fi;
            try
            {
                fi = new System.IO.FileInfo(pMetaFile);
                if (!fi.Exists)
                {
                    MessageBox.Show("Metafile " + pMetaFile + " does not exist.");
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot read metafile " + pMetaFile);
                return false;
            }

            string pInputFile = "";
            string pOutputFile = "";
            string pInputDirectory = "";
            string pOutputDirectory = "";
            // pDirectory keeps the trailing backslash, so C:\data\list.mta gives C:\data\.
            string pDirectory = pMetaFile.Substring(0, pMetaFile.LastIndexOf(@"\") + 1);
            int linesProcessed = 1;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(pMetaFile))
            {
                try
                {
                    string aLine;
                    aLine = sr.ReadLine();

                    while (aLine != null)
                    {
                        aLine = aLine.Trim();
                        //If there is no space, then no - spec file was given.
                        if (aLine.IndexOf(" ") == -1)
                        {
                            // A single token is both input and output. Quotes are stripped, and a
                            // path is split at its last backslash into name and folder.
                            aLine = aLine.Replace("\"", "");
                            if (aLine.IndexOf(@"\") > -1)
                            {
                                //User typed the entire path
                                pInputFile = aLine.Substring(aLine.LastIndexOf(@"\") + 1);
                                pOutputFile = pInputFile;
                                //Store the path
                                pInputDirectory = aLine.Substring(0, aLine.LastIndexOf(@"\") + 1);
                                pOutputDirectory = pInputDirectory;
                            }
                            else
                            {
                                pInputFile = aLine;
                                pOutputFile = aLine;
                                pInputDirectory = pDirectory;
                                pOutputDirectory = pDirectory;
                            }
                        }

                        else
                        {
                            //Parse the file name
                            //If the first character is a quote, then we have a space in the input file name.
                            if (aLine.StartsWith("\""))
                            {
                                // A leading quote means the input name may hold spaces, so the
                                // name runs to the next quote. Worked example: "C:\x y\s1" C:\o\r1
                                // gives input s1 in C:\x y\ and output r1 in C:\o\.
                                string inputFile = aLine.Substring(0, aLine.IndexOf("\"", 1) + 1);
                                //If the is settled already, then there's no - spec file, and possibly no output file.
                                if (inputFile.Equals(aLine))
                                {
                                    inputFile = inputFile.Replace("\"", "");
                                    if (inputFile.IndexOf(@"\") > -1)
                                    {
                                        //Full file path, store it and then cut it.
                                        pInputFile = inputFile.Substring(inputFile.LastIndexOf(@"\") + 1);
                                        pOutputFile = pInputFile;

                                        pInputDirectory = inputFile.Substring(0, inputFile.LastIndexOf(@"\") + 1);
                                        pOutputDirectory = pInputDirectory;
                                    }
                                    else
                                    {
                                        pInputFile = inputFile;
                                        pOutputFile = inputFile;
                                        pInputDirectory = pDirectory;
                                        pOutputDirectory = pDirectory;
                                    }
                                }
                                else
                                {
                                    string outputFile = aLine.Remove(0, inputFile.Length).Trim();
                                    outputFile = outputFile.Replace("\"", "");
                                    inputFile = inputFile.Replace("\"", "");
                                    if (inputFile.IndexOf(@"\") > -1)
                                    {
                                        pInputFile = inputFile.Substring(inputFile.LastIndexOf(@"\") + 1);
                                        pInputDirectory = inputFile.Substring(0, inputFile.LastIndexOf(@"\") + 1);
                                    }
                                    else
                                    {
                                        pInputFile = inputFile;
                                        pInputDirectory = pDirectory;
                                    }
                                    if (outputFile.IndexOf(@"\") > -1)
                                    {
                                        pOutputFile = outputFile.Substring(outputFile.LastIndexOf(@"\") + 1);
                                        pOutputDirectory = outputFile.Substring(0, outputFile.LastIndexOf(@"\") + 1);
                                    }
                                    else
                                    {
                                        pOutputFile = outputFile;
                                        pOutputDirectory = pDirectory;
                                    }
                                }
                            }
                            // No space in input file name.
                            else
                            {
                                // Without quotes the line splits at the first space, so "s1 r1"
                                // gives input s1 and output r1, both in the metafile's folder.
                                string inputFile = aLine.Substring(0, aLine.IndexOf(" ") + 1).TrimEnd();
                                string outputFile = aLine.Substring(aLine.IndexOf(" ")).Trim();
                                outputFile = outputFile.Replace("\"", "");
                                if (inputFile.IndexOf(@"\") > -1)
                                {
                                    pInputFile = inputFile.Substring(inputFile.LastIndexOf(@"\") + 1);
                                    pInputDirectory = inputFile.Substring(0, inputFile.LastIndexOf(@"\") + 1);
                                }
                                else
                                {
                                    pInputFile = inputFile;
                                    pInputDirectory = pDirectory;
                                }
                                if (outputFile.IndexOf(@"\") > -1)
                                {
                                    pOutputFile = outputFile.Substring(outputFile.LastIndexOf(@"\") + 1);
                                    pOutputDirectory = outputFile.Substring(0, outputFile.LastIndexOf(@"\") + 1);
                                }
                                else
                                {
                                    pOutputFile = outputFile;
                                    pOutputDirectory = pDirectory;
                                }
                            }
                        }
                        // For isDTA the input's extension is cut off, and the output's too when it
                        // has a dot.
                        if (isDTA)
                        {
                            pInputFile = pInputFile.Substring(0, pInputFile.LastIndexOf("."));
                            if (pOutputFile.IndexOf(".") > -1)
                                pOutputFile = pOutputFile.Substring(0, pOutputFile.LastIndexOf("."));
                        }

                        // The four Add calls keep the lists index-aligned: entry i of each
                        // describes the same line across all metafiles parsed since the last
                        // clear.
                        alMetaFilesIn.Add(pInputFile);
                        alMetaFilesOut.Add(pOutputFile);
                        alMetaDirectoriesIn.Add(pInputDirectory);
                        alMetaDirectoriesOut.Add(pOutputDirectory);

                        aLine = sr.ReadLine();
                        linesProcessed++;
                    } // end while
                } // end try
                catch
                {
                    MessageBox.Show("There was a problem reading line " + linesProcessed + " of your metafile.");
                    return false;
                }// end catch
            } // end using
            return true;
        }

        /// <summary>
        /// Maps an output extension to its description; PopulateFileTypeList shows these texts and
        /// seriesExt turns them back. Keys are exact and lowercase, matching getFileExtension's
        /// output, and an unknown extension gives "Sheet1".
        /// </summary>
        public static string seriesName(string ext)
        {
            switch (ext)
            {
                case "a1":
                    return "Original Series";
                case "a2":
                    return "Prior Adjustment Factors";
                case "a3":
                    return "Prior Adjusted Series";
                case "a18":
                    return "Calendar Adjusted Series";
                case "a19":
                    return "Outlier Adjusted Series";
                case "b1":
                    return "Prior Adjusted Original Series";
                case "d11":
                    return "Final Seasonally Adjusted Series";
                case "ref":
                    return "Regression Effects";
                case "rsd":
                    return "Residuals";
                case "fct":
                    return "Forecasts";
                case "ftr":
                    return "Transformed Forecasts";
                case "fvr":
                    return "Forecast Variances";
                case "che":
                    return "Change Estimates";
                case "chr":
                    return "Change Revisions";
                case "fce":
                    return "Forecast Errors";
                case "fch":
                    return "Forecast History";
                case "lkh":
                    return "Likelihood History";
                case "sae":
                    return "Seasonal Adjustment Estimates";
                case "sar":
                    return "Seasonal Adjustment Revisions";
                case "tce":
                    return "Trend Change Estimates";
                case "tcr":
                    return "Trend Change Revisions";
                case "tre":
                    return "Trend Estimates";
                case "trr":
                    return "Trend Revisions";
                case "fts":
                    return "Final Outlier Tests";
                case "ao":
                    return "Additive Outlier Component";
                case "hol":
                    return "Holiday Component";
                case "ls":
                    return "Level Shift";
                case "otl":
                    return "Outlier";
                case "rmx":
                    return "Regression Matrix";
                case "td":
                    return "Trading Day";
                case "chs":
                    return "Change Spans";
                case "sfs":
                    return "SF Spans";
                case "ycs":
                    return "Y Change Spans";
                case "trn":
                    return "Transformed Series";
                case "c1":
                    return "Modified Original Series, C Iteration";
                case "d1":
                    return "Modified Original Series, D Iteration";
                case "d16":
                    return "Combined Adjustment Factors";
                case "e18":
                    return "Final Adjustment Ratios";
                case "d18":
                    return "Combined Calendar Adjustment Factors";
                case "e8":
                    return "Percent Change in Original Series Adjusted for Calendar Factors";
                case "chl":
                    return "Combined Holiday";
                case "c20":
                    return "Final Extreme Value Adjustment Factors";
                case "b20":
                    return "Preliminary Extreme Value Adjustment Factors, B Iteration";
                case "d13":
                    return "Final Irregular Component";
                case "iao":
                    return "Irregular Adjusted for Additive Outliers";
                case "b13":
                    return "Irregular Component, B Iteration";
                case "c13":
                    return "Irregular Component, C Iteration";
                case "c17":
                    return "Final Weights for Irregular Component";
                case "b17":
                    return "Preliminary Weights for Irregular Component, B Iteration";
                case "f1":
                    return "MCD Moving Average";
                case "e3":
                    return "Modified Irregular Series";
                case "e1":
                    return "Original Data Modified for Extremes";
                case "e2":
                    return "Modified Seasonally Adjusted Series";
                case "c4":
                    return "Modified SI Ratios, C Iteration";
                case "d4":
                    return "Modified SI Ratios, D Iteration";
                case "e5":
                    return "Percent Change in the Original Series";
                case "d9":
                    return "Final Replacement Values for SI Ratios";
                case "e11":
                    return "Seasonally Adjusted Series with Alternative Extreme Value Modification";
                case "e6":
                    return "Percent Change in Seasonally Adjusted Series";
                case "b11":
                    return "Seasonally Adjusted Series, B Iteration";
                case "b6":
                    return "Preliminary Seasonally Adjusted Series, B6";
                case "c11":
                    return "Seasonally Adjusted Series, C Iteration";
                case "c6":
                    return "Preliminary Seasonally Adjusted Series, C6";
                case "d6":
                    return "Preliminary Seasonally Adjusted Series, D6";
                case "d10":
                    return "Final Seasonal Factors";
                case "b10":
                    return "Seasonal Factors B10";
                case "b5":
                    return "Preliminary Seasonal Factors, B Iteration";
                case "c10":
                    return "Seasonal Factors, C Iteration";
                case "c5":
                    return "Preliminary Seasonal Factors, C Iteration";
                case "d5":
                    return "Preliminary Seasonal Factors, D Iteration";
                case "b3":
                    return "Unmodified SI ratios, B3";
                case "b8":
                    return "Unmodified SI ratios, B8";
                case "tad":
                    return "Total Adjustment Factors";
                case "d12":
                    return "Final Trend Cycle";
                case "tal":
                    return "Trendadjls";
                case "b2":
                    return "Preliminary Trend Cycle, B2";
                case "b7":
                    return "Preliminary Trend Cycle, B7";
                case "c2":
                    return "Preliminary Trend Cycle, C2";
                case "c7":
                    return "Preliminary Trend Cycle, C7";
                case "e7":
                    return "Percent Change in Final Trend Cycle";
                case "d2":
                    return "Preliminary Trend Cycle, D2";
                case "d7":
                    return "Preliminary Trend Cycle, D7";
                case "d8":
                    return "Final Unmodified SI ratios";
                case "e4":
                    return "Ratios of Annual Totals";
                case "d8b":
                    return "Final Unmodified SI ratios, with labels for outliers and extreme values";
                case "bct":
                    return "Backcasts";
                case "btr":
                    return "Transformed Backcasts";
                case "s12":
                    return "Final SEATS Trend Component";
                case "s10":
                    return "Final SEATS Seasonal Component";
                case "s13":
                    return "Final SEATS Irregular Component";
                case "s14":
                    return "Final SEATS Transitory Component";
                case "s11":
                    return "Final SEATS Seasonal Adjustment Component";
                case "s16":
                    return "Final SEATS Combined Adjustment Factors";
                case "s18":
                    return "Final SEATS Adjustment Ratio";
                case "tfd":
                    return "Forecast of Trend Component";
                case "sfd":
                    return "Forecast of Seasonal Component";
                case "ofd":
                    return "Forecast of Series Component";
                case "afd":
                    return "Forecast of Final SEATS Seasonal Adjustment";
                case "yfd":
                    return "Forecast of Transitory Component";
                case "sec":
                    return "Final SEATS Seasonal Adjustment with Constant Term";
                case "stc":
                    return "Final SEATS Trend Component with Constant Term";
                case "sta":
                    return "Total Adjustment Factors for SEATS Seasonal Adjustment";
                case "dsa":
                    return "Fully Differenced Transformed SEATS Seasonal Adjustment";
                case "dtr":
                    return "Fully Differenced Transformed SEATS Trend";
                case "ssm":
                    return "Seasonal-Period-Length Sums of Final SEATS Seasonal Component";
                case "cyc":
                    return "Cycle Component";
                case "ltt":
                    return "Long Term Trend";
                case "pss":
                    return "Final Seasonal Factors, as percentage";
                case "psi":
                    return "Final Irregular Component, as percentage";
                case "psc":
                    return "Final Transitory Component, as percentage";
                case "psa":
                    return "Combined Adjustment Factors, as percentage";
                default:
                    return "Sheet1";
            }
        }
        /// <summary>
        /// Returns a shorter text, each at most 31 characters, for a set of extensions, and
        /// seriesName's text for all others. Only by-type sheet names use it; cell titles use
        /// seriesName.
        /// </summary>
        public static string seriesName31(string ext)
        {
            switch (ext)
            {
                case "b11":
                    return "Seasonally Adj Series, B Iter";
                case "b13":
                    return "Irregular Component, B Iter";
                case "b17":
                    return "Prelim weights Irr Comp, B";
                case "b20":
                    return "Prelim Ext Val Adj Factors, B";
                case "b5":
                    return "Prelim Seas Factors, B Iter";
                case "b6":
                    return "Prelim Seas Adj Series, B6";
                case "c1":
                    return "Mod Original Series, C Iter";
                case "c11":
                    return "Seasonally Adj series, C Iter";
                case "c13":
                    return "Irregular Component, C Iter";
                case "c17":
                    return "Final Weights for Irr Comp";
                case "c20":
                    return "Final Extreme Value Adj Fctrs";
                case "c5":
                    return "Prelim Seas Factors, C Iter";
                case "c6":
                    return "Prelim Seas Adj Series, C6";
                case "d1":
                    return "Mod Original Series, D Iter";
                case "d11":
                    return "Final Seasonally Adj Series";
                case "d18":
                    return "Combined Calendar Adj Factors";
                case "d5":
                    return "Prelim Seas Factors, D Iter";
                case "d6":
                    return "Prelim Seas Adj Series, D6";
                case "d8b":
                    return "Final Unmod SI ratios, labelled";
                case "d9":
                    return "Final SI Ratio Replace Vals";
                case "e1":
                    return "Original Mod for Extremes";
                case "e11":
                    return "Seas Adj with Alt Ext Value Mod";
                case "e2":
                    return "Mod Seasonally Adj Series";
                case "e5":
                    return "% Change in  Original Series";
                case "e6":
                    return "% Change in Seas Adj Series";
                case "e7":
                    return "% Change in Final Trend Cycle";
                case "e8":
                    return "%Chng, Calendar Adj Series";
                case "iao":
                    return "Irr Adj for Additive Outliers";
                case "c4":
                    return "Modified SI Ratios, C Iter";
                case "d4":
                    return "Modified SI Ratios, D Iter";
                case "b1":
                    return "Prior Adj Original Series";
                default:
                    return seriesName(ext);

            }
        }
        /// <summary>
        /// Inverse of seriesName: maps a description shown in fileList back to its extension for
        /// building file paths. The texts must match seriesName's exactly, and an unmatched text
        /// returns "Sheet1".
        /// </summary>
        public static string seriesExt(string description)
        {
            switch (description)
            {
                case "Original Series":
                    return "a1";
                case "Prior Adjustment Factors":
                    return "a2";
                case "Prior Adjusted Series":
                    return "a3";
                case "Calendar Adjusted Series":
                    return "a18";
                case "Outlier Adjusted Series":
                    return "a19";
                case "Prior Adjusted Original Series":
                    return "b1";
                case "Final Seasonally Adjusted Series":
                    return "d11";
                case "Regression Effects":
                    return "ref";
                case "Residuals":
                    return "rsd";
                case "Forecasts":
                    return "fct";
                case "Transformed Forecasts":
                    return "ftr";
                case "Forecast Variances":
                    return "fvr";
                case "Change Estimates":
                    return "che";
                case "Change Revisions":
                    return "chr";
                case "Forecast Errors":
                    return "fce";
                case "Forecast History":
                    return "fch";
                case "Likelihood History":
                    return "lkh";
                case "Seasonal Adjustment Estimates":
                    return "sae";
                case "Seasonal Adjustment Revisions":
                    return "sar";
                case "Trend Change Estimates":
                    return "tce";
                case "Trend Change Revisions":
                    return "tcr";
                case "Trend Estimates":
                    return "tre";
                case "Trend Revisions":
                    return "trr";
                case "Final Outlier Tests":
                    return "fts";
                case "Additive Outlier Component":
                    return "ao";
                case "Holiday Component":
                    return "hol";
                case "Level Shift":
                    return "ls";
                case "Outlier":
                    return "otl";
                case "Regression Matrix":
                    return "rmx";
                case "Trading Day":
                    return "td";
                case "Change Spans":
                    return "chs";
                case "SF Spans":
                    return "sfs";
                case "Y Change Spans":
                    return "ycs";
                case "Transformed Series":
                    return "trn";
                case "Modified Original Series, C Iteration":
                    return "c1";
                case "Modified Original Series, D Iteration":
                    return "d1";
                case "Combined Adjustment Factors":
                    return "d16";
                case "Final Adjustment Ratios":
                    return "e18";
                case "Combined Calendar Adjustment Factors":
                    return "d18";
                case "Percent Change in Original Series Adjusted for Calendar Factors":
                    return "e8";
                case "Combined Holiday":
                    return "chl";
                case "Final Extreme Value Adjustment Factors":
                    return "c20";
                case "Preliminary Extreme Value Adjustment Factors, B Iteration":
                    return "b20";
                case "Final Irregular Component":
                    return "d13";
                case "Irregular Adjusted for Additive Outliers":
                    return "iao";
                case "Irregular Component, B Iteration":
                    return "b13";
                case "Irregular Component, C Iteration":
                    return "c13";
                case "Final Weights for Irregular Component":
                    return "c17";
                case "Preliminary Weights for Irregular Component, B Iteration":
                    return "b17";
                case "MCD Moving Average":
                    return "f1";
                case "Modified Irregular Series":
                    return "e3";
                case "Original Data Modified for Extremes":
                    return "e1";
                case "Modified Seasonally Adjusted Series":
                    return "e2";
                case "Modified SI Ratios, C Iteration":
                    return "c4";
                case "Modified SI Ratios, D Iteration":
                    return "d4";
                case "Percent Change in the Original Series":
                    return "e5";
                case "Final Replacement Values for SI Ratios":
                    return "d9";
                case "Seasonally Adjusted Series with Alternative Extreme Value Modification":
                    return "e11";
                case "Percent Change in Seasonally Adjusted Series":
                    return "e6";
                case "Seasonally Adjusted Series, B Iteration":
                    return "b11";
                case "Preliminary Seasonally Adjusted Series, B6":
                    return "b6";
                case "Seasonally Adjusted Series, C Iteration":
                    return "c11";
                case "Preliminary Seasonally Adjusted Series, C6":
                    return "c6";
                case "Preliminary Seasonally Adjusted Series, D6":
                    return "d6";
                case "Final Seasonal Factors":
                    return "d10";
                case "Seasonal Factors B10":
                    return "b10";
                case "Preliminary Seasonal Factors, B Iteration":
                    return "b5";
                case "Seasonal Factors, C Iteration":
                    return "c10";
                case "Preliminary Seasonal Factors, C Iteration":
                    return "c5";
                case "Preliminary Seasonal Factors, D Iteration":
                    return "d5";
                case "Unmodified SI ratios, B3":
                    return "b3";
                case "Unmodified SI ratios, B8":
                    return "b8";
                case "Total Adjustment Factors":
                    return "tad";
                case "Final Trend Cycle":
                    return "d12";
                case "Trendadjls":
                    return "tal";
                case "Preliminary Trend Cycle, B2":
                    return "b2";
                case "Preliminary Trend Cycle, B7":
                    return "b7";
                case "Preliminary Trend Cycle, C2":
                    return "c2";
                case "Preliminary Trend Cycle, C7":
                    return "c7";
                case "Percent Change in Final Trend Cycle":
                    return "e7";
                case "Preliminary Trend Cycle, D2":
                    return "d2";
                case "Preliminary Trend Cycle, D7":
                    return "d7";
                case "Final Unmodified SI ratios":
                    return "d8";
                case "Ratios of Annual Totals":
                    return "e4";
                case "Final Unmodified SI ratios, with labels for outliers and extreme values":
                    return "d8b";
                case "Backcasts":
                    return "bct";
                case "Transformed Backcasts":
                    return "btr";
                case "Final SEATS Trend Component":
                    return "s12";
                case "Final SEATS Seasonal Component":
                    return "s10";
                case "Final SEATS Irregular Component":
                    return "s13";
                case "Final SEATS Transitory Component":
                    return "s14";
                case "Final SEATS Seasonal Adjustment Component":
                    return "s11";
                case "Final SEATS Combined Adjustment Factors":
                    return "s16";
                case "Final SEATS Adjustment Ratio":
                    return "s18";
                case "Forecast of Trend Component":
                    return "tfd";
                case "Forecast of Seasonal Component":
                    return "sfd";
                case "Forecast of Series Component":
                    return "ofd";
                case "Forecast of Final SEATS Seasonal Adjustment":
                    return "afd";
                case "Forecast of Transitory Component":
                    return "yfd";
                case "Final SEATS Seasonal Adjustment with Constant Term":
                    return "sec";
                case "Final SEATS Trend Component with Constant Term":
                    return "stc";
                case "Total Adjustment Factors for SEATS Seasonal Adjustment":
                    return "sta";
                case "Fully Differenced Transformed SEATS Seasonal Adjustment":
                    return "dsa";
                case "Fully Differenced Transformed SEATS Trend":
                    return "dtr";
                case "Seasonal-Period-Length Sums of Final SEATS Seasonal Component":
                    return "ssm";
                case "Cycle Component":
                    return "cyc";
                case "Long Term Trend":
                    return "ltt";
                case "Final Seasonal Factors, as percentage":
                    return "pss";
                case "Final Irregular Component, as percentage":
                    return "psi";
                case "Final Transitory Component, as percentage":
                    return "psc";
                case "Combined Adjustment Factors, as percentage":
                    return "psa";
                default:
                    return "Sheet1";

            }
        }
        /// <summary>
        /// Returns the lowercased text after the last dot. A dot at position 0 or at the end gives
        /// an empty string, so ".udg" and "file." both return "".
        /// </summary>
        public static string getFileExtension(string f)
        {
            string ext = "";
            int j = f.LastIndexOf('.');
            if ((j > 0) && (j < f.Length - 1))
            {
                ext = f.Substring(j + 1).ToLower();
            }
            return ext;
        }
        /// <summary>
        /// Appends the new extension when there is none; otherwise String.Replace swaps every
        /// occurrence of the dotted old extension in the text. For example, "gdp.a1" with "xls"
        /// gives "gdp.xls".
        /// </summary>
        public static string renameFileExtension(string source, string newExtension)
        {
            string target;
            // Pick out the old extension using
            // the getFileExtension function from above.
            string currentFileExtension = getFileExtension(source);
            string oldExtension = "." + currentFileExtension;
            // Replace the old extension with the new one.

            if (currentFileExtension.Equals(""))
            {
                target = source + "." + newExtension;
            }
            else
            {
                target = source.Replace(oldExtension, "." + newExtension);
            }
            return target;
        }

        /// <summary>
        /// Returns a new array one shorter without the entry at index, copying the parts before and
        /// after it. For length 3 and index 1, entries 0 and 2 become entries 0 and 1.
        /// </summary>
        public static System.Collections.ArrayList[] RemoveAt(System.Collections.ArrayList[] source, int index)
        {
            System.Collections.ArrayList[] @new = new System.Collections.ArrayList[source.Length - 1];
            if (index > 0)
                System.Array.Copy(source, 0, @new, 0, index);

            if (index < source.Length - 1)
                System.Array.Copy(source, index + 1, @new, index, source.Length - index - 1);

            return @new;
        }

        //Methods for Excel
        //Release the objects to avoid memory leakage
        private void releaseObject(object obj)
        {
            // Releases one reference on a COM wrapper and forces a garbage collection either way,
            // and a failed release is shown to the user in a message box. Setting obj to null
            // clears only the parameter; the caller's variable keeps its reference.
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                MessageBox.Show("Exception Occured while releasing object " + ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }
        /// <summary>
        /// Deletes the whole column that holds the given cell address, so "B1" removes column B and
        /// shifts later columns left. It then releases the range wrapper. The ref parameter is only
        /// read.
        /// </summary>
        private void columnDelete(ref Excel.Worksheet objSheet, string cell)
        {
            //This method can delete a column specified in the string cell
            Excel.Range range;

            range = objSheet.get_Range(cell, misValue);

            range.EntireColumn.Delete(misValue);

            releaseObject(range);
        }

        /// <summary>
        /// Go is enabled only when the save path is non-empty, its folder exists, its extension is
        /// exactly ".xlsx" or ".xls", and at least one series and one type are selected. The
        /// extension test here is case-sensitive, unlike the one in goButton_Click.
        /// </summary>
        private void checkInputs()
        {
            if (txtSaveFile.Text != "")
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(txtSaveFile.Text);
                //If valid name, end in xlsx or xlsx and some items are selected enable go 
                if (IsFileNameValid(txtSaveFile.Text) && (fi.Extension.Equals(@".xlsx") || fi.Extension.Equals(@".xls")))
                {
                    if (fileList.SelectedIndex > -1 && seriesList.SelectedIndex > -1)
                    {
                        goButton.Enabled = true;
                    }
                    else
                        goButton.Enabled = false;
                }
                else
                    goButton.Enabled = false;
            }
            else
                goButton.Enabled = false;
        }
        /// <summary>
        /// Fills seriesList from the tree's selected folder. In Metafile mode each .mta file is
        /// added as a FileInfo item. In Series mode the base names of .udg, .err and _err.html
        /// files are merged, deduplicated and sorted, so gdp.udg, gdp.err and cpi_err.html give cpi
        /// and gdp. Nothing happens without a selected node, and an exception while reading leaves
        /// whatever was added so far.
        /// </summary>
        private void PopulateSeriesForMetafile()
        {
            Console.WriteLine("Populate Series list");
            if(outputFileExplorer.SelectedItem != null)
            {

            seriesList.Items.Clear();

            try
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
                    
                    if (oDirInfo.Exists)
                    {
                        FileInfo[] oFiles;
                        
                        string sFileFilter;
                        string fFilter = "";

                        fFilter = cbxFileFilter.SelectedItem.ToString();
                        //Filter by mta files
                        if (fFilter.Equals("Metafile"))
                        {
                            sFileFilter = "*.mta";
                            oFiles = oDirInfo.GetFiles(sFileFilter);
                            for (int j = 0; j < oFiles.Length; j++)
                            {
                                seriesList.Items.Add(oFiles[j]);
                            }
                        }
                        else
                        {
                            List<String> fList = new List<String>();
                            //Refilter by all unique x12.out dependent types
                            oFiles = oDirInfo.GetFiles("*.udg");
                            for (int j = 0; j < oFiles.Length; j++)
                            {
                                int usi = oFiles[j].ToString().LastIndexOf(".udg");
                                string dataname = oFiles[j].ToString().Substring(0, usi);
                                fList.Add(dataname);
                            }
                            oFiles = oDirInfo.GetFiles("*.err");

                            for (int j = 0; j < oFiles.Length; j++)
                            {
                                //Just files won't work for the Excel Writer, go through and erase everything up to but not including the .extension
                                int usi = oFiles[j].ToString().LastIndexOf(".err");
                                string dataname = oFiles[j].ToString().Substring(0, usi);
                                fList.Add(dataname);
                            }
                            oFiles = oDirInfo.GetFiles("*_err.html");

                            for (int j = 0; j < oFiles.Length; j++)
                            {
                                //Just files won't work for the Excel Writer, go through and erase everything up to but not including the .extension
                                int usi = oFiles[j].ToString().LastIndexOf("_err.html");
                                string dataname = oFiles[j].ToString().Substring(0, usi);
                                fList.Add(dataname);
                            }
                            //Filter out duplicate entries and then dump to the fileList
                            List<String> distinctFList = fList.Distinct().ToList();
                            distinctFList.Sort();
                            for (int i = 0; i < distinctFList.Count; i++)
                            {
                                seriesList.Items.Add(distinctFList[i]);
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
            }
            }
        }
        /// <summary>
        /// Rebuilds fileList in the order of fileTypeOrder.extensions. In Series mode a type is
        /// listed only when at least one selected series has a file with that extension. In
        /// Metafile mode every extension is listed as soon as a metafile is selected, without
        /// checking any file.
        /// </summary>
        private void PopulateFileTypeList()
        {
            Console.WriteLine("Populate file types");
            fileList.Items.Clear();

            DirectoryInfo oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
            string dataname;
            string seriesDataFile;
            // The order of fileTypeOrder.extensions sets the order of types in fileList. Each entry
            // starts with a dot, which Substring(1) removes.
            string[] extensions = fileTypeOrder.extensions;
            if (cbxFileFilter.SelectedItem.ToString().Equals("Series"))
            {
                foreach (string s in extensions)
                {
                    foreach (int i in seriesList.SelectedIndices)
                    {
                        //It firsts chekc if the mta exists
                        dataname = seriesList.Items[i].ToString();
                        // Folder C:\data, series gdp and the entry ".d11" check C:\data\gdp.d11.
                        // The Contains test keeps a type listed once, however many series have it.
                        seriesDataFile = oDirInfo.ToString() + @"\" + dataname + s;
                        if (File.Exists(seriesDataFile))
                        {
                            // Index 1 of cbxFileType lists the extensions themselves.
                            string item = cbxFileType.SelectedIndex.Equals(0) ? seriesName(s.Substring(1)) : s.Substring(1);
                            if (!fileList.Items.Contains(item))
                            {
                                fileList.Items.Add(item);
                            }
                        }
                    }
                }
            }
            else
            {
                if (seriesList.SelectedIndex != -1)
                {
                    int usi;

                    for (int j = 0; j < extensions.Length; j++)
                    {
                        // The text after the last dot is the extension, so ".d11" gives "d11".
                        usi = extensions[j].ToString().LastIndexOf(".");
                        var tempDataname = extensions[j].ToString().Substring(usi + 1);
                        if (cbxFileType.SelectedIndex.Equals(0))
                            tempDataname = seriesName(tempDataname);
                        if (!fileList.Items.Contains(tempDataname))
                            fileList.Items.Add(tempDataname);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one updates the oDirInfo field, so the folder last
        /// clicked is the one the Closing handler saves. Both lists are rebuilt for the new folder,
        /// and the type list stays empty until series are selected.
        /// </summary>
        private void outputFileExplorer_ExpTreeNodeSelected(string SelPath, ExpTreeLib.CShItem Item)
        {
            Console.WriteLine("Made it to the other method");
            try
            {
                oDirInfo = new DirectoryInfo(Item.Path);

                if (oDirInfo.Exists)
                {
                    PopulateSeriesForMetafile();
                    PopulateFileTypeList();
                }
            }
            catch (Exception ex)
            {
                seriesList.Items.Clear();
            }
        }

        /// <summary>
        /// Switching between descriptions and extensions rebuilds fileList in the new form, which
        /// drops the current type selection, and then rechecks Go. With no tree selection, the
        /// catch clears the type list.
        /// </summary>
        private void cbxFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                DirectoryInfo oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);

                if (oDirInfo.Exists)
                {
                    PopulateFileTypeList();

                    checkInputs();
                }
            }
            catch (Exception ex)
            {
                fileList.Items.Clear();
            }
        }
        private void txtSaveFile_TextChanged(object sender, EventArgs e)
        {
            // Each edit of the save path rechecks whether Go can be enabled.
            checkInputs();
        }
        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Type selection is one of the inputs Go waits for, so every change reruns the check.
            checkInputs();
        }

        /// <summary>
        /// Reports whether an extension belongs to the types with a multi-column header, which
        /// ConvertFiles lays out with an extra header row. The match is exact and case-sensitive,
        /// and callers pass getFileExtension's lowercased result.
        /// </summary>
        public bool MultCol(string ext)
        {
            string[] m_periodicities = { "bct", "btr", "che", "chr", "chs", "d8b" , "fce", "fch", "fct", "ftr", "fts", "fvr", "lkh", "ref", "rmx", "sae", "sar", "sfs", "tce", "tre", "ycs" };

            if(m_periodicities.Contains(ext))
                return true;

            return false;
        }
    }
}
