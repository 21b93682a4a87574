// Replacements, not the real servers, for the web services that PelvaRix calls:
// - the PelvaRix web API (routes under the "URL API" of data/dataapi.xml, key in the header "key"),
// - the GED, the Eukles document server whose address the API hands out on geteukles/,
// - the update server, serving update.xml and the zip from a folder (App.config, key UpdateUrl).
// Only the routes that src/ calls are served; what they receive is kept in their data folders.
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

namespace Stubs;

static class WebStandIns
{
    static readonly string[] SynchroRoutes = { "societesynchro", "genericsynchro", "etabsynchro", "usersynchro", "eventsynchro", "compteursynchro" };
    static readonly JsonSerializerOptions Unescaped = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static WebApplication NewApp(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");
        return app;
    }

    // The program sends its lists serialised twice: the body is a JSON string holding the JSON array.
    static async Task<JsonArray> ReadDoubleJson(HttpRequest request)
    {
        string text = await JsonSerializer.DeserializeAsync<string>(request.Body);
        return JsonNode.Parse(text).AsArray();
    }

    public static WebApplication Api(int port, string key, string dataFolder, string gedUrl, string gedLogin, string gedPassword)
    {
        var app = NewApp(port);
        Directory.CreateDirectory(dataFolder);
        // A wrong key answers 300: the program reads 300 as "wrong key".
        var api = app.MapGroup("/").AddEndpointFilter(async (context, next) =>
            context.HttpContext.Request.Headers["key"] == key ? await next(context) : Results.StatusCode(300));
        api.MapGet("test/", () => Results.Ok());
        api.MapGet("compteurliste/", () =>
        {
            string file = Path.Combine(dataFolder, "compteurliste.json");
            return Results.Text(File.Exists(file) ? File.ReadAllText(file) : "[]", "application/json");
        });
        foreach (string route in SynchroRoutes)
            api.MapPut(route + "/", async (HttpRequest request) =>
            {
                JsonArray received = await ReadDoubleJson(request);
                File.WriteAllText(Path.Combine(dataFolder, route + ".json"), received.ToJsonString(Unescaped));
                return Results.Ok();
            });
        // Absences of a base: absences/<base>.json, an array of rows of the nine columns of the EBP import.
        api.MapPut("exportabsenceebp/", async (HttpRequest request) =>
        {
            var answer = new JsonObject();
            foreach (JsonNode asked in await ReadDoubleJson(request))
            {
                string namebase = (string)asked["namebase"];
                string file = Path.Combine(dataFolder, "absences", Path.GetFileName(namebase) + ".json");
                if (!File.Exists(file))
                    continue;
                var rows = new JsonObject();
                foreach (JsonNode row in JsonNode.Parse(File.ReadAllText(file)).AsArray())
                    rows[rows.Count.ToString()] = row.DeepClone();
                answer[namebase] = rows;
            }
            return Results.Text(answer.ToJsonString(Unescaped), "application/json");
        });
        api.MapGet("geteukles/", () => Results.Json(new { urleukles = gedUrl, logineukles = gedLogin, passwordeukles = gedPassword, chemineukle = "/" }));
        return app;
    }

    record Credentials(string login, string pass);

    public static WebApplication Ged(int port, string login, string password, string dataFolder)
    {
        var app = NewApp(port);
        var tokens = new ConcurrentDictionary<string, bool>();
        app.MapPost("api/usr/auth", (Credentials credentials) =>
        {
            if (credentials.login != login || credentials.pass != password)
                return Results.StatusCode(401);
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return Results.Json(new { data = new { authToken = token } });
        });
        app.MapPost("api/document/", async (HttpRequest request) =>
        {
            if (!tokens.ContainsKey(request.Headers["Auth-Token"].ToString()))
                return Results.StatusCode(401);
            var form = await request.ReadFormAsync();
            var file = form.Files["file"];
            string folder = Path.Combine(dataFolder, form["path"].ToString().Trim('/'));
            Directory.CreateDirectory(folder);
            using (var output = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName))))
                await file.CopyToAsync(output);
            return Results.StatusCode(201);
        });
        return app;
    }

    public static WebApplication Update(int port, string folder)
    {
        var app = NewApp(port);
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(folder)), ServeUnknownFileTypes = true });
        return app;
    }
}
