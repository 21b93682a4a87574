/*
 * Checks that opening the window creates the "data" folder and shows the title, five panels,
 * version label and an empty API field. It then saves API and import settings and opens the window
 * again to see them loaded.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stand-ins")]
    public class WindowTests : WindowTest
    {
        public WindowTests(StandIns standIns) : base(standIns) { }

        [Fact]
        public void WindowOpensWithVersionAndLoadsSavedSettings()
        {
            Directory.Delete("data");
            var window = Open();
            Assert.True(Directory.Exists("data"));
            Assert.Equal("Interface PelvaRix", window.Text);
            Assert.Equal(5, window.Controls.OfType<Panel>().Count());
            Assert.Equal("Version : " + ProductVersion, Text(window, "versionlabel"));
            // The field is empty because no settings have been saved yet.
            Assert.Equal("", Text(window, "UrlApiField"));

            // Settings are read when the window opens, so they must be written before the second
            // Open.
            SaveApiSettings();
            WriteSetting("dataimport.xml", "<pathimport>/srv/import</pathimport>");
            window = Open();
            Assert.Equal(standIns.ApiUrl, Text(window, "UrlApiField"));
            Assert.Equal(StandIns.ApiKey, Text(window, "ApiKeyField"));
            Assert.Equal("/srv/import", Text(window, "pathconnectimport"));
        }
    }
}
