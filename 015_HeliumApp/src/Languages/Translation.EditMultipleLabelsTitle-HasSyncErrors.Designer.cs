namespace Helium.App.Languages {
    public partial class Translation {
        
        public static string EditMultipleLabelsTitle {
            get {
                return ResourceManager.GetString("EditMultipleLabelsTitle", resourceCulture);
            }
        }
        
        public static string EditPicturesWindow {
            get {
                return ResourceManager.GetString("EditPicturesWindow", resourceCulture);
            }
        }
        
        public static string EditReview {
            get {
                return ResourceManager.GetString("EditReview", resourceCulture);
            }
        }
        
        public static string EditRsbFields {
            get {
                return ResourceManager.GetString("EditRsbFields", resourceCulture);
            }
        }
        
        public static string EditSmartPlaylist {
            get {
                return ResourceManager.GetString("EditSmartPlaylist", resourceCulture);
            }
        }
        
        public static string EditSubtracks {
            get {
                return ResourceManager.GetString("EditSubtracks", resourceCulture);
            }
        }
        
        public static string EditSubtracksMenu {
            get {
                return ResourceManager.GetString("EditSubtracksMenu", resourceCulture);
            }
        }
        
        public static string EditTags {
            get {
                return ResourceManager.GetString("EditTags", resourceCulture);
            }
        }
        
        public static string EditTemplate {
            get {
                return ResourceManager.GetString("EditTemplate", resourceCulture);
            }
        }
        
        public static string EditTemplates {
            get {
                return ResourceManager.GetString("EditTemplates", resourceCulture);
            }
        }
        
        public static string EditTemplatesEllipsed {
            get {
                return ResourceManager.GetString("EditTemplatesEllipsed", resourceCulture);
            }
        }
        
        public static string EditTXXX {
            get {
                return ResourceManager.GetString("EditTXXX", resourceCulture);
            }
        }
        
        public static string EditUser {
            get {
                return ResourceManager.GetString("EditUser", resourceCulture);
            }
        }
        
        public static string ElapsedTime {
            get {
                return ResourceManager.GetString("ElapsedTime", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string Emphasis {
            get {
                return ResourceManager.GetString("Emphasis", resourceCulture);
            }
        }
        
        public static string EnableAutomaticUpdateCheck {
            get {
                return ResourceManager.GetString("EnableAutomaticUpdateCheck", resourceCulture);
            }
        }
        
        public static string EnableMultiSelect {
            get {
                return ResourceManager.GetString("EnableMultiSelect", resourceCulture);
            }
        }
        
        public static string EnablePreventSleepMode {
            get {
                return ResourceManager.GetString("EnablePreventSleepMode", resourceCulture);
            }
        }
        
        public static string EnableWebservice {
            get {
                return ResourceManager.GetString("EnableWebservice", resourceCulture);
            }
        }
        
        public static string EncodedBy {
            get {
                return ResourceManager.GetString("EncodedBy", resourceCulture);
            }
        }
        
        public static string EncoderGuessed {
            get {
                return ResourceManager.GetString("EncoderGuessed", resourceCulture);
            }
        }
        
        public static string EncoderOptions {
            get {
                return ResourceManager.GetString("EncoderOptions", resourceCulture);
            }
        }
        
        public static string EncodingMode {
            get {
                return ResourceManager.GetString("EncodingMode", resourceCulture);
            }
        }
        
        public static string EncodingType {
            get {
                return ResourceManager.GetString("EncodingType", resourceCulture);
            }
        }
        
        public static string EndOffset {
            get {
                return ResourceManager.GetString("EndOffset", resourceCulture);
            }
        }
        
        public static string EndPosition {
            get {
                return ResourceManager.GetString("EndPosition", resourceCulture);
            }
        }
        
        public static string EnqueueLast {
            get {
                return ResourceManager.GetString("EnqueueLast", resourceCulture);
            }
        }
        
        public static string EnqueueNext {
            get {
                return ResourceManager.GetString("EnqueueNext", resourceCulture);
            }
        }
        
        public static string EnterNameForStyle {
            get {
                return ResourceManager.GetString("EnterNameForStyle", resourceCulture);
            }
        }
        
        public static string EnterNewFilename {
            get {
                return ResourceManager.GetString("EnterNewFilename", resourceCulture);
            }
        }
        
        public static string EntireLibrary {
            get {
                return ResourceManager.GetString("EntireLibrary", resourceCulture);
            }
        }
        
        public static string EqOptions {
            get {
                return ResourceManager.GetString("EqOptions", resourceCulture);
            }
        }
        
        public static string EqualInGroup {
            get {
                return ResourceManager.GetString("EqualInGroup", resourceCulture);
            }
        }
        
        public static string Equalizer {
            get {
                return ResourceManager.GetString("Equalizer", resourceCulture);
            }
        }
        
        public static string EqualizerActive {
            get {
                return ResourceManager.GetString("EqualizerActive", resourceCulture);
            }
        }
        
        public static string EqualizerHeader {
            get {
                return ResourceManager.GetString("EqualizerHeader", resourceCulture);
            }
        }
        
        public static string EqualizerMenu {
            get {
                return ResourceManager.GetString("EqualizerMenu", resourceCulture);
            }
        }
        
        public static string Error_CannotConnectToServer {
            get {
                return ResourceManager.GetString("Error_CannotConnectToServer", resourceCulture);
            }
        }
        
        public static string Error_DatabaseAlreadyExists {
            get {
                return ResourceManager.GetString("Error_DatabaseAlreadyExists", resourceCulture);
            }
        }
        
        public static string ErrorPosition {
            get {
                return ResourceManager.GetString("ErrorPosition", resourceCulture);
            }
        }
        
        public static string ErrorSummary {
            get {
                return ResourceManager.GetString("ErrorSummary", resourceCulture);
            }
        }
        
        public static string ExactMatches {
            get {
                return ResourceManager.GetString("ExactMatches", resourceCulture);
            }
        }
        
        public static string Exclusions {
            get {
                return ResourceManager.GetString("Exclusions", resourceCulture);
            }
        }
        
        public static string ExclusiveMode {
            get {
                return ResourceManager.GetString("ExclusiveMode", resourceCulture);
            }
        }
        
        public static string ExecuteDefaultScript {
            get {
                return ResourceManager.GetString("ExecuteDefaultScript", resourceCulture);
            }
        }
        
        public static string ExecutingAction {
            get {
                return ResourceManager.GetString("ExecutingAction", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string ExpandAllAlbumsInAlbumDetails {
            get {
                return ResourceManager.GetString("ExpandAllAlbumsInAlbumDetails", resourceCulture);
            }
        }
        
        public static string ExpandAllGroups {
            get {
                return ResourceManager.GetString("ExpandAllGroups", resourceCulture);
            }
        }
        
        public static string ExpandHeader {
            get {
                return ResourceManager.GetString("ExpandHeader", resourceCulture);
            }
        }
        
        public static string Explore {
            get {
                return ResourceManager.GetString("Explore", resourceCulture);
            }
        }
        
        public static string ExploreFolder {
            get {
                return ResourceManager.GetString("ExploreFolder", resourceCulture);
            }
        }
        
        public static string ExploreInWindowsExplorer {
            get {
                return ResourceManager.GetString("ExploreInWindowsExplorer", resourceCulture);
            }
        }
        
        public static string ExploreNoDots {
            get {
                return ResourceManager.GetString("ExploreNoDots", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportPlaylistAfterSynchronization {
            get {
                return ResourceManager.GetString("ExportPlaylistAfterSynchronization", resourceCulture);
            }
        }
        
        public static string ExportPlaylists {
            get {
                return ResourceManager.GetString("ExportPlaylists", resourceCulture);
            }
        }
        
        public static string ExportPlaylistsWithExtendedInfo {
            get {
                return ResourceManager.GetString("ExportPlaylistsWithExtendedInfo", resourceCulture);
            }
        }
        
        public static string ExportPlsWithRelativePaths {
            get {
                return ResourceManager.GetString("ExportPlsWithRelativePaths", resourceCulture);
            }
        }
        
        public static string ExportToExcel {
            get {
                return ResourceManager.GetString("ExportToExcel", resourceCulture);
            }
        }
        
        public static string ExportToExcelMenu {
            get {
                return ResourceManager.GetString("ExportToExcelMenu", resourceCulture);
            }
        }
        
        public static string ExportToITunes {
            get {
                return ResourceManager.GetString("ExportToITunes", resourceCulture);
            }
        }
        
        public static string ExportToM3U {
            get {
                return ResourceManager.GetString("ExportToM3U", resourceCulture);
            }
        }
        
        public static string ExportToM3U8 {
            get {
                return ResourceManager.GetString("ExportToM3U8", resourceCulture);
            }
        }
        
        public static string ExportToPLS {
            get {
                return ResourceManager.GetString("ExportToPLS", resourceCulture);
            }
        }
        
        public static string ExportToRekordbox {
            get {
                return ResourceManager.GetString("ExportToRekordbox", resourceCulture);
            }
        }
        
        public static string ExportToSpotify {
            get {
                return ResourceManager.GetString("ExportToSpotify", resourceCulture);
            }
        }
        
        public static string ExportToSpotifyDialog {
            get {
                return ResourceManager.GetString("ExportToSpotifyDialog", resourceCulture);
            }
        }
        
        public static string Expression1 {
            get {
                return ResourceManager.GetString("Expression1", resourceCulture);
            }
        }
        
        public static string Expression2 {
            get {
                return ResourceManager.GetString("Expression2", resourceCulture);
            }
        }
        
        public static string Expression3 {
            get {
                return ResourceManager.GetString("Expression3", resourceCulture);
            }
        }
        
        public static string ExtendedAlbumArtistSupport {
            get {
                return ResourceManager.GetString("ExtendedAlbumArtistSupport", resourceCulture);
            }
        }
        
        public static string ExtendedLogging {
            get {
                return ResourceManager.GetString("ExtendedLogging", resourceCulture);
            }
        }
        
        public static string ExtendedLoggingIsActive {
            get {
                return ResourceManager.GetString("ExtendedLoggingIsActive", resourceCulture);
            }
        }
        
        public static string External {
            get {
                return ResourceManager.GetString("External", resourceCulture);
            }
        }
        
        public static string ExternalApplications {
            get {
                return ResourceManager.GetString("ExternalApplications", resourceCulture);
            }
        }
        
        public static string ExternalApps {
            get {
                return ResourceManager.GetString("ExternalApps", resourceCulture);
            }
        }
        
        public static string ExternalAppsHelperText {
            get {
                return ResourceManager.GetString("ExternalAppsHelperText", resourceCulture);
            }
        }
        
        public static string ExternalId {
            get {
                return ResourceManager.GetString("ExternalId", resourceCulture);
            }
        }
        
        public static string ExternalToolMissing {
            get {
                return ResourceManager.GetString("ExternalToolMissing", resourceCulture);
            }
        }
        
        public static string Extract {
            get {
                return ResourceManager.GetString("Extract", resourceCulture);
            }
        }
        
        public static string ExtractArtistDashTitle {
            get {
                return ResourceManager.GetString("ExtractArtistDashTitle", resourceCulture);
            }
        }
        
        public static string ExtractArtistSlashTitle {
            get {
                return ResourceManager.GetString("ExtractArtistSlashTitle", resourceCulture);
            }
        }
        
        public static string ExtractArtistTitleFeatured {
            get {
                return ResourceManager.GetString("ExtractArtistTitleFeatured", resourceCulture);
            }
        }
        
        public static string ExtractCustom {
            get {
                return ResourceManager.GetString("ExtractCustom", resourceCulture);
            }
        }
        
        public static string ExtractingBackupFiles {
            get {
                return ResourceManager.GetString("ExtractingBackupFiles", resourceCulture);
            }
        }
        
        public static string ExtractingFile {
            get {
                return ResourceManager.GetString("ExtractingFile", resourceCulture);
            }
        }
        
        public static string ExtractMultipleArtists {
            get {
                return ResourceManager.GetString("ExtractMultipleArtists", resourceCulture);
            }
        }
        
        public static string ExtractTitleDashArtist {
            get {
                return ResourceManager.GetString("ExtractTitleDashArtist", resourceCulture);
            }
        }
        
        public static string ExtractTitleRemix {
            get {
                return ResourceManager.GetString("ExtractTitleRemix", resourceCulture);
            }
        }
        
        public static string ExtractTitleRemixSubtitle {
            get {
                return ResourceManager.GetString("ExtractTitleRemixSubtitle", resourceCulture);
            }
        }
        
        public static string ExtractTitleSlashArtist {
            get {
                return ResourceManager.GetString("ExtractTitleSlashArtist", resourceCulture);
            }
        }
        
        public static string ExtractTitleSubtitle {
            get {
                return ResourceManager.GetString("ExtractTitleSubtitle", resourceCulture);
            }
        }
        
        public static string ExtraSmall {
            get {
                return ResourceManager.GetString("ExtraSmall", resourceCulture);
            }
        }
        
        public static string Extreme {
            get {
                return ResourceManager.GetString("Extreme", resourceCulture);
            }
        }
        
        public static string FailedToLoadPreview {
            get {
                return ResourceManager.GetString("FailedToLoadPreview", resourceCulture);
            }
        }
        
        public static string FallbackToRecYear {
            get {
                return ResourceManager.GetString("FallbackToRecYear", resourceCulture);
            }
        }
        
        public static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        public static string FastMode {
            get {
                return ResourceManager.GetString("FastMode", resourceCulture);
            }
        }
        
        public static string Favourite {
            get {
                return ResourceManager.GetString("Favourite", resourceCulture);
            }
        }
        
        public static string FavouriteAlbumsRoot {
            get {
                return ResourceManager.GetString("FavouriteAlbumsRoot", resourceCulture);
            }
        }
        
        public static string FavouriteArtistsRoot {
            get {
                return ResourceManager.GetString("FavouriteArtistsRoot", resourceCulture);
            }
        }
        
        public static string FavouriteRoot {
            get {
                return ResourceManager.GetString("FavouriteRoot", resourceCulture);
            }
        }
        
        public static string Favourites {
            get {
                return ResourceManager.GetString("Favourites", resourceCulture);
            }
        }
        
        public static string FavouriteTracks {
            get {
                return ResourceManager.GetString("FavouriteTracks", resourceCulture);
            }
        }
        
        public static string FavouriteTracksRoot {
            get {
                return ResourceManager.GetString("FavouriteTracksRoot", resourceCulture);
            }
        }
        
        public static string FeaturedArtist {
            get {
                return ResourceManager.GetString("FeaturedArtist", resourceCulture);
            }
        }
        
        public static string Field {
            get {
                return ResourceManager.GetString("Field", resourceCulture);
            }
        }
        
        public static string Field10 {
            get {
                return ResourceManager.GetString("Field10", resourceCulture);
            }
        }
        
        public static string Field11 {
            get {
                return ResourceManager.GetString("Field11", resourceCulture);
            }
        }
        
        public static string Field12 {
            get {
                return ResourceManager.GetString("Field12", resourceCulture);
            }
        }
        
        public static string Field13 {
            get {
                return ResourceManager.GetString("Field13", resourceCulture);
            }
        }
        
        public static string Field14 {
            get {
                return ResourceManager.GetString("Field14", resourceCulture);
            }
        }
        
        public static string Field1Italic {
            get {
                return ResourceManager.GetString("Field1Italic", resourceCulture);
            }
        }
        
        public static string Field2Bold {
            get {
                return ResourceManager.GetString("Field2Bold", resourceCulture);
            }
        }
        
        public static string Field3 {
            get {
                return ResourceManager.GetString("Field3", resourceCulture);
            }
        }
        
        public static string Field4 {
            get {
                return ResourceManager.GetString("Field4", resourceCulture);
            }
        }
        
        public static string Field5 {
            get {
                return ResourceManager.GetString("Field5", resourceCulture);
            }
        }
        
        public static string Field6 {
            get {
                return ResourceManager.GetString("Field6", resourceCulture);
            }
        }
        
        public static string Field7 {
            get {
                return ResourceManager.GetString("Field7", resourceCulture);
            }
        }
        
        public static string Field8 {
            get {
                return ResourceManager.GetString("Field8", resourceCulture);
            }
        }
        
        public static string Field9 {
            get {
                return ResourceManager.GetString("Field9", resourceCulture);
            }
        }
        
        public static string FieldsVisibleWhenExpanded {
            get {
                return ResourceManager.GetString("FieldsVisibleWhenExpanded", resourceCulture);
            }
        }
        
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        public static string FileDateRoot {
            get {
                return ResourceManager.GetString("FileDateRoot", resourceCulture);
            }
        }
        
        public static string FileDates {
            get {
                return ResourceManager.GetString("FileDates", resourceCulture);
            }
        }
        
        public static string FileExists {
            get {
                return ResourceManager.GetString("FileExists", resourceCulture);
            }
        }
        
        public static string FileExistsInQueue {
            get {
                return ResourceManager.GetString("FileExistsInQueue", resourceCulture);
            }
        }
        
        public static string FileInfo {
            get {
                return ResourceManager.GetString("FileInfo", resourceCulture);
            }
        }
        
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        public static string FilenameFormat {
            get {
                return ResourceManager.GetString("FilenameFormat", resourceCulture);
            }
        }
        
        public static string FilenameNoExt {
            get {
                return ResourceManager.GetString("FilenameNoExt", resourceCulture);
            }
        }
        
        public static string FilenameTooLong {
            get {
                return ResourceManager.GetString("FilenameTooLong", resourceCulture);
            }
        }
        
        public static string FilenameToTag {
            get {
                return ResourceManager.GetString("FilenameToTag", resourceCulture);
            }
        }
        
        public static string FilenameToTags {
            get {
                return ResourceManager.GetString("FilenameToTags", resourceCulture);
            }
        }
        
        public static string FilenameToTagSettings {
            get {
                return ResourceManager.GetString("FilenameToTagSettings", resourceCulture);
            }
        }
        
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        public static string FileOwner {
            get {
                return ResourceManager.GetString("FileOwner", resourceCulture);
            }
        }
        
        public static string FilePath {
            get {
                return ResourceManager.GetString("FilePath", resourceCulture);
            }
        }
        
        public static string FileProperties_Title {
            get {
                return ResourceManager.GetString("FileProperties_Title", resourceCulture);
            }
        }
        
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        public static string FilesAdded {
            get {
                return ResourceManager.GetString("FilesAdded", resourceCulture);
            }
        }
        
        public static string FileSize {
            get {
                return ResourceManager.GetString("FileSize", resourceCulture);
            }
        }
        
        public static string FilesLoaded {
            get {
                return ResourceManager.GetString("FilesLoaded", resourceCulture);
            }
        }
        
        public static string FilesNotLoaded {
            get {
                return ResourceManager.GetString("FilesNotLoaded", resourceCulture);
            }
        }
        
        public static string FilesRemoved {
            get {
                return ResourceManager.GetString("FilesRemoved", resourceCulture);
            }
        }
        
        public static string FilesUpdated {
            get {
                return ResourceManager.GetString("FilesUpdated", resourceCulture);
            }
        }
        
        public static string FilesWithErrors {
            get {
                return ResourceManager.GetString("FilesWithErrors", resourceCulture);
            }
        }
        
        public static string FilesWithoutErrors {
            get {
                return ResourceManager.GetString("FilesWithoutErrors", resourceCulture);
            }
        }
        
        public static string FileSyncMenu {
            get {
                return ResourceManager.GetString("FileSyncMenu", resourceCulture);
            }
        }
        
        public static string FileSyncTitle {
            get {
                return ResourceManager.GetString("FileSyncTitle", resourceCulture);
            }
        }
        
        public static string FileTime {
            get {
                return ResourceManager.GetString("FileTime", resourceCulture);
            }
        }
        
        public static string FileTruncated {
            get {
                return ResourceManager.GetString("FileTruncated", resourceCulture);
            }
        }
        
        public static string FileType {
            get {
                return ResourceManager.GetString("FileType", resourceCulture);
            }
        }
        
        public static string FileTypeAddedTrends {
            get {
                return ResourceManager.GetString("FileTypeAddedTrends", resourceCulture);
            }
        }
        
        public static string FiletypeTrends {
            get {
                return ResourceManager.GetString("FiletypeTrends", resourceCulture);
            }
        }
        
        public static string Fill {
            get {
                return ResourceManager.GetString("Fill", resourceCulture);
            }
        }
        
        public static string FillAboveCenter {
            get {
                return ResourceManager.GetString("FillAboveCenter", resourceCulture);
            }
        }
        
        public static string FillBelowCenter {
            get {
                return ResourceManager.GetString("FillBelowCenter", resourceCulture);
            }
        }
        
        public static string FillBottom {
            get {
                return ResourceManager.GetString("FillBottom", resourceCulture);
            }
        }
        
        public static string FillCenter {
            get {
                return ResourceManager.GetString("FillCenter", resourceCulture);
            }
        }
        
        public static string FillTop {
            get {
                return ResourceManager.GetString("FillTop", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string FilterFormats {
            get {
                return ResourceManager.GetString("FilterFormats", resourceCulture);
            }
        }
        
        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtists {
            get {
                return ResourceManager.GetString("FindDuplicateArtists", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsFind {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsFind", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsHeader {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsHeader", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsMatches {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsMatches", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsMergeSelected {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsMergeSelected", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsMinScore {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsMinScore", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsNoResults {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsNoResults", resourceCulture);
            }
        }
        
        public static string FindDuplicateArtistsTarget {
            get {
                return ResourceManager.GetString("FindDuplicateArtistsTarget", resourceCulture);
            }
        }
        
        public static string FindDuplicates {
            get {
                return ResourceManager.GetString("FindDuplicates", resourceCulture);
            }
        }
        
        public static string FindDuplicatesIn {
            get {
                return ResourceManager.GetString("FindDuplicatesIn", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string FirstLocatedSync {
            get {
                return ResourceManager.GetString("FirstLocatedSync", resourceCulture);
            }
        }
        
        public static string FlacDecoderError {
            get {
                return ResourceManager.GetString("FlacDecoderError", resourceCulture);
            }
        }
        
        public static string FlacDecoderState {
            get {
                return ResourceManager.GetString("FlacDecoderState", resourceCulture);
            }
        }
        
        public static string FlacMd5Mismatch {
            get {
                return ResourceManager.GetString("FlacMd5Mismatch", resourceCulture);
            }
        }
        
        public static string FlacMd5NotSet {
            get {
                return ResourceManager.GetString("FlacMd5NotSet", resourceCulture);
            }
        }
        
        public static string FlagsMappedToCountries {
            get {
                return ResourceManager.GetString("FlagsMappedToCountries", resourceCulture);
            }
        }
        
        public static string FlatMode {
            get {
                return ResourceManager.GetString("FlatMode", resourceCulture);
            }
        }
        
        public static string Flush {
            get {
                return ResourceManager.GetString("Flush", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string FolderOnDisc {
            get {
                return ResourceManager.GetString("FolderOnDisc", resourceCulture);
            }
        }
        
        public static string Folders {
            get {
                return ResourceManager.GetString("Folders", resourceCulture);
            }
        }
        
        public static string Followers {
            get {
                return ResourceManager.GetString("Followers", resourceCulture);
            }
        }
        
        public static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }
        
        public static string FontSizeChanged {
            get {
                return ResourceManager.GetString("FontSizeChanged", resourceCulture);
            }
        }
        
        public static string Force16bit {
            get {
                return ResourceManager.GetString("Force16bit", resourceCulture);
            }
        }
        
        public static string ForceCopyPicturesOnAdd {
            get {
                return ResourceManager.GetString("ForceCopyPicturesOnAdd", resourceCulture);
            }
        }
        
        public static string ForceDownloadInRipper {
            get {
                return ResourceManager.GetString("ForceDownloadInRipper", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string FormatOverview {
            get {
                return ResourceManager.GetString("FormatOverview", resourceCulture);
            }
        }
        
        public static string Formed {
            get {
                return ResourceManager.GetString("Formed", resourceCulture);
            }
        }
        
        public static string FormedBorn {
            get {
                return ResourceManager.GetString("FormedBorn", resourceCulture);
            }
        }
        
        public static string Forums {
            get {
                return ResourceManager.GetString("Forums", resourceCulture);
            }
        }
        
        public static string FourColumns {
            get {
                return ResourceManager.GetString("FourColumns", resourceCulture);
            }
        }
        
        public static string FreeVersionLimit {
            get {
                return ResourceManager.GetString("FreeVersionLimit", resourceCulture);
            }
        }
        
        public static string Freq {
            get {
                return ResourceManager.GetString("Freq", resourceCulture);
            }
        }
        
        public static string Frequency {
            get {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FromEndSp {
            get {
                return ResourceManager.GetString("FromEndSp", resourceCulture);
            }
        }
        
        public static string FromStartSp {
            get {
                return ResourceManager.GetString("FromStartSp", resourceCulture);
            }
        }
        
        public static string FullMatches {
            get {
                return ResourceManager.GetString("FullMatches", resourceCulture);
            }
        }
        
        public static string FullName {
            get {
                return ResourceManager.GetString("FullName", resourceCulture);
            }
        }
        
        public static string FullScreen {
            get {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GeneralPlugins {
            get {
                return ResourceManager.GetString("GeneralPlugins", resourceCulture);
            }
        }
        
        public static string GeneralStatistics {
            get {
                return ResourceManager.GetString("GeneralStatistics", resourceCulture);
            }
        }
        
        public static string GenerateCUEFile {
            get {
                return ResourceManager.GetString("GenerateCUEFile", resourceCulture);
            }
        }
        
        public static string GeneratePgpass {
            get {
                return ResourceManager.GetString("GeneratePgpass", resourceCulture);
            }
        }
        
        public static string Genre {
            get {
                return ResourceManager.GetString("Genre", resourceCulture);
            }
        }
        
        public static string GenreBreakdown {
            get {
                return ResourceManager.GetString("GenreBreakdown", resourceCulture);
            }
        }
        
        public static string GenreInsights {
            get {
                return ResourceManager.GetString("GenreInsights", resourceCulture);
            }
        }
        
        public static string GenreRoot {
            get {
                return ResourceManager.GetString("GenreRoot", resourceCulture);
            }
        }
        
        public static string Genres {
            get {
                return ResourceManager.GetString("Genres", resourceCulture);
            }
        }
        
        public static string GenreSingleLine {
            get {
                return ResourceManager.GetString("GenreSingleLine", resourceCulture);
            }
        }
        
        public static string GenreStyle {
            get {
                return ResourceManager.GetString("GenreStyle", resourceCulture);
            }
        }
        
        public static string GenresView {
            get {
                return ResourceManager.GetString("GenresView", resourceCulture);
            }
        }
        
        public static string GenreView {
            get {
                return ResourceManager.GetString("GenreView", resourceCulture);
            }
        }
        
        public static string GetPremium {
            get {
                return ResourceManager.GetString("GetPremium", resourceCulture);
            }
        }
        
        public static string GetPremiumInformation {
            get {
                return ResourceManager.GetString("GetPremiumInformation", resourceCulture);
            }
        }
        
        public static string Gigabytes {
            get {
                return ResourceManager.GetString("Gigabytes", resourceCulture);
            }
        }
        
        public static string GlobalFilterWindow {
            get {
                return ResourceManager.GetString("GlobalFilterWindow", resourceCulture);
            }
        }
        
        public static string Good {
            get {
                return ResourceManager.GetString("Good", resourceCulture);
            }
        }
        
        public static string GreedyMode {
            get {
                return ResourceManager.GetString("GreedyMode", resourceCulture);
            }
        }
        
        public static string GreedyModeTooltip {
            get {
                return ResourceManager.GetString("GreedyModeTooltip", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string Grouping {
            get {
                return ResourceManager.GetString("Grouping", resourceCulture);
            }
        }
        
        public static string GroupingRoot {
            get {
                return ResourceManager.GetString("GroupingRoot", resourceCulture);
            }
        }
        
        public static string Groupings {
            get {
                return ResourceManager.GetString("Groupings", resourceCulture);
            }
        }
        
        public static string GroupMembers {
            get {
                return ResourceManager.GetString("GroupMembers", resourceCulture);
            }
        }
        
        public static string GroupName {
            get {
                return ResourceManager.GetString("GroupName", resourceCulture);
            }
        }
        
        public static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }
        
        public static string Growing {
            get {
                return ResourceManager.GetString("Growing", resourceCulture);
            }
        }
        
        public static string HarmonicSettingsTitle {
            get {
                return ResourceManager.GetString("HarmonicSettingsTitle", resourceCulture);
            }
        }
        
        public static string HasAcoustId {
            get {
                return ResourceManager.GetString("HasAcoustId", resourceCulture);
            }
        }
        
        public static string HasAlbumReview {
            get {
                return ResourceManager.GetString("HasAlbumReview", resourceCulture);
            }
        }
        
        public static string HasApev2Tag {
            get {
                return ResourceManager.GetString("HasApev2Tag", resourceCulture);
            }
        }
        
        public static string HasBadLeadingData {
            get {
                return ResourceManager.GetString("HasBadLeadingData", resourceCulture);
            }
        }
        
        public static string HasId3v1Tag {
            get {
                return ResourceManager.GetString("HasId3v1Tag", resourceCulture);
            }
        }
        
        public static string HasId3v2Tag {
            get {
                return ResourceManager.GetString("HasId3v2Tag", resourceCulture);
            }
        }
        
        public static string HasIncorrectApicMime {
            get {
                return ResourceManager.GetString("HasIncorrectApicMime", resourceCulture);
            }
        }
        
        public static string HasLyrics {
            get {
                return ResourceManager.GetString("HasLyrics", resourceCulture);
            }
        }
        
        public static string HasLyrics3Tag {
            get {
                return ResourceManager.GetString("HasLyrics3Tag", resourceCulture);
            }
        }
        
        public static string HasPicture {
            get {
                return ResourceManager.GetString("HasPicture", resourceCulture);
            }
        }
        
        public static string HasReview {
            get {
                return ResourceManager.GetString("HasReview", resourceCulture);
            }
        }
        
        public static string HasSyncErrors {
            get {
                return ResourceManager.GetString("HasSyncErrors", resourceCulture);
            }
        }
    }
}
