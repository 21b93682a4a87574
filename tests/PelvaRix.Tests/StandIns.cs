using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaRix.Tests
{
    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns> { }

    /// <summary>
    /// Starts the stand-ins of stubs/ (SQL Server, PelvaRix API, GED, update server) once for all tests,
    /// on free ports of 127.0.0.1, the SQL Server stand-in holding the databases of data/*.sql.
    /// </summary>
    public class StandIns : IDisposable
    {
        /// <summary>
        /// These values are passed to the stubs process and also written into the settings files
        /// the program reads.
        /// </summary>
        public const string SqlLogin = "sa", SqlPassword = "Secret!1", ApiKey = "cle-api-test", GedLogin = "ged", GedPassword = "ged-pass";
        /// <summary>
        /// Each port is asked from the OS and released at once, then handed to the stubs process to
        /// bind.
        /// </summary>
        public readonly int SqlPort = FreePort(), ApiPort = FreePort(), GedPort = FreePort();
        public readonly string Root = NewFolder();
        readonly List<Process> processes = new List<Process>();

        public string ApiData => Path.Combine(Root, "api");
        public string GedData => Path.Combine(Root, "ged");
        /// <summary>
        /// Host and port are separated by a comma, the SQL Server syntax for a non-default port.
        /// </summary>
        public string SqlServer => "127.0.0.1," + SqlPort;
        public string ApiUrl => "http://127.0.0.1:" + ApiPort + "/";

        public StandIns()
        {
            Start("--sql-port", SqlPort, "--sql-login", SqlLogin, "--sql-password", SqlPassword, "--sql-scripts", Path.Combine(TestFolder, "data"),
                "--api-port", ApiPort, "--api-key", ApiKey, "--api-data", ApiData,
                "--ged-port", GedPort, "--ged-login", GedLogin, "--ged-password", GedPassword, "--ged-data", GedData);
        }

        /// <summary>A second PelvaRix API whose GED password the GED refuses; returns its URL.</summary>
        public string ApiWithWrongGedPassword()
        {
            int port = FreePort();
            // This API uses its own data folder but the fixture's GED, and hands out the password
            // "faux", which that GED refuses.
            Start("--api-port", port, "--api-key", ApiKey, "--api-data", Path.Combine(Root, "api-wrong-ged"),
                "--ged-url", "http://127.0.0.1:" + GedPort + "/", "--ged-login", GedLogin, "--ged-password", "faux");
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Starts the update server's replacement at <paramref name="address"/> (update.xml), offering <paramref name="version"/>.</summary>
        public Process PublishUpdate(string version, Uri address)
        {
            string updates = NewFolder();
            // The zip holds a single entry named like the installer, with short text content.
            using (var archive = ZipFile.Open(Path.Combine(updates, "interface.zip"), ZipArchiveMode.Create))
            using (var installer = new StreamWriter(archive.CreateEntry("Installation InterfacePelvaRix.msi").Open()))
                installer.Write("installeur");
            File.WriteAllText(Path.Combine(updates, Path.GetFileName(address.AbsolutePath)), "<?xml version=\"1.0\"?><update><Version>" + version
                + "</Version><BaseUri>" + new Uri(address, "interface.zip") + "</BaseUri></update>");
            return Start("--update-port", address.Port, "--update-folder", updates);
        }

        public Process Start(params object[] arguments)
        {
            // Uses the name of the folder above the test output folder as the build configuration,
            // so the stubs build of that configuration is run.
            string configuration = new DirectoryInfo(TestFolder).Parent.Name;
            // Climbs five levels from the test output folder, then goes down into the stubs build
            // output for net10.0.
            string stubs = Path.Combine(TestFolder, "..", "..", "..", "..", "..", "stubs", "bin", configuration, "net10.0", "Stubs.dll");
            // Every argument is quoted, and ints are turned into text by string formatting.
            var process = Process.Start(new ProcessStartInfo("dotnet", "\"" + stubs + "\" " + string.Join(" ", arguments.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Recorded before the ready check, so Dispose still kills the process if that check
            // fails.
            processes.Add(process);
            // Blocks until the process prints its first line. If the process exits first, ReadLine
            // returns null and the assertion fails.
            Assert.Equal("ready", process.StandardOutput.ReadLine());
            return process;
        }

        public static string TestFolder => AppDomain.CurrentDomain.BaseDirectory;

        public static string NewFolder()
        {
            // A Guid name keeps every fixture, test and program copy in a separate folder under
            // the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "pelvarix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            // Port 0 makes the OS choose any free loopback port, which is read back and released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Processes that already exited are skipped, since killing them would throw.
            foreach (var process in processes.Where(p => !p.HasExited))
                process.Kill();
        }
    }

    /// <summary>
    /// Drives the real window: runs in a new working folder (the program keeps its settings in data/),
    /// clicks its buttons and reads and closes the message boxes it shows.
    /// </summary>
    public abstract class WindowTest : IDisposable
    {
        protected readonly StandIns standIns;
        protected readonly string workFolder = StandIns.NewFolder();
        /// <summary>
        /// Captured before the constructor changes the directory, so Dispose can restore it.
        /// </summary>
        readonly string previousFolder = Directory.GetCurrentDirectory();
        readonly List<Form> windows = new List<Form>();

        protected WindowTest(StandIns standIns)
        {
            this.standIns = standIns;
            // The program keeps its settings in a relative data/ folder, so each test gets an
            // empty one by making its fresh folder current.
            Directory.SetCurrentDirectory(workFolder);
            Directory.CreateDirectory("data");
        }

        /// <summary>Application.ProductVersion as the program sees it.</summary>
        protected static string ProductVersion =>
            typeof(FormPrincipal).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

        /// <summary>
        /// Every settings file gets an item root, which is why the XPaths used by the tests start
        /// with /item/.
        /// </summary>
        protected void WriteSetting(string file, string content) => File.WriteAllText(Path.Combine("data", file), "<item>" + content + "</item>");

        protected void SaveSqlSettings(string password = StandIns.SqlPassword) =>
            WriteSetting("databdd.xml", "<serverbdd>" + standIns.SqlServer + "</serverbdd><loginbdd>" + StandIns.SqlLogin + "</loginbdd><passwordbdd>" + password + "</passwordbdd>");

        protected void SaveApiSettings(string url = null, string key = StandIns.ApiKey) =>
            WriteSetting("dataapi.xml", "<urlapi>" + (url ?? standIns.ApiUrl) + "</urlapi><keyapi>" + key + "</keyapi>");

        /// <summary>
        /// Writes one base element per name; with no names it writes an empty item.
        /// </summary>
        protected void TickBases(params string[] bases) =>
            WriteSetting("datalistbdd.xml", string.Concat(bases.Select(b => "<base>" + b + "</base>")));

        /// <summary>Opens the window as the program does; returns it with the messages shown while it loads.</summary>
        protected FormPrincipal Open(out List<string> messages)
        {
            // The window is built and shown inside Messages, so boxes raised while it loads are
            // read and closed instead of blocking.
            FormPrincipal window = null;
            messages = Messages(() => { window = new FormPrincipal(); window.Show(); });
            // Kept so Dispose can dispose every window the test opened.
            windows.Add(window);
            return window;
        }

        protected FormPrincipal Open() => Open(out _);

        /// <summary>
        /// Reads a private instance field of FormPrincipal by its name. A misspelt name leaves
        /// GetField returning null, and the call then throws NullReferenceException.
        /// </summary>
        protected static T Control<T>(Form window, string name) =>
            (T)typeof(FormPrincipal).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);

        protected static string Text(Form window, string name) => Control<Control>(window, name).Text;

        protected static void Type(Form window, string name, string text) => Control<Control>(window, name).Text = text;

        /// <summary>Clicks a button; returns the messages shown until the job ends (or until one contains <paramref name="last"/>).</summary>
        protected static List<string> Click(Form window, string button, string last = null) =>
            Messages(() => Control<Button>(window, button).PerformClick(), last);

        /// <summary>Clicks "Parcourir" and chooses <paramref name="folder"/> in the folder dialog.</summary>
        protected static void Browse(Form window, string button, string dialog, string folder)
        {
            // The timer ticks on the UI thread, including inside the dialog's modal loop. Each
            // tick closes the first open form that is not a FormPrincipal, with OK, after setting
            // the chosen path.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var chooser = Control<FolderBrowserDialog>(window, dialog);
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is FormPrincipal));
                // Ticks before the dialog is open do nothing, so the choice is made only once a
                // dialog form exists.
                if (chooser == null || shown == null)
                    return;
                chooser.SelectedPath = folder;
                shown.DialogResult = DialogResult.OK;
            };
            timer.Start();
            Control<Button>(window, button).PerformClick();
            // Disposing after the click stops the timer.
            timer.Dispose();
        }

        /// <summary>
        /// Collects the text of each message box shown while action runs. Every 50 ms the timer
        /// takes one form whose type is named MessageBoxForm, reads its private msgbox_text field
        /// and closes it. Without last, collection ends when action returns. With last, the loop
        /// keeps pumping events for up to 20 seconds until a message contains last.
        /// </summary>
        protected static List<string> Messages(Action action, string last = null)
        {
            var messages = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form box = null;
                // When several boxes are open, the last one in OpenForms is taken on this tick;
                // the others wait for later ticks.
                foreach (Form form in Application.OpenForms)
                    if (form.GetType().Name == "MessageBoxForm")
                        box = form;
                if (box == null)
                    return;
                messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.Close();
            };
            timer.Start();
            action();
            DateTime end = DateTime.Now.AddSeconds(20);
            // Pumps events so the timer keeps closing boxes raised by work that continues after
            // action returned.
            while (last != null && !messages.Any(m => m.Contains(last)) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Disposing stops the timer, so later tests cannot close boxes into this list.
            timer.Dispose();
            return messages;
        }

        public virtual void Dispose()
        {
            // Restores the previous directory, so the next test's WindowTest sets its own working
            // folder from a known start.
            foreach (var window in windows)
                window.Dispose();
            Directory.SetCurrentDirectory(previousFolder);
        }
    }
}
