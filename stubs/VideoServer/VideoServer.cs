// Small working stand-in for the video server that receives the robot's pictures: POST /api/ with a multipart
// form saves each file under its own name in FOLDER and answers "done". Nothing else.
// Start: dotnet run --project stubs/VideoServer -- PORT FOLDER
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace VideoServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            Build(int.Parse(args[0]), args[1]).Run();
        }

        public static WebApplication Build(int port, string folder)
        {
            Directory.CreateDirectory(folder);
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            app.MapPost("/api/", async (HttpRequest request) =>
            {
                foreach (IFormFile file in (await request.ReadFormAsync()).Files)
                {
                    using (FileStream saved = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName))))
                    {
                        await file.CopyToAsync(saved);
                    }
                }
                return "done";
            });
            return app;
        }
    }
}
