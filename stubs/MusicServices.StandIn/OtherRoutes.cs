// Stand-in for the Cover Art Archive, ListenBrainz (API and labs), LrcLib, ApiSeeds lyrics, LyricWiki
// and the Spotify Web API search/lookup routes.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MusicServices.StandIn;

public static class OtherRoutes
{
    /// <summary>
    /// Listens live only in process memory and are lost on restart, and a playing-now entry never
    /// expires, unlike ListenBrainz, which stores listens and drops playing-now once the track's
    /// duration has passed.
    /// </summary>
    private static readonly List<JsonNode> Listens = new List<JsonNode>();

    public static void Map(WebApplication app, DataStore data)
    {
        // Cover Art Archive
        app.MapGet("/release/{mbid}", (HttpRequest request, string mbid) =>
        {
            JsonNode listing = data.Read(request, "coverartarchive", mbid + ".json");
            return listing == null ? Results.NotFound() : Json(listing);
        });
        app.MapGet("/release/{mbid}/{kind}", (HttpRequest request, string mbid, string kind) =>
        {
            // front, back, front-250, front-500, front-1200 ...: a redirect to the image, as the real archive answers.
            string[] parts = kind.Split('-');
            JsonNode image = Text.Items(data.Read(request, "coverartarchive", mbid + ".json")?["images"])
                .FirstOrDefault(x => x[parts[0]]?.GetValue<bool>() == true);
            if (image == null)
            {
                return Results.NotFound();
            }

            string url = parts.Length > 1 ? Text.Str(image["thumbnails"]?[parts[1]]) ?? Text.Str(image["image"]) : Text.Str(image["image"]);
            return Results.Redirect(url);
        });

        // ListenBrainz
        app.MapGet("/1/validate-token", (HttpRequest request) =>
        {
            string user = UserOfToken(request, data);
            return user == null
                ? Json(new JsonObject { ["code"] = 200, ["message"] = "Token invalid.", ["valid"] = false })
                : Json(new JsonObject { ["code"] = 200, ["message"] = "Token valid.", ["valid"] = true, ["user_name"] = user });
        });
        app.MapPost("/1/submit-listens", async (HttpRequest request) => await SubmitListens(request, data));
        app.MapGet("/1/user/{user}/listens", (string user) =>
        {
            JsonNode[] listens;
            lock (Listens)
            {
                // count, min_ts and max_ts are ignored, so every stored listen of the user comes
                // back newest first, where ListenBrainz returns one page of 25 by default.
                listens = Listens.Where(x => Text.Str(x["user_name"]) == user && x["listened_at"] != null).Reverse().Select(x => x.DeepClone()).ToArray();
            }

            return Json(new JsonObject { ["payload"] = new JsonObject { ["count"] = listens.Length, ["user_id"] = user, ["listens"] = new JsonArray(listens) } });
        });
        app.MapGet("/1/user/{user}/playing-now", (string user) =>
        {
            JsonNode[] listens;
            lock (Listens)
            {
                listens = Listens.Where(x => Text.Str(x["user_name"]) == user && x["playing_now"] != null).TakeLast(1).Select(x => x.DeepClone()).ToArray();
            }

            return Json(new JsonObject { ["payload"] = new JsonObject { ["count"] = listens.Length, ["user_id"] = user, ["playing_now"] = true, ["listens"] = new JsonArray(listens) } });
        });
        app.MapGet("/similar-artists/json", (HttpRequest request) =>
        {
            JsonArray all = new JsonArray();
            foreach (string mbid in request.Query["artist_mbids"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (JsonNode item in Text.Items(data.Read(request, "listenbrainz", "similar-artists", mbid.Trim() + ".json")))
                {
                    all.Add(item.DeepClone());
                }
            }

            return Json(all);
        });

        // LrcLib
        app.MapGet("/api/get", (HttpRequest request) =>
        {
            IQueryCollection q = request.Query;
            JsonNode hit = Lyrics(request, data).FirstOrDefault(x =>
                Same(x["artistName"], q["artist_name"]) && Same(x["trackName"], q["track_name"])
                && (string.IsNullOrEmpty(q["album_name"]) || Same(x["albumName"], q["album_name"]))
                && (string.IsNullOrEmpty(q["duration"]) || Math.Abs((x["duration"]?.GetValue<double>() ?? 0) - Text.Int(q["duration"], 0)) <= 2));
            return hit == null
                ? Results.Json(new { code = 404, name = "TrackNotFound", message = "Failed to find specified track" }, statusCode: 404)
                : Json(hit);
        });
        app.MapGet("/api/search", (HttpRequest request) =>
        {
            IQueryCollection q = request.Query;
            return Json(new JsonArray(Lyrics(request, data).Where(x =>
                Text.ContainsAll(q["q"], Text.Str(x["artistName"]), Text.Str(x["trackName"]), Text.Str(x["albumName"]))
                && Text.ContainsAll(q["artist_name"], Text.Str(x["artistName"]))
                && Text.ContainsAll(q["track_name"], Text.Str(x["trackName"]))
                && Text.ContainsAll(q["album_name"], Text.Str(x["albumName"]))
                && (q["q"].Count > 0 || q["track_name"].Count > 0)).ToArray()));
        });

        // ApiSeeds lyrics
        app.MapGet("/api/music/lyric/{artist}/{title}", (HttpRequest request, string artist, string title) =>
        {
            if (string.IsNullOrWhiteSpace(request.Query["apikey"]))
            {
                return Results.Json(new { error = "Unauthorized" }, statusCode: 401);
            }

            JsonNode hit = Lyrics(request, data).FirstOrDefault(x => Same(x["artistName"], artist) && Same(x["trackName"], title));
            return hit == null
                ? Results.Json(new { error = "Lyric no found, try again later." }, statusCode: 404)
                : Json(new JsonObject
                {
                    ["result"] = new JsonObject
                    {
                        ["artist"] = new JsonObject { ["name"] = Text.Str(hit["artistName"]) },
                        ["track"] = new JsonObject { ["name"] = Text.Str(hit["trackName"]), ["text"] = Text.Str(hit["plainLyrics"]) },
                        ["copyright"] = new JsonObject { ["notice"] = string.Empty }
                    }
                });
        });

        // LyricWiki: /wiki/Artist:Title with '_' for spaces; the lyrics as numeric entities in div.lyricbox.
        app.MapGet("/wiki/{page}", (HttpRequest request, string page) =>
        {
            string[] parts = page.Replace('_', ' ').Split(':', 2);
            JsonNode hit = parts.Length < 2 ? null : Lyrics(request, data).FirstOrDefault(x => Same(x["artistName"], parts[0]) && Same(x["trackName"], parts[1]));
            if (hit == null)
            {
                return Results.Content("<html><body><p>This page needs content.</p></body></html>", "text/html", Encoding.UTF8, 404);
            }

            string box = string.Join("<br />", (Text.Str(hit["plainLyrics"]) ?? string.Empty).Split('\n')
                .Select(line => string.Concat(line.TrimEnd('\r').Select(c => $"&#{(int)c};"))));
            return Results.Content($"<html><body><h1>{WebUtility.HtmlEncode(page)}</h1><div class='lyricbox'>{box}<div class='lyricsbreak'></div></div></body></html>", "text/html", Encoding.UTF8);
        });

        // Spotify Web API
        app.MapGet("/v1/search", (HttpRequest request) => SpotifySearch(request, data));
        app.MapGet("/v1/artists/{id}", (HttpRequest request, string id) => SpotifyEntity(request, data, "artists", id));
        app.MapGet("/v1/albums/{id}", (HttpRequest request, string id) => SpotifyEntity(request, data, "albums", id));
    }

    private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    private static bool Same(JsonNode field, string value) =>
        string.Equals((Text.Str(field) ?? string.Empty).Trim(), (value ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);

    private static IEnumerable<JsonNode> Lyrics(HttpRequest request, DataStore data)
    {
        int id = 0;
        foreach (JsonNode item in data.ReadAll(request, "lyrics"))
        {
            id++;
            JsonObject entry = item.AsObject();
            entry.Remove("_file");
            entry["id"] ??= id;
            entry["name"] ??= Text.Str(entry["trackName"]);
            entry["instrumental"] ??= false;
            yield return entry;
        }
    }

    private static string UserOfToken(HttpRequest request, DataStore data)
    {
        string header = request.Headers.Authorization.ToString();
        string token = header.StartsWith("Token ", StringComparison.OrdinalIgnoreCase) ? header.Substring(6).Trim() : request.Query["token"].ToString();
        return string.IsNullOrEmpty(token) ? null : Text.Str(data.Read(request, "listenbrainz", "tokens.json")?[token]);
    }

    /// <summary>Checks the submission as the real service does and keeps the listens in memory.</summary>
    private static async Task<IResult> SubmitListens(HttpRequest request, DataStore data)
    {
        string user = UserOfToken(request, data);
        if (user == null)
        {
            return Results.Json(new { code = 401, error = "Invalid authorization token." }, statusCode: 401);
        }

        JsonNode body;
        try
        {
            body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
        }
        catch (Exception)
        {
            return Results.Json(new { code = 400, error = "Cannot parse JSON document." }, statusCode: 400);
        }

        string type = Text.Str(body?["listen_type"]);
        List<JsonNode> payload = Text.Items(body?["payload"]).ToList();
        string error = type is not ("single" or "playing_now" or "import") ? "JSON document must contain a valid listen_type key."
            : payload.Count == 0 || (type != "import" && payload.Count != 1) ? "JSON document must contain exactly one listen in the payload."
            : payload.Any(p => string.IsNullOrEmpty(Text.Str(p["track_metadata"]?["artist_name"])) || string.IsNullOrEmpty(Text.Str(p["track_metadata"]?["track_name"]))) ? "JSON document does not contain required fields artist_name and track_name."
            : type == "playing_now" && payload.Any(p => p["listened_at"] != null) ? "JSON document must not contain listened_at while submitting playing_now."
            : type != "playing_now" && payload.Any(p => p["listened_at"] == null) ? "JSON document must contain listened_at."
            : null;
        if (error != null)
        {
            return Results.Json(new { code = 400, error }, statusCode: 400);
        }

        lock (Listens)
        {
            foreach (JsonNode listen in payload)
            {
                JsonObject stored = listen.DeepClone().AsObject();
                stored["user_name"] = user;
                if (type == "playing_now")
                {
                    stored["playing_now"] = true;
                }

                Listens.Add(stored);
            }
        }

        return Json(new JsonObject { ["status"] = "ok" });
    }

    /// <summary>q is free text with optional artist:/album:/track: filters; type is artist, album or track (comma list).</summary>
    private static IResult SpotifySearch(HttpRequest request, DataStore data)
    {
        // No bearer token is asked for here or in SpotifyEntity, unlike the Spotify Web API, which
        // answers 401 without one.
        string q = request.Query["q"].ToString();
        Dictionary<string, string> filters = new Dictionary<string, string>();
        List<string> free = new List<string>();
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(q, "(\\w+):(\"[^\"]*\"|\\S+)|(\"[^\"]*\"|\\S+)"))
        {
            if (m.Groups[1].Success)
            {
                // Filters other than artist, album and track, such as year or genre, are kept but
                // never applied, whereas Spotify filters on them.
                filters[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value.Trim('"');
            }
            else
            {
                free.Add(m.Groups[3].Value.Trim('"'));
            }
        }

        int limit = Math.Clamp(Text.Int(request.Query["limit"], 20), 1, 50);
        int offset = Math.Max(0, Text.Int(request.Query["offset"], 0));
        JsonObject answer = new JsonObject();
        foreach (string type in request.Query["type"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string kind = type.Trim() + "s";
            List<JsonNode> hits = data.ReadAll(request, "spotify", kind).Where(x =>
            {
                string name = Text.Str(x["name"]);
                string[] artists = kind == "artists" ? new[] { name } : Text.Items(x["artists"]).Select(a => Text.Str(a["name"])).ToArray();
                return Text.ContainsAll(string.Join(" ", free), name, string.Join(" ", artists))
                       && (!filters.TryGetValue("artist", out string artist) || Text.ContainsAll(artist, artists))
                       && (!filters.TryGetValue("album", out string album) || Text.ContainsAll(album, kind == "albums" ? name : Text.Str(x["album"]?["name"])))
                       && (!filters.TryGetValue("track", out string track) || Text.ContainsAll(track, name));
            }).Select(x =>
            {
                x.AsObject().Remove("_file");
                return x;
            }).ToList();
            answer[kind] = new JsonObject
            {
                ["href"] = $"{DataStore.BaseUrl(request)}/v1/search?{request.QueryString.Value?.TrimStart('?')}",
                ["items"] = new JsonArray(hits.Skip(offset).Take(limit).ToArray()),
                ["limit"] = limit,
                ["offset"] = offset,
                ["total"] = hits.Count
            };
        }

        return answer.Count == 0 ? Results.Json(new { error = new { status = 400, message = "Missing parameter type" } }, statusCode: 400) : Json(answer);
    }

    private static IResult SpotifyEntity(HttpRequest request, DataStore data, string kind, string id)
    {
        JsonNode doc = data.Read(request, "spotify", kind, id + ".json");
        return doc == null ? Results.Json(new { error = new { status = 404, message = "Resource not found" } }, statusCode: 404) : Json(doc);
    }
}
