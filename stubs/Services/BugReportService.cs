// Stand-in for the game maker's bug report web service (the address BugReportUploader posts to): receives the POSTed
// report form and keeps each report in a folder of its own (screenshot, log, save, email.txt, description.txt).
// It answers any path, so the game's request reaches it through the standard proxy variables (HTTP_PROXY).
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Services
{
    public static class BugReportService
    {
        private static int count;

        /// <summary>Listens on the port (0: any free one) and keeps the reports under the folder; the address is in Urls.</summary>
        public static WebApplication Start(int port, string folder)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            app.MapPost("/{**path}", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string report = Path.Combine(folder, System.DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref count));
                Directory.CreateDirectory(report);
                foreach (IFormFile file in form.Files)
                {
                    using (FileStream stream = File.Create(Path.Combine(report, Path.GetFileName(file.FileName))))
                    {
                        await file.CopyToAsync(stream);
                    }
                }
                foreach (string field in form.Keys)
                {
                    await File.WriteAllTextAsync(Path.Combine(report, Path.GetFileName(field) + ".txt"), form[field].ToString());
                }
                System.Console.WriteLine("Bug report kept in " + report);
                return Results.Ok();
            });
            app.StartAsync().Wait();
            return app;
        }
    }
}
