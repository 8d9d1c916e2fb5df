namespace Helium.Dal.Core
{
    public static class Constants
    {
        /// <summary>
        /// enum definition id type, correspond to extra ID's for albums MusicBrainz
        /// </summary>
        public const int ID_TYPE_MUSICBRAINZ_ALBUM_IDS = 0;
        /// <summary>
        /// Id type values are stored as numbers, so existing values must not be renumbered.
        /// </summary>
        public const int ID_TYPE_ACOUST_ID = 1;
        public const int ID_TYPE_PUID = 3;
        public const int ID_TYPE_ACCURATE_RIP_ID = 5;
    }

}
