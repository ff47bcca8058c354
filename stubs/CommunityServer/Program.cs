// Stand-in for the game's community level server (not rebuilt): keeps levels in memory and answers the game's posts.
// Build: dotnet build; start: dotnet bin/Debug/net10.0/CommunityServer.dll [--port N] (HTTPS on 127.0.0.1:443 by default, self-signed CN=levels.example, its certificate in levels.example.crt beside it).
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Server.Kestrel.Core;

int p = Array.IndexOf(args, "--port");
int port = p >= 0 && p + 1 < args.Length ? int.Parse(args[p + 1]) : 443;
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => { l.Protocols = HttpProtocols.Http1; l.UseHttps(Certificate()); }));
var app = builder.Build();
var store = new LevelStore();
byte[] blankShot = BlankPng(256, 128);

// orderBy (submisionTime | rating | timesRated), startAtPosition, limit -> multipart/mixed: part 0 the JSON headers, then one image per level.
app.MapPost("/mobile_contraption/fetch_level_headers.php", async c =>
{
	var f = await Form(c);
	var rows = store.Page(f["orderBy"], int.Parse(f["startAtPosition"]), int.Parse(f["limit"]));
	var json = JsonSerializer.SerializeToUtf8Bytes(rows.Select(l => new { levelID = l.Id, levelName = l.Name, createdByPlayerName = l.Player, rating = Math.Round(l.Average, 2), timesRated = l.Count }));
	string boundary = "level-headers-" + Guid.NewGuid().ToString("N");
	var body = new MemoryStream();
	void Part(string type, string encoding, byte[] content)
	{
		body.Write(Encoding.ASCII.GetBytes($"--{boundary}\r\nContent-Type: {type}\r\nContent-Transfer-Encoding: {encoding}\r\n\r\n"));
		body.Write(content);
		body.Write("\r\n"u8);
	}
	Part("application/json; charset=utf-8", "binary", json);
	foreach (var l in rows)
		Part(ImageType(l.Shot), "base64", Encoding.ASCII.GetBytes(Convert.ToBase64String(l.Shot, Base64FormattingOptions.InsertLineBreaks)));
	body.Write(Encoding.ASCII.GetBytes($"--{boundary}--\r\n"));
	await Send(c, body.ToArray(), "multipart/mixed; boundary=" + boundary);
});

// levelID -> the stored level bytes (404 with a Fail reply for an unknown level).
app.MapPost("/mobile_contraption/get_level.php", async c =>
{
	var f = await Form(c);
	var level = int.TryParse(f["levelID"], out int id) ? store.Get(id) : null;
	if (level == null) await Fail(c, "unknown level", 404);
	else await Send(c, level.Data, "application/octet-stream");
});

// playerName, levelName, levelData (file) [, levelScreenshot (file)] -> {"Success": newLevelID} or {"Fail": reason}.
RequestDelegate submit = async c =>
{
	var f = await Form(c);
	string name = ((string)f["levelName"] ?? "").Trim(), player = ((string)f["playerName"] ?? "").Trim();
	byte[] data = await Bytes(f.Files["levelData"]), shot = await Bytes(f.Files["levelScreenshot"]);
	if (name == "") await Fail(c, "the level has no name");
	else if (player == "") await Fail(c, "the player has no name");
	else await Json(c, new { Success = store.Add(name, player, data, shot.Length > 0 ? shot : blankShot) });
};
app.MapPost("/mobile_contraption/submit_level.php", submit);
app.MapPost("/fantastic/submit_level_timerless.php", submit);

// levelID, rating (1..5) -> {"Success": {"rating": average, "timesRated": count}} or {"Fail": reason}.
RequestDelegate rate = async c =>
{
	var f = await Form(c);
	if (!int.TryParse(f["levelID"], out int id) || store.Get(id) == null) await Fail(c, "unknown level");
	else if (!int.TryParse(f["rating"], out int r) || r < 1 || r > 5) await Fail(c, "the rating must be a whole number from 1 to 5");
	else
	{
		var l = store.Rate(id, r);
		await Json(c, new { Success = new { rating = Math.Round(l.average, 2), timesRated = l.count } });
	}
};
app.MapPost("/mobile_contraption/rate_level.php", rate);
app.MapPost("/fantastic/rate_level.php", rate);

app.Start();
Console.WriteLine($"CommunityServer listening on https://127.0.0.1:{port}");
app.WaitForShutdown();

static async Task<IFormCollection> Form(HttpContext c) => c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;

static async Task<byte[]> Bytes(IFormFile file)
{
	if (file == null) return [];
	var m = new MemoryStream();
	await file.CopyToAsync(m);
	return m.ToArray();
}

// Every reply carries a Content-Length: the clients read that many bytes.
static Task Send(HttpContext c, byte[] body, string type, int status = 200)
{
	c.Response.StatusCode = status;
	c.Response.ContentType = type;
	c.Response.ContentLength = body.Length;
	return c.Response.Body.WriteAsync(body).AsTask();
}

static Task Json(HttpContext c, object o, int status = 200) => Send(c, JsonSerializer.SerializeToUtf8Bytes(o), "application/json", status);

static Task Fail(HttpContext c, string reason, int status = 200) => Json(c, new { Fail = reason }, status);

static string ImageType(byte[] b) => b.Length > 3 && b[0] == 0x89 && b[1] == 'P' ? "image/png" : b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 ? "image/jpeg" : "application/octet-stream";

// Made at the first start and kept beside the server, so that the game trusts it once (README: cert-sync). Its subject
// is unique: cert-sync keeps one certificate per subject, so another build's never stands in its place.
static X509Certificate2 Certificate()
{
	string pfx = Path.Combine(AppContext.BaseDirectory, "levels.example.pfx");
	if (File.Exists(pfx)) return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
	using var rsa = RSA.Create(2048);
	var request = new CertificateRequest("CN=levels.example, OU=" + Guid.NewGuid().ToString("N"), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
	var san = new SubjectAlternativeNameBuilder();
	san.AddDnsName("levels.example");
	request.CertificateExtensions.Add(san.Build());
	using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
	File.WriteAllBytes(pfx, cert.Export(X509ContentType.Pfx));
	File.WriteAllText(Path.ChangeExtension(pfx, ".crt"), cert.ExportCertificatePem());
	return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
}

// A light grey RGB PNG, the screenshot of a level submitted without one.
static byte[] BlankPng(int w, int h)
{
	var raw = new byte[h * (w * 3 + 1)];
	for (int i = 0; i < raw.Length; i++) raw[i] = i % (w * 3 + 1) == 0 ? (byte)0 : (byte)0xDC;
	var z = new MemoryStream();
	using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
	var png = new MemoryStream();
	png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10]);
	void Chunk(string type, byte[] data)
	{
		var chunk = new byte[data.Length + 12];
		BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
		Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
		data.CopyTo(chunk, 8);
		uint crc = 0xFFFFFFFF;
		for (int i = 4; i < chunk.Length - 4; i++)
		{
			crc ^= chunk[i];
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
		png.Write(chunk);
	}
	var header = new byte[13];
	BinaryPrimitives.WriteInt32BigEndian(header, w);
	BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
	header[8] = 8; // bit depth; colour type 2 (RGB) follows, then compression, filter, interlace 0
	header[9] = 2;
	Chunk("IHDR", header);
	Chunk("IDAT", z.ToArray());
	Chunk("IEND", []);
	return png.ToArray();
}

class Level
{
	public int Id, Sum, Count;
	public string Name, Player;
	public byte[] Data, Shot;
	public DateTime Time;
	public double Average => Count == 0 ? 0 : (double)Sum / Count;
}

// The levels, in memory while the server runs.
class LevelStore
{
	readonly List<Level> levels = new();

	public int Add(string name, string player, byte[] data, byte[] shot)
	{
		lock (levels)
		{
			var l = new Level { Id = levels.Count + 1, Name = name, Player = player, Data = data, Shot = shot, Time = DateTime.UtcNow };
			levels.Add(l);
			return l.Id;
		}
	}

	public Level Get(int id) { lock (levels) return id >= 1 && id <= levels.Count ? levels[id - 1] : null; }

	public (double average, int count) Rate(int id, int rating)
	{
		lock (levels)
		{
			var l = levels[id - 1];
			l.Sum += rating;
			l.Count++;
			return (l.Average, l.Count);
		}
	}

	// The client's orderBy names the column: newest (submisionTime), best average or most ratings first; ties go to the newest.
	public List<Level> Page(string orderBy, int start, int limit)
	{
		lock (levels)
		{
			IEnumerable<Level> newest = levels.OrderByDescending(l => l.Time).ThenByDescending(l => l.Id);
			IEnumerable<Level> sorted = orderBy switch
			{
				"rating" => newest.OrderByDescending(l => l.Average).ThenByDescending(l => l.Count),
				"timesRated" => newest.OrderByDescending(l => l.Count).ThenByDescending(l => l.Average),
				_ => newest
			};
			return sorted.Skip(start).Take(limit).ToList();
		}
	}
}
