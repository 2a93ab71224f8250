// Stand-in for the game's account server: handshake, accounts and real money for Client.cs, kept in <data>/accounts.json.
// 起動: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT <dataFolder>  (または --data <dataFolder>)
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

// データフォルダは最初のオプションでない引数、残りはASP.NET Coreへ
string dir = null;
var rest = new List<string>();
for (int i = 0; i < args.Length; i++)
{
	if (!args[i].StartsWith("-")) { dir ??= args[i]; continue; }
	rest.Add(args[i]);
	if (!args[i].Contains('=') && i + 1 < args.Length) rest.Add(args[++i]);
}
var builder = WebApplication.CreateBuilder(rest.ToArray());
dir ??= builder.Configuration["data"] ?? "data";
Directory.CreateDirectory(dir);
var file = Path.Combine(dir, "accounts.json");
var jo = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var accs = File.Exists(file) ? JsonSerializer.Deserialize<List<Acc>>(File.ReadAllText(file), jo) : new List<Acc>();
var keys = new ConcurrentDictionary<string, byte[]>();
var iv = Convert.FromBase64String("ZXNxdWFkcmFlc3F1YWRyYQ==");
var app = builder.Build();

// ハンドシェイク: Client.ConvertPublicKeyの公開鍵でAES鍵を暗号化して返す
app.MapPost("/app/login/handshake", async (HttpRequest q) =>
{
	var b = Convert.FromBase64String((await q.ReadFormAsync())["public_key"]);
	int p = 0;
	int Len()
	{
		p++;
		int n = b[p++];
		if (n < 0x80) return n;
		int c = n & 0x7f;
		for (n = 0; c-- > 0;) n = n * 256 + b[p++];
		return n;
	}
	// SEQUENCE { SEQUENCE(OID), BIT STRING { 00, SEQUENCE { INTEGER n, INTEGER e } } }
	Len();
	int s = Len();
	p += s;
	Len();
	p++;
	Len();
	int m = Len();
	var mod = b[p..(p + m)].SkipWhile(x => x == 0).ToArray();
	p += m;
	int e = Len();
	var exp = b[p..(p + e)];
	using var rsa = RSA.Create();
	rsa.ImportParameters(new RSAParameters { Modulus = mod, Exponent = exp });
	var key = RandomNumberGenerator.GetBytes(16);
	var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
	keys[token] = key;
	var data = rsa.Encrypt(Encoding.UTF8.GetBytes(Convert.ToBase64String(key)), RSAEncryptionPadding.Pkcs1);
	return Json(new Dictionary<string, object> { ["token"] = token, ["data"] = Convert.ToBase64String(data) });
});

// それ以外: AESで暗号化されたJSONを受けて、{status, data}を返す
app.MapPost("/app/{*path}", async (HttpRequest q, string path) =>
{
	var f = await q.ReadFormAsync();
	var r = new Dictionary<string, object> { ["status"] = "NG" };
	if (!keys.TryGetValue(f["token"].ToString(), out var key)) return Json(r);
	using var aes = Aes.Create();
	aes.Key = key;
	Dictionary<string, object> a;
	try
	{
		var d = JsonSerializer.Deserialize<Dictionary<string, string>>(aes.DecryptCbc(Convert.FromBase64String(f["data"]), iv));
		lock (accs) a = Handle(path, d);
	}
	catch (Exception e)
	{
		Console.WriteLine(path + ": " + e.Message);
		a = null;
	}
	Console.WriteLine(path + (a == null ? " NG" : " OK"));
	if (a == null) return Json(r);
	r["status"] = "OK";
	r["data"] = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(a, jo)), iv));
	return Json(r);
});

app.Run();

IResult Json(object o) => Results.Text(JsonSerializer.Serialize(o, jo), "application/json");

void Save() => File.WriteAllText(file, JsonSerializer.Serialize(accs, jo));

// 処理結果、NGはnull
Dictionary<string, object> Handle(string path, Dictionary<string, string> d)
{
	d.TryGetValue("login_hash", out var hash);
	d.TryGetValue("user_id", out var uid);
	var a = int.TryParse(uid, out var id) && id > 0 && id <= accs.Count ? accs[id - 1] : null;
	if (path == "account/create")
	{
		if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(d.GetValueOrDefault("user_name"))) return null;
		a = new Acc { id = accs.Count + 1, name = d["user_name"], login_hash = hash };
		accs.Add(a);
		Save();
		return new() { ["user_id"] = a.id.ToString(), ["user_name"] = a.name, ["login_hash"] = a.login_hash };
	}
	if (hash != null && a?.login_hash != hash) return null;
	switch (path)
	{
		case "account/checkInformation":
			// お知らせはアカウントごとに一度だけ
			if (a != null)
			{
				if (a.info) return null;
				a.info = true;
				Save();
			}
			return new() { ["id"] = "2", ["txt"] = "ようこそ！このサーバーは試験用です。" };
		case "account/getUserInfo":
			return a == null ? null : new() { ["real_money"] = a.real_money.ToString() };
		case "account/checkPresent":
			// 新規アカウントへのおみやげ、一度だけ
			if (a == null || a.present) return null;
			a.present = true;
			a.real_money += 3;
			Save();
			return new() { ["pre_list"] = new[] {
				new Dictionary<string, object> { ["title"] = "はじめてのおみやげ", ["type"] = "real_money", ["count"] = 3 },
				new Dictionary<string, object> { ["title"] = "はじめてのおみやげ", ["type"] = "game_money", ["count"] = 500 } } };
		case "account/setRealmoneyUpdate":
			if (a == null || !int.TryParse(d.GetValueOrDefault("update_count"), out var n) || a.real_money + n < 0) return null;
			a.real_money += n;
			Save();
			return new() { ["real_money"] = a.real_money.ToString() };
	}
	// createGooglePurchaseData / createAppPurchaseData: レシートはここでは検証できない
	return null;
}

class Acc
{
	public int id, real_money;
	public string name, login_hash;
	public bool info, present;
}
