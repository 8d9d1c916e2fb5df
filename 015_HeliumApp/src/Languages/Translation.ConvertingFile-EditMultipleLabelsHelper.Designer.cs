namespace Helium.App.Languages {
    using System;
    
    
    public partial class Translation {
        
        /// <summary>
        ///   Converting file ({0}/{1}): {2}.
        /// </summary>
        public static string ConvertingFile {
            get {
                return ResourceManager.GetString("ConvertingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Convert &apos;television&apos; release year to &apos;recording&apos; release year.
        /// </summary>
        public static string ConvertTdrcToTyer {
            get {
                return ResourceManager.GetString("ConvertTdrcToTyer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Convert Encoding.
        /// </summary>
        public static string ConvertTooltip {
            get {
                return ResourceManager.GetString("ConvertTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy.
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Album Picture to Album-Folder.
        /// </summary>
        public static string CopyAlbumPictureToAlbumFolder {
            get {
                return ResourceManager.GetString("CopyAlbumPictureToAlbumFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Album Picture to Pictures-Folder.
        /// </summary>
        public static string CopyAlbumPictureToPicturesFolder {
            get {
                return ResourceManager.GetString("CopyAlbumPictureToPicturesFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Files...
        /// </summary>
        public static string CopyFilesMenu {
            get {
                return ResourceManager.GetString("CopyFilesMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Folder.
        /// </summary>
        public static string CopyFolder {
            get {
                return ResourceManager.GetString("CopyFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copying....
        /// </summary>
        public static string Copying {
            get {
                return ResourceManager.GetString("Copying", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copying Files....
        /// </summary>
        public static string CopyingFiles {
            get {
                return ResourceManager.GetString("CopyingFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy likes...
        /// </summary>
        public static string CopyMenu {
            get {
                return ResourceManager.GetString("CopyMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copyright.
        /// </summary>
        public static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Tags.
        /// </summary>
        public static string CopyTags {
            get {
                return ResourceManager.GetString("CopyTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy Tags between Audio Files.
        /// </summary>
        public static string CopyTagsWindow {
            get {
                return ResourceManager.GetString("CopyTagsWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy to external Folder.
        /// </summary>
        public static string CopyToExternalFolder {
            get {
                return ResourceManager.GetString("CopyToExternalFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy to Folder....
        /// </summary>
        public static string CopyToFolder {
            get {
                return ResourceManager.GetString("CopyToFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy to Tags....
        /// </summary>
        public static string CopyToTags {
            get {
                return ResourceManager.GetString("CopyToTags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Correct Vbr &apos;Frame Count&apos; info Header.
        /// </summary>
        public static string CorrectVbrHeader {
            get {
                return ResourceManager.GetString("CorrectVbrHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Could not connect to Last.fm. Check the API key and try again..
        /// </summary>
        public static string CouldNotConnectToLastFm {
            get {
                return ResourceManager.GetString("CouldNotConnectToLastFm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Count.
        /// </summary>
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Countries.
        /// </summary>
        public static string Countries {
            get {
                return ResourceManager.GetString("Countries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Country.
        /// </summary>
        public static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Country Distribution.
        /// </summary>
        public static string CountryDistribution {
            get {
                return ResourceManager.GetString("CountryDistribution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Country Insight.
        /// </summary>
        public static string CountryInsight {
            get {
                return ResourceManager.GetString("CountryInsight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Country Insights.
        /// </summary>
        public static string CountryInsights {
            get {
                return ResourceManager.GetString("CountryInsights", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Country Rank.
        /// </summary>
        public static string CountryRank {
            get {
                return ResourceManager.GetString("CountryRank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Created.
        /// </summary>
        public static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Created Date.
        /// </summary>
        public static string CreatedDate {
            get {
                return ResourceManager.GetString("CreatedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Creating Database....
        /// </summary>
        public static string CreateingDatabase {
            get {
                return ResourceManager.GetString("CreateingDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create MySQL Database.
        /// </summary>
        public static string CreateMySqlDatabase {
            get {
                return ResourceManager.GetString("CreateMySqlDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create new.
        /// </summary>
        public static string CreateNew {
            get {
                return ResourceManager.GetString("CreateNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create New Collection.
        /// </summary>
        public static string CreateNewCollection {
            get {
                return ResourceManager.GetString("CreateNewCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create new....
        /// </summary>
        public static string CreateNewMenu {
            get {
                return ResourceManager.GetString("CreateNewMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create New Volume.
        /// </summary>
        public static string CreateNewVolume {
            get {
                return ResourceManager.GetString("CreateNewVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create PostgreSQL Database.
        /// </summary>
        public static string CreatePostgreSQLDatabase {
            get {
                return ResourceManager.GetString("CreatePostgreSQLDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create SQL Server Database.
        /// </summary>
        public static string CreateSqlServerDatabase {
            get {
                return ResourceManager.GetString("CreateSqlServerDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Creating Backup.
        /// </summary>
        public static string CreatingBackup {
            get {
                return ResourceManager.GetString("CreatingBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Creating Playlists.
        /// </summary>
        public static string CreatingPlaylists {
            get {
                return ResourceManager.GetString("CreatingPlaylists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Credits.
        /// </summary>
        public static string Credits {
            get {
                return ResourceManager.GetString("Credits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Credits only.
        /// </summary>
        public static string CreditsOnly {
            get {
                return ResourceManager.GetString("CreditsOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cropping changed. Click somewhere else to see the effect in the preview.
        /// </summary>
        public static string CroppingChanged {
            get {
                return ResourceManager.GetString("CroppingChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Crop Thumbnails....
        /// </summary>
        public static string CropThumbnails {
            get {
                return ResourceManager.GetString("CropThumbnails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Crossfade.
        /// </summary>
        public static string Crossfade {
            get {
                return ResourceManager.GetString("Crossfade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Crossfade Length.
        /// </summary>
        public static string CrossfadeLength {
            get {
                return ResourceManager.GetString("CrossfadeLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Crossfade Start.
        /// </summary>
        public static string CrossfadeStart {
            get {
                return ResourceManager.GetString("CrossfadeStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   C#-Script.
        /// </summary>
        public static string CsScript {
            get {
                return ResourceManager.GetString("CsScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Destination files:.
        /// </summary>
        public static string CTDestinationFiles {
            get {
                return ResourceManager.GetString("CTDestinationFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Source files:.
        /// </summary>
        public static string CTSourceFiles {
            get {
                return ResourceManager.GetString("CTSourceFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   C&amp;urrent CD.
        /// </summary>
        public static string CurrentCD {
            get {
                return ResourceManager.GetString("CurrentCD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Current Progress.
        /// </summary>
        public static string CurrentProgress {
            get {
                return ResourceManager.GetString("CurrentProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Current Step.
        /// </summary>
        public static string CurrentStep {
            get {
                return ResourceManager.GetString("CurrentStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Current Track.
        /// </summary>
        public static string CurrentTrack {
            get {
                return ResourceManager.GetString("CurrentTrack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Current view&apos;s breakdown.
        /// </summary>
        public static string CurrentViewBreakdown {
            get {
                return ResourceManager.GetString("CurrentViewBreakdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom.
        /// </summary>
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 1.
        /// </summary>
        public static string Custom1 {
            get {
                return ResourceManager.GetString("Custom1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 10.
        /// </summary>
        public static string Custom10 {
            get {
                return ResourceManager.GetString("Custom10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 2.
        /// </summary>
        public static string Custom2 {
            get {
                return ResourceManager.GetString("Custom2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 3.
        /// </summary>
        public static string Custom3 {
            get {
                return ResourceManager.GetString("Custom3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 4.
        /// </summary>
        public static string Custom4 {
            get {
                return ResourceManager.GetString("Custom4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 5.
        /// </summary>
        public static string Custom5 {
            get {
                return ResourceManager.GetString("Custom5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 6.
        /// </summary>
        public static string Custom6 {
            get {
                return ResourceManager.GetString("Custom6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 7.
        /// </summary>
        public static string Custom7 {
            get {
                return ResourceManager.GetString("Custom7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 8.
        /// </summary>
        public static string Custom8 {
            get {
                return ResourceManager.GetString("Custom8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom 9.
        /// </summary>
        public static string Custom9 {
            get {
                return ResourceManager.GetString("Custom9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom capitalization to keep.
        /// </summary>
        public static string CustomCapitalization {
            get {
                return ResourceManager.GetString("CustomCapitalization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do not capitalize strings unless a custom capitalization is defined. For example, in the custom string &apos;MC&apos;, it won&apos;t spell &apos;MacArthur&apos; as &apos;Macarthur&apos; or 
        ///&apos;CRASH&apos; as &apos;Crash&apos;..
        /// </summary>
        public static string CustomCapitalizationHelperText {
            get {
                return ResourceManager.GetString("CustomCapitalizationHelperText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom Columns.
        /// </summary>
        public static string CustomColumns {
            get {
                return ResourceManager.GetString("CustomColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &apos;Custom&apos; Extract.
        /// </summary>
        public static string CustomExtract {
            get {
                return ResourceManager.GetString("CustomExtract", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom Fields.
        /// </summary>
        public static string CustomFields {
            get {
                return ResourceManager.GetString("CustomFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom Fields and Release Types.
        /// </summary>
        public static string CustomFieldsReleaseTypes {
            get {
                return ResourceManager.GetString("CustomFieldsReleaseTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom ReplayGain application.
        /// </summary>
        public static string CustomGainApplication {
            get {
                return ResourceManager.GetString("CustomGainApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom ReplayGain arguments.
        /// </summary>
        public static string CustomGainArguments {
            get {
                return ResourceManager.GetString("CustomGainArguments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Customize.
        /// </summary>
        public static string Customize {
            get {
                return ResourceManager.GetString("Customize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Customize Context Menu.
        /// </summary>
        public static string CustomizeContextMenu {
            get {
                return ResourceManager.GetString("CustomizeContextMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Customize Music Browser Nodes.
        /// </summary>
        public static string CustomizeMusicBrowserNodes {
            get {
                return ResourceManager.GetString("CustomizeMusicBrowserNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Custom Name.
        /// </summary>
        public static string CustomPictureName {
            get {
                return ResourceManager.GetString("CustomPictureName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cu&amp;t.
        /// </summary>
        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cycle.
        /// </summary>
        public static string Cycle {
            get {
                return ResourceManager.GetString("Cycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cycle Speed.
        /// </summary>
        public static string CycleSpeed {
            get {
                return ResourceManager.GetString("CycleSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} files added to library.
        /// </summary>
        public static string DAC_AddedFiles {
            get {
                return ResourceManager.GetString("DAC_AddedFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Data imported.
        /// </summary>
        public static string DAC_Imported {
            get {
                return ResourceManager.GetString("DAC_Imported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} files tagged in library.
        /// </summary>
        public static string DAC_TaggedFiles {
            get {
                return ResourceManager.GetString("DAC_TaggedFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Data updated.
        /// </summary>
        public static string DAC_Updated {
            get {
                return ResourceManager.GetString("DAC_Updated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Daily.
        /// </summary>
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dark theme.
        /// </summary>
        public static string DarkTheme {
            get {
                return ResourceManager.GetString("DarkTheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} files added to library.
        /// </summary>
        public static string DAT_AddedFiles {
            get {
                return ResourceManager.GetString("DAT_AddedFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} files added to playlist.
        /// </summary>
        public static string DAT_FilesAddedToPlaylist {
            get {
                return ResourceManager.GetString("DAT_FilesAddedToPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Data imported.
        /// </summary>
        public static string DAT_Imported {
            get {
                return ResourceManager.GetString("DAT_Imported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Script executed.
        /// </summary>
        public static string DAT_ScriptExecuted {
            get {
                return ResourceManager.GetString("DAT_ScriptExecuted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Script execution failed.
        /// </summary>
        public static string DAT_ScriptExecutionFailed {
            get {
                return ResourceManager.GetString("DAT_ScriptExecutionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} files tagged in library.
        /// </summary>
        public static string DAT_TaggedFiles {
            get {
                return ResourceManager.GetString("DAT_TaggedFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Data updated.
        /// </summary>
        public static string DAT_Updated {
            get {
                return ResourceManager.GetString("DAT_Updated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database.
        /// </summary>
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database {0} is the active database. The database password can&apos;t be changed while the database is open..
        /// </summary>
        public static string DatabaseActiveError {
            get {
                return ResourceManager.GetString("DatabaseActiveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A database with this name already exists. Database name can&apos;t be changed..
        /// </summary>
        public static string DatabaseConstraintError {
            get {
                return ResourceManager.GetString("DatabaseConstraintError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database error.
        /// </summary>
        public static string DatabaseError {
            get {
                return ResourceManager.GetString("DatabaseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database exists already.
        /// </summary>
        public static string DatabaseExists {
            get {
                return ResourceManager.GetString("DatabaseExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database is open.
        /// </summary>
        public static string DatabaseIsActive {
            get {
                return ResourceManager.GetString("DatabaseIsActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database migrated to SQLite format.
        /// </summary>
        public static string DatabaseMigratedToSqlite {
            get {
                return ResourceManager.GetString("DatabaseMigratedToSqlite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Database migration to SQLite failed.
        /// </summary>
        public static string DatabaseMigratedToSqliteFailed {
            get {
                return ResourceManager.GetString("DatabaseMigratedToSqliteFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Date.
        /// </summary>
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Day.
        /// </summary>
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Days.
        /// </summary>
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DC offset.
        /// </summary>
        public static string DcOffset {
            get {
                return ResourceManager.GetString("DcOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Decades breakdown.
        /// </summary>
        public static string DecadesBreakdown {
            get {
                return ResourceManager.GetString("DecadesBreakdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Decoded duration.
        /// </summary>
        public static string DecodedDuration {
            get {
                return ResourceManager.GetString("DecodedDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Decode error at {0}ms.
        /// </summary>
        public static string DecodeErrorAt {
            get {
                return ResourceManager.GetString("DecodeErrorAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DefaultAction.
        /// </summary>
        public static string DefaultAction {
            get {
                return ResourceManager.GetString("DefaultAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default Action 1.
        /// </summary>
        public static string DefaultAction1 {
            get {
                return ResourceManager.GetString("DefaultAction1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default Action 2.
        /// </summary>
        public static string DefaultAction2 {
            get {
                return ResourceManager.GetString("DefaultAction2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default Action 3.
        /// </summary>
        public static string DefaultAction3 {
            get {
                return ResourceManager.GetString("DefaultAction3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default actions.
        /// </summary>
        public static string DefaultActions {
            get {
                return ResourceManager.GetString("DefaultActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default Script.
        /// </summary>
        public static string DefaultScript {
            get {
                return ResourceManager.GetString("DefaultScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default Tag Editor.
        /// </summary>
        public static string DefaultTagEditor {
            get {
                return ResourceManager.GetString("DefaultTagEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Defer scrolling on artist/album tracks.
        /// </summary>
        public static string DeferredScrolling {
            get {
                return ResourceManager.GetString("DeferredScrolling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete Country.
        /// </summary>
        public static string DeleteCountry {
            get {
                return ResourceManager.GetString("DeleteCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete playlist.
        /// </summary>
        public static string DeletePlaylist {
            get {
                return ResourceManager.GetString("DeletePlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete playlist folder also including playlists?.
        /// </summary>
        public static string DeletePlaylistFolder {
            get {
                return ResourceManager.GetString("DeletePlaylistFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete Smart Playlist.
        /// </summary>
        public static string DeleteSmartPlaylist {
            get {
                return ResourceManager.GetString("DeleteSmartPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete Smart Playlist Folder also including smart playlists?.
        /// </summary>
        public static string DeleteSmartPlaylistFolder {
            get {
                return ResourceManager.GetString("DeleteSmartPlaylistFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete Source files after Conversion.
        /// </summary>
        public static string DeleteSourceFilesAfterConversion {
            get {
                return ResourceManager.GetString("DeleteSourceFilesAfterConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete the selected collection(s)?.
        /// </summary>
        public static string DeleteTheSelectedCollection {
            get {
                return ResourceManager.GetString("DeleteTheSelectedCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete the selected track(s)?.
        /// </summary>
        public static string DeleteTheSelectedTracks {
            get {
                return ResourceManager.GetString("DeleteTheSelectedTracks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete the selected Volume(s)?.
        /// </summary>
        public static string DeleteTheSelectedVolume {
            get {
                return ResourceManager.GetString("DeleteTheSelectedVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete tracks from playlist?.
        /// </summary>
        public static string DeleteTracksFromPlaylist {
            get {
                return ResourceManager.GetString("DeleteTracksFromPlaylist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Descending.
        /// </summary>
        public static string Descending {
            get {
                return ResourceManager.GetString("Descending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Description.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DesktopAlerts.
        /// </summary>
        public static string DesktopAlerts {
            get {
                return ResourceManager.GetString("DesktopAlerts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Desktop Alert Time (seconds).
        /// </summary>
        public static string DesktopAlertTime {
            get {
                return ResourceManager.GetString("DesktopAlertTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Destination.
        /// </summary>
        public static string Destination {
            get {
                return ResourceManager.GetString("Destination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Destination folder:.
        /// </summary>
        public static string DestinationFolder {
            get {
                return ResourceManager.GetString("DestinationFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Destination path:.
        /// </summary>
        public static string DestinationPath {
            get {
                return ResourceManager.GetString("DestinationPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Destination path:.
        /// </summary>
        public static string DestPath {
            get {
                return ResourceManager.GetString("DestPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Detailed File and Tag Information.
        /// </summary>
        public static string DetailedFileAndTagInfo {
            get {
                return ResourceManager.GetString("DetailedFileAndTagInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Details.
        /// </summary>
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Device not found. Please restart your device!.
        /// </summary>
        public static string DeviceNotFound {
            get {
                return ResourceManager.GetString("DeviceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Died.
        /// </summary>
        public static string Died {
            get {
                return ResourceManager.GetString("Died", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Differences.
        /// </summary>
        public static string Differences {
            get {
                return ResourceManager.GetString("Differences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disabled.
        /// </summary>
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable hyperlinks.
        /// </summary>
        public static string DisableHyperlinks {
            get {
                return ResourceManager.GetString("DisableHyperlinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable pooling.
        /// </summary>
        public static string DisablePooling {
            get {
                return ResourceManager.GetString("DisablePooling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable rich text formatting in editors.
        /// </summary>
        public static string DisableRichTextFormattingInEditors {
            get {
                return ResourceManager.GetString("DisableRichTextFormattingInEditors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable rounded image corners.
        /// </summary>
        public static string DisableRoundedImageCorners {
            get {
                return ResourceManager.GetString("DisableRoundedImageCorners", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable telemetry.
        /// </summary>
        public static string DisableTelemetry {
            get {
                return ResourceManager.GetString("DisableTelemetry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disable window overlay.
        /// </summary>
        public static string DisableWindowOverlay {
            get {
                return ResourceManager.GetString("DisableWindowOverlay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disbanded.
        /// </summary>
        public static string Disbanded {
            get {
                return ResourceManager.GetString("Disbanded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disbanded - Died.
        /// </summary>
        public static string DisbandedDied {
            get {
                return ResourceManager.GetString("DisbandedDied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Discard.
        /// </summary>
        public static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Discography.
        /// </summary>
        public static string Discography {
            get {
                return ResourceManager.GetString("Discography", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Discogs (release page).
        /// </summary>
        public static string DiscogsPage {
            get {
                return ResourceManager.GetString("DiscogsPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Display chord.
        /// </summary>
        public static string DisplayChord {
            get {
                return ResourceManager.GetString("DisplayChord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Display Name.
        /// </summary>
        public static string DisplayName {
            get {
                return ResourceManager.GetString("DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} new artist pictures were downloaded and are certainly a big improvement since they are much larger..
        /// </summary>
        public static string DlAlbumsStatusBar {
            get {
                return ResourceManager.GetString("DlAlbumsStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} new artist pictures were downloaded and are certainly a big improvement since they are much larger..
        /// </summary>
        public static string DlArtistsStatusBar {
            get {
                return ResourceManager.GetString("DlArtistsStatusBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dock in Now Playing view.
        /// </summary>
        public static string DockInNowPlayingView {
            get {
                return ResourceManager.GetString("DockInNowPlayingView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dock play queue....
        /// </summary>
        public static string DockPlayQueue {
            get {
                return ResourceManager.GetString("DockPlayQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dock tabs in play queue.
        /// </summary>
        public static string DockTabsInPlayQueue {
            get {
                return ResourceManager.GetString("DockTabsInPlayQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do not crop and scale pictures.
        /// </summary>
        public static string DoNotCropAndScalePictures {
            get {
                return ResourceManager.GetString("DoNotCropAndScalePictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do not group albums (useful for compilations with miss-tagged tracks).
        /// </summary>
        public static string DoNotGroupAlbums {
            get {
                return ResourceManager.GetString("DoNotGroupAlbums", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do not show this dialog again.
        /// </summary>
        public static string DoNotShowAgain {
            get {
                return ResourceManager.GetString("DoNotShowAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Do not use ReplayGain.
        /// </summary>
        public static string DoNotUseRg {
            get {
                return ResourceManager.GetString("DoNotUseRg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Double-click a database to open it.
        /// </summary>
        public static string DoubleClickADatabaseToOpenIt {
            get {
                return ResourceManager.GetString("DoubleClickADatabaseToOpenIt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Double click to see more details.
        /// </summary>
        public static string DoubleClickToSeeMoreDetails {
            get {
                return ResourceManager.GetString("DoubleClickToSeeMoreDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Down.
        /// </summary>
        public static string Down {
            get {
                return ResourceManager.GetString("Down", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download.
        /// </summary>
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Album Info....
        /// </summary>
        public static string DownloadAlbumInfo {
            get {
                return ResourceManager.GetString("DownloadAlbumInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Album Information.
        /// </summary>
        public static string DownloadAlbumInfoVerbose {
            get {
                return ResourceManager.GetString("DownloadAlbumInfoVerbose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download album pictures....
        /// </summary>
        public static string DownloadAlbumPictures {
            get {
                return ResourceManager.GetString("DownloadAlbumPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &lt;—Download Album pictures.
        /// </summary>
        public static string DownloadAlbumPicturesMenu {
            get {
                return ResourceManager.GetString("DownloadAlbumPicturesMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download artist pictures....
        /// </summary>
        public static string DownloadArtistPictures {
            get {
                return ResourceManager.GetString("DownloadArtistPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &lt;—Download Artist pictures.
        /// </summary>
        public static string DownloadArtistPicturesMenu {
            get {
                return ResourceManager.GetString("DownloadArtistPicturesMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloaded.
        /// </summary>
        public static string Downloaded {
            get {
                return ResourceManager.GetString("Downloaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Information....
        /// </summary>
        public static string DownloadInformation {
            get {
                return ResourceManager.GetString("DownloadInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading.
        /// </summary>
        public static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading data.
        /// </summary>
        public static string DownloadingData {
            get {
                return ResourceManager.GetString("DownloadingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading image.
        /// </summary>
        public static string DownloadingImage {
            get {
                return ResourceManager.GetString("DownloadingImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading new version.
        /// </summary>
        public static string DownloadingNewVersion {
            get {
                return ResourceManager.GetString("DownloadingNewVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download input.
        /// </summary>
        public static string DownloadInput {
            get {
                return ResourceManager.GetString("DownloadInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Lyrics for selected?.
        /// </summary>
        public static string DownloadLyricsSelected {
            get {
                return ResourceManager.GetString("DownloadLyricsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Lyrics for Selected ....
        /// </summary>
        public static string DownloadLyricsWindow {
            get {
                return ResourceManager.GetString("DownloadLyricsWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download picture.
        /// </summary>
        public static string DownloadPicture {
            get {
                return ResourceManager.GetString("DownloadPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download pictures....
        /// </summary>
        public static string DownloadPictureMenu {
            get {
                return ResourceManager.GetString("DownloadPictureMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download Picture.
        /// </summary>
        public static string DownloadPictureTitle {
            get {
                return ResourceManager.GetString("DownloadPictureTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download plugins.
        /// </summary>
        public static string DownloadPlugins {
            get {
                return ResourceManager.GetString("DownloadPlugins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Album Pictures.
        /// </summary>
        public static string DownloadPluginSupportAlbumPicture {
            get {
                return ResourceManager.GetString("DownloadPluginSupportAlbumPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Album and Track Information.
        /// </summary>
        public static string DownloadPluginSupportAlbumTrackInformation {
            get {
                return ResourceManager.GetString("DownloadPluginSupportAlbumTrackInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Artist Information.
        /// </summary>
        public static string DownloadPluginSupportArtistInformation {
            get {
                return ResourceManager.GetString("DownloadPluginSupportArtistInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Artist Pictures.
        /// </summary>
        public static string DownloadPluginSupportArtistPicture {
            get {
                return ResourceManager.GetString("DownloadPluginSupportArtistPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label Information.
        /// </summary>
        public static string DownloadPluginSupportLabelInformation {
            get {
                return ResourceManager.GetString("DownloadPluginSupportLabelInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label pictures.
        /// </summary>
        public static string DownloadPluginSupportLabelPicture {
            get {
                return ResourceManager.GetString("DownloadPluginSupportLabelPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Lyrics.
        /// </summary>
        public static string DownloadPluginSupportLyrics {
            get {
                return ResourceManager.GetString("DownloadPluginSupportLyrics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Track Information.
        /// </summary>
        public static string DownloadTrackInfo {
            get {
                return ResourceManager.GetString("DownloadTrackInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download track lyrics and biographies.
        /// </summary>
        public static string DownloadTracksHelperText {
            get {
                return ResourceManager.GetString("DownloadTracksHelperText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Download with plugin....
        /// </summary>
        public static string DownloadWithPlugin {
            get {
                return ResourceManager.GetString("DownloadWithPlugin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dropouts.
        /// </summary>
        public static string Dropout {
            get {
                return ResourceManager.GetString("Dropout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Dropouts.
        /// </summary>
        public static string Dropouts {
            get {
                return ResourceManager.GetString("Dropouts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   10%.
        /// </summary>
        public static string DupeMatch10 {
            get {
                return ResourceManager.GetString("DupeMatch10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   100%.
        /// </summary>
        public static string DupeMatch100 {
            get {
                return ResourceManager.GetString("DupeMatch100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   20%.
        /// </summary>
        public static string DupeMatch20 {
            get {
                return ResourceManager.GetString("DupeMatch20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   30%.
        /// </summary>
        public static string DupeMatch30 {
            get {
                return ResourceManager.GetString("DupeMatch30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   40%.
        /// </summary>
        public static string DupeMatch40 {
            get {
                return ResourceManager.GetString("DupeMatch40", resourceCulture);
            }
        }
        
        /// <summary>
        ///   50%.
        /// </summary>
        public static string DupeMatch50 {
            get {
                return ResourceManager.GetString("DupeMatch50", resourceCulture);
            }
        }
        
        /// <summary>
        ///   60%.
        /// </summary>
        public static string DupeMatch60 {
            get {
                return ResourceManager.GetString("DupeMatch60", resourceCulture);
            }
        }
        
        /// <summary>
        ///   70%.
        /// </summary>
        public static string DupeMatch70 {
            get {
                return ResourceManager.GetString("DupeMatch70", resourceCulture);
            }
        }
        
        /// <summary>
        ///   80%.
        /// </summary>
        public static string DupeMatch80 {
            get {
                return ResourceManager.GetString("DupeMatch80", resourceCulture);
            }
        }
        
        /// <summary>
        ///   90%.
        /// </summary>
        public static string DupeMatch90 {
            get {
                return ResourceManager.GetString("DupeMatch90", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Duplicate Finder.
        /// </summary>
        public static string DuplicateFinder {
            get {
                return ResourceManager.GetString("DuplicateFinder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Duplicate Finder...
        /// </summary>
        public static string DuplicateFinderArtistsMenu {
            get {
                return ResourceManager.GetString("DuplicateFinderArtistsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Find &amp;Duplicates....
        /// </summary>
        public static string DuplicateFinderMenu {
            get {
                return ResourceManager.GetString("DuplicateFinderMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Duplicate Finder...
        /// </summary>
        public static string DuplicateFinderTracksAlbumsMenu {
            get {
                return ResourceManager.GetString("DuplicateFinderTracksAlbumsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Duration.
        /// </summary>
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   &amp;Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Action.
        /// </summary>
        public static string EditAction {
            get {
                return ResourceManager.GetString("EditAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Actions.
        /// </summary>
        public static string EditActions {
            get {
                return ResourceManager.GetString("EditActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Album Review....
        /// </summary>
        public static string EditAlbumReview {
            get {
                return ResourceManager.GetString("EditAlbumReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Review.
        /// </summary>
        public static string EditAlbumReviewWindow {
            get {
                return ResourceManager.GetString("EditAlbumReviewWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist....
        /// </summary>
        public static string EditArtist {
            get {
                return ResourceManager.GetString("EditArtist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Born Name.
        /// </summary>
        public static string EditArtistBornName {
            get {
                return ResourceManager.GetString("EditArtistBornName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Country.
        /// </summary>
        public static string EditArtistCountry {
            get {
                return ResourceManager.GetString("EditArtistCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist External Id.
        /// </summary>
        public static string EditArtistExternalId {
            get {
                return ResourceManager.GetString("EditArtistExternalId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Activeness.
        /// </summary>
        public static string EditArtistGroupName {
            get {
                return ResourceManager.GetString("EditArtistGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Information.
        /// </summary>
        public static string EditArtistInformation {
            get {
                return ResourceManager.GetString("EditArtistInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Sort Order.
        /// </summary>
        public static string EditArtistSortOrder {
            get {
                return ResourceManager.GetString("EditArtistSortOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Artist Web Page.
        /// </summary>
        public static string EditArtistWebPage {
            get {
                return ResourceManager.GetString("EditArtistWebPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Ate Tab.
        /// </summary>
        public static string EditAteTabWindow {
            get {
                return ResourceManager.GetString("EditAteTabWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Biography.
        /// </summary>
        public static string EditBiography {
            get {
                return ResourceManager.GetString("EditBiography", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Country.
        /// </summary>
        public static string EditCountry {
            get {
                return ResourceManager.GetString("EditCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit....
        /// </summary>
        public static string EditEllipsed {
            get {
                return ResourceManager.GetString("EditEllipsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Independent Publisher Labels.
        /// </summary>
        public static string EditIplTitle {
            get {
                return ResourceManager.GetString("EditIplTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Label.
        /// </summary>
        public static string EditLabel {
            get {
                return ResourceManager.GetString("EditLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Label Window.
        /// </summary>
        public static string EditLabelWindow {
            get {
                return ResourceManager.GetString("EditLabelWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Lyrics for selected....
        /// </summary>
        public static string EditLyrics {
            get {
                return ResourceManager.GetString("EditLyrics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Multiple Content Labels.
        /// </summary>
        public static string EditMclTitle {
            get {
                return ResourceManager.GetString("EditMclTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Album Artists....
        /// </summary>
        public static string EditMultipleAlbumArtists {
            get {
                return ResourceManager.GetString("EditMultipleAlbumArtists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Multiple Artist Information....
        /// </summary>
        public static string EditMultipleArtistInfoMenu {
            get {
                return ResourceManager.GetString("EditMultipleArtistInfoMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Artists....
        /// </summary>
        public static string EditMultipleArtists {
            get {
                return ResourceManager.GetString("EditMultipleArtists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Comments....
        /// </summary>
        public static string EditMultipleComments {
            get {
                return ResourceManager.GetString("EditMultipleComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Genres can be separated by a semi-colon (;).
        /// </summary>
        public static string EditMultipleGenresHelper {
            get {
                return ResourceManager.GetString("EditMultipleGenresHelper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Edit Multiple Genres.
        /// </summary>
        public static string EditMultipleGenresTitle {
            get {
                return ResourceManager.GetString("EditMultipleGenresTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Labels can be separated by a semi-colon (;).
        /// </summary>
        public static string EditMultipleLabelsHelper {
            get {
                return ResourceManager.GetString("EditMultipleLabelsHelper", resourceCulture);
            }
        }
    }
}
