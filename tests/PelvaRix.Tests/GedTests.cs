/*
 * Drives the GED tab of the real window. The constructor puts one payslip in fiches/EBP_DUPONT
 * under the working folder and ticks two bases, of which only EBP_DUPONT has a folder. It also
 * saves the SQL, API and GED settings. The tests check the message boxes, the file received by the
 * GED server under company and document folders, the local archive, and the log file written in
 * the GED folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stand-ins")]
    public class GedTests : WindowTest
    {
        readonly string gedFolder;
        /// <summary>
        /// Unique per test, because GedData is shared and an upload from an earlier test would
        /// otherwise satisfy the checks.
        /// </summary>
        readonly string payslip = "bulletin-" + Guid.NewGuid().ToString("N") + ".pdf";

        public GedTests(StandIns standIns) : base(standIns)
        {
            gedFolder = Path.Combine(workFolder, "fiches");
            Directory.CreateDirectory(Path.Combine(gedFolder, "EBP_DUPONT"));
            File.WriteAllText(Path.Combine(gedFolder, "EBP_DUPONT", payslip), "%PDF-1.4 bulletin");
            SaveSqlSettings();
            SaveApiSettings();
            TickBases("EBP_DUPONT", "EBP_MARTIN");
            WriteSetting("dataged.xml", "<pathged>" + gedFolder + "</pathged>");
        }

        /// <summary>
        /// Reads the text of /item/element from a saved settings file under the current folder's
        /// data/.
        /// </summary>
        static string Saved(string file, string element)
        {
            var saved = new XmlDocument();
            saved.Load(Path.Combine("data", file));
            return saved.SelectSingleNode("/item/" + element).InnerText;
        }

        /// <summary>
        /// The log name is built from the current year and day of month only ("yyyy-dd").
        /// </summary>
        string Log() => File.ReadAllText(Path.Combine(gedFolder, "logtimerh-" + DateTime.Now.ToString("yyyy-dd") + ".log"));

        [Fact]
        public void GedFolderIsSavedBesideTheImportFolder()
        {
            // Removes the GED setting written by the constructor, so the first save sees an empty
            // path.
            File.Delete("data/dataged.xml");
            var window = Open();
            Assert.Equal(new[] { "Chemin vide veuillez en selectionner un." }, Click(window, "sav_ged"));
            Browse(window, "parcourir_ged", "folderBrowserDialog2", gedFolder);
            Assert.Equal(new[] { "Configuration Sauvergadé" }, Click(window, "sav_ged"));
            Browse(window, "parcourir", "folderBrowserDialog1", workFolder);
            Assert.Equal(new[] { "Configuration Sauvergadé" }, Click(window, "savepath"));

            Assert.Equal(gedFolder, Saved("dataged.xml", "pathged"));
            Assert.Equal(workFolder, Saved("dataimport.xml", "pathimport"));
        }

        [Fact]
        public void TesterReportsTheGedConnexionAndTheWaitingFiles()
        {
            var messages = Click(Open(), "test_ged");
            // EBP_MARTIN is ticked but has no folder, so it is reported as missing before the
            // waiting file of EBP_DUPONT.
            Assert.Equal(new[] { "Récupération des  info GED réussi.", "Connexion GED réussi.", "Le chemin n'a pas était créer : " + gedFolder + "\\EBP_MARTIN" },
                messages.Take(3));
            // Only the start and end of the waiting-file message are compared: the GED folder with
            // the base name, and the payslip name.
            Assert.StartsWith("Fichier en attente d'envoie : " + gedFolder + "\\EBP_DUPONT", messages[3]);
            Assert.EndsWith(payslip, messages[3]);
            Assert.Equal(new[] { "Test fini" }, messages.Skip(4));
        }

        [Fact]
        public void TesterWithAWrongGedPasswordSaysSo()
        {
            var window = Open();
            // The same window is clicked again after the API setting changes. The second click
            // therefore reads the new URL from data/ at click time.
            Assert.Contains("Connexion GED réussi.", Click(window, "test_ged"));
            // The second API hands out a GED password that the GED refuses at authentication.
            SaveApiSettings(standIns.ApiWithWrongGedPassword());
            var messages = Click(window, "test_ged");
            Assert.Equal(new[] { "Récupération des  info GED réussi.", "Soucis d'identification de la ged", "Probleme de connexion  à la GED" }, messages.Take(3));
        }

        [Fact]
        public void EnvoyerUploadsArchivesAndLogsEachPayslip()
        {
            Assert.Equal(new[] { "Lancement de l'envoie des fichier sur la ged.", "Société : Dupont SA", "Synchro GED fini." }, Click(Open(), "envoyer_ged"));

            Assert.Equal("%PDF-1.4 bulletin", File.ReadAllText(Path.Combine(standIns.GedData, "Document d'entreprise", "Dupont SA", "Fiche de paie", payslip)));
            // After a successful upload, the payslip leaves the base folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(gedFolder, "EBP_DUPONT")));
            // The archive subfolder is named from the current year and day of month ("yyyy_dd").
            Assert.True(File.Exists(Path.Combine(gedFolder, "EBP_DUPONT", "archive", DateTime.Now.ToString("yyyy_dd"), payslip)));
            Assert.Contains("Upload du fichier réussi sur la ged/Document d'entreprise/Dupont SA/Fiche de paie/", Log());
            Assert.Contains("Archivache du fichier réussi", Log());
        }

        [Fact]
        public void RefusedUploadIsLoggedAndThePayslipStays()
        {
            SaveApiSettings(standIns.ApiWithWrongGedPassword());
            Click(Open(), "envoyer_ged");
            // Authentication with the wrong password gets 401 from the GED, and the log records
            // that code; the payslip is neither moved nor received.
            Assert.Contains("Erreur de l'envoie du fichier code :401", Log());
            Assert.True(File.Exists(Path.Combine(gedFolder, "EBP_DUPONT", payslip)));
            Assert.False(File.Exists(Path.Combine(standIns.GedData, "Document d'entreprise", "Dupont SA", "Fiche de paie", payslip)));
        }
    }
}
