/*
 * Defines the Nancy routes under the "tracks" base path, on top of a secured module base. Read
 * routes take an id, date, genre, rating or search text from the URL, ask the repository for
 * tracks and send them back as JSON. Write routes change a rating, a favourite flag or the play
 * counter, then call RemoteActions so the change is passed on. The Last.fm routes only hand the
 * track id to the submitter. The lyrics route builds its JSON body by hand with the private
 * escaper.
 */
using System;
using System.Text;
using Helium.Abstractions.Interfaces;
using Helium.Api.Modules.Base;
using Helium.Api.Providers.RemoteProvider;
using Neon.Api.Pcl.Models.Entities;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.Extensions;
namespace Helium.Api.Modules
{
    public class TracksModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// All routes are registered in the constructor. Each handler reads its route captures from
        /// the dynamic parameter, and assigning a capture to an int converts the URL text to a
        /// number.
        /// </summary>
        public TracksModule(IApiTracksRepository repository, ILastfmSubmitter lastfmSubmitter, ILog logger) : base("tracks")
        {
            Get["/playlist/{playlistid}"] = c =>
            {
                int id = c.playlistid;

                var items = repository.GetTracksForPlaylist(id);

                return Response.AsJson(items);
            };

            Get["/favourites"] = _ =>
            {
                var favourites = repository.GetFavouriteTracksForUser();

                return Response.AsJson(favourites);
            };

            

            Get["/similar/{detailid}"] = c =>
            {
                int id = c.detailid;
                var similar = repository.GetSimilarTracks(id);

                return Response.AsJson(similar);
            };

            // The date stays the raw URL text, so its format is whatever the repository call
            // accepts.
            Get["/played/{date}"] = c =>
            {
                string date = c.date;

                var result = repository.GetTracksFromPlayedDate(date);

                return Response.AsJson(result);
            };

            Get["/album/{albumid}"] = c =>
            {
                int id = c.albumid;

                var result = repository.GetTracksFromAlbum(id);

                return Response.AsJson(result);
            };

            Get["/genre/{genre}"] = c =>
            {
                string genre = c.genre;

                var result = repository.GetTracksFromGenre(genre);

                return Response.AsJson(result);
            };

            // Nancy scores literal segments above captures, so a fixed path such as "/favourites"
            // is matched before this catch-all id route.
            Get["/{id}"] = c =>
            {
                int id = c.id;

                var result = repository.GetSingleTrack(id);

                return Response.AsJson(result);
            };
            Get["/smartplaylist/{id}"] = c =>
            {
                int id = c.id;

                // This route is registered without the async flag, so it blocks on the task's
                // Result until the repository call finishes.
                var result = repository.GetSmartPlaylistTracks(id).Result;

                return Response.AsJson(result);
            };

            Get["/rating/{rating}"] = c =>
            {
                int rating = c.rating;
                var result = repository.GetTracksFromRating(rating);

                return Response.AsJson(result);
            };

            Get["/lyrics/{id}"] = c =>
            {
                int id = c.id;
                string lyrics = repository.GetLyrics(id);

                // Leading and trailing whitespace is removed before escaping, so it never reaches
                // the JSON string.
                lyrics = lyrics.Trim();

                // The lyrics go into a JSON string by hand, with quotes, backslashes and control
                // characters escaped so the body stays valid JSON.
                var json = $"\"{EscapeJsonString(lyrics)}\"";
                byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

                // The body is the bare JSON string literal. For example, lyrics `He said "hi"` are
                // sent as `"He said \"hi\""`.
                var response = new Response
                {
                    ContentType = "application/json",
                    Contents = s => s.Write(jsonBytes, 0, jsonBytes.Length)
                };

                return response;
            };
            Get["/search/{expr}"] = c =>
            {
                string expr = c.expr;
                var result = repository.GetTracksFromSearch(expr);

                return Response.AsJson(result);
            };
            // The true flag makes this an async route. The rating is stored first, then the track
            // is recached, then the summary update is awaited, and only after that is 200
            // returned.
            Get["/setrating/{detailid}/{rating}", true] = async (_, ct) =>
            {
                int id = _.detailid;
                int rating = _.rating;

                repository.RateTrack(id, rating);
                RemoteActions.RecacheTrack(id);

                await repository.UpdateTrackSummary(id);

                return HttpStatusCode.OK;

            };

            // Sets the favourite flag and then recaches the track. The unsetfavourite route below
            // does the same with false.
            Get["setfavourite/{id}"] = c =>
            {
                int id = c.id;

                repository.SetFavourite(id, true);
                RemoteActions.RecacheTrack(id);

                return HttpStatusCode.OK;
            };

            Get["unsetfavourite/{id}"] = c =>
            {
                int id = c.id;

                repository.SetFavourite(id, false);
                RemoteActions.RecacheTrack(id);

                return HttpStatusCode.OK;
            };

            Get["updatelastfm/{id}"] = c =>
            {
                int id = c.id;

                // The id is logged before the now-playing update, so the debug log records which
                // track was sent.
                logger.Debug($"Will update Last.fm with track id: {id}");

                lastfmSubmitter.UpdateLastFmNowPlayingById(id);

                return HttpStatusCode.OK;
            };

            Get["/posttolastfm/{id}"] = c =>
            {
                int id = c.id;

                lastfmSubmitter.SubmitTrackToLastFmById(id);

                return HttpStatusCode.OK;
            };

            Get["/updateplaycounter/{id}"] = c =>
            {
                int id = c.id;

                // The new count returned by the repository is passed to RemoteActions, so the tags
                // receive the updated value.
                var count = repository.UpdatePlayCounter(id, true);

                RemoteActions.UpdatePlaycounterOnTags(id, count);

                return HttpStatusCode.OK;
            };
        }

        private static string EscapeJsonString(string value)
        {
            var sb = new StringBuilder(value.Length + 16);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < 0x20)
                            sb.Append("\\u").Append(((int)ch).ToString("x4"));
                        else
                            sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
