// Stand-in for the online service that T4TField's REST client (Syrovio.TFTBackend.RestService) and its QR-code lookup
// call: the device-description store (list, XML files, pictures), the conversions of a read tag (osrtur) into a
// configuration (osrtup), of an osrtup into a report and into a family variant, and the uploads of user, programming
// and result data. It listens on 127.0.0.1 (--urls, default http://127.0.0.1:5080) and works over a data folder
// (--data, default the data/ folder beside it: dd/ holds the device descriptions, osrtup/ a production configuration of
// the sample driver for the app to open); uploads are stored as JSON files in --uploads (default uploads/ in the data
// folder).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Syrovio.TFTBackend.CompressionService;
using Syrovio.TFTBackend.RestService;
using T4TService;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
var dataFolder = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
var uploadFolder = Path.GetFullPath(builder.Configuration["uploads"] ?? Path.Combine(dataFolder, "uploads"));
var catalogue = new DeviceCatalogue(Path.Combine(dataFolder, "dd"));
var conversions = new Conversions(catalogue);
var app = builder.Build();

// device-description store
app.MapGet("/" + RestService.DDInfoPath, () => Results.Json(catalogue.Infos()));
app.MapGet("/ddstore/api/ddinfos", (string search, string scope, int? offset, int? limit) =>
    Results.Json(catalogue.Search(search, scope).Skip(Math.Max(offset ?? 0, 0)).Take(limit ?? int.MaxValue)));
app.MapGet("/" + DeviceCatalogue.XmlPath + "{file}", (string file) => SendFile(catalogue.File(file), "application/xml"));
app.MapGet("/" + DeviceCatalogue.PicturePath + "{file}", (string file) => SendFile(catalogue.File(file), "application/octet-stream"));

// conversions
app.MapPost("/" + RestService.OsrtupFromOsrturPath, async (HttpRequest request) => Answer(await Body(request), conversions.OsrtupFromOsrtur));
app.MapPost("/" + RestService.RptFromOsrtupPath, async (HttpRequest request) => Answer(await Body(request), conversions.ReportFromOsrtup));
app.MapPost("/" + RestService.FamilyDataPath, async (HttpRequest request, string gtin, byte fw, byte hw) =>
    Answer(await Osrtup(request), osrtup => conversions.FamilyVariant(osrtup, long.Parse(gtin), fw, hw)));

// uploads
foreach (var path in new[] { RestService.UserDataPath, RestService.ProgrammingDataPath, RestService.ProgrammingDataLocalPath, RestService.ProgrammingResultPath })
{
    app.MapPost("/" + path, async (HttpRequest request) =>
    {
        var folder = Path.Combine(uploadFolder, path.Replace('/', '_'));
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + ".json");
        await File.WriteAllTextAsync(file, await Body(request));
        Console.WriteLine("stored " + file);
        return Results.Ok();
    });
}

Console.WriteLine($"device descriptions: {catalogue.Folder} ({catalogue.Infos().Count}), uploads: {uploadFolder}");
app.Run();

static async Task<string> Body(HttpRequest request)
{
    using var reader = new StreamReader(request.Body, Encoding.UTF8);
    return await reader.ReadToEndAsync();
}

// An osrtup as the app sends it: the file it keeps (an archive, whose description it unpacks as the app's import does) or
// the description itself.
static async Task<string> Osrtup(HttpRequest request)
{
    var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    body.Position = 0;
    var archive = new CompressionService();
    return archive.Decompress(body) ? new StreamReader(archive.DecompressedXmlStream).ReadToEnd() : Encoding.UTF8.GetString(body.ToArray());
}

static IResult SendFile(string file, string contentType)
{
    return file == null ? Results.NotFound() : Results.File(file, contentType);
}

static IResult Answer(string input, Func<string, string> conversion)
{
    try
    {
        var output = conversion(input);
        return output == null ? Results.NotFound("no device description for this driver") : Results.Text(output, "application/xml", Encoding.UTF8);
    }
    catch (Exception ex)
    {
        return Results.BadRequest(ex.Message);
    }
}
