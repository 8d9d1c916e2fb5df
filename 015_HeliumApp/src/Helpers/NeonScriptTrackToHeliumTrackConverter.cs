/*
 * Copies a script track into a new HeliumTrack by reflection. Each readable public property of the
 * source is written to the HeliumTrack property of the same name, except the full filename and the
 * file type string. A null source yields an empty track.
 */
using Helium.App.Models.Types;
using NeonScripting.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Helium.App.Helpers
{
    public static class NeonScriptTrackToHeliumTrackConverter
    {
        public static HeliumTrack FromScriptTrack(NeonScriptTrack source)
        {
            HeliumTrack track = new HeliumTrack();
            if (source == null)
                return track;

            // Using the runtime type also picks up properties declared on subclasses of
            // NeonScriptTrack.
            Type scriptTrackType = source.GetType();

            IEnumerable<PropertyInfo> props = scriptTrackType.GetProperties();
            foreach (PropertyInfo prop in props)
            {
                if (!prop.CanRead) continue;

                string name = prop.Name;
                object val = ObjectHelpers.GetPropValue(source, name);

                if (name == nameof(NeonScriptTrack.FullFilename))
                    continue;
                if (name == nameof(NeonScriptTrack.FileTypeString))
                    continue;

                ObjectHelpers.SetPropValue(track, prop.Name, val);
            }

            return track;
        }


    }
}
