/*
 * Converts tab-separated output files into an Excel workbook through COM interop, driven by a
 * Windows Forms dialog where the user picks a directory, series or metafiles, file types and a
 * save path. The constructor restores the last directory from config.txt and the file-type order
 * from FileTypeOrder.xml. Tree, list and combo events refill the two lists, and checkInputs
 * decides when Go is enabled. goButton_Click turns the selection into fileArray, one list of paths
 * per worksheet, plus the parallel multOrsing and periodFlags lists. ConvertFiles then fills,
 * date-aligns and saves each sheet on a worker thread while FrmProgress is shown modally.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Excel = Microsoft.Office.Interop.Excel;

using ExpTreeLib;

namespace ExcelReader2
{
    /// <summary>
    /// Holds the selection controls and the conversion state. The fields shared with the worker
    /// thread (fileArray, multOrsing, periodFlags, saveFile, progressForm) are all set in
    /// goButton_Click before ConvertFiles starts, and ConvertFiles only reads them.
    /// </summary>
    public class Excel_Writer_alt : Form
    {
        // constructors
        public Excel_Writer_alt(Start parent)
        {
            // The parent form is kept so it can be shown again when this form closes or when
            // Cancel is pressed.
            this.s_parent = parent;
            InitializeComponent();
            // Both directory fields start at the root of drive C. oDirInfo is replaced whenever a
            // tree node is selected or Go is pressed, and it is the value written back to
            // config.txt on close.
            directory = "c:\\";
            oDirInfo = new DirectoryInfo(directory);
            // Config is static and sits next to the executable. Its first line is the directory
            // that the block below restores.
            Config = Application.StartupPath + "\\config.txt";
            // Setting SelectedIndex from -1 to 0 raises the change handlers. If no tree node is
            // selected yet, their try blocks catch the failed path lookup and only clear the
            // lists.
            cbxFileFilter.SelectedIndex = 0;
            cbxFileType.SelectedIndex = 0;

            // Only an existing config file drives the tree. Its first line is expanded, and an
            // empty file falls back to the application folder. With no file at all, the tree keeps
            // its start-up node.
            if (File.Exists(Config))
            {
                StreamReader sr = new StreamReader(Config);
                String line = sr.ReadLine();

                if (line != null)
                {
                    try
                    {
                        // A saved path that can no longer be expanded makes this call throw. The
                        // details go to the console and the form still opens.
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

                sr.Close();
            }

            // The path is built by hand so that exactly one backslash separates the startup folder
            // from FileTypeOrder.xml.
            xmf = Application.StartupPath;
            if (!xmf.EndsWith("\\")) xmf = xmf.Trim() + "\\";
            xmf += "FileTypeOrder.xml";
            // A missing file, or any failure to read or deserialize it, leaves a freshly
            // constructed FileTypeOrder. Its extensions array then supplies whatever order its
            // constructor provides.
            try
            {
                FileInfo fi = new FileInfo(xmf);
                if (fi.Exists)
                {
                    XmlSerializer xs = new XmlSerializer(typeof(FileTypeOrder));
                    using (TextReader reader = new StreamReader(xmf))
                        fileTypeOrder = (FileTypeOrder)xs.Deserialize(reader);
                }
                else fileTypeOrder = new FileTypeOrder();
            }
            catch
            {
                fileTypeOrder = new FileTypeOrder();
            }
            // extensions refers to the same array as fileTypeOrder.extensions, and
            // customizeButton_Click replaces both together. PopulateFileTypeList walks this array,
            // so its order is the order of the file-type list.
            extensions = fileTypeOrder.extensions;

            // SelectedIndex already holds 0 here, so assigning it again raises no change event.
            // PopulateSeriesForMetafile fills the series list only when the tree has a selected
            // node.
            cbxFileFilter.SelectedIndex = 0;
            PopulateSeriesForMetafile();
        }

        // methods

        /// <summary>
        /// Close the Excel instance down
        /// </summary>
        /// <param name="anApp"> Instance of Excel </param>
        private void ExcelClose(Excel.Application anApp, Excel.Workbook aWorkbook, Excel.Worksheet aWorksheet)
        {
            // Closes the workbook without saving and quits Excel, then drops the interop
            // references from the innermost object outward. Any exception, for instance from a
            // null argument, only writes a trace line, and the releases after the failing call are
            // then skipped.
            try
            {
                aWorkbook.Close(false, misValue, misValue);
                anApp.Quit();
                releaseObject(aWorksheet);
                releaseObject(aWorkbook);
                releaseObject(anApp);
            }
            catch (Exception)
            {
                Trace.WriteLine("Null Reference Exception");
            }
        }
        /// <summary>
        /// check if filename will be appropriate for window
        /// </summary>
        public bool IsFileNameValid(string fileName)
        {
            // FileInfo throws on malformed names, such as a drive colon in the middle of the path,
            // and the catch turns that into false. A relative name is resolved against the
            // process's current directory, so "out.xlsx" counts as valid whenever that directory
            // exists. Only the folder is checked, not the file or its extension.
            try
            {
                FileInfo oFileInfo = new FileInfo(fileName);

                // Check if directory exists
                return Directory.Exists(oFileInfo.DirectoryName);
            }
            catch(Exception)
            {
                // Will only be hit if the filename is not formatted correctly
                return false;
            }
        }
        /// <summary>
        /// helper method to take an extension and return the name of the fileToCreate
        /// </summary>
        public static string seriesName(string ext) 
        {
            // Maps an output-file extension to the long label used in sheet header cells and in
            // the file-type list. Matching is exact and case-sensitive, and any unknown extension
            // yields "Sheet1". seriesExt must hold the same strings in reverse, so a label changed
            // here must be changed there as well, or description-mode paths stop resolving.
            switch (ext)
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
                case "b13": return "Irregular Component, B Iteration";
                case "c13": return "Irregular Component, C Iteration";
                case "c17": return "Final Weights for Irregular Component";
                case "b17": return "Preliminary Weights for Irregular Component, B Iteration";
                case "f1": return "MCD Moving Average";
                case "e3": return "Modified Irregular Series";
                case "e1": return "Original Data Modified for Extremes";
                case "e2": return "Modified Seasonally Adjusted Series";
                case "c4": return "Modified SI Ratios, C Iteration";
                case "d4": return "Modified SI Ratios, D Iteration";
                case "e5": return "Percent Change in the Original Series";
                case "d9": return "Final Replacement Values for SI Ratios";
                case "e11": return "Seasonally Adjusted Series with Alternative Extreme Value Modification";
                case "e6": return "Percent Change in Seasonally Adjusted Series";
                case "b11": return "Seasonally Adjusted Series, B Iteration";
                case "b6": return "Preliminary Seasonally Adjusted Series, B6";
                case "c11": return "Seasonally Adjusted Series, C Iteration";
                case "c6": return "Preliminary Seasonally Adjusted Series, C6";
                case "d6": return "Preliminary Seasonally Adjusted Series, D6";
                case "d10": return "Final Seasonal Factors";
                case "b10": return "Seasonal Factors B10";
                case "b5": return "Preliminary Seasonal Factors, B Iteration";
                case "c10": return "Seasonal Factors, C Iteration";
                case "c5": return "Preliminary Seasonal Factors, C Iteration";
                case "d5": return "Preliminary Seasonal Factors, D Iteration";
                case "b3": return "Unmodified SI ratios, B3";
                case "b8": return "Unmodified SI ratios, B8";
                case "tad": return "Total Adjustment Factors";
                case "d12": return "Final Trend Cycle";
                case "tal": return "Trend Adjusted for Level Shifts";
                case "b2": return "Preliminary Trend Cycle, B2";
                case "b7": return "Preliminary Trend Cycle, B7";
                case "c2": return "Preliminary Trend Cycle, C2";
                case "c7": return "Preliminary Trend Cycle, C7";
                case "e7": return "Percent Change in Final Trend Cycle";
                case "d2": return "Preliminary Trend Cycle, D2";
                case "d7": return "Preliminary Trend Cycle, D7";
                case "d8": return "Final Unmodified SI ratios";
                case "e4": return "Ratios of Annual Totals";
                case "d8b": return "Final Unmodified SI ratios, with labels for outliers and extreme values";
                case "bct": return "Backcasts";
                case "btr": return "Transformed Backcasts";
                case "s12": return "Final SEATS Trend Component";
				case "s10": return "Final SEATS Seasonal Component";
				case "s13": return "Final SEATS Irregular Component";
				case "s14": return "Final SEATS Transitory Component";
				case "s11": return "Final SEATS Seasonal Adjustment Component";
				case "s16": return "Final SEATS Combined Adjustment Factors";
				case "s18": return "Final SEATS Adjustment Ratio";
				case "tfd": return "Forecast of Trend Component";
				case "sfd": return "Forecast of Seasonal Component";
				case "ofd": return "Forecast of Series Component";
				case "afd": return "Forecast of Final SEATS Seasonal Adjustment";
				case "yfd": return "Forecast of Transitory Component";
				case "sec": return "Final SEATS Seasonal Adjustment with Constant Term";
				case "stc": return "Final SEATS Trend Component with Constant Term";
				case "sta": return "Total Adjustment Factors for SEATS Seasonal Adjustment";
				case "dsa": return "Fully Differenced Transformed SEATS Seasonal Adjustment";
				case "dtr": return "Fully Differenced Transformed SEATS Trend";
				case "ssm": return "Seasonal-Period-Length Sums of Final SEATS Seasonal Component";
				case "cyc": return "Cycle Component";
				case "ltt": return "Long Term Trend";
				case "pss": return "Final Seasonal Factors, as percentage";
				case "psi": return "Final Irregular Component, as percentage";
				case "psc": return "Final Transitory Component, as percentage";
				case "psa": return "Combined Adjustment Factors, as percentage";
                case "tc": return "Temporary Change";
                default: return "Sheet1";
            }
        }
        /// <summary>
        /// helper method to take an extension and return the name of the fileToCreate
        /// </summary>
        public static string seriesName31(string ext)
        {
            // Returns shorter labels for sheet names, because Excel caps a worksheet name at 31
            // characters. Every extension not listed here is handed to seriesName, so its long
            // label, or "Sheet1", comes back unchanged. ConvertFiles uses this when sheets are
            // grouped by type.
            switch (ext)
            {
                case "b11": return "Seasonally Adj Series, B Iter";
                case "b13": return "Irregular Component, B Iter";
                case "b17": return "Prelim weights Irr Comp, B";
                case "b20": return "Prelim Ext Val Adj Factors, B";
                case "b5": return "Prelim Seas Factors, B Iter";
                case "b6": return "Prelim Seas Adj Series, B6";
                case "c1": return "Mod Original Series, C Iter";
                case "c11": return "Seasonally Adj series, C Iter";
                case "c13": return "Irregular Component, C Iter";
                case "c17": return "Final Weights for Irr Comp";
                case "c20": return "Final Extreme Value Adj Fctrs";
                case "c5": return "Prelim Seas Factors, C Iter";
                case "c6": return "Prelim Seas Adj Series, C6";
                case "d1": return "Mod Original Series, D Iter";
                case "d11": return "Final Seasonally Adj Series";
                case "d18": return "Combined Calendar Adj Factors";
                case "d5": return "Prelim Seas Factors, D Iter";
                case "d6": return "Prelim Seas Adj Series, D6";
                case "d8b": return "Final Unmod SI ratios, labelled";
                case "d9": return "Final SI Ratio Replace Vals";
                case "e1": return "Original Mod for Extremes";
                case "e11": return "Seas Adj with Alt Ext Value Mod";
                case "e2": return "Mod Seasonally Adj Series";
                case "e5": return "% Change in  Original Series";
                case "e6": return "% Change in Seas Adj Series";
                case "e7": return "% Change in Final Trend Cycle";
                case "e8": return "%Chng, Calendar Adj Series";
                case "iao": return "Irr Adj for Additive Outliers";
                case "c4": return "Modified SI Ratios, C Iter";
                case "d4": return "Modified SI Ratios, D Iter";
                case "b1": return "Prior Adj Original Series";
                case "s12": return "Final SEATS Trend Component";
				case "s10": return "Final SEATS Seasonal Comp";
				case "s13": return "Final SEATS Irregular Comp";
				case "s14": return "Final SEATS Transitory Comp";
				case "s11": return "SEATS Seasonal Adjustment";
				case "s16": return "SEATS Combined Adj Factors";
				case "s18": return "Final SEATS Adjustment Ratio";
				case "tfd": return "Forecast of Trend Component";
				case "sfd": return "Forecast of Seasonal Comp";
				case "afd": return "Forecast of SEATS Seas Adj";
				case "yfd": return "Forecast of Transitory Comp";
				case "sec": return "SEATS Seas Adj with Const";
				case "stc": return "SEATS Trend Comp with Const";
				case "sta": return "Tot Adj Factors for SEATS SA";
				case "dsa": return "Fully Diff Trans SEATS SA";
				case "dtr": return "Fully Diff Trans SEATS Trend";
				case "ssm": return "Seasonal-Period-Length Sums";
				case "pss": return "Final Seasonal Factors, as %";
				case "psi": return "Final Irregular Comp, as %";
				case "psc": return "Final Transitory Comp, as %";
				case "psa": return "Combined Adj Factors, as %";
				case "tal": return "Trend Adj for Level Shifts";
                default: return seriesName(ext);
            }
        }
        /// <summary>
        /// helper method to take a file description and return its extension
        /// </summary>
        public static string seriesExt(string description)
        {
            // This is the inverse of seriesName, used by goButton_Click when the type list shows
            // descriptions: the selected label is turned back into the extension that builds the
            // path. For example, "Final Seasonally Adjusted Series" gives "d11". An unmatched
            // label returns "Sheet1", so the path ends in .Sheet1 and the File.Exists checks drop
            // it.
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
                case "Trend Adjusted for Level Shifts": return "tal";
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
                case "Temporary Change": return "tc";
                default: return "Sheet1";
            }
        }
        /// <summary>
        /// helper method to retrieve extension from filename
        /// </summary>
        public static string getFileExtension(string f)
        {
            // Takes the text after the last dot of the whole string, lowercased. "C:\out\abc.D11"
            // gives "d11". "abc." gives "" because the dot is the last character, and ".d11" gives
            // "" because a dot at index 0 is not accepted. A dot in a folder name is also found
            // when the file name itself has none.
            string ext = "";
            int i = f.LastIndexOf('.');

            if (i > 0 && i < f.Length - 1)
            {
                ext = f.Substring(i + 1).ToLower();
            }
            return ext;
        }
        /// <summary>
        /// helper method to rename file extension
        /// </summary>
        public static string renameFileExtension(string source, string newExtension)
        {
            // When source has no extension, the new one is appended with a dot, so "report" with
            // "xlsx" becomes "report.xlsx". Otherwise the dotted old extension is replaced by the
            // dotted new one, so "report.xls" becomes "report.xlsx".
            string ret;
            string ext = getFileExtension(source);
            string xExt = "." + ext;
            if (ext.Equals(""))
            {
                ret = source + "." + newExtension;
            }
            else
            {
                ret = source.Replace(xExt, "." + newExtension);
            }
            return ret;
        }
        /// <summary>
        /// helper method to delete an element of the arraylist at the specified position and return the resized arraylist
        /// </summary>
        public static ArrayList[] RemoveAt(ArrayList[] source, int index)
        {
            // Returns a new array one element shorter, without the element at index, keeping the
            // order of the rest. index must lie inside source. Example: length 4 and index 1
            // copies element 0, then copies elements 2 and 3 into slots 1 and 2. Each guard skips
            // a zero-length copy at one end.
            ArrayList[] dest = new ArrayList[source.Length - 1];
            if (index > 0)
                Array.Copy(source, 0, dest, 0, index);

            if (index < source.Length - 1)
                Array.Copy(source, index + 1, dest, index,
                           source.Length - index - 1);

            return dest;
        }
        /// <summary>
        /// helper method to release com objects in C#
        /// </summary>
        private void releaseObject(object obj)
        {
            // When obj is a COM object, its runtime-callable wrapper gives up its reference, which
            // the Excel process needs before it can end after Quit. A failure is shown in a
            // message box. A full garbage collection runs after every call either way.
            try
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(obj)) System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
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
        /// Helper method for column deletion
        /// </summary>
        private void columnDelete(ref Excel.Worksheet objSheet, string cell)
        {
            // Deletes the whole column that contains cell, for example "C1", shifting later
            // columns left, and then releases the temporary range.
            Excel.Range r = objSheet.get_Range(cell, misValue);
            r.EntireColumn.Delete(misValue);
            releaseObject(r);
        }

        /// <summary>
        /// helper method that tests for invalid filenames (must be csv or xls or xlsx or xlsm), valid filenames and checks if both series and filetypes are selected
        /// </summary>
        private void checkInputs()
        {
            // Enables Go only when all of these hold: the save box is non-empty, its folder
            // exists, its extension is exactly ".xlsx" or ".xls", and at least one series and one
            // file type are selected. The extension comparison is case-sensitive. Every list,
            // filter and text change handler calls this, so the button always reflects the current
            // selection.
            if (txtSaveFile.Text != "")
            {
                FileInfo fi = new FileInfo(txtSaveFile.Text);
                if (IsFileNameValid(txtSaveFile.Text) && (fi.Extension.Equals(".xlsx") || fi.Extension.Equals(".xls")))
                {
                    if (fileList.SelectedIndex > -1 && seriesList.SelectedIndex > -1)
                    {
                        goButton.Enabled = true;
                    }
                    else goButton.Enabled = false;
                }
                else goButton.Enabled = false;
            }
            else goButton.Enabled = false;
        }

        // create a new excel spreadsheet equal to the size of the region selected in the explorer and
        // a page equal to the number of time series in the spreadsheet
        /// <summary>
        /// Method that converts all of the selected X-13 output files into a spreadhsheet in Excel and populates the cells. Called when the progress bar form is instantiated
        /// </summary>
        public void ConvertFiles()
        {
            // Runs on the worker thread started in goButton_Click and writes one worksheet per
            // fileArray entry, in order. On each sheet the first file puts its dates in column A
            // and its values from column B. write_pos counts the columns used so far, so each
            // later file starts at write_pos + 1. Rows 1 and 2, plus row 3 for multi-column types,
            // carry labels and headers. Data rows follow, matched to the dates already in column
            // A.
            string data_line;
            int line_no = 1;
            int write_pos = 0;
            char[] sep = { '\t' };
            string fileToCreate = "";

            // For these types, annual rows have only the first four characters of the date field
            // parsed as the year. For every other type the whole field must be a number.
            string[] dateArray = {"fct", "fts", "ftr", "bct", "btr", "fvr", "fch", "fce"};

            int size = 0;
            
            Excel.Worksheet objSheet = null;
            Excel.Range objRange = null;
            Excel.Range obColumn = null;
            int count = 1;
            string fileWithErrors = "";
            bool isFileSaved = false;
            bool isMultiple = false;

            string successFiles = "The following files were successfully converted: \n";

            // Holds the frequency of the file being read, from findPeriod. The value left after a
            // sheet's last file picks that sheet's date format and label conversion.
            int currentPeriod = 12;

            // One new Excel instance and workbook serve the whole run. With DisplayAlerts off
            // Excel raises no prompts, including the overwrite question during SaveAs.
            Excel.Application objApp = new Excel.ApplicationClass();
            objApp.DisplayAlerts = false;
            Excel.Workbook objBook = objApp.Workbooks.Add(misValue);
            for (int i = 0; i < fileArray.Length; i++)
            {
                // isMultiple is per sheet. It turns on once a multi-column type has created header
                // row 3, and from then on every date lookup moves down one row.
                isMultiple = false;
                if (i == 0)
                {
                    // The first entry reuses the workbook's first sheet instead of adding one.
                    objSheet = (Excel.Worksheet)objBook.Worksheets[1];

                    ArrayList temp = fileArray[i];
                    if (temp.Count == 0)
                    {
                        continue;
                    }
                    string st = (string)temp[0];
                    int dot = st.LastIndexOf(".");
                    int slash = st.LastIndexOf("\\");
                    if (rbtnBySeries.Checked)
                    {
                        // By series, the sheet takes the file's base name, the text between the
                        // last backslash and the last dot, cut to Excel's 31-character limit. By
                        // type, it takes the short label of the extension.
                        fileToCreate = st.Substring(slash + 1, dot - slash - 1);
                        if (fileToCreate.Length > 31) fileToCreate = fileToCreate.Substring(0, 31);
                    }
                    else if (rbtnByType.Checked)
                    {
                        fileToCreate = seriesName31(st.Substring(dot + 1));
                    }
                    // For a type split by frequency, the period number is appended: "Final
                    // Seasonally Adj Series" with 12 becomes "Final Seasonally Adj Series12". If
                    // Excel rejects that name, the name without the suffix is used instead.
                    if (multOrsing[i].Equals("M"))
                    {
                        try
                        {
                            objSheet.Name = fileToCreate + periodFlags[i];
                        }
                        catch
                        {
                            objSheet.Name = fileToCreate;
                        }
                    }
                    else
                    {
                        objSheet.Name = fileToCreate;
                    }
                }
                else
                {
                    // Worksheets.Add takes Before, After, Count and Type. Each new sheet therefore
                    // goes after sheet i, the one made for the previous entry, so the sheets keep
                    // the fileArray order.
                    objSheet = (Excel.Worksheet)objBook.Worksheets.Add(misValue, objBook.Worksheets[i], misValue, misValue);

                    ArrayList temp = fileArray[i];
                    if (temp.Count > 0)
                    {
                        string st = (string)temp[0];
                        int dot = st.LastIndexOf(".");
                        int slash = st.LastIndexOf("\\");
                        if (rbtnBySeries.Checked)
                        {
                            fileToCreate = st.Substring(slash + 1, dot - slash - 1);
                            if (fileToCreate.Length > 31) fileToCreate = fileToCreate.Substring(0, 31);
                        }
                        else if (rbtnByType.Checked)
                        {
                            fileToCreate = seriesName31(st.Substring(dot + 1));
                        }
                        if (multOrsing[i].Equals("M"))
                        {
                            // The name is cut so that it still fits Excel's 31 characters with
                            // the period appended.
                            objSheet.Name = fileToCreate.Substring(0, Math.Min(fileToCreate.Length, 31 - periodFlags[i].ToString().Length)) + periodFlags[i];
                        }
                        else
                        {
                            objSheet.Name = fileToCreate;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                // write_pos restarts on every sheet. It is the number of columns this sheet
                // already uses, the date column included.
                write_pos = 0;
                foreach (string currentFile in fileArray[i])
                {
                    int j = currentFile.LastIndexOf(".");
                    int j2 = currentFile.LastIndexOf("\\");
                    // baseName is the series name taken from the path, between the last backslash
                    // and the last dot. It goes into the header cells.
                    string baseName = currentFile.Substring(j2 + 1, j - j2 - 1);
                    StreamReader sr = new StreamReader(currentFile);
                    // The frequency is determined per file. findPeriod opens and scans the file
                    // once before the full read below.
                    currentPeriod = findPeriod(currentFile);
                    line_no = 1;
                    // first_date_pos is the sheet row where data begins: 3, or 4 once the header
                    // row for multi-column types exists. While dates are being aligned, it moves
                    // down row by row.
                    int first_date_pos = 3;
                    // line_no counts the two header lines of the file and then doubles as the
                    // sheet row of the next data line.
                    while ((data_line = sr.ReadLine()) != null)
                    {
                         // metadata columns
                        if (line_no == 1)
                        {
                            // The tab-separated cells of the first line give size, the number of
                            // columns including the date column. size sets how many sheet columns
                            // this file occupies.
                            string[] tempLine = data_line.Split(sep);
                            size = tempLine.Length;
                            // Only the first file on a sheet writes the top labels in column B. By
                            // type, row 1 holds the type and row 2 the series; by series it is the
                            // other way round.
                            if (write_pos.Equals(0))
                            {
                                // write metadata in first 2 rows
                                if (rbtnByType.Checked)
                                {
                                    objSheet.Cells[1, 2] = seriesName(getFileExtension(currentFile)); // first row, second column data is series type
                                    objSheet.Cells[2, 2] = baseName; // second row, second column data is series name
                                }
                                else if (rbtnBySeries.Checked)
                                {
                                    objSheet.Cells[1, 2] = baseName; // first row, second column data is series name
                                    objSheet.Cells[2, 2] = seriesName(getFileExtension(currentFile)); // second row, second column data is series type
                                }
                                // A multi-column type copies every header cell, the date column's
                                // included, into row 3. A single-column type only marks row 2 of
                                // column A as the date header.
                                if (MultCol(getFileExtension(currentFile))) // if file type that has many columns, write metadata after prior date range
                                {
                                    isMultiple = true;
                                    for (int col = 0; col < size; col++)
                                    {
                                        objSheet.Cells[3, col+1] = tempLine[col]; // metadata in third row written in all columns
                                    }
                                }
                                else
                                {
                                    objSheet.Cells[2, 1] = "date";
                                }
                            }
                            else
                            {
                                // write metadata in first 2 rows
                                if (rbtnByType.Checked)
                                {
                                    // By type, a later file only adds its series name in row 2
                                    // above its first column. Every file on the sheet has the same
                                    // extension, so isMultiple as set by the first file still
                                    // applies.
                                    objSheet.Cells[2, write_pos + 1] = baseName; // second row, second + write_pos column data is series name
                                    if (MultCol(getFileExtension(currentFile))) // if file type that has many columns, write metadata after prior date range
                                    {
                                        // Headers start from the file's second cell, skipping the
                                        // date header, and land in column write_pos + 1 onward.
                                        for (int col = 1; col < size; col++)
                                        {
                                            objSheet.Cells[3, write_pos + col] = tempLine[col]; // metadata in third row written in all columns
                                        }
                                    }
                                }
                                else if (rbtnBySeries.Checked)
                                {
                                    // By series, one sheet mixes types, so a multi-column type can
                                    // follow single-column ones and the header layout has to
                                    // change in the middle of the sheet.
                                    if (MultCol(getFileExtension(currentFile))) // if file type that has many columns, write metadata after prior date range
                                    {
                                        objSheet.Cells[2, write_pos + 1] = seriesName(getFileExtension(currentFile)); // second row, write_pos + 1 column data is series type
                                        if (isMultiple)
                                        {
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[3, write_pos + col] = tempLine[col]; // metadata in third row written in all columns
                                            }
                                        }
                                        else
                                        {
                                            // This is the first multi-column type on the sheet. A
                                            // row is inserted at row 3 for its headers, pushing
                                            // the existing data down one row. The "date" header
                                            // and the earlier files' type labels, columns B to
                                            // write_pos, then move from row 2 to row 3, leaving
                                            // row 2 for multi-column type labels.
                                            isMultiple = true;
                                            Excel.Range r = objSheet.get_Range("A" + first_date_pos.ToString(), "A" + first_date_pos.ToString()).EntireRow;
                                            r.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[3, write_pos + col] = tempLine[col]; // metadata in third row written in all columns
                                            }
                                            objSheet.Cells[2, 1] = "";
                                            objSheet.Cells[3, 1] = "date";
                                            for (int col = 2; col < write_pos + 1; col++)
                                            {
                                                objSheet.Cells[3, col] = ((Excel.Range)objSheet.Cells[2, col]).get_Value(Type.Missing);
                                                objSheet.Cells[2, col] = "";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A single-column type puts its label in row 3 when the
                                        // header row exists and in row 2 otherwise, so it lines up
                                        // with the other single-column labels.
                                        if (isMultiple)
                                        {
                                            objSheet.Cells[3, write_pos + 1] = seriesName(getFileExtension(currentFile));
                                        }
                                        else
                                        {
                                            objSheet.Cells[2, write_pos + 1] = seriesName(getFileExtension(currentFile));
                                        }
                                    }
                                }
                            }
                            // For the rest of this file, data rows start one row lower.
                            if (isMultiple)                            
                                first_date_pos = 4;
                            line_no++;
                        }

                        // skip the second header line
                        else if (line_no == 2)
                        {
                            // The second header line is not copied. After this step line_no points
                            // at the first data row, row 3 or row 4.
                            line_no++;
                            line_no = line_no + Convert.ToInt32(isMultiple); // one row further down when a metadata row was added
                        }

                        // date columns
                        else
                        {
                            // annual data, dates are years
                            if (currentPeriod.Equals(1))
                            {
                                // Annual rows: the first field is a year number such as "2005",
                                // and for the dateArray types only its first four characters are
                                // read.
                                string[] tempLine = data_line.Split(sep);
                                string tempString = tempLine[0];
                                int year = 0;
                                string extension = currentFile.Substring(j + 1);
                                if (!(Array.IndexOf(dateArray, extension) < 0))
                                {
                                    year = Convert.ToInt32(tempString.Substring(0, 4));
                                }
                                else
                                {
                                    year = Convert.ToInt32(tempString);
                                }
                                size = tempLine.Length;
                                int sheetYear = 0;
                                // Only the first data line of a later file compares its start year
                                // with the year already at the top of column A. That is row 4 when
                                // the header row exists and row 3 otherwise.
                                if (write_pos > 0 && line_no.Equals(3 + Convert.ToInt32(isMultiple)))
                                {
                                    // figure out new write position based on comparison
                                    if (isMultiple)
                                    {
                                        // In annual mode, column A holds plain year numbers.
                                        sheetYear = Convert.ToInt32(((Excel.Range)objSheet.Cells[4, 1]).get_Value(Type.Missing));
                                    }
                                    else
                                    {
                                        sheetYear = Convert.ToInt32(((Excel.Range)objSheet.Cells[3, 1]).get_Value(Type.Missing));
                                    }
                                    // Example: the sheet starts at 2001 in row 3 and this file
                                    // starts at 2003. Rows 3 and 4 get "x" in this file's columns,
                                    // first_date_pos stops at row 5 where 2003 sits, and line_no
                                    // jumps there so the first line is written beside 2003. A cell
                                    // that cannot be read as an int counts as the next year.
                                    if (year > sheetYear) // insert cells
                                    {
                                        do
                                        {
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[first_date_pos, write_pos + col] = "x"; // metadata in tests/error rows written in all columns
                                            }
                                            first_date_pos++;

                                            try
                                            {
                                                sheetYear = (int)((Excel.Range)objSheet.Cells[first_date_pos, 1]).get_Value(Type.Missing);
                                            }
                                            catch
                                            {
                                                sheetYear++;
                                            }
                                        }
                                        while (year > sheetYear && data_line != null);
                                        line_no = first_date_pos;
                                    }
                                    else if (year < sheetYear) // cells exist
                                    {
                                        // The file starts before the sheet. One row per line is
                                        // inserted above the sheet's first date, holding the year,
                                        // "x" in columns B to write_pos for the earlier files, and
                                        // this file's values. Lines are read ahead until one
                                        // reaches the sheet's first year. Example: sheet at 2003,
                                        // file from 2001: rows for 2001 and 2002 are inserted, and
                                        // the 2003 line falls through to the normal write below.
                                        do
                                        {
                                            Excel.Range r = objSheet.get_Range("A" + first_date_pos.ToString(), "A" + first_date_pos.ToString()).EntireRow;
                                            r.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);
                                            objSheet.Cells[first_date_pos, 1] = year;
                                            for (int col = 2; col <= write_pos; col++)
                                            {
                                                objSheet.Cells[first_date_pos, col] = "x"; // metadata in tests/error rows written in all columns
                                            }
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[first_date_pos, write_pos + col] = tempLine[col]; // metadata in tests/error rows written in all columns
                                            }
                                            first_date_pos++;
                                            data_line = sr.ReadLine();
                                            // At end of file the loop stops. The continue then
                                            // returns to the while condition, which reads null and
                                            // finishes this file.
                                            if (data_line == null) break;
                                            tempLine = data_line.Split(sep);
                                            tempString = tempLine[0];
                                            year = Convert.ToInt32(tempString);
                                            size = tempLine.Length;
                                        }
                                        while (year < sheetYear && data_line != null);
                                        line_no = first_date_pos;
                                        if (data_line == null) continue;
                                    }
                                }
                                // The first file writes its year into column A and its values from
                                // column B. Later files write from write_pos + 1 and fill column A
                                // only where it is still empty, which happens when a file runs
                                // past the earlier files' last date.
                                if (write_pos.Equals(0))
                                {
                                    objSheet.Cells[line_no, 1] = year;
                                    for (int col = 1; col < size; col++)
                                    {
                                        objSheet.Cells[line_no, write_pos + col + 1] = tempLine[col]; // write data
                                    }
                                }
                                else
                                {
                                    for (int col = 1; col < size; col++)
                                    {
                                        objSheet.Cells[line_no, write_pos + col] = tempLine[col]; // write data
                                    }
                                    // if value not in first instance then fill in date

                                    Excel.Range checkRange = (Excel.Range)objSheet.Cells[line_no, 1];
                                    // Value2 is null only for an empty cell, so a date or year
                                    // already in column A is never overwritten.
                                    Object checkObject = checkRange.Value2;

                                    if (checkObject == null)
                                    {
                                        objSheet.Cells[line_no, 1] = year; // write data
                                    }
                                }
                                line_no++;
                            }
                            // all dates formatted to year/month
                            else
                            {
                                // Other frequencies: the first field is four year digits followed
                                // by the period number, which is stored as the month. "200507"
                                // becomes July 2005, and a quarterly "20053" becomes March 2005.
                                // The label pass after the sheet turns these back into period
                                // numbers.
                                string[] tempLine = data_line.Trim().Split(sep);
                                string year = tempLine[0].Substring(0, 4);
                                string month = tempLine[0].Substring(4);
                                int iYear = Convert.ToInt32(year);
                                int iMonth = Convert.ToInt32(month);
                                DateTime tempDate = new DateTime(iYear, iMonth, 1);
                                size = tempLine.Length;
                                // This is the same alignment as the annual branch, with dates in
                                // place of years. Past the sheet's last date, the empty cell fails
                                // the cast and firstDate steps one month, which is one period
                                // because periods are stored as months.
                                if (write_pos > 0 && line_no.Equals(3 + Convert.ToInt32(isMultiple)))
                                {
                                    // figure out new write position based on comparison
                                    DateTime firstDate;
                                    if (isMultiple) // if already inserted row for metadata
                                    {
                                        firstDate = (DateTime)((Excel.Range)objSheet.Cells[4, 1]).get_Value(Type.Missing);
                                    }
                                    else
                                    {
                                        firstDate = (DateTime)((Excel.Range)objSheet.Cells[3, 1]).get_Value(Type.Missing);
                                    }
                                    if (tempDate > firstDate) // insert cells
                                    {
                                        do
                                        {
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[first_date_pos, write_pos + col] = "x"; // metadata in tests/error rows written in all columns
                                            }
                                            first_date_pos++;
                                            try
                                            {
                                                firstDate = (DateTime)((Excel.Range)objSheet.Cells[first_date_pos, 1]).get_Value(Type.Missing);
                                            }
                                            catch
                                            {
                                                firstDate = firstDate.AddMonths(1);
                                            }
                                        }
                                        while (tempDate > firstDate && data_line != null);
                                        line_no = first_date_pos;
                                    }
                                    else if (tempDate < firstDate) // cells exist
                                    {
                                        // This is the same prepending as in the annual branch,
                                        // with each inserted row's date written as a DateTime.
                                        do
                                        {
                                            Excel.Range r = objSheet.get_Range("A" + first_date_pos.ToString(), "A" + first_date_pos.ToString()).EntireRow;
                                            r.Insert(Excel.XlInsertShiftDirection.xlShiftDown, misValue);
                                            objSheet.Cells[first_date_pos, 1] = tempDate;
                                            for(int col=2;col <= write_pos; col++)
                                            {
                                                objSheet.Cells[first_date_pos, col] = "x"; // metadata in tests/error rows written in all columns
                                            }
                                            for (int col = 1; col < size; col++)
                                            {
                                                objSheet.Cells[first_date_pos, write_pos + col] = tempLine[col]; // metadata in tests/error rows written in all columns
                                            }
                                            first_date_pos++;
                                            data_line = sr.ReadLine();
                                            if (data_line == null) break;
                                            tempLine = data_line.Split(sep);
                                            year = tempLine[0].Substring(0, 4);
                                            month = tempLine[0].Substring(4);
                                            iYear = Convert.ToInt32(year);
                                            iMonth = Convert.ToInt32(month);
                                            tempDate = new DateTime(iYear, iMonth, 1);
                                        }
                                        while (tempDate < firstDate && data_line != null);
                                        line_no = first_date_pos;
                                        if (data_line == null) continue;
                                    }
                                }
                                if (write_pos.Equals(0))
                                {
                                    objSheet.Cells[line_no, 1] = tempDate;
                                    for (int col = 1; col < size; col++)
                                    {
                                        objSheet.Cells[line_no, write_pos + col + 1] = tempLine[col]; // write data after metadata columns
                                    }
                                }
                                else
                                {
                                    for (int col = 1; col < size; col++)
                                    {
                                        objSheet.Cells[line_no, write_pos + col] = tempLine[col]; // write data
                                    }
                                    // if value not in first instance then fill in date

                                    Excel.Range checkRange = (Excel.Range)objSheet.Cells[line_no, 1];
                                    Object checkObject = checkRange.Value2;

                                    if (checkObject == null)
                                    {
                                        objSheet.Cells[line_no, 1] = tempDate; // write data
                                    }
                                }
                                line_no++;
                            }
                        }
                    }

                    // Every value column of this file gets two decimals. The first file's columns
                    // start at B, and a later file's at write_pos + 1.
                    if (write_pos.Equals(0))
                    {
                        for (int col = 1; col < size; col++)
                        {
                            obColumn = (Excel.Range)objSheet.Cells[2, write_pos + col + 1]; // options column after 0 occurred
                            obColumn.EntireColumn.NumberFormat = "0.00";
                        }
                    }
                    else
                    {
                        for (int col = 1; col < size; col++)
                        {
                            obColumn = (Excel.Range)objSheet.Cells[2, write_pos + col]; // options column given prior compoonents
                            obColumn.EntireColumn.NumberFormat = "0.00";
                        }
                    }
                    // The first file takes all size columns, date included. Each later file adds
                    // size - 1, because it shares the date column. Example: files of 3 and 2
                    // columns leave write_pos at 3 and then at 4.
                    if (write_pos > 0) write_pos = write_pos + size - 1;
                    else write_pos += size;
                    sr.Close();
                    // UpdateProgress receives the running count of converted files, counted from 1
                    // across all sheets.
                    progressForm.UpdateProgress(count);
                    count++;
                    successFiles = successFiles + currentFile + "\n";
                }
                // Column A is formatted by the frequency of the sheet's last file: plain numbers
                // for years, month and year for the others.
                objRange = (Excel.Range)objSheet.Cells[2, 1];
                if (currentPeriod.Equals(1))
                {
                    objRange.EntireColumn.NumberFormat = "General"; // year written in first column
                }
                else
                {
                    objRange.EntireColumn.NumberFormat = "mmm-yyyy"; // date format of month-year
                }
                // convert quarter and year to Q/Y
                if (currentPeriod.Equals(4) || currentPeriod.Equals(2) || currentPeriod.Equals(6))
                {
                    Excel.Range firstColumn = objSheet.get_Range("A1", misValue);
                    firstColumn.EntireColumn.Insert(Excel.XlInsertShiftDirection.xlShiftToRight, misValue);
                    int where = 3;
                    if (isMultiple) where = 4;
                    // The "date" header goes in the row above the first data row, row 2 or row 3.
                    objSheet.Cells[where - 1, 1] = "date";
                    if (currentPeriod.Equals(2) || currentPeriod.Equals(6))
                    {
                        while (((Excel.Range)objSheet.Cells[where, 2]).Value2 != null)
                        {
                            DateTime temp = (DateTime)((Excel.Range)objSheet.Cells[where, 2]).get_Value(Type.Missing);
                            objSheet.Cells[where, 1] = "P" + temp.Month + "-" + temp.Year;
                            where++;
                        }
                    }
                    else if (currentPeriod.Equals(4))
                    {
                        while (((Excel.Range)objSheet.Cells[where, 2]).Value2 != null)
                        {
                            DateTime temp = (DateTime)((Excel.Range)objSheet.Cells[where, 2]).get_Value(Type.Missing);
                            objSheet.Cells[where, 1] = "Q" + temp.Month + "-" + temp.Year;
                            where++;
                        }
                    }                  
                    Excel.Range secondColumn = objSheet.get_Range("B1", misValue);
                    secondColumn.EntireColumn.Delete(misValue);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(secondColumn)) System.Runtime.InteropServices.Marshal.ReleaseComObject(secondColumn);
                }
                // Each sheet's wrapper is released as soon as the sheet is finished.
                if (System.Runtime.InteropServices.Marshal.IsComObject(objSheet)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(objSheet);
            }

            try
            {
                // This saves to the path chosen in goButton_Click. If saving fails, for example
                // because the file is open in Excel, the catch reports it and still closes the
                // progress form unless Cancel has closed it already. The format follows the
                // extension, .xls or .xlsx.
                objApp.ActiveWorkbook.SaveAs(saveFile, getFileExtension(saveFile).Equals("xls") ? Excel.XlFileFormat.xlExcel8 : Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);
                // After the save, the remaining range wrappers are released first. Then the
                // workbook is closed and released, and last Excel is quit and its application
                // wrapper released.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                if (System.Runtime.InteropServices.Marshal.IsComObject(objRange)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(objRange);
                if (System.Runtime.InteropServices.Marshal.IsComObject(obColumn)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(obColumn);
                objBook.Close(Type.Missing, Type.Missing, Type.Missing);
                if (System.Runtime.InteropServices.Marshal.IsComObject(objBook)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(objBook);
                objApp.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(objApp)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(objApp);

                Console.ReadLine();

                // The message box runs on this worker thread. The progress form is closed through
                // BeginInvoke on its own thread, which ends its ShowDialog call in goButton_Click.
                MessageBox.Show(successFiles, "Success", MessageBoxButtons.OK, MessageBoxIcon.None);
                progressForm.BeginInvoke(new Action(() => progressForm.Close())); // make sure the close happens on the main thread
                isFileSaved = true;
            }
            catch (Exception)
            {
                // After any failure in the save block, the workbook is closed without saving,
                // Excel is quit and both wrappers are released before the progress form is closed.
                MessageBox.Show("Error in writing the Excel File. Make sure the Excel file you are trying to save to is not open." + fileWithErrors, "Error" , MessageBoxButtons.OK, MessageBoxIcon.Error);
                objBook.Close(false, misValue, misValue);
                objApp.Quit();
                releaseObject(objBook);
                releaseObject(objApp);
                if (progressForm.IsHandleCreated)
                    progressForm.BeginInvoke(new Action(() => progressForm.Close())); // make sure the close happens on the main thread
            }
            // The saved workbook is opened by starting "Excel" through the shell with the path in
            // quotes, so a path with spaces arrives as one argument. Nothing is opened after a
            // failed save.
            if (cbxViewFile.Checked)
            {
                if (isFileSaved)
                {
                    Process p = new Process();
                    p.StartInfo = new ProcessStartInfo()
                    {
                        FileName = "Excel",
                        Arguments = '"' + saveFile + '"', UseShellExecute = true
                    };
                    p.Start();
                }            
            }
        }

        /// <summary>
        /// helper method to find the period of frequency of the spreadsheet
        /// </summary>
        public static int findPeriod(string aFile)
        {
            // Works out the frequency from up to seven data lines after the two header lines. A
            // first field of exactly four characters means annual data and returns 1 at once.
            // Otherwise the digits after the year are the period, and the largest one decides. Any
            // seven consecutive monthly lines include a month above 6, so a full monthly file
            // gives 12. A file without data lines keeps all zeros and returns 1.
            int[] periods = new int[7];
            char[] seps = { '\t' };
            int count = 0;
            string line;
            StreamReader sr = new StreamReader(aFile);

            // read two lines (metadata) and two lines of output, check to find date range
            line = sr.ReadLine();
            // The two header lines are skipped unchecked.
            line = sr.ReadLine();
            while ((line = sr.ReadLine()) != null && count < 7) // grab the first 7 lines and find the max period
            {
                string[] tempLine = line.Split(seps);
                if (tempLine[0].Length.Equals(4))
                {
                    sr.Close();
                    return 1;
                }
                string tempString = tempLine[0].Substring(0, 4);
                string tempString2 = tempLine[0].Substring(4);
                int tempYear = Convert.ToInt32(tempString);
                int tempMonth = Convert.ToInt32(tempString2);
                periods[count] = tempMonth;
                count++;
            }
            sr.Close();
            int maxPeriod = periods.Max(); // find max period in year/period file

            // A maximum above 6 gives 12, exactly 6 gives 6, 3 to 5 give 4, and 1 or 2 give 2.
            // These five results, with annual's 1, are all the values returned, and goButton_Click
            // sorts files into exactly these buckets.
            if (maxPeriod > 6)
                return 12;
            if (maxPeriod.Equals(6)) return 6;
            if (maxPeriod.Equals(0)) return 1;
            if (maxPeriod < 3) return 2;
            return 4;
        }

        /// <summary>
        /// True for the extensions whose files carry several value columns with their own headers.
        /// For these, ConvertFiles adds header row 3 and starts data one row lower. The test is
        /// exact, so it expects the lowercase extension that getFileExtension returns.
        /// </summary>
        public bool MultCol(string ext)
        {
            string[] arr = { "bct", "btr", "che", "chr", "chs", "d8b", "fce", "fch", "fct", "ftr", "fts", "fvr", "lkh", "ref", "rmx", "sae", "sar", "sfs", "tce", "tre", "ycs" };
            if (arr.Contains(ext)) return true;
            return false;
        }

        /// <summary>
        /// Event handler that fires when a node in the file manager is selected
        /// </summary>
        private void outputFileExplorer_ExpTreeNodeSelected(string SelPath, ExpTreeLib.CShItem Item)
        {
            //verify and record the selected path at any node
            Console.WriteLine("Made it to the other method");
            // oDirInfo follows every tree selection, and both lists are refilled from the new
            // directory. If reading the node's path or refilling throws, the series list is
            // emptied instead.
            try
            {
                oDirInfo = new DirectoryInfo(Item.Path);
                if (oDirInfo.Exists)
                {
                    PopulateSeriesForMetafile();
                    PopulateFileTypeList();
                }
            }
            catch (Exception)
            {
                seriesList.Items.Clear();
                return;
            }
        }

        /// <summary>
        /// Method that fills the series list with the series or metafiles of the selected directory
        /// </summary>
        private void PopulateSeriesForMetafile()
        {
            Console.WriteLine("Populate Series list");
            // Without a selected tree node nothing changes, not even the current list. Metafile
            // mode lists the .mta files as FileInfo objects, which goButton_Click later enumerates
            // as FileInfo. Series mode lists plain strings.
            if(outputFileExplorer.SelectedItem!=null)
            {
                seriesList.Items.Clear();
                try
                {
                    DirectoryInfo d = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
                    if (d.Exists)
                    {
                        FileInfo[] Files;
                        string Extension = cbxFileFilter.SelectedItem.ToString();

                        if (Extension.Equals("Metafile"))
                        {
                            Extension = "*.mta";
                            Files = d.GetFiles(Extension);

                            for (int z = 0; z < Files.Length; z++)
                            {
                                seriesList.Items.Add(Files[z]);
                            }
                        }
                        else // series selected
                        {
                            // A series is any base name that has a .udg, .err or _err.html file.
                            // The three sets of names are merged, duplicates removed and the
                            // result sorted, so a series with several of these files appears once.
                            List<string> tempList = new List<string>();
                            Files = d.GetFiles("*.udg");
                            for (int z = 0; z < Files.Length; z++)
                            {
                                // Needed for addressing file names that are using . between words
                                int extCheck = Files[z].Name.LastIndexOf(".udg");
                                // For example, "sales.q1.udg" becomes "sales.q1".
                                string fileName = Files[z].Name.Substring(0, extCheck);

                                tempList.Add(fileName);
                            }
                            Files = d.GetFiles("*.err");
                            for (int z = 0; z < Files.Length; z++)
                            {
                                // Needed for addressing file names that are using . between words
                                int extCheck = Files[z].Name.LastIndexOf(".err");
                                string fileName = Files[z].Name.Substring(0, extCheck);

                                tempList.Add(fileName);
                            }
                            Files = d.GetFiles("*_err.html");
                            for (int z = 0; z < Files.Length; z++)
                            {
                                // Needed for addressing file names that are using . between words
                                int extCheck = Files[z].Name.LastIndexOf("_err.html");
                                // For example, "abc_err.html" becomes "abc".
                                string fileName = Files[z].Name.Substring(0, extCheck);

                                tempList.Add(fileName);
                            }
                            List<string> tempUnique = tempList.Distinct().ToList();
                            tempUnique.Sort();
                            for (int z = 0; z < tempUnique.Count; z++)
                            {
                                seriesList.Items.Add(tempUnique[z]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // An I/O failure leaves the list filled only as far as it got.
                    return;
                }
            }
        }

        /// <summary>
        /// Method that fills the file type list in the right column for the selected series or metafiles
        /// </summary>
        private void PopulateFileTypeList()
        {
            Console.WriteLine("Populate file types");
            // Rebuilds the file-type list in the order of extensions, so the user's custom order
            // decides what is shown. Entries are descriptions when cbxFileType is at index 0 and
            // raw extensions otherwise, and each entry is added once.
            fileList.Items.Clear();
            DirectoryInfo d = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
            // Series mode lists a type only if at least one selected series has that file in the
            // selected directory. With no series selected the list stays empty.
            if (cbxFileFilter.SelectedItem.ToString().Equals("Series"))
            {
                string tempPath;
                foreach (string currentExt in extensions)
                {
                    foreach (int i in seriesList.SelectedIndices)
                    {
                        string currentSeries = seriesList.Items[i].ToString();
                        tempPath = d.ToString() + "\\" + currentSeries + "." + currentExt;
                        if (File.Exists(tempPath))
                        {
                            if (cbxFileType.SelectedIndex.Equals(0))
                            {
                                if (!fileList.Items.Contains(seriesName(currentExt)))
                                {
                                    fileList.Items.Add(seriesName(currentExt));
                                }
                            }
                            else
                            {
                                if (!fileList.Items.Contains(currentExt))
                                {
                                    fileList.Items.Add(currentExt);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Metafile mode does not look at the disk: once any metafile is selected, every
                // known extension is listed. The series paths only become known when ParseMetaFile
                // runs in goButton_Click.
                if (!(seriesList.SelectedIndex == -1))
                {
                    foreach (string currentExt in extensions)
                    {
                        if (cbxFileType.SelectedIndex.Equals(0))
                        {
                            if (!fileList.Items.Contains(seriesName(currentExt)))
                            {
                                fileList.Items.Add(seriesName(currentExt));
                            }
                        }
                        else
                        {
                            if (!fileList.Items.Contains(currentExt))
                            {
                                fileList.Items.Add(currentExt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event handler that fires when the Excel Form closes
        /// </summary>
        private void Excel_Writer_alt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the state for the next start. config.txt is rewritten with oDirInfo, the
            // directory of the last tree selection or Go. The file-type order is serialized to
            // FileTypeOrder.xml, ignoring any error. The parent form is then shown again.
            if (File.Exists(Config))
            {
                File.Delete(Config);
            }
            StreamWriter sw = new StreamWriter(Config);
            sw.WriteLine(oDirInfo.ToString());
            sw.Close();
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(FileTypeOrder));
                TextWriter writer = new StreamWriter(xmf);
                xs.Serialize(writer, fileTypeOrder);
                writer.Close();
            }
            catch
            {
            }
            s_parent.Show();
        }

        /// <summary>
        /// Event handler that fires when the cancelButton is clicked
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Close raises the Closing handler, which also saves both settings files and shows the
            // parent.
            this.Close();
            s_parent.Show();
        }

        /// <summary>
        /// Event handler that fires when the browse button is clicked
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            // The dialog starts in the current directory. The chosen full path goes into
            // txtSaveFile, whose TextChanged handler runs checkInputs.
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = oDirInfo.ToString();
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.Filter = "Microsoft Excel Files (*.xls;*.xlsx)|*.xlsx;*.xls|All files (*.*)|*.*";
            
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtSaveFile.Text = saveFileDialog1.FileName;
                directory = Path.GetDirectoryName(saveFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Event handler that fires when the File Filter dropdown is changed to Series or Metafile
        /// </summary>
        private void fileFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching between Series and Metafile empties the type list, whose entries depended
            // on the old selection, and reloads the series list from the selected directory.
            fileList.Items.Clear();
            try
            {
                DirectoryInfo d = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
                if (d.Exists)
                {
                    PopulateSeriesForMetafile();
                    checkInputs();
                }
            }
            catch(Exception)
            {
                seriesList.Items.Clear();
            }
        }

        /// <summary>
        /// Event handler that fires when a new item is selected in the series list box. An item will be "selected", when it is clicked and when the currently selected item is changed
        /// </summary>
        private void seriesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every change in the series selection recomputes which file types exist, and then the
            // Go button is checked again.
            PopulateFileTypeList();
            checkInputs();
        }

        /// <summary>
        /// Helper method that translates number to Excel column letter
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            // Converts a 1-based column number to letters in bijective base 26. For 28, modulo 1
            // gives "B" and the dividend becomes 1, which gives "A", so the result is "AB". 26
            // gives "Z", and 0 or less gives an empty string.
            int dividend = columnNumber;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }

        /// <summary>
        /// Event handler that fires when go button is pressed, ArrayList setup for conversion, new ProgressBar form initialized, conversion Thread started
        /// </summary>
        private void goButton_Click(object sender, EventArgs e)
        {
            // Builds the worksheet plan for ConvertFiles. fileArray holds one list of full paths
            // per sheet. multOrsing gets "S" or "M" for each sheet, and periodFlags the frequency
            // of each by-type sheet; ConvertFiles reads both with the sheet's index. Both lists
            // are recreated here so nothing carries over from an earlier run.
            int numSeries = 0;
            int numFileTypes = 0;
            int WorksheetCount = 1;
            periodFlags = new ArrayList();
            multOrsing = new ArrayList();

            oDirInfo = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
            string saveName = txtSaveFile.Text;
            // A bare name is tried inside the selected directory first, so "out.xlsx" is saved
            // there. A full path appended to the directory gives an invalid path, so FileInfo
            // fails and the name is used as given.
            if (IsFileNameValid(oDirInfo + "\\" + saveName) || IsFileNameValid(saveName))
            {
                if(IsFileNameValid(oDirInfo + "\\" + saveName))
                {
                    saveFile = oDirInfo + "\\" + saveName;
                }
                else if(IsFileNameValid(saveName))
                {
                    saveFile = saveName;
                }

                // Answering No returns before any Excel work. Yes continues, and the file is
                // replaced at SaveAs, where Excel's prompt is turned off.
                if (File.Exists(saveFile))
                {
                    DialogResult result = MessageBox.Show(saveFile + "already exists.\nWould you like to overwrite this file?\nSelect yes to overwrite the file or no to return and select a new file name.", "Save File Exists", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    // go ahead and try to overwrite!
                }

                // getFileExtension lowercases, so .XLS and .XLSX also pass this check.
                if (getFileExtension(saveFile).Equals("xls") || getFileExtension(saveFile).Equals("xlsx"))
                {
                    string fileString = null;
                    numFileTypes = fileList.SelectedIndices.Count;
                    // Index 0 of cbxFileFilter is Series. Each path is the selected directory, the
                    // series name and the extension.
                    if (cbxFileFilter.SelectedIndex.Equals(0))
                    {
                        numSeries = seriesList.SelectedIndices.Count;

                        // By series: one sheet per selected series, holding each selected type
                        // that exists for it. A series with none of the types leaves an empty
                        // sheet entry, which is pruned below.
                        if (rbtnBySeries.Checked)
                        {
                            fileArray = new ArrayList[numSeries];
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int pos = 0;
                            foreach (string base_name in seriesList.SelectedItems)
                            {
                                foreach (string fileType in fileList.SelectedItems)
                                {
                                    fileString = fileType;
                                    string end;
                                    // With descriptions shown, the label is mapped back to its
                                    // extension. With extensions shown, the item already is the
                                    // extension.
                                    if (cbxFileType.SelectedIndex.Equals(0))
                                    {
                                        end = seriesExt(fileString);
                                    }
                                    else
                                    {
                                        end = fileString;
                                    }

                                    fileString = oDirInfo + "\\" + base_name + "." + end;

                                    if (File.Exists(fileString))
                                    {
                                        fileArray[pos].Add(fileString);
                                    }
                                }
                                pos++;
                                multOrsing.Add("S");
                            }
                        }
                        else if (rbtnByType.Checked)
                        {
                            // By type: one sheet per selected type, holding that file from every
                            // selected series, unless the files differ in frequency.
                            fileArray = new ArrayList[numFileTypes];
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int pos = 0;
                            foreach (string fileType in fileList.SelectedItems)
                            {
                                bool has12 = false;
                                bool has6 = false;
                                bool has4 = false;
                                bool has2 = false;
                                bool has1 = false;
                                WorksheetCount = 1; // one sheet unless the type is split by frequency below
                                fileString = fileType;
                                string end;
                                if (cbxFileType.SelectedIndex.Equals(0))
                                {
                                    end = seriesExt(fileString);
                                }
                                else
                                {
                                    end = fileString;
                                }
                                foreach (string base_name in seriesList.SelectedItems)
                                {
                                    fileString = oDirInfo + "\\" + base_name + "." + end;

                                    if (File.Exists(fileString))
                                    {
                                        fileArray[pos].Add(fileString);
                                    }
                                }
                                // Each collected file is scanned for its frequency. A single
                                // distinct value keeps one sheet, recorded as "S" with that
                                // period.
                                int[] tempPeriodArray = new int[fileArray[pos].Count];

                                int posCounter = 0;
                                foreach (string path in fileArray[pos])
                                {
                                    tempPeriodArray[posCounter] = findPeriod(path);
                                    posCounter++;
                                }
                                int[] differentPeriods = tempPeriodArray.Distinct().ToArray();
                                int pfSize = differentPeriods.Length;

                                // Mixed frequencies split the type into one sheet per frequency,
                                // in the order 12, 6, 4, 2, 1, each flagged "M" with its period so
                                // the sheet names differ. The nested branches place each group at
                                // pos plus the number of groups already placed. With only monthly
                                // and annual files, valOf12 goes to pos and valOf1 to pos + 1, and
                                // pos then advances by WorksheetCount, 2.
                                if (pfSize > 1)
                                {
                                    ArrayList valOf12 = new ArrayList();
                                    ArrayList valOf4 = new ArrayList();
                                    ArrayList valOf2 = new ArrayList();
                                    ArrayList valOf1 = new ArrayList();
                                    ArrayList valOf6 = new ArrayList();

                                    ArrayList tempList = fileArray[pos];
                                    for (int j = 0; j < tempPeriodArray.Length; j++)
                                    {
                                        if (tempPeriodArray[j].Equals(12))
                                        {
                                            valOf12.Add(tempList[j]);
                                        }
                                        else if (tempPeriodArray[j].Equals(4))
                                        {
                                            valOf4.Add(tempList[j]);
                                        }
                                        else if (tempPeriodArray[j].Equals(2))
                                        {
                                            valOf2.Add(tempList[j]);
                                        }
                                        else if (tempPeriodArray[j].Equals(1))
                                        {
                                            valOf1.Add(tempList[j]);
                                        }
                                        else if (tempPeriodArray[j].Equals(6))
                                        {
                                            valOf6.Add(tempList[j]);
                                        }
                                    }

                                    // The new array keeps the final entries before pos and starts
                                    // empty from pos on; later types fill slots from the new pos.
                                    // It grows by pfSize, one slot more than the split needs, and
                                    // the spare empty list is removed by the pruning loop.
                                    ArrayList[] result = new ArrayList[fileArray.Length + pfSize];

                                    for (int r = 0; r < pos; r++)
                                    {
                                        result[r] = fileArray[r];
                                    }

                                    for (int r = pos; r < result.Length; r++)
                                    {
                                        result[r] = new ArrayList();
                                    }

                                    WorksheetCount = 0;

                                    if (valOf12.Count > 0)
                                    {
                                        periodFlags.Add(12);
                                        multOrsing.Add("M");
                                        result[pos] = valOf12;
                                        has12 = true;
                                        WorksheetCount++;
                                    }

                                    if (valOf6.Count > 0)
                                    {
                                        periodFlags.Add(6);
                                        has6 = true;
                                        multOrsing.Add("M");
                                        WorksheetCount++;
                                        if (has12) result[pos + 1] = valOf6;
                                        else result[pos] = valOf6;
                                    }

                                    if (valOf4.Count > 0)
                                    {
                                        periodFlags.Add(4);
                                        has4 = true;
                                        multOrsing.Add("M");
                                        WorksheetCount++;
                                        if (has12) {
                                            if(has6) result[pos + 2] = valOf4;
                                            else result[pos + 1] = valOf4;
                                        }                                            
                                        else
                                        {
                                            if(has6) result[pos+1] = valOf4;
                                            else result[pos] = valOf4;
                                        }                              
                                    }

                                    if (valOf2.Count > 0)
                                    {
                                        periodFlags.Add(2);
                                        has2 = true;
                                        multOrsing.Add("M");
                                        WorksheetCount++;
                                        if (has12) {
                                            if (has6) {
                                                if (has4) result[pos + 3] = valOf2;
                                                else result[pos + 2] = valOf2;
                                            }                                               
                                            else {
                                                if (has4) result[pos + 2] = valOf2;
                                                else result[pos + 1] = valOf2;
                                            }                                                
                                        }                                           
                                        else {
                                            if (has6) {
                                                if (has4) result[pos + 2] = valOf2;
                                                else result[pos + 1] = valOf2;
                                            }                                                
                                            else {
                                                if (has4) result[pos + 1] = valOf2;
                                                else result[pos] = valOf2;
                                            }                                                
                                        }                                          
                                    }

                                    if (valOf1.Count > 0)
                                    {
                                        periodFlags.Add(1);
                                        has1 = true;
                                        multOrsing.Add("M");
                                        WorksheetCount++;
                                        if (has12) {
                                            if (has6) {
                                                if (has4) {
                                                    if (has2) result[pos + 4] = valOf1;
                                                    else result[pos + 3] = valOf1;
                                                }                                                    
                                                else {
                                                    if (has2) result[pos + 3] = valOf1;
                                                    else result[pos + 2] = valOf1;
                                                }                                                    
                                            }                                               
                                            else {
                                                if (has4) {
                                                    if (has2) result[pos + 3] = valOf1;
                                                    else result[pos + 2] = valOf1;
                                                }                                                    
                                                else {
                                                    if (has2) result[pos + 2] = valOf1;
                                                    else result[pos + 1] = valOf1;
                                                }                                                    
                                            }                                              
                                        }                                            
                                        else {
                                            if (has6) {
                                                if (has4) {
                                                    if (has2) result[pos + 3] = valOf1;
                                                    else result[pos + 2] = valOf1;
                                                }                                                    
                                                else {
                                                    if (has2) result[pos + 2] = valOf1;
                                                    else result[pos + 1] = valOf1;
                                                }                                                    
                                            }                                               
                                            else {
                                                if (has4) {
                                                    if (has2) result[pos + 2] = valOf1;
                                                    else result[pos + 1] = valOf1;
                                                }                                                    
                                                else {
                                                    if (has2) result[pos + 1] = valOf1;
                                                    else result[pos] = valOf1;
                                                }                                                    
                                            }                                             
                                        }                                            
                                    }                            
                                    
                                    fileArray = result;    
                                }                               
                                else
                                {
                                    periodFlags.Add(differentPeriods[0]);
                                    multOrsing.Add("S");
                                }
                                pos = pos + WorksheetCount;                         
                            }
                        }
                    }
                    else if (cbxFileFilter.SelectedIndex.Equals(1))
                    {
                        // Metafile mode: each selected .mta file is parsed into the alMeta lists,
                        // one entry per line. Each output name, joined with its output directory,
                        // becomes the base path of a series.
                        ArrayList readFromTemp = new ArrayList();
                        foreach (FileInfo fi in seriesList.SelectedItems)
                        {
                            string fileString2 = oDirInfo + "\\" + fi.Name;
                            readFromTemp.Add(ParseMetaFile(fileString2, false));
                        }
                        numSeries = alMetaFilesOut.Count;

                        if (rbtnBySeries.Checked)
                        {
                            fileArray = new ArrayList[numSeries];
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int pos = 0;
                            foreach (string fileName in alMetaFilesOut)
                            {
                                // Entries in alMetaDirectoriesOut end with a backslash, so the
                                // directory and the output name join directly.
                                string base_name = (string)alMetaDirectoriesOut[pos] + fileName;

                                foreach (string fileType in fileList.SelectedItems)
                                {
                                    fileString = fileType;
                                    string end;
                                    if (cbxFileType.SelectedIndex.Equals(0))
                                    {
                                        end = seriesExt(fileString);
                                    }
                                    else
                                    {
                                        end = fileString;
                                    }

                                    fileString = base_name + "." + end;

                                    if (File.Exists(fileString))
                                    {
                                        fileArray[pos].Add(fileString);
                                    }
                                }
                                pos++;
                                multOrsing.Add("S");
                            }
                        }
                        else if (rbtnByType.Checked)
                        {
                            fileArray = new ArrayList[numFileTypes];
                            for (int i = 0; i < fileArray.Length; i++)
                            {
                                fileArray[i] = new ArrayList();
                            }
                            int pos = 0;
                            foreach (string fileType in fileList.SelectedItems)
                            {
                                bool has12 = false;
                                bool has6 = false;
                                bool has4 = false;
                                bool has2 = false;
                                bool has1 = false;
                                WorksheetCount = 1; // one sheet unless the type is split by frequency below
                                fileString = fileType;
                                string end;
                                if (cbxFileType.SelectedIndex.Equals(0))
                                {
                                    end = seriesExt(fileString);
                                }
                                else
                                {
                                    end = fileString;
                                }
                                // i2 keeps alMetaDirectoriesOut in step with alMetaFilesOut; both
                                // lists have one entry per metafile line.
                                int i2 = 0;
                                foreach (string base_name in alMetaFilesOut)
                                {
                                    fileString = (string)alMetaDirectoriesOut[i2] + "\\" + base_name + "." + end;

                                    if (File.Exists(fileString))
                                    {
                                        fileArray[pos].Add(fileString);
                                    }
                                    
                                    i2++;
                                }
                                int[] tempPeriodArray = new int[fileArray[pos].Count];

                                int posCounter = 0;
                                // A type with no existing files skips the frequency split, and its
                                // empty slot is removed by the pruning loop.
                                if (fileArray[pos].Count == 0)
                                {
                                    // this fileArray[pos] doesn't exist, don't add 
                                }
                                else
                                {
                                    foreach (string path in fileArray[pos])
                                    {
                                        tempPeriodArray[posCounter] = findPeriod(path);
                                        posCounter++;
                                    }
                                    int[] differentPeriods = tempPeriodArray.Distinct().ToArray();
                                    int pfSize = differentPeriods.Length;

                                    if (pfSize > 1)
                                    {
                                        ArrayList valOf12 = new ArrayList();
                                        ArrayList valOf4 = new ArrayList();
                                        ArrayList valOf2 = new ArrayList();
                                        ArrayList valOf1 = new ArrayList();
                                        ArrayList valOf6 = new ArrayList();

                                        ArrayList tempList = fileArray[pos];
                                        for (int j = 0; j < tempPeriodArray.Length; j++)
                                        {
                                            if (tempPeriodArray[j].Equals(12))
                                            {
                                                valOf12.Add(tempList[j]);
                                            }
                                            else if (tempPeriodArray[j].Equals(4))
                                            {
                                                valOf4.Add(tempList[j]);
                                            }
                                            else if (tempPeriodArray[j].Equals(2))
                                            {
                                                valOf2.Add(tempList[j]);
                                            }
                                            else if (tempPeriodArray[j].Equals(1))
                                            {
                                                valOf1.Add(tempList[j]);
                                            }
                                            else if (tempPeriodArray[j].Equals(6))
                                            {
                                                valOf6.Add(tempList[j]);
                                            }
                                        }
                                        ArrayList[] result = new ArrayList[fileArray.Length + pfSize];

                                        for (int r = 0; r < pos; r++)
                                        {
                                            result[r] = fileArray[r];
                                        }

                                        for (int r = pos; r < result.Length; r++)
                                        {
                                            result[r] = new ArrayList();
                                        }

                                        WorksheetCount = 0;

                                        if (valOf12.Count > 0)
                                        {
                                            periodFlags.Add(12);
                                            multOrsing.Add("M");
                                            result[pos] = valOf12;
                                            has12 = true;
                                            WorksheetCount++;
                                        }

                                        if (valOf6.Count > 0)
                                        {
                                            periodFlags.Add(6);
                                            has6 = true;
                                            multOrsing.Add("M");
                                            WorksheetCount++;
                                            if (has12) result[pos + 1] = valOf6;
                                            else result[pos] = valOf6;
                                        }

                                        if (valOf4.Count > 0)
                                        {
                                            periodFlags.Add(4);
                                            has4 = true;
                                            multOrsing.Add("M");
                                            WorksheetCount++;
                                            if (has12)
                                            {
                                                if (has6) result[pos + 2] = valOf4;
                                                else result[pos + 1] = valOf4;
                                            }
                                            else
                                            {
                                                if (has6) result[pos + 1] = valOf4;
                                                else result[pos] = valOf4;
                                            }
                                        }

                                        if (valOf2.Count > 0)
                                        {
                                            periodFlags.Add(2);
                                            has2 = true;
                                            multOrsing.Add("M");
                                            WorksheetCount++;
                                            if (has12)
                                            {
                                                if (has6)
                                                {
                                                    if (has4) result[pos + 3] = valOf2;
                                                    else result[pos + 2] = valOf2;
                                                }
                                                else
                                                {
                                                    if (has4) result[pos + 2] = valOf2;
                                                    else result[pos + 1] = valOf2;
                                                }
                                            }
                                            else
                                            {
                                                if (has6)
                                                {
                                                    if (has4) result[pos + 2] = valOf2;
                                                    else result[pos + 1] = valOf2;
                                                }
                                                else
                                                {
                                                    if (has4) result[pos + 1] = valOf2;
                                                    else result[pos] = valOf2;
                                                }
                                            }
                                        }

                                        if (valOf1.Count > 0)
                                        {
                                            periodFlags.Add(1);
                                            has1 = true;
                                            multOrsing.Add("M");
                                            WorksheetCount++;
                                            if (has12)
                                            {
                                                if (has6)
                                                {
                                                    if (has4)
                                                    {
                                                        if (has2) result[pos + 4] = valOf1;
                                                        else result[pos + 3] = valOf1;
                                                    }
                                                    else
                                                    {
                                                        if (has2) result[pos + 3] = valOf1;
                                                        else result[pos + 2] = valOf1;
                                                    }
                                                }
                                                else
                                                {
                                                    if (has4)
                                                    {
                                                        if (has2) result[pos + 3] = valOf1;
                                                        else result[pos + 2] = valOf1;
                                                    }
                                                    else
                                                    {
                                                        if (has2) result[pos + 2] = valOf1;
                                                        else result[pos + 1] = valOf1;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (has6)
                                                {
                                                    if (has4)
                                                    {
                                                        if (has2) result[pos + 3] = valOf1;
                                                        else result[pos + 2] = valOf1;
                                                    }
                                                    else
                                                    {
                                                        if (has2) result[pos + 2] = valOf1;
                                                        else result[pos + 1] = valOf1;
                                                    }
                                                }
                                                else
                                                {
                                                    if (has4)
                                                    {
                                                        if (has2) result[pos + 2] = valOf1;
                                                        else result[pos + 1] = valOf1;
                                                    }
                                                    else
                                                    {
                                                        if (has2) result[pos + 1] = valOf1;
                                                        else result[pos] = valOf1;
                                                    }
                                                }
                                            }
                                        }

                                        fileArray = result;
                                    }
                                    else
                                    {
                                        periodFlags.Add(differentPeriods[0]);
                                        multOrsing.Add("S");
                                    }
                                }
                                pos = pos + WorksheetCount;
                            }
                        }                       
                    }

                    // Walks backwards, so removing slot i leaves the lower, unvisited indexes in
                    // place. newSize totals all files, and zero means none of the chosen paths
                    // existed.
                    int newSize = 0;
                    for (int i = fileArray.Length - 1; i >= 0; i--)
                    {
                        newSize += fileArray[i].Count;
                        if(fileArray[i].Count.Equals(0))
                        {
                            fileArray = RemoveAt(fileArray, i);
                        }
                    }

                    if (newSize > 0)
                    {
                        // The progress form receives the final plan, the worker thread starts
                        // ConvertFiles, and ShowDialog blocks this handler until the form closes.
                        // A Cancel result aborts the thread if it is still running, and any
                        // exception from the abort is ignored.
                        progressForm = new FrmProgress(fileArray);
                        progressForm.Owner = this;
                        threadX12A = new System.Threading.Thread(ConvertFiles);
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
                        MessageBox.Show("Files selected for conversion do not exist. Please select again.", "File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show("Invalid file extension on save file. Please change the extension to .xls, .xlsx or .xlsm", "File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show(saveName + " is not a valid file name. \nEnter a new name for the Excel file. ", "Invalid File Name Error", MessageBoxButtons.OK);
                return; // didn't work above
            }
            // The metafile lists are emptied after every run that reaches this point, so
            // ParseMetaFile starts from empty lists next time.
            alMetaFilesIn.Clear();
            alMetaDirectoriesIn.Clear();
            alMetaFilesOut.Clear();
            alMetaDirectoriesOut.Clear();
        }

        /// <summary>
        /// Method that parses the metafile and populates ArrayLists that contain the file names
        /// Returns true if successful, false if not
        /// </summary>
        private bool ParseMetaFile(string pMetaFile, bool isDTA)
        {
            // Appends one entry per metafile line to the four alMeta lists, which stay
            // index-aligned: input name, output name, input directory and output directory.
            // Directories keep a trailing backslash, and a bare name gets the metafile's own
            // folder. A failure on any line reports its number and returns false, leaving the
            // entries of earlier lines in place.
            FileInfo fi;
            try
            {
                fi = new FileInfo(pMetaFile);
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

            string currentInFile = "";
            string currentOutFile = "";
            string currentInDir = "";
            string currentOutDir = "";
            string rootPath = pMetaFile.Substring(0, pMetaFile.LastIndexOf("\\") + 1);

            int lineCount = 1;

            using (StreamReader sr = new StreamReader(pMetaFile))
            {
                try
                {
                    string line = sr.ReadLine();
                    
                    // read until end of file
                    while (line != null)
                    {
                        // Get the input and output file info
                        line = line.Trim();

                        // A line without spaces is one path, with quotes removed, used as both
                        // input and output. With the metafile in C:\m\, "a" gives name a and
                        // directory C:\m\ for both. "data\a" gives name a and directory data\
                        // exactly as written. An empty line also adds an entry, with an empty
                        // name.
                        if (line.IndexOf(" ") == -1)
                        {
                            line = line.Replace("\"", "");
                            if (line.IndexOf("\\") > -1)
                            {
                                currentInFile = line.Substring(line.LastIndexOf("\\") + 1);
                                currentOutFile = currentInFile;
                                currentInDir = line.Substring(0, line.LastIndexOf("\\") + 1);
                                currentOutDir = currentInDir;
                            }
                            else
                            {
                                currentInFile = line;
                                currentOutFile = line;
                                currentInDir = rootPath;
                                currentOutDir = rootPath;
                            }
                        }
                        else
                        {
                            string in_file, out_file;
                            //	Look for beginning quote on file
                            if (line.StartsWith("\""))
                            {
                                // A quoted first path runs to the next quote. If that quote ends
                                // the line, the line is again a single path; otherwise the rest of
                                // the line, trimmed and unquoted, is the output path.
                                in_file = line.Substring(0, line.IndexOf("\"", 1) + 1);
                                if (in_file.Equals(line))
                                {
                                    in_file = in_file.Replace("\"", "");
                                    if (in_file.IndexOf("\\") > -1)
                                    {
                                        currentInFile = in_file.Substring(in_file.LastIndexOf("\\") + 1);
                                        currentOutFile = currentInFile;
                                        currentInDir = in_file.Substring(0, in_file.LastIndexOf("\\") + 1);
                                        currentOutDir = currentInDir;
                                    }
                                    else
                                    {
                                        currentInFile = in_file;
                                        currentOutFile = in_file;
                                        currentInDir = rootPath;
                                        currentOutDir = rootPath;
                                    }
                                }
                                else
                                {
                                    out_file = line.Remove(0, in_file.Length).Trim();
                                    out_file = out_file.Replace("\"", "");
                                    in_file = in_file.Replace("\"", "");
                                    if (in_file.IndexOf("\\") > -1)
                                    {
                                        currentInFile = in_file.Substring(in_file.LastIndexOf("\\") + 1);
                                        currentInDir = in_file.Substring(0, in_file.LastIndexOf("\\") + 1);
                                    }
                                    else
                                    {
                                        currentInFile = in_file;
                                        currentInDir = rootPath;
                                    }
                                    if (out_file.IndexOf("\\") > -1)
                                    {
                                        currentOutFile = out_file.Substring(out_file.LastIndexOf("\\") + 1);
                                        currentOutDir = out_file.Substring(0, out_file.LastIndexOf("\\") + 1);
                                    }
                                    else
                                    {
                                        currentOutFile = out_file;
                                        currentOutDir = rootPath;
                                    }
                                }
                            }
                            else
                            {
                                // Unquoted pair: the text before the first space is the input
                                // path, and the rest, trimmed and unquoted, is the output path.
                                // "in\a.dta out\a" gives input a.dta in in\ and output a in out\.
                                in_file = line.Substring(0, line.IndexOf(" ") + 1).TrimEnd();
                                out_file = line.Substring(line.IndexOf(" ")).Trim();
                                out_file = out_file.Replace("\"", "");
                                if (in_file.IndexOf("\\") > -1)
                                {
                                    currentInFile = in_file.Substring(in_file.LastIndexOf("\\") + 1);
                                    currentInDir = in_file.Substring(0, in_file.LastIndexOf("\\") + 1);
                                }
                                else
                                {
                                    currentInFile = in_file;
                                    currentInDir = rootPath;
                                }
                                if (out_file.IndexOf("\\") > -1)
                                {
                                    currentOutFile = out_file.Substring(out_file.LastIndexOf("\\") + 1);
                                    currentOutDir = out_file.Substring(0, out_file.LastIndexOf("\\") + 1);
                                }
                                else
                                {
                                    currentOutFile = out_file;
                                    currentOutDir = rootPath;
                                }
                            }
                        }

                        // With isDTA the extension is cut from the input name, which must then
                        // contain a dot, or the resulting exception ends parsing with the line
                        // message. The output name loses an extension only if it has a dot.
                        if (isDTA)
                        {
                            currentInFile = currentInFile.Substring(0, currentInFile.LastIndexOf("."));
                            if (currentOutFile.IndexOf(".") > -1) currentOutFile = currentOutFile.Substring(0, currentOutFile.LastIndexOf("."));
                        }

                        alMetaFilesIn.Add(currentInFile);
                        alMetaFilesOut.Add(currentOutFile);
                        alMetaDirectoriesIn.Add(currentInDir);
                        alMetaDirectoriesOut.Add(currentOutDir);

                        line = sr.ReadLine();
                        lineCount++;
                    }
                }
                catch
                {
                    MessageBox.Show("There was a problem reading line " + lineCount + " of your metafile.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Event handler that fires when the text in the save file textbox has been changed to do the error checking
        /// </summary>
        private void txtSaveFile_TextChanged(object sender, EventArgs e)
        {
            // Any edit of the save path re-runs the Go-button check.
            checkInputs();
        }

        /// <summary>
        /// Event handler that fires when the file list changes to do the error checking
        /// </summary>
        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting or clearing file types re-runs the Go-button check.
            checkInputs();
        }

        /// <summary>
        /// Event handler that fires when the file type dropdown box changes
        /// </summary>
        private void cbxFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching between descriptions and extensions rebuilds the type list, which also
            // clears the current type selection. If the tree has no usable selection, the list is
            // just emptied.
            try
            {
                DirectoryInfo d = new DirectoryInfo(outputFileExplorer.SelectedItem.Path);
                if (d.Exists)
                {
                    PopulateFileTypeList();
                    checkInputs();
                }
            }
            catch(Exception)
            {
                fileList.Items.Clear();
            }
        }

        /// <summary>
        /// Event handler that fires when the change file type order button has been clicked
        /// </summary>
        private void customizeButton_Click(object sender, EventArgs e)
        {
            // ChangeFileTypeOrder receives the current array. Only OK applies its result, and the
            // type list is then rebuilt in the new order.
            ChangeFileTypeOrder changeOrder = new ChangeFileTypeOrder(extensions);
            if (changeOrder.ShowDialog() == DialogResult.OK)
            {
                // The new order is written to FileTypeOrder.xml at once and also kept in
                // fileTypeOrder, so it is saved again on close.
                extensions = changeOrder.GetExtensions();
                fileTypeOrder.extensions = extensions;
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(FileTypeOrder));
                    TextWriter writer = new StreamWriter(xmf);
                    xs.Serialize(writer, fileTypeOrder);
                    writer.Close();
                }
                catch
                {
                }
                PopulateFileTypeList();
            }
        }

        /// <summary>
        /// Standard dispose function        
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not from a
            // finalizer. The form then releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// windows form designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Excel_Writer_alt));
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
            this.customizeButton = new System.Windows.Forms.Button();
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
            this.outputFileExplorer.Size = new System.Drawing.Size(203, 298);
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
            this.seriesList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.seriesList.Size = new System.Drawing.Size(214, 277);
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
            this.cbxFileFilter.Size = new System.Drawing.Size(214, 21);
            this.cbxFileFilter.TabIndex = 0;
            this.cbxFileFilter.SelectedIndexChanged += new System.EventHandler(this.fileFilter_SelectedIndexChanged);
            // 
            // txtSaveFile
            // 
            this.txtSaveFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSaveFile.Location = new System.Drawing.Point(77, 391);
            this.txtSaveFile.Name = "txtSaveFile";
            this.txtSaveFile.Size = new System.Drawing.Size(364, 20);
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
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(447, 389);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 4;
            this.browseButton.Text = "&Browse";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // goButton
            // 
            this.goButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.goButton.Enabled = false;
            this.goButton.Location = new System.Drawing.Point(528, 389);
            this.goButton.Name = "goButton";
            this.goButton.Size = new System.Drawing.Size(75, 23);
            this.goButton.TabIndex = 5;
            this.goButton.Text = "&Go";
            this.goButton.UseVisualStyleBackColor = true;
            this.goButton.Click += new System.EventHandler(this.goButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(609, 389);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // cbxViewFile
            // 
            this.cbxViewFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxViewFile.AutoSize = true;
            this.cbxViewFile.Checked = true;
            this.cbxViewFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxViewFile.Location = new System.Drawing.Point(463, 364);
            this.cbxViewFile.Name = "cbxViewFile";
            this.cbxViewFile.Size = new System.Drawing.Size(152, 17);
            this.cbxViewFile.TabIndex = 1;
            this.cbxViewFile.Text = "View File Upon Completion";
            this.cbxViewFile.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
            this.groupBox1.Controls.Add(this.rbtnByType);
            this.groupBox1.Controls.Add(this.rbtnBySeries);
            this.groupBox1.Location = new System.Drawing.Point(224, 322);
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
            this.fileList.Location = new System.Drawing.Point(3, 24);
            this.fileList.Name = "fileList";
            this.fileList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.fileList.Size = new System.Drawing.Size(203, 277);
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
            this.splitContainer1.Size = new System.Drawing.Size(659, 304);
            this.splitContainer1.SplitterDistance = 219;
            this.splitContainer1.TabIndex = 11;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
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
            this.splitContainer2.Panel2.Controls.Add(this.cbxFileType);
            this.splitContainer2.Panel2.Controls.Add(this.fileList);
            this.splitContainer2.Size = new System.Drawing.Size(436, 304);
            this.splitContainer2.SplitterDistance = 220;
            this.splitContainer2.TabIndex = 0;
            // 
            // cbxFileType
            // 
            this.cbxFileType.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFileType.FormattingEnabled = true;
            this.cbxFileType.Items.AddRange(new object[] {
            "File Descriptions",
            "File Extensions"});
            this.cbxFileType.Location = new System.Drawing.Point(3, 3);
            this.cbxFileType.Name = "cbxFileType";
            this.cbxFileType.Size = new System.Drawing.Size(203, 21);
            this.cbxFileType.TabIndex = 0;
            this.cbxFileType.SelectedIndexChanged += new System.EventHandler(this.cbxFileType_SelectedIndexChanged);
            // 
            // customizeButton
            // 
            this.customizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.customizeButton.Location = new System.Drawing.Point(468, 319);
            this.customizeButton.Name = "customizeButton";
            this.customizeButton.Size = new System.Drawing.Size(209, 23);
            this.customizeButton.TabIndex = 12;
            this.customizeButton.Text = "Customize File Type List";
            this.customizeButton.UseVisualStyleBackColor = true;
            this.customizeButton.Click += new System.EventHandler(this.customizeButton_Click);
            // 
            // Excel_Writer_alt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(696, 424);
            this.Controls.Add(this.customizeButton);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cbxViewFile);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.goButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtSaveFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Excel_Writer_alt";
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
        #endregion

        /// <summary>
        /// These four lists run in parallel, filled by ParseMetaFile with one entry per metafile
        /// line at the same index, and emptied at the end of goButton_Click.
        /// </summary>
        private ArrayList alMetaFilesIn = new ArrayList();
        private ArrayList alMetaDirectoriesIn = new ArrayList();
        private ArrayList alMetaDirectoriesOut = new ArrayList();
        private ArrayList alMetaFilesOut = new ArrayList();
        /// <summary>
        /// Passed to Excel interop calls for every optional argument left unspecified.
        /// </summary>
        private Object misValue = System.Reflection.Missing.Value;
        #region member declarations
        private Start s_parent;
        /// <summary>
        /// Serialized to FileTypeOrder.xml on close and after customizing. Its extensions array is
        /// the same object as the extensions field.
        /// </summary>
        private FileTypeOrder fileTypeOrder;
        /// <summary>
        /// Full path of FileTypeOrder.xml in the startup folder.
        /// </summary>
        private string xmf;
        private string directory;
        /// <summary>
        /// The directory of the last tree selection or Go. It is the base for bare save names, the
        /// browse dialog's start folder and the line saved to config.txt.
        /// </summary>
        private DirectoryInfo oDirInfo;
        /// <summary>
        /// Target workbook path, set in goButton_Click before the worker thread starts and read by
        /// ConvertFiles.
        /// </summary>
        string saveFile;
        /// <summary>
        /// The worker thread running ConvertFiles. goButton_Click aborts it when the progress
        /// dialog returns Cancel.
        /// </summary>
        System.Threading.Thread threadX12A;
        /// <summary>
        /// Created for each run. ConvertFiles reports progress to it and closes it through
        /// BeginInvoke.
        /// </summary>
        private FrmProgress progressForm;
        public static string Config;
        /// <summary>
        /// One list of full file paths per worksheet, in sheet order, with no empty lists left
        /// after pruning.
        /// </summary>
        ArrayList[] fileArray;
        /// <summary>
        /// Frequency of each by-type sheet, read only for sheets marked "M", where it is appended
        /// to the sheet name.
        /// </summary>
        ArrayList periodFlags;
        /// <summary>
        /// Holds "S" or "M" for each sheet. "M" marks one frequency group of a type that was split
        /// across several sheets.
        /// </summary>
        ArrayList multOrsing;
        /// <summary>
        /// File-type extensions in display order; PopulateFileTypeList lists types in this order.
        /// </summary>
        string[] extensions;
        private ExpTreeLib.ExpTree outputFileExplorer;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button goButton;
        private System.Windows.Forms.TextBox txtSaveFile;
        private System.Windows.Forms.CheckBox cbxViewFile;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ListBox seriesList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbxFileFilter;
        private System.Windows.Forms.ListBox fileList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbtnByType;
        private System.Windows.Forms.RadioButton rbtnBySeries;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ComboBox cbxFileType;
        private System.Windows.Forms.Button customizeButton;
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
