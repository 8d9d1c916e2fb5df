namespace Helium.App.Languages {
    using System;
    
    
    public partial class Translation {
        
        /// <summary>
        ///   Looks up a localized string similar to {0} in library.
        /// </summary>
        public static string NumberOfGenresInLibrary {
            get {
                return ResourceManager.GetString("NumberOfGenresInLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of {0:n0} tracks played ({1:n0}) is not equal to the filtered list of played tracks ({2:n0}) ({3:n2} %). If the difference is greater than 10% try &apos;Re-calculate play history&apos;..
        /// </summary>
        public static string NumberOfItemsDiffer {
            get {
                return ResourceManager.GetString("NumberOfItemsDiffer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} in library.
        /// </summary>
        public static string NumberOfLabelsInLibrary {
            get {
                return ResourceManager.GetString("NumberOfLabelsInLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} in library.
        /// </summary>
        public static string NumberOfTracksInLibrary {
            get {
                return ResourceManager.GetString("NumberOfTracksInLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obscure.
        /// </summary>
        public static string Obscure {
            get {
                return ResourceManager.GetString("Obscure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Official website.
        /// </summary>
        public static string OfficialWebSite {
            get {
                return ResourceManager.GetString("OfficialWebSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} of {1}.
        ///{0} is a number, {1} is a number.
        /// </summary>
        public static string OfTotal {
            get {
                return ResourceManager.GetString("OfTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Ogg page is incomplete.
        /// </summary>
        public static string OggLastPageIncomplete {
            get {
                return ResourceManager.GetString("OggLastPageIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ogg stream missing end-of-stream flag.
        /// </summary>
        public static string OggMissingEndOfStream {
            get {
                return ResourceManager.GetString("OggMissingEndOfStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ogg stream contains {0} bytes of data after the last page.
        /// </summary>
        public static string OggTrailingData {
            get {
                return ResourceManager.GetString("OggTrailingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Oldest release.
        /// </summary>
        public static string OldestRelease {
            get {
                return ResourceManager.GetString("OldestRelease", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Old value.
        /// </summary>
        public static string OldValue {
            get {
                return ResourceManager.GetString("OldValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1 column(s).
        /// </summary>
        public static string OneColumn {
            get {
                return ResourceManager.GetString("OneColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more of the files has pending queued jobs.
        /// </summary>
        public static string OneOrMoreFilesHasPendingJobs {
            get {
                return ResourceManager.GetString("OneOrMoreFilesHasPendingJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Online.
        /// </summary>
        public static string Online {
            get {
                return ResourceManager.GetString("Online", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only available for premium users.
        /// </summary>
        public static string OnlyInPremium {
            get {
                return ResourceManager.GetString("OnlyInPremium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opacity.
        /// </summary>
        public static string Opacity {
            get {
                return ResourceManager.GetString("Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string OpenCommand {
            get {
                return ResourceManager.GetString("OpenCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open in new window.
        /// </summary>
        public static string OpenInNewWindow {
            get {
                return ResourceManager.GetString("OpenInNewWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open MySQL database.
        /// </summary>
        public static string OpenMySqlDatabase {
            get {
                return ResourceManager.GetString("OpenMySqlDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open port.
        /// </summary>
        public static string OpenPort {
            get {
                return ResourceManager.GetString("OpenPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open port.
        /// </summary>
        public static string OpenPortShort {
            get {
                return ResourceManager.GetString("OpenPortShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open PostgreSQL database.
        /// </summary>
        public static string OpenPostgreSQLDatabase {
            get {
                return ResourceManager.GetString("OpenPostgreSQLDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open SQLServer database.
        /// </summary>
        public static string OpenSqlServerDatabase {
            get {
                return ResourceManager.GetString("OpenSqlServerDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operator.
        /// </summary>
        public static string Operator {
            get {
                return ResourceManager.GetString("Operator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to contains.
        /// </summary>
        public static string OperatorContains {
            get {
                return ResourceManager.GetString("OperatorContains", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to does not contain.
        /// </summary>
        public static string OperatorDoesNotContain {
            get {
                return ResourceManager.GetString("OperatorDoesNotContain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ends with.
        /// </summary>
        public static string OperatorEndsWith {
            get {
                return ResourceManager.GetString("OperatorEndsWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is.
        /// </summary>
        public static string OperatorIs {
            get {
                return ResourceManager.GetString("OperatorIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is greater than or equal to.
        /// </summary>
        public static string OperatorIsAtLeast {
            get {
                return ResourceManager.GetString("OperatorIsAtLeast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is less than or equal to.
        /// </summary>
        public static string OperatorIsAtMost {
            get {
                return ResourceManager.GetString("OperatorIsAtMost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is empty.
        /// </summary>
        public static string OperatorIsEmpty {
            get {
                return ResourceManager.GetString("OperatorIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is in the range.
        /// </summary>
        public static string OperatorIsInTheRange {
            get {
                return ResourceManager.GetString("OperatorIsInTheRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is not.
        /// </summary>
        public static string OperatorIsNot {
            get {
                return ResourceManager.GetString("OperatorIsNot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is not empty.
        /// </summary>
        public static string OperatorIsNotEmpty {
            get {
                return ResourceManager.GetString("OperatorIsNotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to starts with.
        /// </summary>
        public static string OperatorStartsWith {
            get {
                return ResourceManager.GetString("OperatorStartsWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Library optimization done.
        /// </summary>
        public static string OptimizationDone {
            get {
                return ResourceManager.GetString("OptimizationDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimize.
        /// </summary>
        public static string OptimizeCommand {
            get {
                return ResourceManager.GetString("OptimizeCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error optimizing database.
        /// </summary>
        public static string OptimizeDb_Error_Message {
            get {
                return ResourceManager.GetString("OptimizeDb_Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recalculate the album release year from the synchronized recording years, and add this value to the albums.
        /// </summary>
        public static string OptimizeDb_Option_Albums {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_Albums", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recalculate the album release year from the synchronized recording years, and add this value to the albums (several hours).
        /// </summary>
        public static string OptimizeDb_Option_Albums_Sync_Rec_Year {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_Albums_Sync_Rec_Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimize database file.
        /// </summary>
        public static string OptimizeDb_Option_DatabaseFile {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_DatabaseFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update references between tracks and artists, based on artist IDs available in tags.
        /// </summary>
        public static string OptimizeDb_Option_LinkArtistsAndTracks {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_LinkArtistsAndTracks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update all missing artist pictures (may trigger artist images updates).
        /// </summary>
        public static string OptimizeDb_Option_MissingArtistPictures {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_MissingArtistPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove artists without tracks.
        /// </summary>
        public static string OptimizeDb_Option_RemoveArtistsWithoutTracks {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_RemoveArtistsWithoutTracks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear orphaned relations.
        /// </summary>
        public static string OptimizeDb_Option_RemoveOrphanedItems {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_RemoveOrphanedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repair labels and references (remove empty labels and assign parent references).
        /// </summary>
        public static string OptimizeDb_Option_RepairLabels {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_RepairLabels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repair ratings and ratings hierarchy.
        /// </summary>
        public static string OptimizeDb_Option_RepairRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Option_RepairRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimize database structure.
        /// </summary>
        public static string OptimizeDb_Step_OptimizeDatabase {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_OptimizeDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recalculate album item types.
        /// </summary>
        public static string OptimizeDb_Step_RecalculateAlbumItemTypes {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RecalculateAlbumItemTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing duplicate album ratings.
        /// </summary>
        public static string OptimizeDb_Step_RemoveDuplicateAlbumRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RemoveDuplicateAlbumRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing duplicate artist ratings.
        /// </summary>
        public static string OptimizeDb_Step_RemoveDuplicateArtistRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RemoveDuplicateArtistRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing orphaned album ratings.
        /// </summary>
        public static string OptimizeDb_Step_RemoveOrphanedAlbumRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RemoveOrphanedAlbumRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing artists without tracks and orphaned artist credits.
        /// </summary>
        public static string OptimizeDb_Step_RemoveOrphanedArtists {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RemoveOrphanedArtists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing orphaned track/artist ratings.
        /// </summary>
        public static string OptimizeDb_Step_RemoveOrphanedRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RemoveOrphanedRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repairing artist and album ratings.
        /// </summary>
        public static string OptimizeDb_Step_RepairArtistAndAlbumRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RepairArtistAndAlbumRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repairing detail ratings.
        /// </summary>
        public static string OptimizeDb_Step_RepairDetailRatings {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_RepairDetailRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating artist track counts.
        /// </summary>
        public static string OptimizeDb_Step_UpdateArtistTotalCount {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_UpdateArtistTotalCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating current track.
        /// </summary>
        public static string OptimizeDb_Step_UpdateParentCurrentTrack {
            get {
                return ResourceManager.GetString("OptimizeDb_Step_UpdateParentCurrentTrack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimize Library.
        /// </summary>
        public static string OptimizeLibrary {
            get {
                return ResourceManager.GetString("OptimizeLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activate/configure selected plugin.
        /// </summary>
        public static string OptionsPluginsIconDescription1 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconDescription1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contribute to Helium.
        /// </summary>
        public static string OptionsPluginsIconDescription2 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconDescription2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uninstall plugin and all connected options.
        /// </summary>
        public static string OptionsPluginsIconTooltip1 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugin does not have configuration options.
        /// </summary>
        public static string OptionsPluginsIconTooltip2 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugin is active and configured.
        /// </summary>
        public static string OptionsPluginsIconTooltip3 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugin is inactive. Can be manually configured and activated.
        /// </summary>
        public static string OptionsPluginsIconTooltip4 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugin requires administrator.
        /// </summary>
        public static string OptionsPluginsIconTooltip5 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to What is this plugin?  .
        /// </summary>
        public static string OptionsPluginsIconTooltip6 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Donate to author.
        /// </summary>
        public static string OptionsPluginsIconTooltip7 {
            get {
                return ResourceManager.GetString("OptionsPluginsIconTooltip7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string OptionsTab {
            get {
                return ResourceManager.GetString("OptionsTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        public static string OptionsTitle {
            get {
                return ResourceManager.GetString("OptionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        public static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Artist (original).
        /// </summary>
        public static string OrgArtist {
            get {
                return ResourceManager.GetString("OrgArtist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filename (original).
        /// </summary>
        public static string OrgFilename {
            get {
                return ResourceManager.GetString("OrgFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lyricist (original).
        /// </summary>
        public static string OrgLyricist {
            get {
                return ResourceManager.GetString("OrgLyricist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording year (original).
        /// </summary>
        public static string OrgRecordingYear {
            get {
                return ResourceManager.GetString("OrgRecordingYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title (original).
        /// </summary>
        public static string OrgTitle {
            get {
                return ResourceManager.GetString("OrgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Year (original).
        /// </summary>
        public static string OrgYear {
            get {
                return ResourceManager.GetString("OrgYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original.
        /// </summary>
        public static string Original {
            get {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Artist.
        /// </summary>
        public static string OriginalArtist {
            get {
                return ResourceManager.GetString("OriginalArtist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upper / lower case does not matter.
        /// </summary>
        public static string OriginalCaseDoesNotMatter {
            get {
                return ResourceManager.GetString("OriginalCaseDoesNotMatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Filename.
        /// </summary>
        public static string OriginalFilename {
            get {
                return ResourceManager.GetString("OriginalFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Lyricist.
        /// </summary>
        public static string OriginalLyricist {
            get {
                return ResourceManager.GetString("OriginalLyricist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Title.
        /// </summary>
        public static string OriginalTitle {
            get {
                return ResourceManager.GetString("OriginalTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Year.
        /// </summary>
        public static string OriginalYear {
            get {
                return ResourceManager.GetString("OriginalYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other.
        /// </summary>
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other tracks.
        /// </summary>
        public static string OtherTracks {
            get {
                return ResourceManager.GetString("OtherTracks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other versions.
        /// </summary>
        public static string OtherVersions {
            get {
                return ResourceManager.GetString("OtherVersions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output device.
        /// </summary>
        public static string OutputDevice {
            get {
                return ResourceManager.GetString("OutputDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output device level dependency.
        /// </summary>
        public static string OutputDeviceChangeWarning {
            get {
                return ResourceManager.GetString("OutputDeviceChangeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output folder.
        /// </summary>
        public static string OutputFolder {
            get {
                return ResourceManager.GetString("OutputFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The output folder (images) does not exist. Do you wish to create it?.
        /// </summary>
        public static string OutputFolderDoesNotExist {
            get {
                return ResourceManager.GetString("OutputFolderDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output format.
        /// </summary>
        public static string OutputFormat {
            get {
                return ResourceManager.GetString("OutputFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Directly to source file folder.
        /// </summary>
        public static string OutputToSameFolderAsSourceFolder {
            get {
                return ResourceManager.GetString("OutputToSameFolderAsSourceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outtro offset.
        /// </summary>
        public static string OuttroOffset {
            get {
                return ResourceManager.GetString("OuttroOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overall.
        /// </summary>
        public static string Overall {
            get {
                return ResourceManager.GetString("Overall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overview.
        /// </summary>
        public static string Overview {
            get {
                return ResourceManager.GetString("Overview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite.
        /// </summary>
        public static string Overwrite {
            get {
                return ResourceManager.GetString("Overwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite data.
        /// </summary>
        public static string OverwriteData {
            get {
                return ResourceManager.GetString("OverwriteData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite existing tags.
        /// </summary>
        public static string OverwriteExisting {
            get {
                return ResourceManager.GetString("OverwriteExisting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite existing pictures.
        /// </summary>
        public static string OverwriteExistingPictures {
            get {
                return ResourceManager.GetString("OverwriteExistingPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite existing pictures for album, artists and labels. Warning, may cause more downloads if set as new and you play and skip a lot of tracks at the same time.
        /// </summary>
        public static string OverwriteExistingPicturesInfo {
            get {
                return ResourceManager.GetString("OverwriteExistingPicturesInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite existing pictures for artists and labels. Warning, may cause more downloads if set as new and you play and skip a lot of tracks at the same time.
        /// </summary>
        public static string OverwriteExistingPicturesInfoArtist {
            get {
                return ResourceManager.GetString("OverwriteExistingPicturesInfoArtist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite the file.
        /// </summary>
        public static string OverwriteFile {
            get {
                return ResourceManager.GetString("OverwriteFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite picture matches.
        /// </summary>
        public static string OverwritePictureMatches {
            get {
                return ResourceManager.GetString("OverwritePictureMatches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite existing pictures based on match/fuzzy match.
        /// </summary>
        public static string OverwritePictures {
            get {
                return ResourceManager.GetString("OverwritePictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite track lengths.
        /// </summary>
        public static string OverwriteTrackLengths {
            get {
                return ResourceManager.GetString("OverwriteTrackLengths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pad track numbers with 0.
        /// </summary>
        public static string PadTrackWithZero {
            get {
                return ResourceManager.GetString("PadTrackWithZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        public static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent.
        /// </summary>
        public static string Parent {
            get {
                return ResourceManager.GetString("Parent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent label.
        /// </summary>
        public static string ParentLabel {
            get {
                return ResourceManager.GetString("ParentLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Partial (strings are imperfect match except for start and end words).
        /// </summary>
        public static string PartialMatches {
            get {
                return ResourceManager.GetString("PartialMatches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part of series.
        /// </summary>
        public static string PartOfSeries {
            get {
                return ResourceManager.GetString("PartOfSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Party.
        /// </summary>
        public static string PartyMode {
            get {
                return ResourceManager.GetString("PartyMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default password is: helium.
        /// </summary>
        public static string PartyModeDefaultPassword {
            get {
                return ResourceManager.GetString("PartyModeDefaultPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Party mode lets you remote control users (device not included).
        /// </summary>
        public static string PartyModeInfo {
            get {
                return ResourceManager.GetString("PartyModeInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passwords do not match or are not at least 5 characters long.
        /// </summary>
        public static string PasswordsDoNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDoNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste picture.
        /// </summary>
        public static string PastePicture {
            get {
                return ResourceManager.GetString("PastePicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paths re-mapped.
        /// </summary>
        public static string PathsRemapped {
            get {
                return ResourceManager.GetString("PathsRemapped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pause.
        /// </summary>
        public static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak decade.
        /// </summary>
        public static string PeakDecade {
            get {
                return ResourceManager.GetString("PeakDecade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peak level.
        /// </summary>
        public static string PeakLevel {
            get {
                return ResourceManager.GetString("PeakLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning! There are pending changes to the database, these changes will be lost...
        /// </summary>
        public static string PendingChangesWarning {
            get {
                return ResourceManager.GetString("PendingChangesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending jobs.
        /// </summary>
        public static string PendingJobs {
            get {
                return ResourceManager.GetString("PendingJobs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending playlist changes.
        /// </summary>
        public static string PendingPlaylistChanges {
            get {
                return ResourceManager.GetString("PendingPlaylistChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}% of total.
        /// </summary>
        public static string PercentOfTotal {
            get {
                return ResourceManager.GetString("PercentOfTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Performed songs by %s.
        /// </summary>
        public static string PerformedSongsBy {
            get {
                return ResourceManager.GetString("PerformedSongsBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File permissions.
        /// </summary>
        public static string Permissions {
            get {
                return ResourceManager.GetString("Permissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If postgresql is not running start your pgadmin server and try again.
        /// </summary>
        public static string PgpassWarning {
            get {
                return ResourceManager.GetString("PgpassWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pics.
        /// </summary>
        public static string Pics {
            get {
                return ResourceManager.GetString("Pics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Picture.
        /// </summary>
        public static string Picture {
            get {
                return ResourceManager.GetString("Picture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pictures.
        /// </summary>
        public static string Pictures {
            get {
                return ResourceManager.GetString("Pictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pictures height.
        /// </summary>
        public static string PicturesHeight {
            get {
                return ResourceManager.GetString("PicturesHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Picture Type.
        /// </summary>
        public static string PictureType {
            get {
                return ResourceManager.GetString("PictureType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pitch.
        /// </summary>
        public static string Pitch {
            get {
                return ResourceManager.GetString("Pitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        public static string Play {
            get {
                return ResourceManager.GetString("Play", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playback buffer.
        /// </summary>
        public static string PlaybackBuffer {
            get {
                return ResourceManager.GetString("PlaybackBuffer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playback device changed.
        /// </summary>
        public static string PlaybackDeviceChanged {
            get {
                return ResourceManager.GetString("PlaybackDeviceChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playback type changed.
        /// </summary>
        public static string PlaybackTypeChanged {
            get {
                return ResourceManager.GetString("PlaybackTypeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        public static string PlayCommand {
            get {
                return ResourceManager.GetString("PlayCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play counter.
        /// </summary>
        public static string PlayCounter {
            get {
                return ResourceManager.GetString("PlayCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played.
        /// </summary>
        public static string Played {
            get {
                return ResourceManager.GetString("Played", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played dates.
        /// </summary>
        public static string PlayedDates {
            get {
                return ResourceManager.GetString("PlayedDates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played days.
        /// </summary>
        public static string PlayedDays {
            get {
                return ResourceManager.GetString("PlayedDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played hours.
        /// </summary>
        public static string PlayedHours {
            get {
                return ResourceManager.GetString("PlayedHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played this day.
        /// </summary>
        public static string PlayedThisDay {
            get {
                return ResourceManager.GetString("PlayedThisDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played this month.
        /// </summary>
        public static string PlayedThisMonth {
            get {
                return ResourceManager.GetString("PlayedThisMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Played weeks.
        /// </summary>
        public static string PlayedWeeks {
            get {
                return ResourceManager.GetString("PlayedWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Player.
        /// </summary>
        public static string Player {
            get {
                return ResourceManager.GetString("Player", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Player info.
        /// </summary>
        public static string PlayerInfo {
            get {
                return ResourceManager.GetString("PlayerInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play from this position.
        /// </summary>
        public static string PlayFromThisPosition {
            get {
                return ResourceManager.GetString("PlayFromThisPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playing.
        /// </summary>
        public static string Playing {
            get {
                return ResourceManager.GetString("Playing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playing history.
        /// </summary>
        public static string PlayingHistory {
            get {
                return ResourceManager.GetString("PlayingHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent.
        /// </summary>
        public static string PlayingHistoryRoot {
            get {
                return ResourceManager.GetString("PlayingHistoryRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playing statistics.
        /// </summary>
        public static string PlayingStatistics {
            get {
                return ResourceManager.GetString("PlayingStatistics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playing trends.
        /// </summary>
        public static string PlayingTrends {
            get {
                return ResourceManager.GetString("PlayingTrends", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playlist.
        /// </summary>
        public static string Playlist {
            get {
                return ResourceManager.GetString("Playlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playlist name.
        /// </summary>
        public static string PlaylistName {
            get {
                return ResourceManager.GetString("PlaylistName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playlists.
        /// </summary>
        public static string Playlists {
            get {
                return ResourceManager.GetString("Playlists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playlists.
        /// </summary>
        public static string PlaylistsView {
            get {
                return ResourceManager.GetString("PlaylistsView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play now.
        /// </summary>
        public static string PlayNow {
            get {
                return ResourceManager.GetString("PlayNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play on double click in split mode.
        /// </summary>
        public static string PlayOnDoubleClickInSplitMode {
            get {
                return ResourceManager.GetString("PlayOnDoubleClickInSplitMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play queue.
        /// </summary>
        public static string PlayQueue {
            get {
                return ResourceManager.GetString("PlayQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plays.
        /// </summary>
        public static string Plays {
            get {
                return ResourceManager.GetString("Plays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play selection.
        /// </summary>
        public static string PlaySelection {
            get {
                return ResourceManager.GetString("PlaySelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Playtime.
        /// </summary>
        public static string Playtime {
            get {
                return ResourceManager.GetString("Playtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait. Re-mapping data is very error-prone....
        /// </summary>
        public static string PleaseWaitRemappingData {
            get {
                return ResourceManager.GetString("PleaseWaitRemappingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugins.
        /// </summary>
        public static string Plugins {
            get {
                return ResourceManager.GetString("Plugins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plugins and downloading.
        /// </summary>
        public static string PluginsAndDownloading {
            get {
                return ResourceManager.GetString("PluginsAndDownloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Popularity.
        /// </summary>
        public static string Popularity {
            get {
                return ResourceManager.GetString("Popularity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        public static string Port {
            get {
                return ResourceManager.GetString("Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Changing port to %s. Server is restarting.
        /// </summary>
        public static string PortChanged {
            get {
                return ResourceManager.GetString("PortChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PostgreSQL options (advanced users).
        /// </summary>
        public static string PostgreOptions {
            get {
                return ResourceManager.GetString("PostgreOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PostgreSQL folder.
        /// </summary>
        public static string PostgrePath {
            get {
                return ResourceManager.GetString("PostgrePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PostgreSQL server.
        /// </summary>
        public static string PostgreSQLServer {
            get {
                return ResourceManager.GetString("PostgreSQLServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to post-remove end list.
        /// </summary>
        public static string PostRemoveEndList {
            get {
                return ResourceManager.GetString("PostRemoveEndList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to post-remove start list.
        /// </summary>
        public static string PostRemoveStartList {
            get {
                return ResourceManager.GetString("PostRemoveStartList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to post-remove word list.
        /// </summary>
        public static string PostRemoveWordList {
            get {
                return ResourceManager.GetString("PostRemoveWordList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I&apos;d like my preference configured.
        /// </summary>
        public static string Preference {
            get {
                return ResourceManager.GetString("Preference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferences.
        /// </summary>
        public static string PreferenceRoot {
            get {
                return ResourceManager.GetString("PreferenceRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefix.
        /// </summary>
        public static string Prefix {
            get {
                return ResourceManager.GetString("Prefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This feature required Helium Premium..
        /// </summary>
        public static string PremiumRequired {
            get {
                return ResourceManager.GetString("PremiumRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to preserve list.
        /// </summary>
        public static string PreserveList {
            get {
                return ResourceManager.GetString("PreserveList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Presets.
        /// </summary>
        public static string Presets {
            get {
                return ResourceManager.GetString("Presets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Press F1 for help.
        /// </summary>
        public static string PressF1ForHelp {
            get {
                return ResourceManager.GetString("PressF1ForHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string Prev {
            get {
                return ResourceManager.GetString("Prev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string Previous {
            get {
                return ResourceManager.GetString("Previous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous: .
        /// </summary>
        public static string PreviousArrow {
            get {
                return ResourceManager.GetString("PreviousArrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous tracks in play queue.
        /// </summary>
        public static string PreviousTracksInPlayQueue {
            get {
                return ResourceManager.GetString("PreviousTracksInPlayQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add pictures from tags.
        /// </summary>
        public static string PrioritizeFiles_AddPicturesFromTags {
            get {
                return ResourceManager.GetString("PrioritizeFiles_AddPicturesFromTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing data.
        /// </summary>
        public static string ProcessingData {
            get {
                return ResourceManager.GetString("ProcessingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Produced.
        /// </summary>
        public static string Produced {
            get {
                return ResourceManager.GetString("Produced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you set your own profile volume level and change it to another output device, Helium will automatically change the volume level, to a level where your limiters won&apos;t trigger.
        /// </summary>
        public static string ProducedNotice {
            get {
                return ResourceManager.GetString("ProducedNotice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile.
        /// </summary>
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying files....
        /// </summary>
        public static string ProgressCopyFiles {
            get {
                return ResourceManager.GetString("ProgressCopyFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copying files.
        /// </summary>
        public static string ProgressCopyTitle {
            get {
                return ResourceManager.GetString("ProgressCopyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moving files....
        /// </summary>
        public static string ProgressMoveFiles {
            get {
                return ResourceManager.GetString("ProgressMoveFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moving files.
        /// </summary>
        public static string ProgressMoveTitle {
            get {
                return ResourceManager.GetString("ProgressMoveTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property name.
        /// </summary>
        public static string PropertyName {
            get {
                return ResourceManager.GetString("PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Publisher.
        /// </summary>
        public static string Publisher {
            get {
                return ResourceManager.GetString("Publisher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Publisher URL.
        /// </summary>
        public static string PublisherUrl {
            get {
                return ResourceManager.GetString("PublisherUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purchase.
        /// </summary>
        public static string Purchase {
            get {
                return ResourceManager.GetString("Purchase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string QtClear {
            get {
                return ResourceManager.GetString("QtClear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep.
        /// </summary>
        public static string QtKeep {
            get {
                return ResourceManager.GetString("QtKeep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit queueing template.
        /// </summary>
        public static string QtTemplateEditorWindow {
            get {
                return ResourceManager.GetString("QtTemplateEditorWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        public static string Quality {
            get {
                return ResourceManager.GetString("Quality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        public static string QualityRoot {
            get {
                return ResourceManager.GetString("QualityRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        public static string QualityString {
            get {
                return ResourceManager.GetString("QualityString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queries.
        /// </summary>
        public static string Queries {
            get {
                return ResourceManager.GetString("Queries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query results may be shortened for performance purposes.
        /// </summary>
        public static string Query {
            get {
                return ResourceManager.GetString("Query", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queue last.
        /// </summary>
        public static string QueueLast {
            get {
                return ResourceManager.GetString("QueueLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queue next.
        /// </summary>
        public static string QueueNext {
            get {
                return ResourceManager.GetString("QueueNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick edit.
        /// </summary>
        public static string QuickEdit {
            get {
                return ResourceManager.GetString("QuickEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick editor.
        /// </summary>
        public static string QuickEditorTitle {
            get {
                return ResourceManager.GetString("QuickEditorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick tag editor.
        /// </summary>
        public static string QuickTagEditor {
            get {
                return ResourceManager.GetString("QuickTagEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radio URL.
        /// </summary>
        public static string RadioUrl {
            get {
                return ResourceManager.GetString("RadioUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ramping.
        /// </summary>
        public static string Ramping {
            get {
                return ResourceManager.GetString("Ramping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Random.
        /// </summary>
        public static string Random {
            get {
                return ResourceManager.GetString("Random", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating.
        /// </summary>
        public static string Rating {
            get {
                return ResourceManager.GetString("Rating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ratings.
        /// </summary>
        public static string RatingRoot {
            get {
                return ResourceManager.GetString("RatingRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ratings.
        /// </summary>
        public static string Ratings {
            get {
                return ResourceManager.GetString("Ratings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating statistics.
        /// </summary>
        public static string RatingStatistics {
            get {
                return ResourceManager.GetString("RatingStatistics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Listening to playlist.....
        /// </summary>
        public static string ReadingPlaylist {
            get {
                return ResourceManager.GetString("ReadingPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Listening to play queue....
        /// </summary>
        public static string ReadingPlayQueue {
            get {
                return ResourceManager.GetString("ReadingPlayQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read more.
        /// </summary>
        public static string ReadMore {
            get {
                return ResourceManager.GetString("ReadMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read only.
        /// </summary>
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rearrange.
        /// </summary>
        public static string Rearrange {
            get {
                return ResourceManager.GetString("Rearrange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebuilding play history.
        /// </summary>
        public static string RebuildingCache {
            get {
                return ResourceManager.GetString("RebuildingCache", resourceCulture);
            }
        }
    }
}
