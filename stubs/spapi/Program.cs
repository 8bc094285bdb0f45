// Stand-in for Login with Amazon and the Selling Partner API, which cannot be reached here.
// A small server on 127.0.0.1 (port on the command line: dotnet spapi.dll 18080) that does the real
// work on its own data (data/*.json): the refresh-token exchange, the access-token and SigV4 checks
// (recomputed here from the request received), the catalog search (keywords over pages, or ASIN/EAN
// identifiers) and the item offers batch.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? args[0] : "18080";
var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
var keys = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "keys.json"))).AsArray();
var catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "catalog.json"))).AsArray();
var offers = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "offers.json"))).AsObject();
// 発行したアクセストークン → そのキーセット
var tokens = new ConcurrentDictionary<string, JsonNode>();

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

// Login with Amazon: refresh token → access token
app.MapPost("/auth/o2/token", async (HttpContext context) =>
{
    var form = await context.Request.ReadFormAsync();
    if (form["grant_type"] != "refresh_token")
        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    var keyset = keys.FirstOrDefault(k => (string)k["clientid"] == form["client_id"] && (string)k["clientsecret"] == form["client_secret"]);
    if (keyset == null)
        return Results.Json(new { error = "invalid_client" }, statusCode: 401);
    if ((string)keyset["refreshtoken"] != form["refresh_token"])
        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);

    var token = "Atza|" + Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
    // Tokens stay valid until the stub stops, whatever expires_in says; a real Login with Amazon
    // access token stops working after its lifetime.
    tokens[token] = keyset;
    return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 3600 });
});

// Every other call: an access token issued here and a valid SigV4 signature of the same key set
app.Use(async (context, next) =>
{
    if (context.Request.Path == "/auth/o2/token") { await next(); return; }

    context.Request.EnableBuffering();
    using var ms = new MemoryStream();
    await context.Request.Body.CopyToAsync(ms);
    context.Request.Body.Position = 0;

    if (!tokens.TryGetValue(context.Request.Headers["x-amz-access-token"].ToString(), out var keyset) || !SignatureValid(context.Request, ms.ToArray(), keyset))
    {
        context.Response.StatusCode = 403;
        await context.Response.WriteAsJsonAsync(Errors("Unauthorized", "Access to requested resource is denied."));
        return;
    }
    await next();
});

// searchCatalogItems 2022-04-01
app.MapGet("/catalog/2022-04-01/items", (HttpContext context) =>
{
    var q = context.Request.Query;
    // The rate header is only advertised: this stub never answers 429, while the live API
    // throttles calls beyond its rate.
    context.Response.Headers["x-amzn-RateLimit-Limit"] = "2.0";
    // Any non-empty marketplaceIds is accepted here; its value is never checked.
    if (string.IsNullOrEmpty(q["marketplaceIds"]))
        return Results.Json(Errors("InvalidInput", "Missing required 'marketplaceIds'."), statusCode: 400);
    var pageSize = string.IsNullOrEmpty(q["pageSize"]) ? 10 : int.Parse(q["pageSize"]);
    if (pageSize < 1 || pageSize > 20)
        return Results.Json(Errors("InvalidInput", "'pageSize' must be between 1 and 20."), statusCode: 400);

    IEnumerable<JsonNode> found;
    if (!string.IsNullOrEmpty(q["identifiers"]) && string.IsNullOrEmpty(q["keywords"]))
    {
        var ids = q["identifiers"].ToString().Split(',');
        if (ids.Length > 20)
            return Results.Json(Errors("InvalidInput", "At most 20 'identifiers' are allowed."), statusCode: 400);
        found = (string)q["identifiersType"] switch
        {
            "ASIN" => catalog.Where(i => ids.Contains((string)i["asin"])),
            "EAN" => catalog.Where(i => (i["identifiers"]?.AsArray() ?? new JsonArray())
                                        .SelectMany(m => m["identifiers"].AsArray())
                                        .Any(x => (string)x["identifierType"] == "EAN" && ids.Contains((string)x["identifier"]))),
            _ => null,
        };
        if (found == null)
            return Results.Json(Errors("InvalidInput", "'identifiersType' must be ASIN or EAN."), statusCode: 400);
    }
    else if (!string.IsNullOrEmpty(q["keywords"]) && string.IsNullOrEmpty(q["identifiers"]))
    {
        // キーワードの全単語が商品名かブランドに含まれる（大文字小文字を区別しない）
        var words = q["keywords"].ToString().Split(new[] { ' ', '　', ',' }, StringSplitOptions.RemoveEmptyEntries);
        found = catalog.Where(i => words.All(w => Text(i).Contains(w, StringComparison.OrdinalIgnoreCase)));
    }
    else
        return Results.Json(Errors("InvalidInput", "Exactly one of 'keywords' or 'identifiers' is required."), statusCode: 400);

    var all = found.ToList();
    var offset = 0;
    if (!string.IsNullOrEmpty(q["pageToken"]))
    {
        try { offset = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(q["pageToken"]))); }
        catch { return Results.Json(Errors("InvalidInput", "Invalid 'pageToken'."), statusCode: 400); }
    }

    var included = (string.IsNullOrEmpty(q["includedData"]) ? "summaries" : q["includedData"].ToString()).Split(',');
    var items = new JsonArray();
    foreach (var item in all.Skip(offset).Take(pageSize))
    {
        var o = new JsonObject { ["asin"] = (string)item["asin"] };
        foreach (var section in included)
            if (item[section] != null) o[section] = item[section].DeepClone();
        items.Add(o);
    }
    var result = new JsonObject { ["numberOfResults"] = all.Count, ["items"] = items };
    if (offset + pageSize < all.Count)
        result["pagination"] = new JsonObject { ["nextToken"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((offset + pageSize).ToString())) };
    return Results.Content(result.ToJsonString(), "application/json");
});

// getItemOffersBatch
app.MapPost("/batches/products/pricing/v0/itemOffers", async (HttpContext context) =>
{
    context.Response.Headers["x-amzn-RateLimit-Limit"] = "0.5";
    var requests = (await JsonNode.ParseAsync(context.Request.Body))?["requests"]?.AsArray();
    if (requests == null || requests.Count < 1 || requests.Count > 20)
        return Results.Json(Errors("InvalidInput", "1 to 20 'requests' are required."), statusCode: 400);

    var responses = new JsonArray();
    foreach (var request in requests)
    {
        var uri = (string)request["uri"] ?? "";
        var asin = uri.StartsWith("/products/pricing/v0/items/") && uri.EndsWith("/offers") ? uri.Split('/')[5] : "";
        JsonNode body;
        int status;
        if ((string)request["method"] == "GET" && offers[asin] != null)
        {
            status = 200;
            body = new JsonObject
            {
                ["payload"] = new JsonObject
                {
                    ["ASIN"] = asin,
                    ["status"] = "Success",
                    ["ItemCondition"] = (string)request["ItemCondition"],
                    ["marketplaceId"] = (string)request["MarketplaceId"],
                    ["Summary"] = offers[asin]["Summary"].DeepClone(),
                    ["Offers"] = offers[asin]["Offers"].DeepClone(),
                },
            };
        }
        else
        {
            status = 400;
            body = JsonSerializer.SerializeToNode(Errors("InvalidInput", $"Invalid ASIN '{asin}'."));
        }
        responses.Add(new JsonObject
        {
            ["status"] = new JsonObject { ["statusCode"] = status },
            ["body"] = body,
            ["request"] = request.DeepClone(),
        });
    }
    return Results.Content(new JsonObject { ["responses"] = responses }.ToJsonString(), "application/json");
});

app.Run();

// 検索対象の文字列（商品名とブランド）
static string Text(JsonNode item)
{
    var s = item["summaries"]?[0];
    var a = item["attributes"];
    return string.Join(" ", (string)s?["itemName"], (string)s?["brand"], (string)a?["item_name"]?[0]?["value"], (string)a?["brand"]?[0]?["value"]);
}

static object Errors(string code, string message) => new { errors = new[] { new { code, message } } };

// AWS Signature Version 4 を受け取ったリクエストから計算し直して照合する
static bool SignatureValid(HttpRequest request, byte[] body, JsonNode keyset)
{
    var auth = request.Headers.Authorization.ToString();
    if (!auth.StartsWith("AWS4-HMAC-SHA256 ")) return false;
    var parts = auth.Substring(17).Split(',').Select(p => p.Trim().Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
    if (!parts.TryGetValue("Credential", out var credential) || !parts.TryGetValue("SignedHeaders", out var signedHeaders) || !parts.TryGetValue("Signature", out var signature))
        return false;
    var scope = credential.Split('/');
    var amzDate = request.Headers["x-amz-date"].ToString();
    // x-amz-date is only matched against the scope date, never against the clock, whereas AWS
    // refuses a SigV4 request whose time is too far from its own.
    if (scope.Length != 5 || scope[0] != (string)keyset["accesskey"] || scope[3] != "execute-api" || scope[4] != "aws4_request" || !amzDate.StartsWith(scope[1]))
        return false;
    var names = signedHeaders.Split(';');
    if (!names.Contains("host") || !names.Contains("x-amz-date")) return false;

    var query = (request.QueryString.Value ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .Select(p => Encode(Uri.UnescapeDataString(p[0])) + "=" + Encode(Uri.UnescapeDataString(p.Length > 1 ? p[1] : "")))
                .OrderBy(p => p, StringComparer.Ordinal);
    var canonical = string.Join("\n",
        request.Method,
        "/" + string.Join("/", request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Encode)),
        string.Join("&", query),
        string.Concat(names.Select(n => n + ":" + request.Headers[n].ToString().Trim() + "\n")),
        signedHeaders,
        Convert.ToHexStringLower(SHA256.HashData(body)));
    var stringToSign = string.Join("\n", "AWS4-HMAC-SHA256", amzDate, string.Join("/", scope.Skip(1)), Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(canonical))));

    var key = Encoding.UTF8.GetBytes("AWS4" + (string)keyset["secretkey"]);
    foreach (var s in scope.Skip(1).Append(stringToSign))
        key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(s));
    return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Convert.ToHexStringLower(key)), Encoding.ASCII.GetBytes(signature));
}

// RFC 3986 (英数字と -_.~ 以外を %XX)
static string Encode(string value) =>
    string.Concat(Encoding.UTF8.GetBytes(value).Select(b => char.IsAsciiLetterOrDigit((char)b) || "-_.~".Contains((char)b) ? ((char)b).ToString() : "%" + b.ToString("X2")));
