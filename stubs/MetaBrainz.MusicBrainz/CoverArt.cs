// Stand-in for the MetaBrainz.MusicBrainz.CoverArt package: the Cover Art Archive client its callers use
// (FetchReleaseAsync, the image list with types and locations). The archive address is
// DefaultUrlScheme://DefaultServer:DefaultPort, taken at start from HELIUM_COVERARTARCHIVE_URL when it is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using MetaBrainz.MusicBrainz.CoverArt.Interfaces;

namespace MetaBrainz.MusicBrainz.CoverArt
{
    /// <summary>What an image shows; an image may carry several types. Types not listed here count as Other.</summary>
    [Flags]
    public enum CoverArtType
    {
        /// <summary>
        /// Fetches a release's image listing from the Cover Art Archive and turns each image into a
        /// set of types and an absolute location. The library's type enum has more kinds, such as
        /// Spine or Medium; in this stub, any type outside the four flags here reads as Other.
        /// </summary>
        None = 0,
        Front = 1 << 0,
        Back = 1 << 1,
        Booklet = 1 << 2,
        Other = 1 << 30,
    }

    public sealed class CoverArt : IDisposable
    {
        public static string DefaultServer { get; set; } = "coverartarchive.org";
        public static int DefaultPort { get; set; } = 443;
        public static string DefaultUrlScheme { get; set; } = "https";

        private readonly HttpClient _client = new HttpClient();

        static CoverArt()
        {
            string url = Environment.GetEnvironmentVariable("HELIUM_COVERARTARCHIVE_URL");
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                DefaultServer = uri.Host;
                DefaultPort = uri.Port;
                DefaultUrlScheme = uri.Scheme;
            }
        }

        public CoverArt()
            : this("MetaBrainz.MusicBrainz.CoverArt")
        {
        }

        public CoverArt(string userAgent)
        {
            _client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
        }

        /// <summary>The archive's listing of a release's images; throws when the release has none (404).</summary>
        public async Task<IRelease> FetchReleaseAsync(Guid mbid, CancellationToken cancellationToken = default)
        {
            string url = $"{DefaultUrlScheme}://{DefaultServer}:{DefaultPort}/release/{mbid}";
            using HttpResponseMessage response = await _client.GetAsync(url, cancellationToken);
            response.EnsureSuccessStatusCode();
            return new Release(JsonNode.Parse(await response.Content.ReadAsStringAsync(cancellationToken)));
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private sealed class Release : IRelease
        {
            public Release(JsonNode json)
            {
                Images = json?["images"] is JsonArray images ? images.Where(x => x != null).Select(x => (IImage)new Image(x)).ToList() : new List<IImage>();
            }

            public IReadOnlyList<IImage> Images { get; }
        }

        private sealed class Image : IImage
        {
            public Image(JsonNode json)
            {
                foreach (JsonNode type in json["types"] as JsonArray ?? new JsonArray())
                {
                    // An unrecognised name, and the name "None", each add Other, so an image
                    // tagged Spine and Front gives Front | Other.
                    Types |= Enum.TryParse(type?.GetValue<string>(), true, out CoverArtType known) && known != CoverArtType.None ? known : CoverArtType.Other;
                }

                Location = Uri.TryCreate(json["image"]?.GetValue<string>(), UriKind.Absolute, out Uri uri) ? uri : null;
            }

            public CoverArtType Types { get; }
            public Uri Location { get; }
        }
    }
}

namespace MetaBrainz.MusicBrainz.CoverArt.Interfaces
{
    public interface IRelease
    {
        IReadOnlyList<IImage> Images { get; }
    }

    public interface IImage
    {
        CoverArtType Types { get; }
        Uri Location { get; }
    }
}
