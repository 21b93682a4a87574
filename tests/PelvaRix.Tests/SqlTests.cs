using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stand-ins")]
    public class SqlTests : WindowTest
    {
        public SqlTests(StandIns standIns) : base(standIns) { }

        /// <summary>
        /// Maps each listed database name to its checked state. Dictionary equality ignores item
        /// order.
        /// </summary>
        static Dictionary<string, bool> Bases(Form window)
        {
            var list = Control<CheckedListBox>(window, "ListeBaseSage");
            return Enumerable.Range(0, list.Items.Count).ToDictionary(i => (string)list.Items[i], i => list.GetItemChecked(i));
        }

        void TypeSql(Form window, string password)
        {
            Type(window, "ServeurSQL", standIns.SqlServer);
            Type(window, "LoginSQL", StandIns.SqlLogin);
            Type(window, "PasswordSQL", password);
        }

        [Fact]
        public void TestConnexionSaysWhetherTheLoginIsAccepted()
        {
            var window = Open();
            TypeSql(window, StandIns.SqlPassword);
            Assert.Equal(new[] { "Connextion Reussi" }, Click(window, "ConnexionTestButton"));
            TypeSql(window, "faux");
            Assert.Equal(new[] { "Connextion Echoué" }, Click(window, "ConnexionTestButton"));
        }

        [Fact]
        public void SaveSqlConfigurationListsTheEbpDatabasesAndTicksTheSavedOnes()
        {
            // EBP_MARTIN is ticked in data/ before the list exists; the list that appears after
            // saving must show that tick.
            TickBases("EBP_MARTIN");
            var window = Open();
            TypeSql(window, StandIns.SqlPassword);
            Assert.Equal(new[] { "Configuration SQL sauvegardé" }, Click(window, "SaveSQLConfigButton"));
            var expected = new Dictionary<string, bool> { ["EBP_DUPONT"] = false, ["EBP_MARTIN"] = true };
            Assert.Equal(expected, Bases(window));
            // A freshly opened window lists the same databases with the same ticks, read from the
            // saved settings.
            Assert.Equal(expected, Bases(Open()));
        }

        [Fact]
        public void SavedSqlSettingsThatFailToLogInLeaveTheListEmpty()
        {
            // Settings saved with a wrong password fail at load, so the message comes from Open
            // itself.
            SaveSqlSettings("faux");
            var window = Open(out var messages);
            Assert.Equal(new[] { "Erreur de connexion SQL vérifier les paramétres" }, messages);
            Assert.Empty(Bases(window));
        }

        [Fact]
        public void SaveTickedBasesWritesTheListAndNothingWhenNoneIsTicked()
        {
            SaveSqlSettings();
            var window = Open();
            // With nothing ticked, no message appears and no file is written.
            Assert.Empty(Click(window, "SaveBaseSageButton"));
            Assert.False(File.Exists("data/datalistbdd.xml"));

            // Index 0 is EBP_DUPONT, as the expected dictionary below shows.
            Control<CheckedListBox>(window, "ListeBaseSage").SetItemChecked(0, true);
            Assert.Equal(new[] { "Sauvegarde effectuée." }, Click(window, "SaveBaseSageButton"));
            Assert.Equal(new Dictionary<string, bool> { ["EBP_DUPONT"] = true, ["EBP_MARTIN"] = false }, Bases(Open()));
        }
    }
}
