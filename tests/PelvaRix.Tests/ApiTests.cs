/*
 * Drives the API tab of the real window against the local API server, which writes what it
 * receives on each route to route.json under standIns.ApiData. Each test writes settings under
 * data/, opens the window and clicks buttons. It then checks the message boxes shown and the JSON
 * files the server wrote. The constructor clears those files, because the server process and its
 * data folder are shared by every test in the collection.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelvaRix.Tests
{
    /// <summary>
    /// Joins the collection whose StandIns fixture is started once and shared by all classes that
    /// name it.
    /// </summary>
    [Collection("stand-ins")]
    public class ApiTests : WindowTest
    {
        public ApiTests(StandIns standIns) : base(standIns)
        {
            // Without this, a route file written by an earlier test would satisfy Received even if
            // this test never called that route.
            foreach (string received in Directory.GetFiles(standIns.ApiData, "*.json"))
                File.Delete(received);
        }

        /// <summary>
        /// Throws FileNotFoundException when the route was never called, so reading a route's file
        /// also proves the program sent to it.
        /// </summary>
        JArray Received(string route) => JArray.Parse(File.ReadAllText(Path.Combine(standIns.ApiData, route + ".json")));

        /// <summary>
        /// Types the URL and key without saving them, then tests the connection.
        /// </summary>
        string TestApi(Form window, string url, string key)
        {
            Type(window, "UrlApiField", url);
            Type(window, "ApiKeyField", key);
            // With last "" the wait ends at the first message read, since every string contains
            // the empty string; Single then checks that exactly one box was shown.
            return Click(window, "buttonTestURL", last: "").Single();
        }

        [Fact]
        public void TesterChecksUrlAndKeyAndSauvegarderKeepsThem()
        {
            var window = Open();
            Assert.Equal("Authentification réussi", TestApi(window, standIns.ApiUrl, StandIns.ApiKey));
            // With a wrong key, the server's key filter answers 300 before any route runs.
            Assert.Equal("Revérifier votre API KEy", TestApi(window, standIns.ApiUrl, "faux"));
            // Adding a path segment makes test/ unreachable on the server, so the URL is reported
            // rather than the key.
            Assert.Equal("Revérifier votre URL ", TestApi(window, standIns.ApiUrl + "inconnue/", StandIns.ApiKey));

            // Saving stores the last typed values, so the file holds the bad URL from the previous
            // step, as the next assertions check.
            Assert.Equal(new[] { "Configuration API sauvegardé" }, Click(window, "buttonSaveURL"));
            var saved = new XmlDocument();
            saved.Load("data/dataapi.xml");
            Assert.Equal(standIns.ApiUrl + "inconnue/", saved.SelectSingleNode("/item/urlapi").InnerText);
            Assert.Equal(StandIns.ApiKey, saved.SelectSingleNode("/item/keyapi").InnerText);
        }

        [Fact]
        public void SynchroSendsEveryTickedBaseToTheApi()
        {
            // These settings are written before Open, so the window finds them under data/ as it
            // loads.
            SaveSqlSettings();
            SaveApiSettings();
            TickBases("EBP_DUPONT");
            var window = Open();
            Assert.Equal(new[] { "Synchro fini et réussi." }, Click(window, "SynchroManuel"));
            Assert.Equal(100, Control<ProgressBar>(window, "progressBarSynchro").Value);

            var societe = (JObject)Received("societesynchro").Single();
            Assert.Equal("EBP_DUPONT", (string)societe["namebase"]);
            Assert.Equal("Dupont SA", (string)societe["raisonsocial"]);
            // A missing second street line arrives as an empty string, not null.
            Assert.Equal("", (string)societe["rue2"]);
            // Compares type:code pairs in the order they were sent.
            Assert.Equal(new[] { "categorie:CAD", "fonction:VEN", "service:BOUT", "qualite:462" },
                Received("genericsynchro").Select(g => g["type"] + ":" + g["code"]));
            Assert.Equal("Boulangerie", (string)Received("etabsynchro").Single()["activite"]);
            var salaries = Received("usersynchro");
            Assert.Equal(2, salaries.Count);
            var salarie = salaries.Single(s => (string)s["matricule"] == "M007");
            // Every value arrives as a string, including the numbers and the formatted dates.
            Assert.Equal(new[] { "EBP_DUPONT", "M007", "7", "1980-01-15", "2015-03-01", "Marié", "Monsieur", "3.0", "17.5" },
                new[] { "namebase", "matricule", "numsalarie", "date_naissance", "date_embauche", "situation_famille", "civilite", "resteaprendre", "aquisencour" }.Select(k => (string)salarie[k]));
            // No email and no payslip yet: empty values, and the other salariés are still sent.
            var nouveau = salaries.Single(s => (string)s["matricule"] == "M008");
            // M008 has no email and no payslip, so its balance fields are empty strings rather
            // than missing.
            Assert.Equal(new[] { "8", "", "", "", "" }, new[] { "numsalarie", "email", "resteaprendre", "aquisencour", "acquisprecedent" }.Select(k => (string)nouveau[k]));
            Assert.Equal("Congés payés", (string)Received("eventsynchro").Single()["name"]);
            // The counter route was still called: the file exists and holds an empty array.
            Assert.Empty(Received("compteursynchro"));
        }

        [Fact]
        public void SynchroWithAWrongKeyListsEachFailure()
        {
            SaveSqlSettings();
            SaveApiSettings(key: "faux");
            TickBases("EBP_DUPONT");
            // All failures appear in one message box, as one concatenated string: the counter list
            // first, then each synchro route in order.
            Assert.Equal(new[] { "Erreur compteur ou accés api" + "Echec Synchro Societe key api" + "Echec Synchro Generic reference key api"
                + "Echec Synchro etablissement key api" + "Echec Synchro user key api" + "Echec Synchro evennement key api" + "Echec Synchro compteur key api" },
                Click(Open(), "SynchroManuel"));
            // The key filter rejects every call, so no route handler writes a file.
            Assert.Empty(Directory.GetFiles(standIns.ApiData, "*.json"));
        }

        [Fact]
        public void ImportFolderIsChosenAndSaved()
        {
            var window = Open();
            // No import folder has been chosen yet, so saving is refused.
            Assert.Equal(new[] { "Chemin vide veuillez en selectionner un." }, Click(window, "savepath"));
            Browse(window, "parcourir", "folderBrowserDialog1", workFolder);
            Assert.Equal(workFolder, Text(window, "pathconnectimport"));
            Assert.Equal(new[] { "Configuration Sauvergadé" }, Click(window, "savepath"));
            // A freshly opened window reads the saved path back from data/.
            Assert.Equal(workFolder, Text(Open(), "pathconnectimport"));
        }

        [Fact]
        public void LancerImportWritesOneFilePerBaseWithAbsences()
        {
            SaveApiSettings();
            TickBases("EBP_DUPONT", "EBP_MARTIN");
            // No dataimport.xml has been saved yet, so the import is refused before anything is
            // fetched.
            Assert.Equal(new[] { "Veuillez selectionner un repertoire et le sauvegarder." }, Click(Open(), "startimport"));

            // Only EBP_DUPONT gets an absences file. The server skips bases without one, so
            // EBP_MARTIN gets no CSV.
            Directory.CreateDirectory(Path.Combine(standIns.ApiData, "absences"));
            File.WriteAllText(Path.Combine(standIns.ApiData, "absences", "EBP_DUPONT.json"),
                "[[\"Martin\",\"Jean\",\"M007\",\"7\",\"2026-11-02\",\"1\",\"CP\",\"J\",\"7\"],[\"Martin\",\"Jean\",\"M007\",\"7\",\"2026-11-03\",\"1\",\"CP\",\"M\",\"3.5\"]]");
            string export = Path.Combine(workFolder, "export");
            WriteSetting("dataimport.xml", "<pathimport>" + export + "</pathimport>");
            // An empty list means no message box appeared during the import.
            Assert.Empty(Click(Open(), "startimport"));

            Assert.Equal(new[] { "EBP_DUPONT_EV.CSV" }, Directory.GetFiles(export).Select(Path.GetFileName));
            // A header line, then each absence row with its nine values joined by semicolons.
            Assert.Equal(new[] { "Nom;Prénom;Matricule;UCode;Date;Validité;Type;PartieJour;Heures",
                "Martin;Jean;M007;7;2026-11-02;1;CP;J;7", "Martin;Jean;M007;7;2026-11-03;1;CP;M;3.5" },
                File.ReadAllLines(Path.Combine(export, "EBP_DUPONT_EV.CSV")));
        }
    }
}
