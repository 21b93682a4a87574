/*
 * Runs the built PelvaRix.exe under mono with each command-line argument, as a scheduled task
 * would. The settings are written into the test's working folder, which becomes the process's
 * working directory. Each job is then checked through the files it leaves on the local servers or
 * on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stand-ins")]
    public class CommandLineTests : WindowTest
    {
        public CommandLineTests(StandIns standIns) : base(standIns) { }

        /// <summary>Runs "PelvaRix.exe job" from <paramref name="program"/> in the working folder, as a scheduled task would.</summary>
        void Run(string program, string job)
        {
            // The program path is quoted so a folder containing spaces stays one argument.
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(program, "PelvaRix.exe") + "\" " + job)
            {
                UseShellExecute = false,
                WorkingDirectory = workFolder,
            });
            // The 60-second bound turns a job stuck on a message box or dialog into a failed
            // assertion instead of a hung test run.
            Assert.True(process.WaitForExit(60000), job + " is waiting for someone");
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void EachArgumentRunsItsJobWithoutTheWindow()
        {
            SaveSqlSettings();
            SaveApiSettings();
            TickBases("EBP_DUPONT");
            Directory.CreateDirectory(Path.Combine(standIns.ApiData, "absences"));
            File.WriteAllText(Path.Combine(standIns.ApiData, "absences", "EBP_DUPONT.json"), "[[\"Martin\",\"Jean\",\"M007\",\"7\",\"2026-11-02\",\"1\",\"CP\",\"J\",\"7\"]]");
            WriteSetting("dataimport.xml", "<pathimport>" + Path.Combine(workFolder, "export") + "</pathimport>");
            string gedFolder = Path.Combine(workFolder, "fiches");
            Directory.CreateDirectory(Path.Combine(gedFolder, "EBP_DUPONT"));
            // A new name per run keeps payslips uploaded by earlier tests to the shared GED folder
            // from satisfying the assertion below.
            string payslip = "cli-" + Guid.NewGuid().ToString("N") + ".pdf";
            File.WriteAllText(Path.Combine(gedFolder, "EBP_DUPONT", payslip), "%PDF-1.4");
            WriteSetting("dataged.xml", "<pathged>" + gedFolder + "</pathged>");

            string program = StandIns.NewFolder();
            // The exe and dlls are copied to a fresh folder, so maj gets its own config file and
            // downloads into program/work, not the test output folder.
            foreach (string file in Directory.GetFiles(StandIns.TestFolder).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            // The update address's port was free when FreePort checked it; nothing listens there
            // until PublishUpdate starts the update server.
            var update = new Uri("http://127.0.0.1:" + StandIns.FreePort() + "/update.xml");
            // Replaces the update URL in the copied config, so this copy of the program asks the
            // local update server.
            File.WriteAllText(Path.Combine(program, "PelvaRix.exe.config"), File.ReadAllText(Path.Combine(StandIns.TestFolder, "PelvaRix.exe.config"))
                .Replace("https://interface.example/update.xml", update.ToString()));
            // The update server offers version 9.9.9.9. The final assertion expects the installer
            // entry of its interface.zip to be unpacked into program/work.
            var updateServer = standIns.PublishUpdate("9.9.9.9", update);

            // Removed so the assertion below reads what this synchro run sent.
            File.Delete(Path.Combine(standIns.ApiData, "societesynchro.json"));
            Run(program, "synchro");
            Assert.Contains("\"raisonsocial\":\"Dupont SA\"", File.ReadAllText(Path.Combine(standIns.ApiData, "societesynchro.json")));

            Run(program, "import");
            Assert.Equal(2, File.ReadAllLines(Path.Combine(workFolder, "export", "EBP_DUPONT_EV.CSV")).Length);

            Run(program, "ged");
            Assert.True(File.Exists(Path.Combine(standIns.GedData, "Document d'entreprise", "Dupont SA", "Fiche de paie", payslip)));

            Run(program, "maj");
            // Stops the update server as soon as maj has run.
            updateServer.Kill();
            Assert.True(File.Exists(Path.Combine(program, "work", "Installation InterfacePelvaRix.msi")));
        }

        [Fact]
        public void SynchroEndsWhenTheApiDoesNotAnswer()
        {
            SaveSqlSettings();
            // Nothing listens on this fresh port. The test passes only if the job still exits with
            // code 0 within the 60-second bound of Run.
            SaveApiSettings("http://127.0.0.1:" + StandIns.FreePort() + "/");
            TickBases("EBP_DUPONT");
            Run(StandIns.TestFolder, "synchro");
        }
    }
}
