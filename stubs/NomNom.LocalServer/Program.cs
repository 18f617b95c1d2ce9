// Stand-in for the web servers the program calls, which can't be had here: the companion app's inventory endpoint, the
// game's community mission endpoint, the update feed, and the web pages the program links to (the Uri* resources), all
// on localhost.
// Usage: dotnet run --project stubs/NomNom.LocalServer [-- PORT [FEED_VERSION]]   (default 5180, the port in the
// program's resources; the update feed offers FEED_VERSION, default 0.0.0.0, so no update)
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

var port = args.Length > 0 ? int.Parse(args[0]) : 5180;
var feedVersion = args.Length > 1 ? Version.Parse(args[1]) : new Version(0, 0, 0, 0);
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://localhost:{port}");
var app = builder.Build();
var inventories = new ConcurrentDictionary<string, string>();

// The companion app's inventory endpoint: stores the posted JSON and answers, as a JSON string, a code made from it.
app.MapPost("/assistant-inventory", async (HttpRequest request) =>
{
    var json = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
    if (string.IsNullOrWhiteSpace(json)) return Results.BadRequest();

    var code = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json)))[..6];
    inventories[code] = json;
    return Results.Json(code);
});

// What the companion app reads back with the code.
app.MapGet("/assistant-inventory/{code}", (string code) =>
    inventories.TryGetValue(code.ToUpperInvariant(), out var json) ? Results.Text(json, "application/json") : Results.NotFound());

// The game's community mission endpoint: a fixed mission.
app.MapGet("/community-mission", () => Results.Json(new { missionId = 1, currentTier = 2, percentage = 40 }));

// The update feed the update dialog reads (the AutoUpdater_NET_Release resource).
app.MapGet("/update.xml", () => Results.Text(
    $"<item><version>{feedVersion}</version><url>http://localhost:{port}/download</url><changelog>http://localhost:{port}/changelog</changelog></item>",
    "application/xml"));

// Every other address (the companion app's site, the customizer page, the sharing links) is a plain page naming it.
app.MapFallback((HttpRequest request) => Results.Text($"Local stand-in page: {request.Path}{request.QueryString}"));

app.Run();
