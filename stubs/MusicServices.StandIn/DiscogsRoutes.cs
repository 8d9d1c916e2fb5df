// Stand-in for the Discogs API (api.discogs.com): database search, releases, artists, labels.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MusicServices.StandIn;

public static class DiscogsRoutes
{
    public static void Map(WebApplication app, DataStore data)
    {
        // No token or key is checked on any route; Discogs turns away database searches that are
        // not authenticated.
        app.MapGet("/database/search", (HttpRequest request) => Search(request, data));
        app.MapGet("/releases/{id}", (HttpRequest request, string id) => Entity(request, data, "releases", id));
        app.MapGet("/artists/{id}", (HttpRequest request, string id) => Entity(request, data, "artists", id));
        app.MapGet("/labels/{id}", (HttpRequest request, string id) => Entity(request, data, "labels", id));
    }

    private static IResult Entity(HttpRequest request, DataStore data, string kind, string id)
    {
        JsonNode doc = data.Read(request, "discogs", kind, id + ".json");
        if (doc == null)
        {
            return Results.Json(new { message = kind.TrimEnd('s') switch { "release" => "Release not found.", "artist" => "Artist not found.", _ => "Label not found." } }, statusCode: 404);
        }

        return Results.Text(Complete(request, doc, kind, id).ToJsonString(), "application/json");
    }

    /// <summary>Fills the resource links the real service adds, where the data file leaves them out.</summary>
    private static JsonNode Complete(HttpRequest request, JsonNode doc, string kind, string id)
    {
        string baseUrl = DataStore.BaseUrl(request);
        doc["id"] ??= int.TryParse(id, out int n) ? n : id;
        doc["resource_url"] ??= $"{baseUrl}/{kind}/{id}";
        doc["uri"] ??= $"{baseUrl}/{kind.TrimEnd('s')}/{id}";
        foreach ((string list, string target) in new[] { ("artists", "artists"), ("extraartists", "artists"), ("labels", "labels"), ("members", "artists"), ("groups", "artists"), ("aliases", "artists"), ("sublabels", "labels") })
        {
            foreach (JsonNode item in Text.Items(doc[list]))
            {
                if (item is JsonObject obj && obj["id"] != null && obj["resource_url"] == null)
                {
                    obj["resource_url"] = $"{baseUrl}/{target}/{Text.Str(obj["id"])}";
                }
            }
        }

        if (doc["parent_label"] is JsonObject parent && parent["id"] != null)
        {
            parent["resource_url"] ??= $"{baseUrl}/labels/{Text.Str(parent["id"])}";
        }

        doc.AsObject().Remove("_file");
        return doc;
    }

    private static IResult Search(HttpRequest request, DataStore data)
    {
        IQueryCollection q = request.Query;
        string type = ((string)q["type"] ?? "release").ToLowerInvariant();
        // Master searches always come back empty here, while Discogs returns matching master
        // releases for type=master.
        List<JsonObject> hits = type switch
        {
            "artist" => SearchNamed(request, data, "artists", "artist", q),
            "label" => SearchNamed(request, data, "labels", "label", q),
            "master" => new List<JsonObject>(),
            _ => SearchReleases(request, data, type, q)
        };

        int perPage = Math.Clamp(Text.Int(q["per_page"], 50), 1, 100);
        int page = Math.Max(1, Text.Int(q["page"], 1));
        int pages = Math.Max(1, (hits.Count + perPage - 1) / perPage);
        JsonArray results = new JsonArray(hits.Skip((page - 1) * perPage).Take(perPage).Select(x => (JsonNode)x).ToArray());
        // urls is always an empty object here; Discogs puts next and last page links in it when
        // there are more pages.
        JsonObject answer = new JsonObject
        {
            ["pagination"] = new JsonObject { ["page"] = page, ["pages"] = pages, ["per_page"] = perPage, ["items"] = hits.Count, ["urls"] = new JsonObject() },
            ["results"] = results
        };
        return Results.Text(answer.ToJsonString(), "application/json");
    }

    private static List<JsonObject> SearchNamed(HttpRequest request, DataStore data, string kind, string type, IQueryCollection q)
    {
        string baseUrl = DataStore.BaseUrl(request);
        string query = q["q"].ToString() + " " + q[type].ToString() + " " + q["title"].ToString();
        List<JsonObject> hits = new List<JsonObject>();
        foreach (JsonNode doc in data.ReadAll(request, "discogs", kind))
        {
            string id = Text.Str(doc["id"]) ?? Text.Str(doc["_file"]);
            string name = Text.Str(doc["name"]);
            if (!Text.ContainsAll(query, name))
            {
                continue;
            }

            string cover = CoverImage(doc, baseUrl);
            hits.Add(new JsonObject
            {
                ["id"] = int.TryParse(id, out int n) ? n : 0,
                ["type"] = type,
                ["title"] = name,
                ["thumb"] = cover,
                ["cover_image"] = cover,
                ["uri"] = $"/{type}/{id}",
                ["resource_url"] = $"{baseUrl}/{kind}/{id}"
            });
        }

        return hits;
    }

    private static List<JsonObject> SearchReleases(HttpRequest request, DataStore data, string type, IQueryCollection q)
    {
        string baseUrl = DataStore.BaseUrl(request);
        List<JsonObject> hits = new List<JsonObject>();
        foreach (JsonNode doc in data.ReadAll(request, "discogs", "releases"))
        {
            string id = Text.Str(doc["id"]) ?? Text.Str(doc["_file"]);
            string[] artists = Text.Items(doc["artists"]).Select(x => Text.Str(x["name"])).ToArray();
            string title = Text.Str(doc["title"]);
            string fullTitle = string.Join(", ", artists) + " - " + title;
            string[] labels = Text.Items(doc["labels"]).Select(x => Text.Str(x["name"])).ToArray();
            string[] catnos = Text.Items(doc["labels"]).Select(x => Text.Str(x["catno"])).ToArray();
            string[] barcodes = Text.Items(doc["identifiers"])
                .Where(x => string.Equals(Text.Str(x["type"]), "Barcode", StringComparison.OrdinalIgnoreCase))
                .Select(x => Text.Str(x["value"])).ToArray();

            bool match = type switch
            {
                "barcode" => barcodes.Any(b => Text.Compact(b) == Text.Compact(q["q"])),
                "catno" => catnos.Any(c => Text.Compact(c) == Text.Compact(q["q"])),
                _ => Text.ContainsAll(q["q"], fullTitle, string.Join(" ", labels), string.Join(" ", catnos))
                     && Text.ContainsAll(q["artist"], artists)
                     && Text.ContainsAll(q["release_title"], title)
                     && Text.ContainsAll(q["title"], fullTitle)
                     && Text.ContainsAll(q["label"], labels)
                     && (string.IsNullOrEmpty(q["barcode"]) || barcodes.Any(b => Text.Compact(b) == Text.Compact(q["barcode"])))
                     && (string.IsNullOrEmpty(q["catno"]) || catnos.Any(c => Text.Compact(c) == Text.Compact(q["catno"])))
            };
            // A query with no filter at all finds nothing, as the real search needs at least one term.
            if (!match || (type == "release" && string.Concat(q["q"], q["artist"], q["release_title"], q["title"], q["label"], q["barcode"], q["catno"]).Trim().Length == 0))
            {
                continue;
            }

            string cover = CoverImage(doc, baseUrl);
            JsonArray formats = new JsonArray();
            int quantity = 0;
            foreach (JsonNode format in Text.Items(doc["formats"]))
            {
                formats.Add(Text.Str(format["name"]));
                quantity += Text.Int(Text.Str(format["qty"]), 1);
                foreach (JsonNode description in Text.Items(format["descriptions"]))
                {
                    formats.Add(Text.Str(description));
                }
            }

            int year = Text.Int(Text.Str(doc["year"]), 0);
            // master_url is always null, the community counts are always zero and user_data is
            // always false; Discogs reports real counts and, for an authenticated user, that
            // user's own lists.
            hits.Add(new JsonObject
            {
                ["id"] = int.TryParse(id, out int n) ? n : 0,
                ["type"] = "release",
                ["master_id"] = Text.Int(Text.Str(doc["master_id"]), 0),
                ["master_url"] = null,
                ["uri"] = $"/release/{id}",
                ["title"] = fullTitle,
                ["thumb"] = cover,
                ["cover_image"] = cover,
                ["resource_url"] = $"{baseUrl}/releases/{id}",
                ["country"] = Text.Str(doc["country"]) ?? string.Empty,
                ["year"] = year > 0 ? year.ToString() : string.Empty,
                ["format"] = formats,
                ["format_quantity"] = quantity,
                ["label"] = new JsonArray(labels.Select(x => (JsonNode)x).ToArray()),
                ["catno"] = catnos.FirstOrDefault() ?? string.Empty,
                ["genre"] = doc["genres"]?.DeepClone() ?? new JsonArray(),
                ["style"] = doc["styles"]?.DeepClone() ?? new JsonArray(),
                ["barcode"] = new JsonArray(barcodes.Select(x => (JsonNode)x).ToArray()),
                ["community"] = new JsonObject { ["have"] = 0, ["want"] = 0 },
                ["user_data"] = new JsonObject { ["in_wantlist"] = false, ["in_collection"] = false }
            });
        }

        return hits;
    }

    /// <summary>The primary image, else the first one, else the spacer the real service sends.</summary>
    private static string CoverImage(JsonNode doc, string baseUrl)
    {
        List<JsonNode> images = Text.Items(doc["images"]).ToList();
        JsonNode image = images.FirstOrDefault(x => Text.Str(x["type"]) == "primary") ?? images.FirstOrDefault();
        return image == null ? $"{baseUrl}/images/spacer.gif" : Text.Str(image["uri"]);
    }
}
