using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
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
        public void GetAllDataLoadsTheSheetsFromTheDataServiceIntoTheDatabases()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port + "/";
            using (HttpListener service = new HttpListener())
            {
                service.Prefixes.Add(address);
                service.Start();
                string query = null;
                Task serving = Task.Run(() =>
                {
                    HttpListenerContext context = service.GetContext();
                    query = context.Request.Url.Query;
                    byte[] body = Encoding.UTF8.GetBytes("[{\"id\": \"QUEST9101_INITIAL\", \"crime_id\": \"CRIME9101\"}]");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                TextQuestDatabase database = ScriptableObject.CreateInstance<TextQuestDatabase>();
                GoogleDataConnector connector = GoogleDataConnector.Instance;
                connector.webServiceUrl = address;
                connector.Loaders = new[] { new GoogleDataConnector.SheetDataLoader { SheetLoader = database, SheetNames = new[] { "TextQuests" } } };
                bool done = false;
                connector.GetAllData(() => done = true);

                // The answer comes over the network in real time; frames are paced to it.
                Assert.True(session.RunUntil(() => { System.Threading.Thread.Sleep(5); return done; }, 400), connector.CurrentStatus);
                Assert.Equal("Data Retrieved!", connector.CurrentStatus);
                Assert.Contains("sheet=TextQuests", query);
                Assert.Equal("CRIME9101", Assert.Single(database.Items).CrimeId);
                serving.Wait();
            }
        }
    }
}
