/*
 * Holds unauthenticated service routes: version lookup, a connectivity test, and a handshake that
 * hands out one of a fixed set of authorisation keys. The handshake's outcome code comes from
 * RemoteActions and picks the response: one code returns a key from authKeys, another reports an
 * IP ban, and anything else is rejected. ValidKey checks a presented key against the same list, so
 * the list is shared by issuing and checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Api.Models.Request;
using Helium.Api.Modules.Base;
using Helium.Api.Providers.RemoteProvider;
using Neon.Api.Pcl.Models.Entities;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;
using Nancy.ModelBinding;

namespace Helium.Api.Modules
{
    public class RefAttribute : Attribute { }

    

    public class GeneralModule : HeliumApiModuleBase
    {
        /// <summary>
        /// The handshake indexes this list with a value from 0 to 15, so it must keep at least 16
        /// entries.
        /// </summary>
        private static readonly List<string> authKeys = new List<string>
        {
            "{AUTH-KEY-PLACEHOLDER-01}",
            "{AUTH-KEY-PLACEHOLDER-02}",
            "{AUTH-KEY-PLACEHOLDER-03}",
            "{AUTH-KEY-PLACEHOLDER-04}",
            "{AUTH-KEY-PLACEHOLDER-05}",
            "{AUTH-KEY-PLACEHOLDER-06}",
            "{AUTH-KEY-PLACEHOLDER-07}",
            "{AUTH-KEY-PLACEHOLDER-08}",
            "{AUTH-KEY-PLACEHOLDER-09}",
            "{AUTH-KEY-PLACEHOLDER-10}",
            "{AUTH-KEY-PLACEHOLDER-11}",
            "{AUTH-KEY-PLACEHOLDER-12}",
            "{AUTH-KEY-PLACEHOLDER-13}",
            "{AUTH-KEY-PLACEHOLDER-14}",
            "{AUTH-KEY-PLACEHOLDER-15}",
            "{AUTH-KEY-PLACEHOLDER-16}"
        };

        public static bool ValidKey(string key)
        {
            // The comparison ignores case under the invariant culture. A null key matches nothing,
            // so it returns false.
            var actualKey = authKeys.FirstOrDefault(x => x.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            if (actualKey == null)
                return false;
            return true;
        }

        public GeneralModule()
        {
            Get["version"] = _ =>
            {
                var version = RemoteActions.GetVersion();
                var response = Response.AsJson(version);
                return response;
            };

            Get["handshake"] = _ =>
            {
                int handshake = RemoteActions.Handshake();
                switch (handshake)
                {
                    case 1:
                        // Masking with 15 keeps the low four bits, giving 0 to 15 even when
                        // TickCount is negative. For example, 1000 & 15 = 8 selects authKeys[8].
                        var random = Environment.TickCount & 15;
                        var resultObj = new Handshake
                        {
                            Result = HandshakeResultCodes.Valid,
                            AuthKey = authKeys[random]
                        };
                        return Response.AsJson(resultObj);
                    case 2:
                        // The banned reply still fills AuthKey, using the empty GUID's text in
                        // place of a real key.
                        var resultObj2 = new Handshake
                        {
                            Result = HandshakeResultCodes.IpBanned,
                            AuthKey = Guid.Empty.ToString()
                        };
                        return Response.AsJson(resultObj2);
                    // Any handshake code other than 1 or 2 returns 400.
                    default:
                        return HttpStatusCode.BadRequest;
                }
            };
            Get["test"] = _ => Response.AsText("This response is a confirmation that the web service is working as expected.");
        }

    }
}
