/*
 * Tests the update check behind the "checkmaj" control: each test may publish a version at the
 * configured UpdateUrl, opens the window, clicks, then checks the messages shown and the "work"
 * folder next to the test assembly. The constructor and Dispose bracket every test so that no
 * folder or server process is left for the next one.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace PelvaRix.Tests
{
    [Collection("stand-ins")]
    public class UpdateTests : WindowTest
    {
        readonly string work = Path.Combine(Path.GetDirectoryName(typeof(WithoutFOrm).Assembly.Location), "work");
        readonly Uri updateUrl = new Uri(ConfigurationManager.AppSettings["UpdateUrl"]);
        Process updateServer;

        public UpdateTests(StandIns standIns) : base(standIns)
        {
            // Removing the folder up front makes the existence and content checks reflect only
            // this test's click.
            if (Directory.Exists(work))
                Directory.Delete(work, true);
        }

        void Publish(string version) =>
            updateServer = standIns.PublishUpdate(version, updateUrl);

        public override void Dispose()
        {
            // The null checks cover tests that never publish, such as the unreachable-server case.
            updateServer?.Kill();
            updateServer?.WaitForExit();
            // Mono would reuse the kept-alive connection to the stopped server and wait out its timeout.
            ServicePointManager.FindServicePoint(updateUrl).CloseConnectionGroup(null);
            base.Dispose();
        }

        [Fact]
        public void SameVersionIsAlreadyUpToDate()
        {
            Publish(ProductVersion);
            Assert.Equal(new[] { "Votre logiciel est déja  à jour." }, Click(Open(), "checkmaj"));
            // A matching version stops before any download, so the folder is never created.
            Assert.False(Directory.Exists(work));
        }

        [Fact]
        public void OtherVersionIsDownloadedAndExtracted()
        {
            Publish("9.9.9.9");
            Click(Open(), "checkmaj");
            // The published file is unpacked into the folder, and the downloaded archive is
            // deleted once extracted.
            Assert.Equal("installeur", File.ReadAllText(Path.Combine(work, "Installation InterfacePelvaRix.msi")));
            Assert.False(File.Exists(Path.Combine(work, "interfacetimerh.zip")));
        }

        [Fact]
        public void UnreachableUpdateServerAsksToCallTheReseller()
        {
            // Nothing is published here, so the request to UpdateUrl fails and the reseller
            // message is shown.
            Assert.Equal(new[] { "Un soucis durant la mise à jour, contactez votre revendeur." }, Click(Open(), "checkmaj"));
        }
    }
}
