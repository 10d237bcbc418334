using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelReader2.Tests
{
    /// <summary>
    /// A folder of output files named in config.txt, as the writer finds it next to the executable,
    /// and reflection into the forms' controls. Removes what the forms wrote next to the executable.
    /// </summary>
    public class WriterFolder : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "writer-" + Guid.NewGuid().ToString("N"));
        public static readonly string ConfigFile = Path.Combine(Application.StartupPath, "config.txt");
        public static readonly string OrderFile = Path.Combine(Application.StartupPath, "FileTypeOrder.xml");

        public WriterFolder()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(ConfigFile, Dir + "\n");
            Console.SetIn(new PausingReader());
        }

        /// <summary>
        /// Console input for the Console.ReadLine that ConvertFiles calls just before its message
        /// box: it pauses a moment, so that the progress dialog is open before the box opens. Under
        /// Mono a form opened on one thread while another opens one can be missing from
        /// Application.OpenForms, and the box is then never answered.
        /// </summary>
        private class PausingReader : TextReader
        {
            public override string ReadLine()
            {
                System.Threading.Thread.Sleep(300);
                return null;
            }
        }

        public void Write(string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Dir, name), lines);
        }

        /// <summary>
        /// An output file of count dated lines from period first of year (period is 12, 4 or 1),
        /// every value column of line i holding i.
        /// </summary>
        public void Data(string name, int period, int year, int first, int count, string columns = "value")
        {
            List<string> lines = new List<string> { "date\t" + columns.Replace(' ', '\t'), "----\t-----" };
            for (int i = 0; i < count; i++)
            {
                int p = first - 1 + i;
                string date = period == 1 ? (year + i).ToString()
                    : (year + p / period) + ((p % period) + 1).ToString(period == 12 ? "00" : "0");
                lines.Add(date + string.Concat(Enumerable.Repeat("\t" + (i + 1), columns.Split(' ').Length)));
            }
            Write(name, lines.ToArray());
        }

        /// <summary>Selects items by their text; a listed metafile by its name.</summary>
        public static void Select(ListBox list, params string[] items)
        {
            list.ClearSelected();
            foreach (string item in items)
                list.SetSelected(list.Items.Cast<object>().Select(i => Path.GetFileName(i.ToString())).ToList().IndexOf(item), true);
        }

        /// <summary>
        /// Answers the next message box with this caption by clicking its button (or closing it),
        /// from a timer of this thread, and records the caption. When none comes within 30 seconds,
        /// a waiting progress dialog is closed instead, so that a conversion that died fails the test.
        /// A box that Mono leaves open, when it was answered as it opened, is answered again until
        /// it is gone.
        /// </summary>
        public void Answer(string caption, string button = null)
        {
            Timer timer = new Timer { Interval = 100 };
            int ticks = 0;
            Form answered = null;
            timer.Tick += (sender, e) =>
            {
                Form box;
                try
                {
                    box = answered ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption);
                }
                catch (InvalidOperationException)
                {
                    return; // another thread opened or closed a form meanwhile
                }
                if (box == null && ++ticks == 300) box = Application.OpenForms.OfType<FrmProgress>().FirstOrDefault();
                if (answered != null && (box.IsDisposed || !box.Visible)) timer.Stop();
                if (box == null || !box.IsHandleCreated || !timer.Enabled) return;
                if (answered == null) Answered.Add(caption);
                answered = box;
                box.BeginInvoke(new Action(() =>
                {
                    if (box.IsDisposed) return;
                    Button b = box.Controls.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == button);
                    if (b != null) b.PerformClick(); else box.Close();
                }));
            };
            timer.Start();
        }

        public readonly List<string> Answered = new List<string>();

        /// <summary>A new writer, shown as Start's button shows it.</summary>
        public static Excel_Writer_alt Open()
        {
            Excel_Writer_alt writer = new Excel_Writer_alt(new Start());
            writer.Show();
            return writer;
        }

        /// <summary>Selects series and types in a new writer and clicks Go, saving to name in the folder.</summary>
        public Excel_Writer_alt Convert(string name, bool bySeries, string[] series, params string[] types)
        {
            Excel_Writer_alt writer = Open();
            Select(Get<ListBox>(writer, "seriesList"), series);
            Select(Get<ListBox>(writer, "fileList"), types);
            Go(writer, name, bySeries);
            return writer;
        }

        public void Go(Excel_Writer_alt writer, string name, bool bySeries, bool view = false)
        {
            Get<RadioButton>(writer, bySeries ? "rbtnBySeries" : "rbtnByType").Checked = true;
            Get<CheckBox>(writer, "cbxViewFile").Checked = view;
            Get<TextBox>(writer, "txtSaveFile").Text = name;
            Answer("Success");
            Get<Button>(writer, "goButton").PerformClick();
        }

        /// <summary>The saved workbook's sheets, each row as its cells' shown text joined by "|".</summary>
        public Dictionary<string, string[]> Read(string name)
        {
            using (XLWorkbook book = new XLWorkbook(Path.Combine(Dir, name)))
            {
                return book.Worksheets.ToDictionary(ws => ws.Name, ws => Enumerable.Range(1, ws.LastRowUsed().RowNumber())
                    .Select(r => string.Join("|", Enumerable.Range(1, ws.LastColumnUsed().ColumnNumber())
                        .Select(c => Shown(ws.Cell(r, c))))).ToArray());
            }
        }

        /// <summary>A cell's text as its number format shows it, for the formats the writer sets.</summary>
        private static string Shown(IXLCell cell)
        {
            object value = cell.Value;
            if (value is DateTime) value = ((DateTime)value).ToOADate();
            if (!(value is double)) return value.ToString();
            switch (cell.Style.NumberFormat.Format)
            {
                case "mmm-yyyy": return DateTime.FromOADate((double)value).ToString("MMM-yyyy", CultureInfo.InvariantCulture);
                case "0.00": return ((double)value).ToString("0.00", CultureInfo.InvariantCulture);
                default: return ((double)value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(form);
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            File.Delete(ConfigFile);
            File.Delete(OrderFile);
            Directory.Delete(Dir, true);
        }
    }
}
