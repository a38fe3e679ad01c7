using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Services;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class BugReportTests
    {
        /// <summary>The port of this machine that the game's HTTP reaches through the standard proxy variables, set before any request.</summary>
        private static int proxyPort;

        [ModuleInitializer]
        internal static void PointTheGamesRequestsAtThisMachine()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            proxyPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + proxyPort);
            Environment.SetEnvironmentVariable("NO_PROXY", "127.0.0.1,localhost");
        }

        private readonly GameSession session;

        public BugReportTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void F12OpensTheBugReportAndSendDeliversItWithItsLog()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            using (WebApplication service = BugReportService.Start(proxyPort, folder))
            {
                // F12 opens the window with the e-mail field focused; the player types, clicks the description, types, sends.
                Assert.True(PlayLines("press F12", "type player@example.com", "click Description", "type The menu froze", "click SendButton"), session.Log.ToString());
                BugReportWindow window = Open<BugReportWindow>();

                // The report goes over the network in real time; the window closes on the service's answer.
                Assert.True(session.RunUntil(() => { System.Threading.Thread.Sleep(5); return !window.gameObject.activeSelf; }, 2000), session.Log.ToString());
                string report = Assert.Single(Directory.GetDirectories(folder));
                Assert.Equal("The menu froze", File.ReadAllText(Path.Combine(report, "description.txt")));
                Assert.Equal("player@example.com", File.ReadAllText(Path.Combine(report, "email.txt")));
                Assert.StartsWith("gameVersion: " + BuildInfo.Instance.VersionNumber, File.ReadAllText(Path.Combine(report, "log.txt")));
                Assert.True(new FileInfo(Path.Combine(report, "screenshot.jpg")).Length > 0);

                // A second report: each field's text is selected when it gets the focus, so the typed words replace the first ones.
                Assert.True(PlayLines("press F12", "type other@example.com", "click Description", "type The map froze", "click SendButton"), session.Log.ToString());
                Assert.True(session.RunUntil(() => { System.Threading.Thread.Sleep(5); return Directory.GetDirectories(folder).Length == 2 && !window.gameObject.activeSelf; }, 2000), session.Log.ToString());
                report = Directory.GetDirectories(folder).Single(d => d != report);
                Assert.Equal("The map froze", File.ReadAllText(Path.Combine(report, "description.txt")));
                Assert.Equal("other@example.com", File.ReadAllText(Path.Combine(report, "email.txt")));
            }
        }
    }
}
