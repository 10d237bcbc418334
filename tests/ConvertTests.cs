/*
 * Drives the Excel Writer end to end over files written into a folder, converting them and reading
 * the saved workbooks back as rows of cells joined by bars. Each test fills the folder with Write
 * and Data, picks series and file types either through Convert and Go or through the writer's own
 * controls, and checks sheet names, header rows and the date rows the files are aligned on. The
 * titles given to Answer before a click are checked against Answered afterwards. The cancel test
 * runs in a mono process of its own whose entry point is Main here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Timer = System.Windows.Forms.Timer;
using Xunit;

namespace ExcelReader2.Tests
{
    public class ConvertTests : WriterFolder
    {
        /// <summary>
        /// Monthly alpha and quarterly beta. Judging by the rows asserted below, Data takes
        /// frequency, start year, start period and count, and the values run 1, 2, 3 and on;
        /// alpha.a1 starts in April, and alpha.fct starts in January 2000, after the 24 months of
        /// alpha.d11 end.
        /// </summary>
        private void AlphaAndBeta()
        {
            Write("alpha.udg");
            Write("beta.udg");
            Data("alpha.d11", 12, 1998, 1, 24);
            Data("alpha.a1", 12, 1998, 4, 21);
            Data("alpha.fct", 12, 2000, 1, 6, "forecast lowerci upperci");
            Data("beta.d11", 4, 1998, 1, 8);
            Data("beta.a1", 4, 1998, 1, 8);
        }

        [Fact]
        public void BySeriesGivesASheetPerSeriesAlignedOnDates()
        {
            AlphaAndBeta();
            Convert("book.xlsx", true, new[] { "alpha", "beta" }, "Final Seasonally Adjusted Series", "Forecasts", "Original Series");

            var book = Read("book.xlsx");
            Assert.Equal(new[] { "alpha", "beta" }, book.Keys);
            string[] alpha = book["alpha"];
            // The forecast file's three columns push alpha's header down to alpha[2], while beta's
            // header sits at beta[1].
            Assert.Equal("|alpha||||", alpha[0]);
            Assert.Equal("date|Final Seasonally Adjusted Series|forecast|lowerci|upperci|Original Series", alpha[2]);
            // An x marks a date before a file's first value. Original Series starts at Apr-1998,
            // three rows below Jan-1998 at alpha[3], so alpha[6] holds its first value.
            Assert.Equal("Jan-1998|1.00|x|x|x|x", alpha[3]);
            Assert.Equal("Apr-1998|4.00|x|x|x|1.00", alpha[6]);
            // Jan-2000 is alpha[27], 24 rows after alpha[3]: d11 and a1 have ended and leave
            // blanks, while the forecast begins.
            Assert.Equal("Jan-2000||1.00|1.00|1.00|", alpha[27]);
            Assert.Equal(new[] { "|beta|", "date|Final Seasonally Adjusted Series|Original Series", "Q1-1998|1.00|1.00" }, book["beta"].Take(3));
            // beta[9] is seven quarters after Q1-1998 at beta[2], so it holds the eighth and last
            // value.
            Assert.Equal("Q4-1999|8.00|8.00", book["beta"][9]);
            Assert.Equal(new[] { "Success" }, Answered);
        }

        [Fact]
        public void ByTypeSplitsFrequenciesIntoSheets()
        {
            AlphaAndBeta();
            Convert("book.xlsx", false, new[] { "alpha", "beta" }, "Final Seasonally Adjusted Series");

            var book = Read("book.xlsx");
            // A type whose series have two frequencies is split into one sheet per frequency,
            // named by a shortened type name followed by the frequency.
            Assert.Equal(new[] { "Final Seasonally Adj Series12", "Final Seasonally Adj Series4" }, book.Keys);
            Assert.Equal("date|alpha", book["Final Seasonally Adj Series12"][1]);
            Assert.Equal("Q1-1998|1.00", book["Final Seasonally Adj Series4"][2]);

            // A split type before three single-frequency types, and a split type whose name leaves no
            // room for the period.
            Data("alpha.d12", 12, 1998, 1, 12);
            Data("alpha.d8", 12, 1998, 1, 12);
            Data("alpha.d8b", 12, 1998, 1, 12, "d8b");
            Data("beta.d8b", 4, 1998, 1, 4, "d8b");
            string d8b = "Final Unmodified SI ratios, with labels for outliers and extreme values";
            Convert("more.xlsx", false, new[] { "alpha", "beta" }, "Final Seasonally Adjusted Series", "Final Trend Cycle", "Final Unmodified SI ratios", "Forecasts");
            Convert("labels.xlsx", false, new[] { "alpha", "beta" }, d8b);

            // Only alpha, which is monthly, has d12, d8 and fct files, so those three types keep a
            // single sheet with no frequency appended.
            Assert.Equal(new[] { "Final Seasonally Adj Series12", "Final Seasonally Adj Series4", "Final Trend Cycle", "Final Unmodified SI ratios", "Forecasts" },
                Read("more.xlsx").Keys);
            // Both names are 31 characters, Excel's sheet name limit, so on the quarterly sheet
            // the 4 takes the place of the final d.
            Assert.Equal(new[] { "Final Unmod SI ratios, labelled", "Final Unmod SI ratios, labelle4" }, Read("labels.xlsx").Keys);
        }
    
        [Fact]
        public void MetafileSeriesConvertBySeriesAndByType()
        {
            AlphaAndBeta();
            // A quoted line names a series by its full path, in a folder whose name has a space.
            Directory.CreateDirectory(Path.Combine(Dir, "run 2"));
            Data("run 2/gamma.d11", 12, 1998, 1, 3);
            Write("meta.mta", "alpha", "beta", '"' + Dir + "\\run 2\\gamma\"");
            Excel_Writer_alt writer = Open();
            // Index 1 of the filter makes seriesList list metafiles, so meta.mta can be selected.
            Get<ComboBox>(writer, "cbxFileFilter").SelectedIndex = 1;
            Select(Get<ListBox>(writer, "seriesList"), "meta.mta");
            Select(Get<ListBox>(writer, "fileList"), "Final Seasonally Adjusted Series", "Original Series");

            Go(writer, "series.xlsx", true);
            Go(writer, "types.xlsx", false);

            Assert.Equal(new[] { "alpha", "beta", "gamma" }, Read("series.xlsx").Keys);
            // By type, gamma has only monthly d11, so it adds no sheet of its own and joins the
            // monthly sheet of adjusted series.
            Assert.Equal(new[] { "Final Seasonally Adj Series12", "Final Seasonally Adj Series4", "Original Series12", "Original Series4" },
                Read("types.xlsx").Keys);
        }

        [Fact]
        public void LaterFilesAlignOnTheDatesOfEarlierOnes()
        {
            // Per series, d10 comes first, d11 starts later and a1 earlier than d10; for old and oldm,
            // a1 ends before d10 begins.
            foreach (string series in new[] { "mon", "qtr", "ann", "old", "oldm" }) Write(series + ".udg");
            // For mon, d10 runs from Mar to Oct 1998, d11 from May to Dec and a1 from Jan to Jul,
            // so the rows run from Jan to Dec.
            Data("mon.d10", 12, 1998, 3, 8);
            Data("mon.d11", 12, 1998, 5, 8);
            Data("mon.a1", 12, 1998, 1, 7);
            // For qtr, d10 covers 1999, d11 runs from Q3-1999 to Q2-2000 and a1 from Q1-1998 to
            // Q2-1999, giving rows from Q1-1998 to Q2-2000.
            Data("qtr.d10", 4, 1999, 1, 4);
            Data("qtr.d11", 4, 1999, 3, 4);
            Data("qtr.a1", 4, 1998, 1, 6);
            Data("ann.d10", 1, 1998, 1, 5);
            Data("ann.d11", 1, 2000, 1, 3);
            Data("ann.a1", 1, 1996, 1, 5);
            // The rows asserted for old and oldm go straight from the last a1 date to the first
            // d10 date, with no rows for the gap between them.
            Data("old.d10", 1, 2000, 1, 2);
            Data("old.a1", 1, 1990, 1, 2);
            Data("oldm.d10", 12, 2000, 7, 2);
            Data("oldm.a1", 12, 1999, 7, 2);
            Convert("book.xlsx", true, new[] { "ann", "mon", "old", "oldm", "qtr" }, "Final Seasonal Factors", "Final Seasonally Adjusted Series", "Original Series");

            var book = Read("book.xlsx");
            // Columns follow the order the types are passed in, d10, then d11, then a1; Skip(2)
            // drops the name and header rows.
            Assert.Equal(new[] { "Jan-1998|x|x|1.00", "Feb-1998|x|x|2.00", "Mar-1998|1.00|x|3.00", "Apr-1998|2.00|x|4.00",
                "May-1998|3.00|1.00|5.00", "Jun-1998|4.00|2.00|6.00", "Jul-1998|5.00|3.00|7.00", "Aug-1998|6.00|4.00|",
                "Sep-1998|7.00|5.00|", "Oct-1998|8.00|6.00|", "Nov-1998||7.00|", "Dec-1998||8.00|" }, book["mon"].Skip(2));
            Assert.Equal(new[] { "Q1-1998|x|x|1.00", "Q2-1998|x|x|2.00", "Q3-1998|x|x|3.00", "Q4-1998|x|x|4.00", "Q1-1999|1.00|x|5.00",
                "Q2-1999|2.00|x|6.00", "Q3-1999|3.00|1.00|", "Q4-1999|4.00|2.00|", "Q1-2000||3.00|", "Q2-2000||4.00|" }, book["qtr"].Skip(2));
            Assert.Equal(new[] { "1996|x|x|1.00", "1997|x|x|2.00", "1998|1.00|x|3.00", "1999|2.00|x|4.00", "2000|3.00|1.00|5.00",
                "2001|4.00|2.00|", "2002|5.00|3.00|" }, book["ann"].Skip(2));
            Assert.Equal(new[] { "1990|x|1.00", "1991|x|2.00", "2000|1.00|", "2001|2.00|" }, book["old"].Skip(2));
            Assert.Equal(new[] { "Jul-1999|x|1.00", "Aug-1999|x|2.00", "Jul-2000|1.00|", "Aug-2000|2.00|" }, book["oldm"].Skip(2));
        }

        [Fact]
        public void GoNeedsAFolderAnExcelNameAndSelectionsAndWarnsOfWhatItCannotDo()
        {
            AlphaAndBeta();
            Write("ghost.mta", "ghost");
            Write("book.xlsx", "kept");
            Excel_Writer_alt writer = Open();
            Button go = Get<Button>(writer, "goButton");
            TextBox name = Get<TextBox>(writer, "txtSaveFile");
            name.Text = "book.xlsx";
            // Go stays disabled until a save name, a series and a file type are all given.
            Assert.False(go.Enabled);
            Select(Get<ListBox>(writer, "seriesList"), "alpha");
            Assert.False(go.Enabled);
            Select(Get<ListBox>(writer, "fileList"), "Original Series");
            Assert.True(go.Enabled);
            // A name without an Excel extension, one in a folder that does not exist, and an empty
            // name each disable Go again.
            foreach (string wrong in new[] { "book.txt", Path.Combine(Dir, "missing", "book.xlsx"), "" })
            {
                name.Text = wrong;
                Assert.False(go.Enabled);
            }
            name.Text = "book.xls";
            Assert.True(go.Enabled);

            // An .xls name gets a workbook in the Excel 97-2003 format.
            Answer("Success");
            go.PerformClick();
            using (FileStream xls = File.OpenRead(Path.Combine(Dir, "book.xls")))
            {
                ISheet sheet = new HSSFWorkbook(xls).GetSheetAt(0);
                Assert.Equal("alpha", sheet.SheetName);
                // Row 2 is the first data row, under the name and header rows. With only Original
                // Series selected, alpha's rows start at Apr-1998, so row 5 holds its fourth
                // value, 4.
                Assert.Equal("mmm-yyyy", sheet.GetRow(2).GetCell(0).CellStyle.GetDataFormatString());
                Assert.Equal(4, sheet.GetRow(5).GetCell(1).NumericCellValue);
            }

            // An existing file is kept when the overwrite question is answered No.
            name.Text = "book.xlsx";
            // The writer asks before overwriting, and the No reply leaves the file as Write left
            // it.
            Answer("Save File Exists", "No");
            go.PerformClick();
            Assert.Equal("kept", File.ReadAllText(Path.Combine(Dir, "book.xlsx")).Trim());

            // A metafile naming only series without files converts nothing.
            Get<ComboBox>(writer, "cbxFileFilter").SelectedIndex = 1;
            Select(Get<ListBox>(writer, "seriesList"), "ghost.mta");
            Select(Get<ListBox>(writer, "fileList"), "Original Series");
            name.Text = "ghost.xlsx";
            // The error box is the only one shown, and no workbook is written.
            Answer("File Error");
            go.PerformClick();
            Assert.False(File.Exists(Path.Combine(Dir, "ghost.xlsx")));
            Assert.Equal(new[] { "Success", "Save File Exists", "File Error" }, Answered);
        }

        /// <summary>
        /// Runs CancelWhileReadingAndWhileSaving in a process of its own, which an exception that
        /// ends a thread ends too, as it ends the program: the test host lives on after one.
        /// Under Mono the abort at times reaches the Error box of the cancelled save, which then
        /// stays listed as open while the next message box is never listed, so the run waits for
        /// ever: such a run is stopped after a minute and started again, up to three times, as is
        /// a run in which Mono itself crashed (seen once in thirty).
        /// </summary>
        [Fact]
        public void CancelWhileReadingWritesNothingAndCancelWhileSavingReportsAnErrorAndTheWriterGoesOn()
        {
            // The test assembly itself is run under mono, so Main below is the entry point of that
            // process.
            ProcessStartInfo start = new ProcessStartInfo("mono", '"' + new Uri(typeof(ConvertTests).Assembly.CodeBase).LocalPath + '"')
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            for (int attempt = 1; attempt <= 3; attempt++)
            {
                using (Process run = Process.Start(start))
                {
                    // Standard error is drained while waiting, since a child that filled the pipe
                    // would block and never exit.
                    System.Threading.Tasks.Task<string> errors = run.StandardError.ReadToEndAsync();
                    bool ended = run.WaitForExit(60000);
                    if (!ended) run.Kill();
                    // 134: Mono aborted itself after a crash in its own native code.
                    if (!ended || run.ExitCode == 134) continue;
                    // The child's error output becomes the failure message.
                    Assert.True(run.ExitCode == 0, errors.Result);
                    return;
                }
            }
            Assert.True(false, "No run finished within a minute without a crash of Mono.");
        }

        [STAThread]
        public static void Main()
        {
            // The instance is disposed when the run ends, whether it passes or throws.
            using (ConvertTests test = new ConvertTests())
                test.CancelWhileReadingAndWhileSaving();
        }

        private void CancelWhileReadingAndWhileSaving()
        {
            // Thirty series, s01 to s30, each with 1200 monthly values from January 1900, make
            // reading and saving take long enough to cancel in.
            string[] series = Enumerable.Range(1, 30).Select(i => "s" + i.ToString("00")).ToArray();
            foreach (string name in series)
            {
                Write(name + ".udg");
                Data(name + ".d11", 12, 1900, 1, 1200);
            }
            Excel_Writer_alt writer = Open();
            Select(Get<ListBox>(writer, "seriesList"), series);
            Select(Get<ListBox>(writer, "fileList"), "Final Seasonally Adjusted Series");
            Get<RadioButton>(writer, "rbtnBySeries").Checked = true;

            // Cancelling as soon as the dialog shows stops the run while files are still being
            // read: no workbook is written and no message box appears.
            CancelGo(writer, "reading.xlsx", bar => true);
            Assert.False(File.Exists(Path.Combine(Dir, "reading.xlsx")));
            Assert.Empty(Answered);

            Answer("Error");
            // Cancel a tenth of a second after the bar fills: the last sheet is done and the save,
            // which takes seconds here, has begun.
            int full = 0;
            // full counts only the ticks that find the bar full.
            CancelGo(writer, "saving.xlsx", bar => bar.Value == bar.Maximum && ++full == 10);
            Assert.Equal(new[] { "Error" }, Answered);

            // A normal conversion after both cancels shows the writer still converts and reports
            // Success.
            Select(Get<ListBox>(writer, "seriesList"), "s01", "s02");
            Select(Get<ListBox>(writer, "fileList"), "Final Seasonally Adjusted Series");
            Go(writer, "two.xlsx", true);
            Assert.Equal(new[] { "Error", "Success" }, Answered);
            Assert.Equal(new[] { "s01", "s02" }, Read("two.xlsx").Keys);
        }

        /// <summary>Clicks Go, then Cancel on the progress dialog once its bar meets when, and waits for the conversion thread.</summary>
        private static void CancelGo(Excel_Writer_alt writer, string name, Func<ProgressBar, bool> when)
        {
            Get<TextBox>(writer, "txtSaveFile").Text = name;
            // A Windows Forms timer ticks on the UI thread every 10 ms, so it can read the
            // dialog's controls and click them.
            Timer timer = new Timer { Interval = 10 };
            timer.Tick += (sender, e) =>
            {
                FrmProgress progress = Application.OpenForms.OfType<FrmProgress>().FirstOrDefault();
                // The dialog must be visible before the condition is tested, and the timer stops
                // before the click so Cancel is pressed only once.
                if (progress == null || !progress.Visible || !when(Get<ProgressBar>(progress, "progressBar1"))) return;
                timer.Stop();
                Get<Button>(progress, "cancelButton").PerformClick();
            };
            timer.Start();
            Get<Button>(writer, "goButton").PerformClick();
            // Pumping messages while the conversion thread lives lets its BeginInvoke progress
            // updates and any message box be handled on the UI thread.
            Thread thread = Get<Thread>(writer, "threadX12A");
            while (thread.IsAlive) Application.DoEvents();
        }

        [Fact]
        public void ViewFileUponCompletionStartsExcelWithTheSavedPath()
        {
            AlphaAndBeta();
            string bin = Path.Combine(Dir, "bin");
            string opened = Path.Combine(Dir, "opened.txt");
            Directory.CreateDirectory(bin);
            // A shell script named Excel writes the first argument it is started with into
            // opened.txt.
            Write("bin/Excel", "#!/bin/sh", "printf '%s' \"$1\" > '" + opened + "'");
            // The script must be executable to be run from PATH.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "Excel")).WaitForExit();
            string path = System.Environment.GetEnvironmentVariable("PATH");
            // Putting bin first in PATH makes the writer find this script before any other program
            // of that name; Unix PATH entries are separated by colons.
            System.Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Excel_Writer_alt writer = Open();
                Select(Get<ListBox>(writer, "seriesList"), "alpha");
                Select(Get<ListBox>(writer, "fileList"), "Original Series");
                Go(writer, "book.xlsx", true, view: true);
                // The script runs in a process of its own, so opened.txt is polled for up to 100
                // times 100 ms, ten seconds.
                for (int i = 0; i < 100 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(100);
                // Backslashes are turned into slashes before the comparison with the path built by
                // Path.Combine.
                Assert.Equal(Path.Combine(Dir, "book.xlsx"), File.ReadAllText(opened).Replace('\\', '/'));
            }
            finally
            {
                // PATH is restored even when the test fails, so later tests find the usual
                // programs.
                System.Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
