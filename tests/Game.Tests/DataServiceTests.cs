using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class DataServiceTests
    {
        private readonly GameSession session;

        public DataServiceTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void TheDataRefreshLoadsTheSheetServicesRowsIntoTheDatabases()
        {
            GoogleDataConnector connector = GoogleDataConnector.Instance;
            string setting = connector.webServiceUrl;
            VinylData[] vinyls = VinylDatabase.Instance.Items;
            // The sheet service of stubs/Services with its shipped sheets, on a free port of this machine.
            using (WebApplication service = SheetService.Start(0, Path.Combine(AppContext.BaseDirectory, "Sheets"), connector.password))
            {
                connector.webServiceUrl = service.Urls.First() + "/";
                // The main menu's data refresh button, under its label, is pressed.
                Screens.ToTheMainMenu(session);
                GameObject button = GameObject.Find("UpdateDataButton");
                Assert.Equal("Update Data", button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                StandIn.Pointer.Click(button.gameObject);

                // The answers come over the network in real time; frames are paced to them.
                bool answered = session.RunUntil(() => { System.Threading.Thread.Sleep(5); return connector.IsDone && connector.CurrentStatus == "Data Retrieved!"; }, 2000);
                Assert.True(answered, connector.CurrentStatus);
                Assert.Equal("Data Retrieved!", connector.CurrentStatus);

                // The button comes back to its label and takes the next press.
                var label = button.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                Assert.True(session.RunUntil(() => label.text == "Update Data", 120), label.text);
                StandIn.Pointer.Click(button.gameObject);
                Assert.NotEqual("Data Retrieved!", connector.CurrentStatus);
                answered = session.RunUntil(() => { System.Threading.Thread.Sleep(5); return connector.IsDone && connector.CurrentStatus == "Data Retrieved!"; }, 2000);
                connector.webServiceUrl = setting;
                Assert.True(answered, connector.CurrentStatus);
                Assert.NotSame(vinyls, VinylDatabase.Instance.Items);
                Assert.Equal(new[] { "Vinyl1", "Vinyl2", "Vinyl3" }, VinylDatabase.Instance.Items.Select(v => v.Id));
                Assert.Equal(0.8f, VinylDatabase.Instance["Vinyl1"].Color.r, 2);
                Assert.Equal("Thank you for playing", CreditsDatabase.Instance["CREDIT05"].Text);
            }
        }
    }
}
