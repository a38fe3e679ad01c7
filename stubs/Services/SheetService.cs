// Stand-in for the sheet web service that GoogleDataConnector reads (a script in front of the data spreadsheet): answers
// "?ssid=&sheet=NAME&pass=&action=GetData" with the sheet's rows, a JSON array of objects (column name: value), read from
// the file NAME.json in its folder; a wrong password gets the service's "Incorrect Password." answer, an unknown sheet 404.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Services
{
    public static class SheetService
    {
        /// <summary>Listens on the port (0: any free one) and serves the sheets of the folder; the address is in Urls.</summary>
        public static WebApplication Start(int port, string folder, string password)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            app.MapGet("/{**path}", (string action, string sheet, string pass) =>
            {
                if (action != "GetData")
                {
                    return Results.BadRequest("Unknown action: " + action);
                }
                if (!string.IsNullOrEmpty(password) && pass != password)
                {
                    return Results.Text("\"Incorrect Password.\"", "application/json");
                }
                string file = Path.Combine(folder, Path.GetFileName(sheet ?? string.Empty) + ".json");
                return File.Exists(file) ? Results.Text(File.ReadAllText(file), "application/json") : Results.NotFound("No sheet " + sheet);
            });
            app.StartAsync().Wait();
            return app;
        }
    }
}
