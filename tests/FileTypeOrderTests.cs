/*
 * Drives the writer's type-order dialog through its controls and checks what it changes. Customize
 * polls the open forms on a UI timer until the dialog appears, then passes the dialog and its list
 * to a callback. Each test writes one series' files into the temporary folder, opens a writer and
 * selects that series. It then compares the writer's type list before and after cancelling or
 * saving a reordering, in the same writer and in a new one.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace ExcelReader2.Tests
{
    public class FileTypeOrderTests : WriterFolder
    {
        /// <summary>Clicks "Customize File Type List" and, once the dialog shows, acts on it.</summary>
        private static void Customize(Excel_Writer_alt writer, Action<ChangeFileTypeOrder, ListBox> act)
        {
            // The timer is started before the click, so its ticks still run while the dialog is
            // open even if the click returns only when the dialog closes; ticks before the dialog
            // appears do nothing.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                ChangeFileTypeOrder dialog = Application.OpenForms.OfType<ChangeFileTypeOrder>().FirstOrDefault();
                if (dialog == null) return;
                // Stopped before act runs, so a later tick that still finds the dialog open cannot
                // run the callback a second time.
                timer.Stop();
                act(dialog, Get<ListBox>(dialog, "fileList"));
            };
            timer.Start();
            Get<Button>(writer, "customizeButton").PerformClick();
        }

        private static string[] Types(Excel_Writer_alt writer)
        {
            // The type names the writer lists for the selected series, in the order it shows them.
            return Get<ListBox>(writer, "fileList").Items.Cast<string>().ToArray();
        }

        [Fact]
        public void MovingTypesAndSavingReordersTheWriterAndKeepsEveryType()
        {
            // Five files of the one series s, of which only four extensions appear as types in
            // before.
            foreach (string ext in new[] { "udg", "bct", "a18", "che", "tc" }) Write("s." + ext);
            Excel_Writer_alt writer = Open();
            Select(Get<ListBox>(writer, "seriesList"), "s");
            string[] before = { "Backcasts", "Calendar Adjusted Series", "Change Estimates", "Temporary Change" };
            Assert.Equal(before, Types(writer));

            // Moving a type and then cancelling must leave the writer's order as it was.
            Customize(writer, (dialog, list) =>
            {
                Select(list, "Backcasts");
                Get<Button>(dialog, "btnDown").PerformClick();
                Get<Button>(dialog, "cancelBtn").PerformClick();
            });
            Assert.Equal(before, Types(writer));

            // Filled inside the callback and checked only after Customize returns.
            string[] shown = null, saved = null;
            bool[] enabled = null;
            Customize(writer, (dialog, list) =>
            {
                Button up = Get<Button>(dialog, "btnUp"), down = Get<Button>(dialog, "btnDown");
                shown = list.Items.Cast<string>().ToArray();
                Select(list, shown[0]);
                // With the first item selected, up is off and down is on; the last item gives the
                // reverse, which the enabled assert below expects.
                bool topUp = up.Enabled, topDown = down.Enabled;
                Select(list, shown[shown.Length - 1]);
                enabled = new[] { topUp, topDown, up.Enabled, down.Enabled };
                // Both adjacent types move down together past the one below them, so Change
                // Estimates lands ahead of them.
                Select(list, "Backcasts", "Calendar Adjusted Series");
                down.PerformClick();
                Get<Button>(dialog, "saveBtn").PerformClick();
                saved = dialog.GetExtensions();
            });

            string[] all = new FileTypeOrder().extensions;
            // The dialog lists every default type by its display name, not only the types this
            // series has.
            Assert.Equal(all.Select(Excel_Writer_alt.seriesName), shown);
            Assert.Contains("Temporary Change", shown);
            Assert.Equal(new[] { false, true, true, false }, enabled);
            // The moved pair now follows che, and ao stays first.
            Assert.Equal(new[] { "ao", "che", "bct", "a18" }, saved.Take(4));
            // Compared sorted: the saved list is a reordering of the defaults, with none lost or
            // doubled.
            Assert.Equal(all.OrderBy(e => e), saved.OrderBy(e => e));
            Assert.Equal(new[] { "Change Estimates", "Backcasts", "Calendar Adjusted Series", "Temporary Change" }, Types(writer));
            // OrderFile next to the executable holds the same saved order.
            using (StreamReader reader = new StreamReader(OrderFile))
                Assert.Equal(saved, ((FileTypeOrder)new XmlSerializer(typeof(FileTypeOrder)).Deserialize(reader)).extensions);
        }

        [Fact]
        public void TypeOrderAndLastFolderCarryOverToANewWriter()
        {
            // A subfolder that becomes the writer's last folder once it is expanded in the
            // explorer.
            string last = Path.Combine(Dir, "last");
            Directory.CreateDirectory(last);
            foreach (string ext in new[] { "udg", "bct", "a18" }) Write("last/s." + ext);
            Excel_Writer_alt writer = Open();
            Get<ExpTreeLib.ExpTree>(writer, "outputFileExplorer").ExpandANode(last, true);
            Customize(writer, (dialog, list) =>
            {
                Select(list, "Calendar Adjusted Series");
                // One step up puts Calendar Adjusted Series ahead of Backcasts, the reverse of the
                // default order.
                Get<Button>(dialog, "btnUp").PerformClick();
                Get<Button>(dialog, "saveBtn").PerformClick();
            });
            writer.Close();

            // A fresh writer, never shown, must restore both the folder and the saved order.
            Excel_Writer_alt next = new Excel_Writer_alt(new Start());
            Assert.Equal(last, Get<ExpTreeLib.ExpTree>(next, "outputFileExplorer").SelectedItem.Path);
            Select(Get<ListBox>(next, "seriesList"), "s");
            Assert.Equal(new[] { "Calendar Adjusted Series", "Backcasts" }, Types(next));
        }
    }
}
