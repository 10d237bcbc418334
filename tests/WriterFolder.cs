using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            Console.SetIn(new StringReader(""));
        }

        public void Write(string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Dir, name), lines);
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
