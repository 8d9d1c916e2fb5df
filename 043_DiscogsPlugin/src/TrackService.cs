/*
 * Turns one Discogs release into album and track tag data. The release JSON is fetched through
 * DiscogsWebRequest from the URL passed as itemID and parsed into a JObject. Album fields come
 * from the first artist, the first label, the images and the styles or genres. Each numbered
 * tracklist entry then becomes a PluginTrackInformation, whose artist text is built from its own
 * artists and extraartists. A final pass copies album values into any track fields still empty and
 * then calls UpdateTotalCDs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.HttpDownloader;
using System.Threading;
using Newtonsoft.Json;
using BrateRix.Helpers;
using Newtonsoft.Json.Linq;

namespace DiscogsPlugin
{
    public class TrackService
    {
        public async Task<PluginAlbumInformation> GetAlbumWithTrackInformation(string itemID, string data, CancellationToken ct)
        {
            // While this stays true, neither download branch below runs and PictureFile is never
            // set, although the image entries are still read and ranked.
            bool skipImageDownload = true;

            PluginAlbumInformation albumInformation = new PluginAlbumInformation();
            string url = itemID;
            DiscogsWebRequest dwr = new DiscogsWebRequest();
            //current time in milliseconds
            int startTime = Environment.TickCount;
            // Cancellation is first checked only after this request and the parse have finished,
            // so both always run to completion.
            string content = await dwr.GetContent(url);
            JObject o = JObject.Parse(content);
            //all time in milliseconds
            int elapsedTime = Environment.TickCount - startTime;
            ct.ThrowIfCancellationRequested();
            albumInformation.IsEmpty = false;
            albumInformation.ReleaseYear = JsonHelper.GetIntFromObj(o, "year");
            albumInformation.Title = JsonHelper.GetStringOrDefault(o["title"]);
            // The response must hold a non-empty artists array; its first entry, passed through
            // FixArtist, becomes the album and default track artist.
            JToken jt = o["artists"].First;
            albumInformation.Artist = DiscogsHelper.FixArtist(JsonHelper.GetStringOrDefault(jt["name"]));
            // Labels are optional, and only the first label supplies the catalog number and
            // publisher.
            if (o["labels"] != null)
            {
                jt = o["labels"].First;
                albumInformation.CatalogNumber = JsonHelper.GetStringOrDefault(jt["catno"]);
                albumInformation.Publisher = JsonHelper.GetStringOrDefault(jt["name"]);
            }
            List<DiscogsImgHelper> imgList = new List<DiscogsImgHelper>();
            int primaryIndex = -1;
            // The null-conditional operator lets a release with no images array skip the loop,
            // leaving primaryIndex at -1.
            jt = o["images"]?.First;
            //images
            if (jt != null)
            {
                while (jt != null)
                {
                    int w = (int)jt["width"];
                    int h = (int)jt["height"];
                    string tmp = (string)jt["type"];
                    // The comparison lowercases the type first, and a later primary entry
                    // overwrites an earlier one. Size is the pixel area, so a 600x600 image scores
                    // 360000.
                    if (tmp.ToLower() == "primary") primaryIndex = imgList.Count;
                    string imageUrl = (string)jt["uri"];
                    DiscogsImgHelper img = new DiscogsImgHelper();
                    img.Size = w * h;
                    img.SourceURL = imageUrl;
                    imgList.Add(img);
                    jt = jt.Next;
                }
            }
            //has primary?
            if (!skipImageDownload && primaryIndex >= 0)
            {
                DiscogsImgHelper img = imgList[primaryIndex];
                // Path.GetFileName keeps only the text after the last slash of the URL, so the
                // picture is saved in the temp folder under the name it has on the server.
                string pictureFile = Path.GetTempPath() + Path.GetFileName(img.SourceURL);
                if (await dwr.DownloadPicture(img.SourceURL, pictureFile))
                {
                    albumInformation.PictureFile = pictureFile;
                }
            }
            else
            {
                //now check for largest image instead of primary image
                //this is possible because there itimes when a primary image is not set on discogs
                int currSize = -1;
                int i = 0;
                foreach (DiscogsImgHelper img in imgList)
                {
                    // The strict greater-than keeps the earlier image on ties. For areas 360000,
                    // 250000 and 360000 the index ends at 0.
                    if (img.Size > currSize)
                    {
                        primaryIndex = i;
                        currSize = img.Size;
                    }
                    i++;
                }
                if (!skipImageDownload && primaryIndex >= 0)
                {
                    DiscogsImgHelper img = imgList[primaryIndex];
                    string pictureFile = Path.GetTempPath() + Path.GetFileName(img.SourceURL);
                    if (await dwr.DownloadPicture(img.SourceURL, pictureFile))
                    {
                        albumInformation.PictureFile = pictureFile;
                    }
                }
            }
            jt = o["artists"].First;
            //involved persons album
            if (jt != null)
            {
                // Every album-level artist with a non-empty name becomes an involved person, with
                // its role text used as the role.
                while (jt != null)
                {
                    string name = DiscogsHelper.FixArtist(JsonHelper.GetStringOrDefault(jt["name"]));
                    string role = JsonHelper.GetStringOrDefault(jt["role"]);
                    if (!String.IsNullOrEmpty(name)) albumInformation.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(role), name));
                    jt = jt.Next;
                }
            }
            string genre = String.Empty;
            // The first style is preferred over the first genre, and quote characters are removed.
            // The single resulting value is given to every track.
            JToken genreToken = JsonHelper.GetFirstArrayItemOrDefault(o["styles"]);
            if (genreToken == null)
            {
                genreToken = JsonHelper.GetFirstArrayItemOrDefault(o["genres"]);
            }
            if (genreToken != null)
            {
                genre = JsonHelper.GetStringOrDefault(genreToken);
                genre = genre.Replace("\"", "");
            }
            jt = o["tracklist"].First;
            while (jt != null)
            {
                string duration = JsonHelper.GetStringOrDefault(jt["duration"]);
                string position = JsonHelper.GetStringOrDefault(jt["position"]);
                // Entries with a blank or whitespace position are skipped, so they get no track
                // number and do not count toward TotalTracks.
                if (position.Trim() != String.Empty)
                {
                    PluginTrackInformation trk = new PluginTrackInformation();
                    trk.Title = JsonHelper.GetStringOrDefault(jt["title"]);
                    string trackPosition = JsonHelper.GetStringOrDefault(jt["position"]);
                    int currentCd;
                    int currentTrack;
                    // The position text is split into a disc number and a track number, which go
                    // into CurrentCd and CurrentTrack.
                    DiscogsHelper.ParseTrackAndCd(trackPosition, out currentCd, out currentTrack);
                    trk.CurrentCd = currentCd;
                    trk.CurrentTrack = currentTrack;
                    trk.Duration = DateTimeParser.DurationToSeconds(duration);
                    trk.Genre = genre;
                    trk.ReleaseYear = albumInformation.ReleaseYear;
                    trk.Artist = albumInformation.Artist;
                    JToken jt2 = jt["artists"];
                    //involved persons
                    List<String> artists = new List<String>();
                    // Track-level artists replace the album artist. Each becomes "name role",
                    // using the join text when the role is empty and a comma when both are empty.
                    // For A with join "&" and B with no join, this gives "A & B ,", and the final
                    // comma is stripped further down.
                    if (jt2 != null)
                    {
                        jt2 = jt["artists"].First;
                        while (jt2 != null)
                        {
                            string artistName = JsonHelper.GetStringOrDefault(jt2["name"]);
                            string artistRole = JsonHelper.GetStringOrDefault(jt2["role"]).Trim();
                            if (artistRole == String.Empty)
                            {
                                artistRole = JsonHelper.GetStringOrDefault(jt2["join"]).Trim();
                            }
                            if (artistRole == String.Empty)
                            {
                                artistRole = ",";
                            }

                            string combo = DiscogsHelper.FixArtist(artistName) + " " + artistRole;
                            combo = combo.Trim();
                            artists.Add(combo);
                            jt2 = jt2.Next;
                        }
                        if (artists.Count > 0)
                        {
                            trk.Artist = String.Join(" ", artists.ToArray());
                        }
                    }
                    artists.Clear();
                    jt2 = jt["extraartists"];
                    //involved persons
                    if (jt2 != null)
                    {
                        jt2 = jt["extraartists"].First;
                        while (jt2 != null)
                        {
                            string an = JsonHelper.GetStringOrDefault(jt2["name"]);
                            string rl = JsonHelper.GetStringOrDefault(jt2["role"]);
                            // Only roles accepted by AllowedRole are considered, and they are
                            // compared in lower case. A vocals credit is written into the artist
                            // text as "feat. Name". Any other allowed role, apart from presenter
                            // and featuring, becomes a track involved person. Presenter and
                            // featuring leave role empty, so the check below adds nothing for
                            // them.
                            if (DiscogsHelper.AllowedRole(rl))
                            {
                                bool isArtistRole = false;
                                string role = string.Empty;
                                if (rl.ToLower() == "presenter")
                                {
                                    isArtistRole = true;
                                    bool roleExists = !(trk.Artist.ToLower().IndexOf("presents") == 0 && trk.Artist.ToLower().IndexOf("pres") == 0 && trk.Artist.ToLower().IndexOf("pres.") == 0 && trk.Artist.ToLower().IndexOf("present") == 0 && trk.Artist.ToLower().IndexOf("present.") == 0);
                                    if (roleExists) role = string.Empty;
                                }
                                else if (rl.ToLower() == "featuring")
                                {
                                    isArtistRole = true;
                                    bool roleExists = !(trk.Artist.ToLower().IndexOf("featuring") == 0 && trk.Artist.ToLower().IndexOf("feat") == 0 && trk.Artist.ToLower().IndexOf("feat.") == 0 && trk.Artist.ToLower().IndexOf("feature") == 0);
                                    if (roleExists) role = string.Empty;
                                }
                                else if (rl.ToLower() == "vocals")
                                {
                                    isArtistRole = true;
                                    role = "feat.";
                                }
                                else
                                {
                                    role = rl;
                                }
                                if (role != string.Empty)
                                {
                                    if (isArtistRole)
                                        artists.Add(string.Format("{0} {1}", role, DiscogsHelper.FixArtist(an)));
                                    else
                                        trk.InvolvedPersons.Add(new PluginInvolvedPerson(DiscogsHelper.FixArtist(role), DiscogsHelper.FixArtist(an)));
                                }
                            }
                            jt2 = jt2.Next;
                        }
                    }
                    // Collected "feat." entries are joined by GenericListToCsv and added after the
                    // artist text, so artist A with vocalist B yields text that begins "A feat.
                    // B".
                    if (artists.Count > 0) trk.Artist = trk.Artist + " " + DiscogsHelper.GenericListToCsv(artists);
                    trk.Artist = trk.Artist.Trim();
                    if (trk.Artist.EndsWith(",")) trk.Artist = trk.Artist.Remove(trk.Artist.Length - 1, 1);
                    albumInformation.TrackList.Add(trk);
                }
                jt = jt.Next;
            }
            // When no label was found, the publisher is read from the first track, so this line
            // needs at least one numbered track.
            if (String.IsNullOrEmpty(albumInformation.Publisher)) albumInformation.Publisher = albumInformation.TrackList[0].Label;
            // Values are copied only into fields that are still empty. TotalTracks counts the
            // tracks that were kept: 12 entries, 2 of them unnumbered, gives 10.
            foreach (PluginTrackInformation trk in albumInformation.TrackList)
            {
                if (string.IsNullOrEmpty(trk.Label)) trk.Label = albumInformation.Publisher;
                if (string.IsNullOrEmpty(trk.CatalogNumber)) trk.CatalogNumber = albumInformation.CatalogNumber;
                if (String.IsNullOrEmpty(trk.Album)) trk.Album = albumInformation.Title;
                if (String.IsNullOrEmpty(trk.AlbumArtist)) trk.AlbumArtist = albumInformation.AlbumArtist;
                if (trk.TotalTracks <= 0) trk.TotalTracks = albumInformation.TrackList.Count;
            }
            // Runs last, after every track has its CurrentCd set.
            albumInformation.UpdateTotalCDs();
            return albumInformation;

        }
    }
}
