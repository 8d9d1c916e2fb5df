/*
 * Loads the shared Vorbis frame converter from a JSON file and saves it back to one. A missing
 * file, a file of exactly "{}", or any load error falls back to InitDefaults.
 */
using ZalreLia.TagFormats.Vorbis;
using System;
using System.IO;
using System.Text.Json;

namespace ZalreLia.Helpers
{
    public class VorbisFrameManager : IVorbisFrameManager
    {
        public void Init(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    string data = File.ReadAllText(filename);
                    // Only this exact text counts as empty. Whitespace variants are deserialized
                    // instead.
                    if (data.Equals("{}"))
                    {
                        VorbisFrameMapper.FrameConverter.InitDefaults();
                    }
                    else
                    {
                        // If deserializing throws, the catch calls InitDefaults on this already
                        // cleared instance.
                        VorbisFrameMapper.FrameConverter.Clear();
                        VorbisFrameMapper.FrameConverter =
                            JsonSerializer.Deserialize<VorbisFrameConverter>(data, new JsonSerializerOptions { IncludeFields = true });
                    }
                }
                catch { VorbisFrameMapper.FrameConverter.InitDefaults(); }
            }
            else
            {
                VorbisFrameMapper.FrameConverter.InitDefaults();
            }
        }

        public void Save(string filename)
        {
            try
            {
                // IncludeFields matches Init, so public fields round-trip.
                string data = JsonSerializer.Serialize(VorbisFrameMapper.FrameConverter, new JsonSerializerOptions { IncludeFields = true });
                File.WriteAllText(filename, data);
            }
            catch (Exception) { }
        }
    }
}
