// Stand-in for the MusicBrainz web service (musicbrainz.org/ws/2): release, artist and label search and
// lookup, disc id and recording lookup, in JSON.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MusicServices.StandIn;

public static class MusicBrainzRoutes
{
    /// <summary>
    /// No request is ever turned away for rate here, unlike MusicBrainz, which answers clients over
    /// its rate limit with 503.
    /// </summary>
    public static void Map(WebApplication app, DataStore data)
    {
        app.MapGet("/ws/2/release", (HttpRequest request) => SearchReleases(request, data));
        app.MapGet("/ws/2/release/{id}", (HttpRequest request, string id) =>
        {
            JsonNode release = data.Read(request, "musicbrainz", "releases", id + ".json");
            return release == null ? NotFound() : Json(Shape(release, Inc(request), true));
        });
        app.MapGet("/ws/2/discid/{id}", (HttpRequest request, string id) => LookupDiscId(request, data, id));
        app.MapGet("/ws/2/recording/{id}", (HttpRequest request, string id) => LookupRecording(request, data, id));
        app.MapGet("/ws/2/artist", (HttpRequest request) => SearchNamed(request, data, "artists"));
        app.MapGet("/ws/2/label", (HttpRequest request) => SearchNamed(request, data, "labels"));
        app.MapGet("/ws/2/artist/{id}", (HttpRequest request, string id) => LookupNamed(request, data, "artists", id));
        app.MapGet("/ws/2/label/{id}", (HttpRequest request, string id) => LookupNamed(request, data, "labels", id));
    }

    /// <summary>
    /// Every answer is JSON whatever the fmt parameter or Accept header asks for, unlike
    /// MusicBrainz, which returns XML unless JSON is requested.
    /// </summary>
    private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

    private static IResult NotFound() => Results.Json(new { error = "Not Found", help = "For usage, please see: https://musicbrainz.org/development/mmd" }, statusCode: 404);

    private static HashSet<string> Inc(HttpRequest request) =>
        new HashSet<string>(((string)request.Query["inc"] ?? string.Empty).Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Drops what a lookup did not include: tracks without "recordings", disc ids without "discids", labels
    /// without "labels", artist credits without "artists" or "artist-credits". Search results keep labels and credits.
    /// </summary>
    private static JsonNode Shape(JsonNode release, HashSet<string> inc, bool lookup)
    {
        JsonObject copy = release.DeepClone().AsObject();
        copy.Remove("_file");
        bool credits = !lookup || inc.Contains("artists") || inc.Contains("artist-credits");
        if (lookup && !inc.Contains("labels"))
        {
            copy.Remove("label-info");
        }

        if (!credits)
        {
            copy.Remove("artist-credit");
        }

        foreach (JsonNode medium in Text.Items(copy["media"]))
        {
            JsonObject m = medium.AsObject();
            m["track-count"] ??= Text.Items(m["tracks"]).Count();
            foreach (JsonNode track in credits ? Enumerable.Empty<JsonNode>() : Text.Items(m["tracks"]))
            {
                track.AsObject().Remove("artist-credit");
            }

            if (!lookup || !inc.Contains("recordings"))
            {
                m.Remove("tracks");
            }

            if (!lookup || !inc.Contains("discids"))
            {
                m.Remove("discs");
            }
        }

        return copy;
    }

    /// <summary>
    /// Reads the Lucene-style query the clients send: terms joined by AND, each "field:value" or plain
    /// title words. Fields: artist, release, barcode, catno, label, country.
    /// </summary>
    private static IResult SearchReleases(HttpRequest request, DataStore data)
    {
        string query = request.Query["query"];
        List<(string Field, string Value)> terms = new List<(string, string)>();
        // Only AND joins terms in this stub: the OR, NOT, grouping and fuzzy operators of the
        // Lucene syntax that MusicBrainz accepts are read as plain parts of a value.
        foreach (string part in Regex.Split(query ?? string.Empty, @"\s+AND\s+"))
        {
            Match m = Regex.Match(part.Trim(), @"^(\w+):(.*)$");
            (string Field, string Value) term = m.Success ? (m.Groups[1].Value.ToLowerInvariant(), m.Groups[2].Value.Trim('"', ' ')) : ("release", part.Trim('"', ' '));
            if (term.Value.Length > 0)
            {
                terms.Add(term);
            }
        }

        List<(int Score, JsonNode Release)> hits = new List<(int, JsonNode)>();
        foreach (JsonNode release in data.ReadAll(request, "musicbrainz", "releases"))
        {
            string title = Text.Str(release["title"]);
            string[] artists = Text.Items(release["artist-credit"]).SelectMany(c => new[] { Text.Str(c["name"]), Text.Str(c["artist"]?["name"]) }).ToArray();
            string[] catnos = Text.Items(release["label-info"]).Select(x => Text.Str(x["catalog-number"])).ToArray();
            string[] labels = Text.Items(release["label-info"]).Select(x => Text.Str(x["label"]?["name"])).ToArray();
            int score = terms.Count == 0 ? 0 : 100;
            foreach ((string field, string value) in terms)
            {
                switch (field)
                {
                    case "artist":
                    case "artistname":
                        score = Text.ContainsAll(value, artists) ? score : 0;
                        break;
                    case "barcode":
                        score = Text.Compact(Text.Str(release["barcode"])) == Text.Compact(value) ? score : 0;
                        break;
                    case "catno":
                        score = catnos.Any(c => Text.Compact(c) == Text.Compact(value)) ? score : 0;
                        break;
                    case "label":
                        score = Text.ContainsAll(value, labels) ? score : 0;
                        break;
                    case "country":
                        score = string.Equals(Text.Str(release["country"]), value, StringComparison.OrdinalIgnoreCase) ? score : 0;
                        break;
                    // A field not listed above, such as date or status, is scored against the
                    // title here instead of being filtered on as MusicBrainz does.
                    default:
                        score = Math.Min(score, TitleScore(value, title));
                        break;
                }
            }

            if (score > 0)
            {
                hits.Add((score, release));
            }
        }

        int limit = Math.Clamp(Text.Int(request.Query["limit"], 25), 1, 100);
        int offset = Math.Max(0, Text.Int(request.Query["offset"], 0));
        JsonArray releases = new JsonArray();
        foreach ((int score, JsonNode release) in hits.OrderByDescending(h => h.Score).Skip(offset).Take(limit))
        {
            JsonNode shaped = Shape(release, null, false);
            shaped["score"] = score;
            releases.Add(shaped);
        }

        return Json(new JsonObject { ["created"] = DateTime.UtcNow.ToString("o"), ["count"] = hits.Count, ["offset"] = offset, ["releases"] = releases });
    }

    /// <summary>100 for the same title, 90 when every query word is in it, less for some words, 0 for none.</summary>
    private static int TitleScore(string query, string title)
    {
        if (string.Equals(Text.Compact(query), Text.Compact(title), StringComparison.Ordinal))
        {
            return 100;
        }

        string[] words = Text.Words(query);
        HashSet<string> have = new HashSet<string>(Text.Words(title));
        int found = words.Count(have.Contains);
        if (words.Length == 0 || found == 0)
        {
            return 0;
        }

        return found == words.Length ? 90 : 70 * found / words.Length;
    }

    private static IResult LookupDiscId(HttpRequest request, DataStore data, string discId)
    {
        // The toc parameter is ignored, so an unknown disc id never yields the fuzzy
        // table-of-contents matches MusicBrainz returns for it.
        HashSet<string> inc = Inc(request);
        List<JsonNode> releases = data.ReadAll(request, "musicbrainz", "releases")
            .Where(r => Text.Items(r["media"]).Any(m => Text.Items(m["discs"]).Any(d => Text.Str(d["id"]) == discId)))
            .ToList();
        if (releases.Count > 0)
        {
            return Json(new JsonObject
            {
                ["id"] = discId,
                ["releases"] = new JsonArray(releases.Select(r => Shape(r, inc, true)).ToArray())
            });
        }

        JsonNode stub = string.Equals(request.Query["cdstubs"], "no", StringComparison.OrdinalIgnoreCase)
            ? null
            : data.Read(request, "musicbrainz", "cdstubs", discId + ".json");
        if (stub == null)
        {
            return NotFound();
        }

        stub["id"] ??= discId;
        stub["track-count"] ??= Text.Items(stub["tracks"]).Count();
        return Json(stub);
    }

    private static IResult LookupRecording(HttpRequest request, DataStore data, string id)
    {
        foreach (JsonNode release in data.ReadAll(request, "musicbrainz", "releases"))
        {
            foreach (JsonNode track in Text.Items(release["media"]).SelectMany(m => Text.Items(m["tracks"])))
            {
                if (Text.Str(track["recording"]?["id"]) != id)
                {
                    continue;
                }

                JsonObject recording = track["recording"].DeepClone().AsObject();
                recording["title"] ??= track["title"]?.DeepClone();
                recording["length"] ??= track["length"]?.DeepClone();
                recording["artist-credit"] ??= (track["artist-credit"] ?? release["artist-credit"])?.DeepClone();
                if (!Inc(request).Contains("artists") && !Inc(request).Contains("artist-credits"))
                {
                    recording.Remove("artist-credit");
                }

                return Json(recording);
            }
        }

        return NotFound();
    }

    private static IResult LookupNamed(HttpRequest request, DataStore data, string kind, string id)
    {
        JsonNode doc = data.Read(request, "musicbrainz", kind, id + ".json");
        if (doc == null)
        {
            return NotFound();
        }

        doc["id"] ??= id;
        // Any inc ending in -rels keeps every stored relation, whereas MusicBrainz returns only
        // the relation types that were named.
        if (!Inc(request).Any(x => x.EndsWith("-rels", StringComparison.OrdinalIgnoreCase)))
        {
            doc.AsObject().Remove("relations");
        }

        return Json(doc);
    }

    private static IResult SearchNamed(HttpRequest request, DataStore data, string kind)
    {
        string query = Regex.Replace(request.Query["query"].ToString(), @"^\w+:", string.Empty).Replace("\\\"", "\"").Trim('"', ' ');
        JsonArray items = new JsonArray();
        foreach (JsonNode doc in data.ReadAll(request, "musicbrainz", kind))
        {
            int score = TitleScore(query, Text.Str(doc["name"]));
            if (score > 0)
            {
                JsonObject item = doc.DeepClone().AsObject();
                item["id"] ??= Text.Str(doc["_file"]);
                item.Remove("_file");
                item.Remove("relations");
                item["score"] = score;
                items.Add(item);
            }
        }

        int limit = Math.Clamp(Text.Int(request.Query["limit"], 25), 1, 100);
        JsonArray page = new JsonArray(items.OrderByDescending(x => (int)x["score"]).Take(limit).Select(x => x.DeepClone()).ToArray());
        // The offset parameter is ignored and offset is always 0, unlike MusicBrainz search, which
        // pages by it.
        return Json(new JsonObject { ["created"] = DateTime.UtcNow.ToString("o"), ["count"] = items.Count, ["offset"] = 0, [kind] = page });
    }
}
