/*
 * Checks that the start form hands over to the writer and back. It also checks that the writer
 * lists series from the output files of its folder and the types of a selected series, and that
 * the series list follows the folder expanded in the explorer.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ExcelReader2.Tests
{
    public class StartTests : WriterFolder
    {
        [Fact]
        public void ButtonOpensWriterAndClosingWriterShowsStart()
        {
            Start start = new Start();
            start.Show();
            Get<Button>(start, "btnExcelWriter").PerformClick();
            Excel_Writer_alt writer = Application.OpenForms.OfType<Excel_Writer_alt>().Single();
            // The start form hides while the writer is open and shows again when the writer
            // closes.
            Assert.False(start.Visible);
            Assert.True(writer.Visible);

            writer.Close();
            Assert.True(start.Visible);
        }

        [Fact]
        public void FolderListsSeriesAndTheirOutputTypes()
        {
            // Three differently named files each give one series, a, b and c; only a's typed files
            // that hold data lines become its types.
            Write("a.udg");
            Write("b.err");
            Write("c_err.html");
            Write("a.d11", "date\tvalue", "----\t-----", "199801\t1");
            Write("a.a1", "date\tvalue", "----\t-----", "199801\t1");
            // Files in a subfolder appear only once that folder is expanded, and then replace the
            // top folder's series.
            System.IO.Directory.CreateDirectory(Dir + "/other");
            Write("other/z.udg");

            Excel_Writer_alt writer = new Excel_Writer_alt(new Start());
            ListBox seriesList = Get<ListBox>(writer, "seriesList");
            ListBox fileList = Get<ListBox>(writer, "fileList");
            Assert.Equal(new[] { "a", "b", "c" }, seriesList.Items.Cast<object>().Select(i => i.ToString()));

            seriesList.SelectedIndex = 0;
            Assert.Equal(new[] { "Final Seasonally Adjusted Series", "Original Series" }, fileList.Items.Cast<string>());

            Get<ExpTreeLib.ExpTree>(writer, "outputFileExplorer").ExpandANode(Dir + "/other", true);
            Assert.Equal(new[] { "z" }, seriesList.Items.Cast<object>().Select(i => i.ToString()));
        }
    }
}
