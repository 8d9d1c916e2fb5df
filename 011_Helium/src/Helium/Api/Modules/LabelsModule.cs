/*
 * Serves record labels under the "labels" prefix: the available index letters, and the publisher
 * list items for one chosen letter.
 */
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class LabelsModule : HeliumApiSecureModuleBase
    {
        /// <summary>
        /// The base path "labels" prefixes every route, so "/letters" is served at labels/letters.
        /// </summary>
        public LabelsModule(IApiLabelsRepository repository) : base("labels")
        {
            Get["/letters"] = _ =>
            {
                var items = repository.GetLetters();
                return Response.AsJson(items);
            };

            Get["/letters/{letter}"] = _ =>
            {
                // Model binding fills LetterRequest.Letter from the {letter} route capture.
                var request = this.Bind<LetterRequest>();
                var results = repository.GetPublisherListItems(request.Letter);
                return Response.AsJson(results);
            };
        }
    }
}
