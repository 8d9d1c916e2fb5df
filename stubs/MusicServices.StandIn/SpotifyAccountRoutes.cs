// Stand-in for the Spotify accounts service (sign-in with the authorization code and PKCE) and the
// Web API's user and playlist routes, as SpotifyAPI.Web calls them. Answers come from the data
// folder and from what was created or signed in since the server started (kept in memory):
//   spotify/users/{id}.json       a user profile ({"display_name": ...}); /authorize signs in the
//                                 first user by file name, as there is no login page
//   spotify/tokens.json           {"access token": "user id"}, tokens known from the start
//   spotify/playlists/{id}.json   {"name", "owner": user id, "public", "tracks": ["spotify:track:ID", ...]}
//   spotify/tracks/{id}.json      the track documents the playlist entries stand for
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MusicServices.StandIn;

public static class SpotifyAccountRoutes
{
    private static readonly object Lock = new();
    /// <summary>
    /// Codes stay valid until they are exchanged, however long that takes, while Spotify's
    /// authorization codes expire after a short time.
    /// </summary>
    private static readonly Dictionary<string, (string ClientId, string RedirectUri, string Challenge, string Method, string User, string Scope)> Codes = new();
    /// <summary>
    /// Access tokens are never removed, so one keeps working for the life of the process even
    /// though the token answer says expires_in 3600, whereas Spotify rejects its tokens after that
    /// hour.
    /// </summary>
    private static readonly Dictionary<string, string> AccessTokens = new();
    private static readonly Dictionary<string, (string ClientId, string User, string Scope)> RefreshTokens = new();
    private static readonly Dictionary<string, JsonObject> CreatedPlaylists = new();
    private static readonly Dictionary<string, List<string>> AddedTracks = new();

    public static void Map(WebApplication app, DataStore data)
    {
        app.MapGet("/authorize", (HttpRequest request) => Authorize(request, data));
        app.MapPost("/api/token", async (HttpRequest request) => await Token(request));

        app.MapGet("/v1/me", (HttpRequest request) =>
        {
            string user = User(request, data);
            return user == null ? Unauthorized() : Json(Profile(request, data, user));
        });
        app.MapGet("/v1/me/playlists", (HttpRequest request) =>
        {
            string user = User(request, data);
            if (user == null)
            {
                return Unauthorized();
            }

            // Only playlists the user owns are listed, where Spotify also lists the ones the user
            // follows.
            List<JsonNode> owned = Playlists(request, data).Where(p => Text.Str(p["owner"]) == user).Select(p => (JsonNode)Summary(request, p)).ToList();
            return Json(Page(request, owned, 20, 50));
        });
        app.MapPost("/v1/me/playlists", async (HttpRequest request) => await Create(request, data, null));
        app.MapPost("/v1/users/{id}/playlists", async (HttpRequest request, string id) => await Create(request, data, id));
        app.MapGet("/v1/playlists/{id}", (HttpRequest request, string id) =>
        {
            if (User(request, data) == null)
            {
                return Unauthorized();
            }

            JsonObject playlist = Playlist(request, data, id);
            if (playlist == null)
            {
                return NotFound();
            }

            JsonObject full = Summary(request, playlist);
            JsonObject entries = Page(request, Entries(request, data, playlist), 100, 100, $"/v1/playlists/{id}/tracks");
            full["items"] = entries;
            full["tracks"] = entries.DeepClone();
            return Json(full);
        });
        app.MapGet("/v1/playlists/{id}/tracks", (HttpRequest request, string id) =>
        {
            if (User(request, data) == null)
            {
                return Unauthorized();
            }

            JsonObject playlist = Playlist(request, data, id);
            return playlist == null ? NotFound() : Json(Page(request, Entries(request, data, playlist), 100, 100));
        });
        app.MapPost("/v1/playlists/{id}/tracks", async (HttpRequest request, string id) =>
        {
            string user = User(request, data);
            if (user == null)
            {
                return Unauthorized();
            }

            JsonObject playlist = Playlist(request, data, id);
            if (playlist == null)
            {
                return NotFound();
            }

            if (Text.Str(playlist["owner"]) != user)
            {
                return Error(403, "You cannot add items to another user's playlist.");
            }

            JsonNode body = await ReadJson(request);
            List<string> uris = Text.Items(body?["uris"]).Select(Text.Str).ToList();
            uris.AddRange(request.Query["uris"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries));
            if (uris.Count == 0 || uris.Count > 100)
            {
                return Error(400, "Between 1 and 100 uris are required.");
            }

            // Only spotify:track uris pass, so episode uris, which Spotify also adds to playlists,
            // get 400 here.
            if (uris.Any(u => Track(request, data, u) == null))
            {
                return Error(400, "Invalid track uri.");
            }

            lock (Lock)
            {
                if (!AddedTracks.TryGetValue(id, out List<string> added))
                {
                    AddedTracks[id] = added = new List<string>();
                }

                added.AddRange(uris);
                return Results.Text(new JsonObject { ["snapshot_id"] = $"{id}-{added.Count}" }.ToJsonString(), "application/json", statusCode: 201);
            }
        });
    }

    /// <summary>Signs in the first user of the data folder and sends the browser back with a code.</summary>
    private static IResult Authorize(HttpRequest request, DataStore data)
    {
        IQueryCollection q = request.Query;
        string redirect = q["redirect_uri"];
        if (q["response_type"] != "code" || string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(q["client_id"]))
        {
            return Results.Text("INVALID_CLIENT: response_type=code, client_id and redirect_uri are required", "text/plain", statusCode: 400);
        }

        string separator = redirect.Contains('?') ? "&" : "?";
        string state = string.IsNullOrEmpty(q["state"]) ? string.Empty : "&state=" + Uri.EscapeDataString(q["state"]);
        string user = UserIds(request, data).FirstOrDefault();
        if (user == null)
        {
            return Results.Redirect($"{redirect}{separator}error=access_denied{state}");
        }

        string code = NewId(32);
        lock (Lock)
        {
            // With no code_challenge_method the method becomes plain and a plain challenge is
            // accepted, whereas Spotify accepts only S256 challenges.
            Codes[code] = (q["client_id"], redirect, q["code_challenge"], q["code_challenge_method"].ToString() is { Length: > 0 } m ? m : "plain", user, q["scope"]);
        }

        return Results.Redirect($"{redirect}{separator}code={code}{state}");
    }

    /// <summary>Exchanges a code (checking the PKCE verifier against the challenge) or a refresh token for an access token.</summary>
    private static async Task<IResult> Token(HttpRequest request)
    {
        IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : new FormCollection(null);
        string grant = form["grant_type"];
        lock (Lock)
        {
            if (grant == "authorization_code")
            {
                // The client_id must come in the form body; a client id and secret sent in a Basic
                // Authorization header, as Spotify accepts for its flow without PKCE, are not read
                // here.
                if (!Codes.Remove(form["code"].ToString(), out var issued) || issued.RedirectUri != form["redirect_uri"] || issued.ClientId != form["client_id"])
                {
                    return TokenError("invalid_grant", "Invalid authorization code");
                }

                string verifier = form["code_verifier"];
                string expected = issued.Method == "S256"
                    ? Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(verifier ?? string.Empty))).TrimEnd('=').Replace('+', '-').Replace('/', '_')
                    : verifier;
                // A code issued without a code_challenge always fails here, so only the PKCE form
                // of the authorization code flow signs in, while Spotify also accepts a client
                // secret instead.
                if (string.IsNullOrEmpty(issued.Challenge) || expected != issued.Challenge)
                {
                    return TokenError("invalid_grant", "code_verifier was incorrect");
                }

                return Issue(issued.ClientId, issued.User, issued.Scope, NewId(40));
            }

            if (grant == "refresh_token")
            {
                string refresh = form["refresh_token"];
                if (!RefreshTokens.TryGetValue(refresh ?? string.Empty, out var owner) || owner.ClientId != form["client_id"])
                {
                    return TokenError("invalid_grant", "Invalid refresh token");
                }

                return Issue(owner.ClientId, owner.User, owner.Scope, refresh);
            }
        }

        return TokenError("unsupported_grant_type", "grant_type must be authorization_code or refresh_token");
    }

    private static IResult Issue(string clientId, string user, string scope, string refresh)
    {
        string access = NewId(40);
        AccessTokens[access] = user;
        RefreshTokens[refresh] = (clientId, user, scope);
        return Json(new JsonObject
        {
            ["access_token"] = access,
            ["token_type"] = "Bearer",
            ["expires_in"] = 3600,
            ["refresh_token"] = refresh,
            ["scope"] = scope ?? string.Empty
        });
    }

    private static async Task<IResult> Create(HttpRequest request, DataStore data, string forUser)
    {
        string user = User(request, data);
        if (user == null)
        {
            return Unauthorized();
        }

        if (forUser != null && forUser != user)
        {
            return Error(403, "You cannot create a playlist for another user.");
        }

        JsonNode body = await ReadJson(request);
        string name = Text.Str(body?["name"]);
        if (string.IsNullOrEmpty(name))
        {
            return Error(400, "Missing required field: name");
        }

        string id = NewId(22);
        var playlist = new JsonObject
        {
            ["_file"] = id,
            ["name"] = name,
            ["owner"] = user,
            ["public"] = body["public"]?.GetValue<bool>() ?? true,
            ["tracks"] = new JsonArray()
        };
        lock (Lock)
        {
            CreatedPlaylists[id] = playlist;
        }

        JsonObject full = Summary(request, playlist);
        full["items"] = Page(request, new List<JsonNode>(), 100, 100, $"/v1/playlists/{id}/tracks");
        full["tracks"] = full["items"].DeepClone();
        return Results.Text(full.ToJsonString(), "application/json", statusCode: 201);
    }

    private static IEnumerable<string> UserIds(HttpRequest request, DataStore data) =>
        data.ReadAll(request, "spotify", "users").Select(x => Text.Str(x?["_file"])).Where(x => x != null);

    /// <summary>The user of the bearer token: one issued here or one listed in spotify/tokens.json.</summary>
    private static string User(HttpRequest request, DataStore data)
    {
        string header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        string token = header.Substring(7).Trim();
        lock (Lock)
        {
            // Only the token's user is looked up; no route checks the scope stored with it, where
            // Spotify answers 403 when a token lacks a route's scope.
            if (AccessTokens.TryGetValue(token, out string user))
            {
                return user;
            }
        }

        return Text.Str(data.Read(request, "spotify", "tokens.json")?[token]);
    }

    private static JsonObject Profile(HttpRequest request, DataStore data, string user)
    {
        JsonObject profile = data.Read(request, "spotify", "users", user + ".json") as JsonObject ?? new JsonObject();
        profile["id"] = user;
        profile["type"] = "user";
        profile["uri"] = "spotify:user:" + user;
        return profile;
    }

    private static IEnumerable<JsonObject> Playlists(HttpRequest request, DataStore data)
    {
        List<JsonObject> created;
        lock (Lock)
        {
            created = CreatedPlaylists.Values.Select(x => x.DeepClone().AsObject()).ToList();
        }

        return data.ReadAll(request, "spotify", "playlists").OfType<JsonObject>().Concat(created);
    }

    private static JsonObject Playlist(HttpRequest request, DataStore data, string id) =>
        Playlists(request, data).FirstOrDefault(p => Text.Str(p["_file"]) == id);

    /// <summary>The playlist as the list routes show it: id, name, owner, public and where its entries are.</summary>
    private static JsonObject Summary(HttpRequest request, JsonObject playlist)
    {
        string id = Text.Str(playlist["_file"]);
        int total = Text.Items(playlist["tracks"]).Count();
        lock (Lock)
        {
            total += AddedTracks.TryGetValue(id, out List<string> added) ? added.Count : 0;
        }

        string href = $"{DataStore.BaseUrl(request)}/v1/playlists/{id}/tracks";
        return new JsonObject
        {
            ["id"] = id,
            ["name"] = Text.Str(playlist["name"]),
            ["public"] = playlist["public"]?.DeepClone() ?? true,
            ["owner"] = new JsonObject { ["id"] = Text.Str(playlist["owner"]), ["type"] = "user" },
            ["type"] = "playlist",
            ["uri"] = "spotify:playlist:" + id,
            ["items"] = new JsonObject { ["href"] = href, ["total"] = total },
            ["tracks"] = new JsonObject { ["href"] = href, ["total"] = total }
        };
    }

    /// <summary>The playlist's entries in order, the data file's first, then those added since.</summary>
    private static List<JsonNode> Entries(HttpRequest request, DataStore data, JsonObject playlist)
    {
        List<string> uris = Text.Items(playlist["tracks"]).Select(Text.Str).ToList();
        lock (Lock)
        {
            if (AddedTracks.TryGetValue(Text.Str(playlist["_file"]), out List<string> added))
            {
                uris.AddRange(added);
            }
        }

        // Each entry holds only the track, without the added_at, added_by and is_local fields of
        // Spotify's entries, and a uri whose track file is missing gives a null track.
        return uris.Select(u => (JsonNode)new JsonObject { ["track"] = Track(request, data, u) }).ToList();
    }

    /// <summary>The track document of a "spotify:track:ID" uri, or null.</summary>
    private static JsonObject Track(HttpRequest request, DataStore data, string uri)
    {
        string[] parts = (uri ?? string.Empty).Split(':');
        if (parts.Length != 3 || parts[0] != "spotify" || parts[1] != "track")
        {
            return null;
        }

        if (data.Read(request, "spotify", "tracks", parts[2] + ".json") is not JsonObject track)
        {
            return null;
        }

        track["id"] ??= parts[2];
        track["type"] ??= "track";
        track["uri"] ??= uri;
        return track;
    }

    /// <summary>A page of the list from the offset and limit of the query (limit capped), with the next page's address.</summary>
    private static JsonObject Page(HttpRequest request, List<JsonNode> all, int defaultLimit, int maxLimit, string path = null)
    {
        int limit = path == null ? Math.Clamp(Text.Int(request.Query["limit"], defaultLimit), 1, maxLimit) : defaultLimit;
        int offset = path == null ? Math.Max(0, Text.Int(request.Query["offset"], 0)) : 0;
        string href = $"{DataStore.BaseUrl(request)}{path ?? request.Path.Value}";
        return new JsonObject
        {
            ["href"] = $"{href}?offset={offset}&limit={limit}",
            ["items"] = new JsonArray(all.Skip(offset).Take(limit).Select(x => x?.DeepClone()).ToArray()),
            ["limit"] = limit,
            ["offset"] = offset,
            ["total"] = all.Count,
            ["next"] = offset + limit < all.Count ? $"{href}?offset={offset + limit}&limit={limit}" : null,
            ["previous"] = offset > 0 ? $"{href}?offset={Math.Max(0, offset - limit)}&limit={limit}" : null
        };
    }

    private static async Task<JsonNode> ReadJson(HttpRequest request)
    {
        try
        {
            return JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string NewId(int length)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        return new string(Enumerable.Range(0, length).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
    }

    private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    private static IResult Error(int status, string message) => Results.Json(new { error = new { status, message } }, statusCode: status);

    private static IResult Unauthorized() => Error(401, "Invalid access token");

    private static IResult NotFound() => Error(404, "Resource not found");

    private static IResult TokenError(string error, string description) => Results.Json(new { error, error_description = description }, statusCode: 400);
}
