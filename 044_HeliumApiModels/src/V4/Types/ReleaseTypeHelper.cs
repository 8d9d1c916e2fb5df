/*
 * Converts a stored byte id into a ReleaseType through an explicit switch, so the mapping does not
 * depend on the numeric values the enum declares.
 */
namespace Helium.Api.Models.V4.Types
{
    public class ReleaseTypeHelper
    {
        /// <summary>
        /// Ids 1 to 19 map in order from SingleMaxi to Custom5. For example, GetById(14) returns EP
        /// and GetById(15) returns Custom1.
        /// </summary>
        public static ReleaseType GetById(byte id)
        {
            switch (id)
            {
                case 1:
                    return ReleaseType.SingleMaxi;

                case 2:
                    return ReleaseType.Album;

                case 3:
                    return ReleaseType.Anthology;

                case 4:
                    return ReleaseType.Bootleg;

                case 5:
                    return ReleaseType.Sampler;

                case 6:
                    return ReleaseType.Soundtrack;

                case 7:
                    return ReleaseType.LivePerformance;

                case 8:
                    return ReleaseType.Compilation;

                case 9:
                    return ReleaseType.AudioBook;

                case 10:
                    return ReleaseType.SoundEffects;

                case 11:
                    return ReleaseType.Video;

                case 12:
                    return ReleaseType.DVD;

                case 13:
                    return ReleaseType.Digital;

                case 14:
                    return ReleaseType.EP;

                case 15:
                    return ReleaseType.Custom1;

                case 16:
                    return ReleaseType.Custom2;

                case 17:
                    return ReleaseType.Custom3;

                case 18:
                    return ReleaseType.Custom4;

                case 19:
                    return ReleaseType.Custom5;

                // Every other byte, including 0 and 20 to 255, falls back to Unknown instead of
                // throwing, so GetById(0) returns Unknown.
                default:
                    return ReleaseType.Unknown;
            }
        }
    }
}
