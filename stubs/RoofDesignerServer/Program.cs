// Stand-in for the Roof Designer web services, which can't be had here: the identity service that
// signs users in (v1/authn) and the app API that the add-in uses (revit/login, refresh-token,
// project, revit/projects, project/{id}/files). One small server on 127.0.0.1 serves both under
// /api. Accounts, port and token lifetime come from the command line (see README):
//   dotnet RoofDesignerServer.dll --port 5080 --account user@example.com=password --token-lifetime 3600
using System.Security.Cryptography;
using System.Text.Json.Nodes;

// Reads option pairs from the command line, then keeps accounts, tokens, projects and files in
// memory, and every handler touches these only under one shared lock. A matching password yields a
// session token, revit/login trades it (sent as the bare Authorization header) once for a jwt and
// refresh token, and refresh-token trades each refresh token once for a new pair. Project
// creation, listing and upload need an unexpired Bearer jwt and reach only the caller's projects.
var port = 5080;
var tokenLifetime = 3600;
var accounts = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--token-lifetime": tokenLifetime = int.Parse(args[i + 1]); break;
        case "--account":
            var account = args[i + 1].Split('=', 2);
            accounts[account[0]] = account[1];
            break;
        default: throw new ArgumentException("Unknown option " + args[i]);
    }
}

var sessionTokens = new Dictionary<string, string>();
var refreshTokens = new Dictionary<string, string>();
var jwts = new Dictionary<string, (string User, DateTime Expires)>();
var projects = new Dictionary<string, List<JsonObject>>();
var files = new Dictionary<string, List<(string Name, string FileName, byte[] Content)>>();
var state = new object();

string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

// A new jwt, refresh token and lifetime for the user.
IResult IssueTokens(string user)
{
    var jwt = NewToken();
    var refreshToken = NewToken();
    jwts[jwt] = (user, DateTime.UtcNow.AddSeconds(tokenLifetime));
    refreshTokens[refreshToken] = user;
    return Results.Json(new { jwt, refreshToken, expiresIn = tokenLifetime });
}

// The user whose unexpired jwt the request carries as a bearer token, or null.
string BearerUser(HttpRequest request)
{
    var authorization = request.Headers.Authorization.ToString();
    return authorization.StartsWith("Bearer ") && jwts.TryGetValue(authorization.Substring(7), out var jwt) && jwt.Expires > DateTime.UtcNow ? jwt.User : null;
}

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

app.MapPost("/api/v1/authn", (LoginBody body) =>
{
    lock (state)
    {
        if (body.username == null || !accounts.TryGetValue(body.username, out var password) || password != body.password)
            return Results.Unauthorized();
        var sessionToken = NewToken();
        sessionTokens[sessionToken] = body.username;
        return Results.Json(new { sessionToken });
    }
});

app.MapPost("/api/revit/login", (HttpRequest request) =>
{
    lock (state)
        return sessionTokens.Remove(request.Headers.Authorization.ToString(), out var user) ? IssueTokens(user) : Results.Unauthorized();
});

app.MapPost("/api/refresh-token", (string s, RefreshBody body) =>
{
    lock (state)
        return body.token != null && refreshTokens.Remove(body.token, out var user) ? IssueTokens(user) : Results.Unauthorized();
});

app.MapPost("/api/project", (HttpRequest request, JsonObject project) =>
{
    lock (state)
    {
        var user = BearerUser(request);
        if (user == null)
            return Results.Unauthorized();
        project["_id"] = NewToken();
        project["files"] = new JsonArray();
        if (!projects.ContainsKey(user))
            projects[user] = new List<JsonObject>();
        projects[user].Add(project);
        return Results.Json(project);
    }
});

app.MapGet("/api/revit/projects", (HttpRequest request) =>
{
    lock (state)
    {
        var user = BearerUser(request);
        return user == null ? Results.Unauthorized() : Results.Json(new { result = projects.GetValueOrDefault(user) ?? new List<JsonObject>() });
    }
});

app.MapPost("/api/project/{id}/files", async (string id, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (state)
    {
        var user = BearerUser(request);
        if (user == null)
            return Results.Unauthorized();
        var project = projects.GetValueOrDefault(user)?.FirstOrDefault(p => (string)p["_id"] == id);
        if (project == null)
            return Results.NotFound();
        foreach (var file in form.Files)
        {
            using var content = new MemoryStream();
            file.CopyTo(content);
            if (!files.ContainsKey(id))
                files[id] = new();
            files[id].Add((file.Name, file.FileName, content.ToArray()));
            project["files"].AsArray().Add(new JsonObject { ["name"] = file.Name, ["fileName"] = file.FileName, ["size"] = content.Length });
        }
        return Results.Json(project);
    }
});

app.Run();

record LoginBody(string username, string password);
record RefreshBody(string token);
