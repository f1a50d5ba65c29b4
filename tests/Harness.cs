/*
 * Gives the tests reflection access to a MainForm's non-public fields and methods, a way to run
 * the form's message loop, and a child process that serves a pseudo-terminal. NewForm makes a
 * shown form with its own new temporary data folder. Tests then drive the form through Get, Set,
 * Call, Pump and PumpUntil, and end with Close, which stops the fetch timer and the port before
 * disposing the form. Instrument starts the script and waits for its port link to appear. Connect
 * points a new form at that link and waits for the port to open. Dispose sends SIGTERM and waits
 * for the link to vanish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RENRITIA;

namespace RENRITIA.Tests
{
    /// <summary>Reaches the form's private members, pumps its messages, and runs the instrument stand-in.</summary>
    internal static class Harness
    {
        /// <summary>
        /// Computed once, the first time the class is used.
        /// </summary>
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the first folder holding RENRITIA.sln; if
            // none does, GetDirectoryName ends at null and Path.Combine throws
            // ArgumentNullException.
            while (!File.Exists(Path.Combine(dir, "RENRITIA.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        private static FieldInfo Field(object o, string name)
        {
            // A misspelt name gives null here, so Get and Set then fail with
            // NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        }

        /// <summary>
        /// The cast unboxes value types, so T must be the field's exact type for those.
        /// </summary>
        public static T Get<T>(this object o, string name) { return (T)Field(o, name).GetValue(o); }

        public static void Set(this object o, string name, object value) { Field(o, name).SetValue(o, value); }

        public static object Call(this object o, string name, params object[] args)
        {
            // Matches on name and argument count only, so overloads with equal counts are not told
            // apart; with no match, First throws InvalidOperationException.
            var method = o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length);
            try { return method.Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>A main window as Program makes it, shown, with its data folder in a new temporary folder.</summary>
        public static MainForm NewForm()
        {
            var form = new MainForm();
            form.Show();
            string dir = Path.Combine(Path.GetTempPath(), "renritia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Overrides the data folder after Show, so every form writes into a fresh, empty
            // folder.
            form.Get<Label>("lblPath").Text = dir;
            Pump(100);
            return form;
        }

        public static void Close(MainForm form)
        {
            // Stops further Elapsed events before the port they read is closed.
            form.Get<System.Timers.Timer>("g_FetchTimer").Enabled = false;
            form.g_ComPort.Close();
            form.Dispose();
        }

        public static void Pump(int ms)
        {
            PumpUntil(() => false, ms);
        }

        /// <summary>
        /// Checks after each DoEvents and sleeps 10 ms between rounds; one last check after the
        /// deadline counts a condition that came true during the final sleep; with ms 0 it only
        /// checks, without pumping.
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int ms)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                if (done())
                    return true;
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>Acts on a dialog of type T once the code under test shows it.</summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread only while messages run, such as inside
            // a modal ShowDialog or Pump; disposing it before act keeps act from running twice if
            // act pumps messages itself.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (dialog == null)
                    return;
                timer.Dispose();
                act(dialog);
            };
            timer.Start();
        }

        /// <summary>The cell of a channel row (0-based channel) in the live grid's column group 0.</summary>
        public static DataGridViewCell Cell(MainForm form, string column, int ch)
        {
            var grid = form.Get<DataGridView>("gridResult");
            // Each block of 10 channels has a head row above it, so channel 4 is row 4+0+1 = 5 and
            // channel 12 is row 12+1+1 = 14.
            return grid[column + "0", ch + ch / 10 + 1];
        }
    }

    /// <summary>The instrument stand-in behind a pseudo-terminal, as stubs/instrument.sh runs it.</summary>
    internal sealed class Instrument : IDisposable
    {
        /// <summary>
        /// Passed to the script as INSTRUMENT_PORT; it is also the path the script links its
        /// pseudo-terminal to.
        /// </summary>
        public const string PORT = "/dev/ttyUSB9";
        private readonly Process m_Process;

        public Instrument(string args = "")
        {
            // UseShellExecute must be false for EnvironmentVariables to be applied.
            var info = new ProcessStartInfo(Path.Combine(Harness.Root, "stubs", "instrument.sh"), args) { UseShellExecute = false };
            info.EnvironmentVariables["INSTRUMENT_PORT"] = PORT;
            m_Process = Process.Start(info);
            var watch = Stopwatch.StartNew();
            // Returns after at most 5 s even if the link never appears, and later steps then fail.
            while (!File.Exists(PORT) && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(50);
        }

        /// <summary>A main window connected to this stand-in through its own port check.</summary>
        public MainForm Connect()
        {
            var form = Harness.NewForm();
            // Refreshes the port list so PORT can be selected; selecting it starts the form's own
            // check.
            form.g_ComPort.EnumPorts();
            form.Get<ComboBox>("cbiPorts").SelectedItem = PORT;
            // The result is not asserted, so a failed connection shows up in the test's later
            // assertions.
            Harness.PumpUntil(() => form.g_ComPort.IsOpen, 8000);
            Harness.Pump(100);
            return form;
        }

        public void Dispose()
        {
            // SIGTERM through kill lets the script remove its link. Waiting for the link to vanish
            // matters because the next Instrument constructor would return at once on a leftover
            // link.
            Process.Start("kill", "-TERM " + m_Process.Id).WaitForExit();
            m_Process.WaitForExit(3000);
            var watch = Stopwatch.StartNew();
            while (File.Exists(PORT) && watch.ElapsedMilliseconds < 3000)
                Thread.Sleep(50);
        }
    }
}
