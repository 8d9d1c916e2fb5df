/*
 * Integer step codes. The STEP_ values number the stages of adding files from 0 to 14, and the UL_
 * values number a separate set of update stages.
 */
namespace Helium.Abstractions.Constants
{
    public static class DalConstants
    {
        public const int STEP_ADD_FILES = 0;
        public const int STEP_PREPARE_ALBUM_HANDLING = 1;
        public const int STEP_ALBUM_HANDLING = 2;
        public const int STEP_INACTIVATE_CANCEL = 3;
        public const int STEP_ALBUM_SUMMARY = 4;
        public const int STEP_CREATE_GENRES = 5;
        public const int STEP_CREATE_LABELS = 6;
        public const int STEP_CREATE_PRECALC_ARTISTS = 7;
        public const int STEP_CREATE_ARTISTS = 8;
        public const int STEP_CREATE_ACOUST_IDS = 9;
        public const int STEP_CREATE_PUIDS = 10;
        public const int STEP_CREATE_MBARTIST_IDS = 11;
        public const int STEP_CREATE_ACCURATERIP_IDS = 12;
        public const int STEP_REBUILDING_CACHE = 13;
        public const int STEP_ADDING_COMPLETED = 14;

        /// <summary>
        /// Equals STEP_ADDING_COMPLETED; it must move with the last STEP_ value if stages are
        /// added.
        /// </summary>
        public const int LAST_ADD_STEP = 14;


        /// <summary>
        /// This numbering restarts at 0, so UL_ and STEP_ values overlap and must not be compared
        /// with each other.
        /// </summary>
        public const int UL_SCANNING_EXISTING_FILES = 0;
        public const int UL_UPDATING_FILES = 1;
        public const int UL_UPDATING_METADATA = 2;
        public const int UL_SEARCHING_FOR_NEW_FILES = 3;
        public const int UL_REMOVING_FILES = 4;
        public const int UL_LAST_STEP = 8;
    }
}
