namespace Helium.App.Languages {
    public partial class Translation {
        
        public static string HeaderDuration {
            get {
                return ResourceManager.GetString("HeaderDuration", resourceCulture);
            }
        }
        
        public static string HeliumRemote {
            get {
                return ResourceManager.GetString("HeliumRemote", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string Hidden {
            get {
                return ResourceManager.GetString("Hidden", resourceCulture);
            }
        }
        
        public static string HideAlbums {
            get {
                return ResourceManager.GetString("HideAlbums", resourceCulture);
            }
        }
        
        public static string HideAutoEnqueue {
            get {
                return ResourceManager.GetString("HideAutoEnqueue", resourceCulture);
            }
        }
        
        public static string HideCastTo {
            get {
                return ResourceManager.GetString("HideCastTo", resourceCulture);
            }
        }
        
        public static string HideControlsOnHover {
            get {
                return ResourceManager.GetString("HideControlsOnHover", resourceCulture);
            }
        }
        
        public static string HideControlsOnHoverEx {
            get {
                return ResourceManager.GetString("HideControlsOnHoverEx", resourceCulture);
            }
        }
        
        public static string HideCrossfade {
            get {
                return ResourceManager.GetString("HideCrossfade", resourceCulture);
            }
        }
        
        public static string HideEqualizer {
            get {
                return ResourceManager.GetString("HideEqualizer", resourceCulture);
            }
        }
        
        public static string HideFiltersInViews {
            get {
                return ResourceManager.GetString("HideFiltersInViews", resourceCulture);
            }
        }
        
        public static string HideOverlaysOnThumbnails {
            get {
                return ResourceManager.GetString("HideOverlaysOnThumbnails", resourceCulture);
            }
        }
        
        public static string HidePq {
            get {
                return ResourceManager.GetString("HidePq", resourceCulture);
            }
        }
        
        public static string HideRepeatPq {
            get {
                return ResourceManager.GetString("HideRepeatPq", resourceCulture);
            }
        }
        
        public static string HideShowAlbum {
            get {
                return ResourceManager.GetString("HideShowAlbum", resourceCulture);
            }
        }
        
        public static string HideShufflePq {
            get {
                return ResourceManager.GetString("HideShufflePq", resourceCulture);
            }
        }
        
        public static string HideSmartPlay {
            get {
                return ResourceManager.GetString("HideSmartPlay", resourceCulture);
            }
        }
        
        public static string HideStyles {
            get {
                return ResourceManager.GetString("HideStyles", resourceCulture);
            }
        }
        
        public static string HideSuggestedAlbums {
            get {
                return ResourceManager.GetString("HideSuggestedAlbums", resourceCulture);
            }
        }
        
        public static string HideSuggestedTracks {
            get {
                return ResourceManager.GetString("HideSuggestedTracks", resourceCulture);
            }
        }
        
        public static string HideTextForColumnsWithIcons {
            get {
                return ResourceManager.GetString("HideTextForColumnsWithIcons", resourceCulture);
            }
        }
        
        public static string HideTooltips {
            get {
                return ResourceManager.GetString("HideTooltips", resourceCulture);
            }
        }
        
        public static string HideUnselected {
            get {
                return ResourceManager.GetString("HideUnselected", resourceCulture);
            }
        }
        
        public static string HideVisualizations {
            get {
                return ResourceManager.GetString("HideVisualizations", resourceCulture);
            }
        }
        
        public static string HideWaveFormMarkers {
            get {
                return ResourceManager.GetString("HideWaveFormMarkers", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string HighestRating {
            get {
                return ResourceManager.GetString("HighestRating", resourceCulture);
            }
        }
        
        public static string HighlyRated {
            get {
                return ResourceManager.GetString("HighlyRated", resourceCulture);
            }
        }
        
        public static string HighQuality {
            get {
                return ResourceManager.GetString("HighQuality", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string HoursListened {
            get {
                return ResourceManager.GetString("HoursListened", resourceCulture);
            }
        }
        
        public static string HoursUnlistened {
            get {
                return ResourceManager.GetString("HoursUnlistened", resourceCulture);
            }
        }
        
        public static string Housekeep {
            get {
                return ResourceManager.GetString("Housekeep", resourceCulture);
            }
        }
        
        public static string HousekeepPaths {
            get {
                return ResourceManager.GetString("HousekeepPaths", resourceCulture);
            }
        }
        
        public static string HowShouldConflictingFilenamesBeHandled {
            get {
                return ResourceManager.GetString("HowShouldConflictingFilenamesBeHandled", resourceCulture);
            }
        }
        
        public static string Id3Tags {
            get {
                return ResourceManager.GetString("Id3Tags", resourceCulture);
            }
        }
        
        public static string Id3v1TagSize {
            get {
                return ResourceManager.GetString("Id3v1TagSize", resourceCulture);
            }
        }
        
        public static string Id3v2TagSize {
            get {
                return ResourceManager.GetString("Id3v2TagSize", resourceCulture);
            }
        }
        
        public static string ImageCacheFolder {
            get {
                return ResourceManager.GetString("ImageCacheFolder", resourceCulture);
            }
        }
        
        public static string ImageDownloading {
            get {
                return ResourceManager.GetString("ImageDownloading", resourceCulture);
            }
        }
        
        public static string Imp11_ImportAlbumPictures {
            get {
                return ResourceManager.GetString("Imp11_ImportAlbumPictures", resourceCulture);
            }
        }
        
        public static string Imp11_ImportArtistPictures {
            get {
                return ResourceManager.GetString("Imp11_ImportArtistPictures", resourceCulture);
            }
        }
        
        public static string Imp11_ImportLabelPictures {
            get {
                return ResourceManager.GetString("Imp11_ImportLabelPictures", resourceCulture);
            }
        }
        
        public static string Imp11_PerformJobsDesc {
            get {
                return ResourceManager.GetString("Imp11_PerformJobsDesc", resourceCulture);
            }
        }
        
        public static string Imp11_SQLCEDesc {
            get {
                return ResourceManager.GetString("Imp11_SQLCEDesc", resourceCulture);
            }
        }
        
        public static string LornevikOnTheWeb {
            get {
                return ResourceManager.GetString("LornevikOnTheWeb", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string Import_DatabaseIsNotEmpty {
            get {
                return ResourceManager.GetString("Import_DatabaseIsNotEmpty", resourceCulture);
            }
        }
        
        public static string Import_InvalidDatabase {
            get {
                return ResourceManager.GetString("Import_InvalidDatabase", resourceCulture);
            }
        }
        
        public static string Import_InvalidNeonDatabase {
            get {
                return ResourceManager.GetString("Import_InvalidNeonDatabase", resourceCulture);
            }
        }
        
        public static string ImportDbProgress1 {
            get {
                return ResourceManager.GetString("ImportDbProgress1", resourceCulture);
            }
        }
        
        public static string ImportDbProgress10 {
            get {
                return ResourceManager.GetString("ImportDbProgress10", resourceCulture);
            }
        }
        
        public static string ImportDbProgress11 {
            get {
                return ResourceManager.GetString("ImportDbProgress11", resourceCulture);
            }
        }
        
        public static string ImportDbProgress12 {
            get {
                return ResourceManager.GetString("ImportDbProgress12", resourceCulture);
            }
        }
        
        public static string ImportDbProgress13 {
            get {
                return ResourceManager.GetString("ImportDbProgress13", resourceCulture);
            }
        }
        
        public static string ImportDbProgress14 {
            get {
                return ResourceManager.GetString("ImportDbProgress14", resourceCulture);
            }
        }
        
        public static string ImportDbProgress15 {
            get {
                return ResourceManager.GetString("ImportDbProgress15", resourceCulture);
            }
        }
        
        public static string ImportDbProgress16 {
            get {
                return ResourceManager.GetString("ImportDbProgress16", resourceCulture);
            }
        }
        
        public static string ImportDbProgress17 {
            get {
                return ResourceManager.GetString("ImportDbProgress17", resourceCulture);
            }
        }
        
        public static string ImportDbProgress18 {
            get {
                return ResourceManager.GetString("ImportDbProgress18", resourceCulture);
            }
        }
        
        public static string ImportDbProgress19 {
            get {
                return ResourceManager.GetString("ImportDbProgress19", resourceCulture);
            }
        }
        
        public static string ImportDbProgress2 {
            get {
                return ResourceManager.GetString("ImportDbProgress2", resourceCulture);
            }
        }
        
        public static string ImportDbProgress20 {
            get {
                return ResourceManager.GetString("ImportDbProgress20", resourceCulture);
            }
        }
        
        public static string ImportDbProgress21 {
            get {
                return ResourceManager.GetString("ImportDbProgress21", resourceCulture);
            }
        }
        
        public static string ImportDbProgress22 {
            get {
                return ResourceManager.GetString("ImportDbProgress22", resourceCulture);
            }
        }
        
        public static string ImportDbProgress23 {
            get {
                return ResourceManager.GetString("ImportDbProgress23", resourceCulture);
            }
        }
        
        public static string ImportDbProgress24 {
            get {
                return ResourceManager.GetString("ImportDbProgress24", resourceCulture);
            }
        }
        
        public static string ImportDbProgress25 {
            get {
                return ResourceManager.GetString("ImportDbProgress25", resourceCulture);
            }
        }
        
        public static string ImportDbProgress25_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress25_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress26 {
            get {
                return ResourceManager.GetString("ImportDbProgress26", resourceCulture);
            }
        }
        
        public static string ImportDbProgress26_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress26_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress27 {
            get {
                return ResourceManager.GetString("ImportDbProgress27", resourceCulture);
            }
        }
        
        public static string ImportDbProgress27_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress27_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress28 {
            get {
                return ResourceManager.GetString("ImportDbProgress28", resourceCulture);
            }
        }
        
        public static string ImportDbProgress28_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress28_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress29_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress29_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress3 {
            get {
                return ResourceManager.GetString("ImportDbProgress3", resourceCulture);
            }
        }
        
        public static string ImportDbProgress30_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress30_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress31_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress31_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress32_Neon {
            get {
                return ResourceManager.GetString("ImportDbProgress32_Neon", resourceCulture);
            }
        }
        
        public static string ImportDbProgress4 {
            get {
                return ResourceManager.GetString("ImportDbProgress4", resourceCulture);
            }
        }
        
        public static string ImportDbProgress5 {
            get {
                return ResourceManager.GetString("ImportDbProgress5", resourceCulture);
            }
        }
        
        public static string ImportDbProgress6 {
            get {
                return ResourceManager.GetString("ImportDbProgress6", resourceCulture);
            }
        }
        
        public static string ImportDbProgress7 {
            get {
                return ResourceManager.GetString("ImportDbProgress7", resourceCulture);
            }
        }
        
        public static string ImportDbProgress8 {
            get {
                return ResourceManager.GetString("ImportDbProgress8", resourceCulture);
            }
        }
        
        public static string ImportDbProgress9 {
            get {
                return ResourceManager.GetString("ImportDbProgress9", resourceCulture);
            }
        }
        
        public static string ImportFromHelium11 {
            get {
                return ResourceManager.GetString("ImportFromHelium11", resourceCulture);
            }
        }
        
        public static string ImportFromHelium11Menu {
            get {
                return ResourceManager.GetString("ImportFromHelium11Menu", resourceCulture);
            }
        }
        
        public static string ImportFromHelium17Menu {
            get {
                return ResourceManager.GetString("ImportFromHelium17Menu", resourceCulture);
            }
        }
        
        public static string ImportFromSpotifyDialog {
            get {
                return ResourceManager.GetString("ImportFromSpotifyDialog", resourceCulture);
            }
        }
        
        public static string ImportHelium11Command {
            get {
                return ResourceManager.GetString("ImportHelium11Command", resourceCulture);
            }
        }
        
        public static string ImportHelium11Db {
            get {
                return ResourceManager.GetString("ImportHelium11Db", resourceCulture);
            }
        }
        
        public static string ImportingData {
            get {
                return ResourceManager.GetString("ImportingData", resourceCulture);
            }
        }
        
        public static string ImportingHelium11Database {
            get {
                return ResourceManager.GetString("ImportingHelium11Database", resourceCulture);
            }
        }
        
        public static string ImportNeonCommand {
            get {
                return ResourceManager.GetString("ImportNeonCommand", resourceCulture);
            }
        }
        
        public static string ImportPlaylists {
            get {
                return ResourceManager.GetString("ImportPlaylists", resourceCulture);
            }
        }
        
        public static string ImportPlaylistsIncomplete {
            get {
                return ResourceManager.GetString("ImportPlaylistsIncomplete", resourceCulture);
            }
        }
        
        public static string ImportPlaylistsSeeLog {
            get {
                return ResourceManager.GetString("ImportPlaylistsSeeLog", resourceCulture);
            }
        }
        
        public static string ImportPlaylistsTracksMatched {
            get {
                return ResourceManager.GetString("ImportPlaylistsTracksMatched", resourceCulture);
            }
        }
        
        public static string ImportSpotify {
            get {
                return ResourceManager.GetString("ImportSpotify", resourceCulture);
            }
        }
        
        public static string IncludeDuration {
            get {
                return ResourceManager.GetString("IncludeDuration", resourceCulture);
            }
        }
        
        public static string IncludeOrphandArtistsInDetails {
            get {
                return ResourceManager.GetString("IncludeOrphandArtistsInDetails", resourceCulture);
            }
        }
        
        public static string IncludeRemixesInAllTracks {
            get {
                return ResourceManager.GetString("IncludeRemixesInAllTracks", resourceCulture);
            }
        }
        
        public static string IncorrectVbrHeader {
            get {
                return ResourceManager.GetString("IncorrectVbrHeader", resourceCulture);
            }
        }
        
        public static string InFirewall {
            get {
                return ResourceManager.GetString("InFirewall", resourceCulture);
            }
        }
        
        public static string InfluencedBy {
            get {
                return ResourceManager.GetString("InfluencedBy", resourceCulture);
            }
        }
        
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string Initializing {
            get {
                return ResourceManager.GetString("Initializing", resourceCulture);
            }
        }
        
        public static string InitialKey {
            get {
                return ResourceManager.GetString("InitialKey", resourceCulture);
            }
        }
        
        public static string InLibrary {
            get {
                return ResourceManager.GetString("InLibrary", resourceCulture);
            }
        }
        
        public static string InPlaylists {
            get {
                return ResourceManager.GetString("InPlaylists", resourceCulture);
            }
        }
        
        public static string Input {
            get {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        public static string InsertField {
            get {
                return ResourceManager.GetString("InsertField", resourceCulture);
            }
        }
        
        public static string InsightBackground {
            get {
                return ResourceManager.GetString("InsightBackground", resourceCulture);
            }
        }
        
        public static string Insights {
            get {
                return ResourceManager.GetString("Insights", resourceCulture);
            }
        }
        
        public static string InsightsCreditedMusicians {
            get {
                return ResourceManager.GetString("InsightsCreditedMusicians", resourceCulture);
            }
        }
        
        public static string InsightsCreditedOn {
            get {
                return ResourceManager.GetString("InsightsCreditedOn", resourceCulture);
            }
        }
        
        public static string InsightsCreditedProduction {
            get {
                return ResourceManager.GetString("InsightsCreditedProduction", resourceCulture);
            }
        }
        
        public static string InsightsSharedTracks {
            get {
                return ResourceManager.GetString("InsightsSharedTracks", resourceCulture);
            }
        }
        
        public static string InTheLast {
            get {
                return ResourceManager.GetString("InTheLast", resourceCulture);
            }
        }
        
        public static string InvalidDatabaseName {
            get {
                return ResourceManager.GetString("InvalidDatabaseName", resourceCulture);
            }
        }
        
        public static string InvalidDataEntered {
            get {
                return ResourceManager.GetString("InvalidDataEntered", resourceCulture);
            }
        }
        
        public static string InvolvedPeoples {
            get {
                return ResourceManager.GetString("InvolvedPeoples", resourceCulture);
            }
        }
        
        public static string IsArtist {
            get {
                return ResourceManager.GetString("IsArtist", resourceCulture);
            }
        }
        
        public static string IsFavourite {
            get {
                return ResourceManager.GetString("IsFavourite", resourceCulture);
            }
        }
        
        public static string IsFavouriteAlbum {
            get {
                return ResourceManager.GetString("IsFavouriteAlbum", resourceCulture);
            }
        }
        
        public static string IsFavouriteArtist {
            get {
                return ResourceManager.GetString("IsFavouriteArtist", resourceCulture);
            }
        }
        
        public static string IsFavouriteTrack {
            get {
                return ResourceManager.GetString("IsFavouriteTrack", resourceCulture);
            }
        }
        
        public static string IsGroup {
            get {
                return ResourceManager.GetString("IsGroup", resourceCulture);
            }
        }
        
        public static string IsPublic {
            get {
                return ResourceManager.GetString("IsPublic", resourceCulture);
            }
        }
        
        public static string Isrc {
            get {
                return ResourceManager.GetString("Isrc", resourceCulture);
            }
        }
        
        public static string IsRegExp {
            get {
                return ResourceManager.GetString("IsRegExp", resourceCulture);
            }
        }
        
        public static string IsSelected {
            get {
                return ResourceManager.GetString("IsSelected", resourceCulture);
            }
        }
        
        public static string IsSeparator {
            get {
                return ResourceManager.GetString("IsSeparator", resourceCulture);
            }
        }
        
        public static string IsSingleArtist {
            get {
                return ResourceManager.GetString("IsSingleArtist", resourceCulture);
            }
        }
        
        public static string IsVariableBitrate {
            get {
                return ResourceManager.GetString("IsVariableBitrate", resourceCulture);
            }
        }
        
        public static string IsVBR {
            get {
                return ResourceManager.GetString("IsVBR", resourceCulture);
            }
        }
        
        public static string IsVBRButNotDetected {
            get {
                return ResourceManager.GetString("IsVBRButNotDetected", resourceCulture);
            }
        }
        
        public static string Italic {
            get {
                return ResourceManager.GetString("Italic", resourceCulture);
            }
        }
        
        public static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }
        
        public static string Iterator {
            get {
                return ResourceManager.GetString("Iterator", resourceCulture);
            }
        }
        
        public static string Join {
            get {
                return ResourceManager.GetString("Join", resourceCulture);
            }
        }
        
        public static string JoinerHelpText {
            get {
                return ResourceManager.GetString("JoinerHelpText", resourceCulture);
            }
        }
        
        public static string JoinerTitleHelper {
            get {
                return ResourceManager.GetString("JoinerTitleHelper", resourceCulture);
            }
        }
        
        public static string JoinerWindow {
            get {
                return ResourceManager.GetString("JoinerWindow", resourceCulture);
            }
        }
        
        public static string JoinFiles {
            get {
                return ResourceManager.GetString("JoinFiles", resourceCulture);
            }
        }
        
        public static string JsScript {
            get {
                return ResourceManager.GetString("JsScript", resourceCulture);
            }
        }
        
        public static string Keep {
            get {
                return ResourceManager.GetString("Keep", resourceCulture);
            }
        }
        
        public static string KeepRecommended {
            get {
                return ResourceManager.GetString("KeepRecommended", resourceCulture);
            }
        }
        
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        public static string KeyMix {
            get {
                return ResourceManager.GetString("KeyMix", resourceCulture);
            }
        }
        
        public static string Kpi_Active {
            get {
                return ResourceManager.GetString("Kpi_Active", resourceCulture);
            }
        }
        
        public static string Kpi_Added {
            get {
                return ResourceManager.GetString("Kpi_Added", resourceCulture);
            }
        }
        
        public static string Kpi_Album {
            get {
                return ResourceManager.GetString("Kpi_Album", resourceCulture);
            }
        }
        
        public static string Kpi_Albums {
            get {
                return ResourceManager.GetString("Kpi_Albums", resourceCulture);
            }
        }
        
        public static string Kpi_All {
            get {
                return ResourceManager.GetString("Kpi_All", resourceCulture);
            }
        }
        
        public static string Kpi_Artists {
            get {
                return ResourceManager.GetString("Kpi_Artists", resourceCulture);
            }
        }
        
        public static string Kpi_Collection {
            get {
                return ResourceManager.GetString("Kpi_Collection", resourceCulture);
            }
        }
        
        public static string Kpi_Common {
            get {
                return ResourceManager.GetString("Kpi_Common", resourceCulture);
            }
        }
        
        public static string Kpi_Countries {
            get {
                return ResourceManager.GetString("Kpi_Countries", resourceCulture);
            }
        }
        
        public static string Kpi_Decade {
            get {
                return ResourceManager.GetString("Kpi_Decade", resourceCulture);
            }
        }
        
        public static string Kpi_Discography {
            get {
                return ResourceManager.GetString("Kpi_Discography", resourceCulture);
            }
        }
        
        public static string Kpi_Discover {
            get {
                return ResourceManager.GetString("Kpi_Discover", resourceCulture);
            }
        }
        
        public static string Kpi_Distinct {
            get {
                return ResourceManager.GetString("Kpi_Distinct", resourceCulture);
            }
        }
        
        public static string Kpi_Events {
            get {
                return ResourceManager.GetString("Kpi_Events", resourceCulture);
            }
        }
        
        public static string Kpi_ForYou {
            get {
                return ResourceManager.GetString("Kpi_ForYou", resourceCulture);
            }
        }
        
        public static string Kpi_Genres {
            get {
                return ResourceManager.GetString("Kpi_Genres", resourceCulture);
            }
        }
        
        public static string Kpi_Heard {
            get {
                return ResourceManager.GetString("Kpi_Heard", resourceCulture);
            }
        }
        
        public static string Kpi_Hearted {
            get {
                return ResourceManager.GetString("Kpi_Hearted", resourceCulture);
            }
        }
        
        public static string Kpi_Highlights {
            get {
                return ResourceManager.GetString("Kpi_Highlights", resourceCulture);
            }
        }
        
        public static string Kpi_In {
            get {
                return ResourceManager.GetString("Kpi_In", resourceCulture);
            }
        }
        
        public static string Kpi_InLibrary {
            get {
                return ResourceManager.GetString("Kpi_InLibrary", resourceCulture);
            }
        }
        
        public static string Kpi_Length {
            get {
                return ResourceManager.GetString("Kpi_Length", resourceCulture);
            }
        }
        
        public static string Kpi_Library {
            get {
                return ResourceManager.GetString("Kpi_Library", resourceCulture);
            }
        }
        
        public static string Kpi_Linked {
            get {
                return ResourceManager.GetString("Kpi_Linked", resourceCulture);
            }
        }
        
        public static string Kpi_Listened {
            get {
                return ResourceManager.GetString("Kpi_Listened", resourceCulture);
            }
        }
        
        public static string Kpi_Loved {
            get {
                return ResourceManager.GetString("Kpi_Loved", resourceCulture);
            }
        }
        
        public static string Kpi_Month {
            get {
                return ResourceManager.GetString("Kpi_Month", resourceCulture);
            }
        }
        
        public static string Kpi_Most {
            get {
                return ResourceManager.GetString("Kpi_Most", resourceCulture);
            }
        }
        
        public static string Kpi_Music {
            get {
                return ResourceManager.GetString("Kpi_Music", resourceCulture);
            }
        }
        
        public static string Kpi_Never {
            get {
                return ResourceManager.GetString("Kpi_Never", resourceCulture);
            }
        }
        
        public static string Kpi_NotPlayed {
            get {
                return ResourceManager.GetString("Kpi_NotPlayed", resourceCulture);
            }
        }
        
        public static string Kpi_Of {
            get {
                return ResourceManager.GetString("Kpi_Of", resourceCulture);
            }
        }
        
        public static string Kpi_OnThis {
            get {
                return ResourceManager.GetString("Kpi_OnThis", resourceCulture);
            }
        }
        
        public static string Kpi_Origin {
            get {
                return ResourceManager.GetString("Kpi_Origin", resourceCulture);
            }
        }
        
        public static string Kpi_Peak {
            get {
                return ResourceManager.GetString("Kpi_Peak", resourceCulture);
            }
        }
        
        public static string Kpi_Personal {
            get {
                return ResourceManager.GetString("Kpi_Personal", resourceCulture);
            }
        }
        
        public static string Kpi_Play {
            get {
                return ResourceManager.GetString("Kpi_Play", resourceCulture);
            }
        }
        
        public static string Kpi_Played {
            get {
                return ResourceManager.GetString("Kpi_Played", resourceCulture);
            }
        }
        
        public static string Kpi_Rated {
            get {
                return ResourceManager.GetString("Kpi_Rated", resourceCulture);
            }
        }
        
        public static string Kpi_This {
            get {
                return ResourceManager.GetString("Kpi_This", resourceCulture);
            }
        }
        
        public static string Kpi_ThisGenre {
            get {
                return ResourceManager.GetString("Kpi_ThisGenre", resourceCulture);
            }
        }
        
        public static string Kpi_ThisMonth {
            get {
                return ResourceManager.GetString("Kpi_ThisMonth", resourceCulture);
            }
        }
        
        public static string Kpi_ThisYear {
            get {
                return ResourceManager.GetString("Kpi_ThisYear", resourceCulture);
            }
        }
        
        public static string Kpi_Time {
            get {
                return ResourceManager.GetString("Kpi_Time", resourceCulture);
            }
        }
        
        public static string Kpi_To {
            get {
                return ResourceManager.GetString("Kpi_To", resourceCulture);
            }
        }
        
        public static string Kpi_Total {
            get {
                return ResourceManager.GetString("Kpi_Total", resourceCulture);
            }
        }
        
        public static string Kpi_Tracks {
            get {
                return ResourceManager.GetString("Kpi_Tracks", resourceCulture);
            }
        }
        
        public static string Kpi_Waiting {
            get {
                return ResourceManager.GetString("Kpi_Waiting", resourceCulture);
            }
        }
        
        public static string Kpi_Years {
            get {
                return ResourceManager.GetString("Kpi_Years", resourceCulture);
            }
        }
        
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        public static string LabelCountries {
            get {
                return ResourceManager.GetString("LabelCountries", resourceCulture);
            }
        }
        
        public static string LabelDetails {
            get {
                return ResourceManager.GetString("LabelDetails", resourceCulture);
            }
        }
        
        public static string LabelInsights {
            get {
                return ResourceManager.GetString("LabelInsights", resourceCulture);
            }
        }
        
        public static string LabelPicturePath {
            get {
                return ResourceManager.GetString("LabelPicturePath", resourceCulture);
            }
        }
        
        public static string Labels {
            get {
                return ResourceManager.GetString("Labels", resourceCulture);
            }
        }
        
        public static string LabelsBreakdown {
            get {
                return ResourceManager.GetString("LabelsBreakdown", resourceCulture);
            }
        }
        
        public static string LabelsByCountry {
            get {
                return ResourceManager.GetString("LabelsByCountry", resourceCulture);
            }
        }
        
        public static string LabelsByEra {
            get {
                return ResourceManager.GetString("LabelsByEra", resourceCulture);
            }
        }
        
        public static string LabelsLower {
            get {
                return ResourceManager.GetString("LabelsLower", resourceCulture);
            }
        }
        
        public static string LabelsRoot {
            get {
                return ResourceManager.GetString("LabelsRoot", resourceCulture);
            }
        }
        
        public static string LabelsView {
            get {
                return ResourceManager.GetString("LabelsView", resourceCulture);
            }
        }
        
        public static string LabelUrl {
            get {
                return ResourceManager.GetString("LabelUrl", resourceCulture);
            }
        }
        
        public static string LabelView {
            get {
                return ResourceManager.GetString("LabelView", resourceCulture);
            }
        }
        
        public static string LangChanged {
            get {
                return ResourceManager.GetString("LangChanged", resourceCulture);
            }
        }
        
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        public static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }
        
        public static string Last90Days {
            get {
                return ResourceManager.GetString("Last90Days", resourceCulture);
            }
        }
        
        public static string LastFm {
            get {
                return ResourceManager.GetString("LastFm", resourceCulture);
            }
        }
        
        public static string LastFm_Completed {
            get {
                return ResourceManager.GetString("LastFm_Completed", resourceCulture);
            }
        }
        
        public static string LastFm_Grant {
            get {
                return ResourceManager.GetString("LastFm_Grant", resourceCulture);
            }
        }
        
        public static string LastFm_NeedToRegister {
            get {
                return ResourceManager.GetString("LastFm_NeedToRegister", resourceCulture);
            }
        }
        
        public static string LastModified {
            get {
                return ResourceManager.GetString("LastModified", resourceCulture);
            }
        }
        
        public static string LastPlayed {
            get {
                return ResourceManager.GetString("LastPlayed", resourceCulture);
            }
        }
        
        public static string LastPlayedTime {
            get {
                return ResourceManager.GetString("LastPlayedTime", resourceCulture);
            }
        }
        
        public static string LastThirtyDaysPlays {
            get {
                return ResourceManager.GetString("LastThirtyDaysPlays", resourceCulture);
            }
        }
        
        public static string LeadingSilence {
            get {
                return ResourceManager.GetString("LeadingSilence", resourceCulture);
            }
        }
        
        public static string LeastPlayed {
            get {
                return ResourceManager.GetString("LeastPlayed", resourceCulture);
            }
        }
        
        public static string LeastRecentlyAdded {
            get {
                return ResourceManager.GetString("LeastRecentlyAdded", resourceCulture);
            }
        }
        
        public static string LeastRecentlyPlayed {
            get {
                return ResourceManager.GetString("LeastRecentlyPlayed", resourceCulture);
            }
        }
        
        public static string Library {
            get {
                return ResourceManager.GetString("Library", resourceCulture);
            }
        }
        
        public static string Library_CannotConnect {
            get {
                return ResourceManager.GetString("Library_CannotConnect", resourceCulture);
            }
        }
        
        public static string Library_CannotOverwriteActive {
            get {
                return ResourceManager.GetString("Library_CannotOverwriteActive", resourceCulture);
            }
        }
        
        public static string Library_DatabaseAlreadyActive {
            get {
                return ResourceManager.GetString("Library_DatabaseAlreadyActive", resourceCulture);
            }
        }
        
        public static string Library_DatabaseConnected {
            get {
                return ResourceManager.GetString("Library_DatabaseConnected", resourceCulture);
            }
        }
        
        public static string Library_DatabaseImported {
            get {
                return ResourceManager.GetString("Library_DatabaseImported", resourceCulture);
            }
        }
        
        public static string Library_DatabaseTooOld {
            get {
                return ResourceManager.GetString("Library_DatabaseTooOld", resourceCulture);
            }
        }
        
        public static string Library_InvalidDatabase {
            get {
                return ResourceManager.GetString("Library_InvalidDatabase", resourceCulture);
            }
        }
        
        public static string Library_LibraryImported {
            get {
                return ResourceManager.GetString("Library_LibraryImported", resourceCulture);
            }
        }
    }
}
