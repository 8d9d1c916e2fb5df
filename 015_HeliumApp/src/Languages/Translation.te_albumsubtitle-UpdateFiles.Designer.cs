namespace Helium.App.Languages {
    
    public partial class Translation {

        public static string te_albumsubtitle {
            get {
                return ResourceManager.GetString("te_albumsubtitle", resourceCulture);
            }
        }

        public static string te_albumversion {
            get {
                return ResourceManager.GetString("te_albumversion", resourceCulture);
            }
        }

        public static string te_artist {
            get {
                return ResourceManager.GetString("te_artist", resourceCulture);
            }
        }

        public static string te_artistsortorder {
            get {
                return ResourceManager.GetString("te_artistsortorder", resourceCulture);
            }
        }

        public static string te_artisturl {
            get {
                return ResourceManager.GetString("te_artisturl", resourceCulture);
            }
        }

        public static string te_audiofileurl {
            get {
                return ResourceManager.GetString("te_audiofileurl", resourceCulture);
            }
        }

        public static string te_bandorch {
            get {
                return ResourceManager.GetString("te_bandorch", resourceCulture);
            }
        }

        public static string te_biography {
            get {
                return ResourceManager.GetString("te_biography", resourceCulture);
            }
        }

        public static string te_blank {
            get {
                return ResourceManager.GetString("te_blank", resourceCulture);
            }
        }

        public static string te_bpm {
            get {
                return ResourceManager.GetString("te_bpm", resourceCulture);
            }
        }

        public static string te_buycdurl {
            get {
                return ResourceManager.GetString("te_buycdurl", resourceCulture);
            }
        }

        public static string te_catalognumber {
            get {
                return ResourceManager.GetString("te_catalognumber", resourceCulture);
            }
        }

        public static string te_composer {
            get {
                return ResourceManager.GetString("te_composer", resourceCulture);
            }
        }

        public static string te_conductor {
            get {
                return ResourceManager.GetString("te_conductor", resourceCulture);
            }
        }

        public static string te_copyright {
            get {
                return ResourceManager.GetString("te_copyright", resourceCulture);
            }
        }

        public static string te_currentcd {
            get {
                return ResourceManager.GetString("te_currentcd", resourceCulture);
            }
        }

        public static string te_currenttrack {
            get {
                return ResourceManager.GetString("te_currenttrack", resourceCulture);
            }
        }

        public static string te_custom1 {
            get {
                return ResourceManager.GetString("te_custom1", resourceCulture);
            }
        }

        public static string te_custom10 {
            get {
                return ResourceManager.GetString("te_custom10", resourceCulture);
            }
        }

        public static string te_custom2 {
            get {
                return ResourceManager.GetString("te_custom2", resourceCulture);
            }
        }

        public static string te_custom3 {
            get {
                return ResourceManager.GetString("te_custom3", resourceCulture);
            }
        }

        public static string te_custom4 {
            get {
                return ResourceManager.GetString("te_custom4", resourceCulture);
            }
        }

        public static string te_custom5 {
            get {
                return ResourceManager.GetString("te_custom5", resourceCulture);
            }
        }

        public static string te_custom6 {
            get {
                return ResourceManager.GetString("te_custom6", resourceCulture);
            }
        }

        public static string te_custom7 {
            get {
                return ResourceManager.GetString("te_custom7", resourceCulture);
            }
        }

        public static string te_custom8 {
            get {
                return ResourceManager.GetString("te_custom8", resourceCulture);
            }
        }

        public static string te_custom9 {
            get {
                return ResourceManager.GetString("te_custom9", resourceCulture);
            }
        }

        public static string te_encodedby {
            get {
                return ResourceManager.GetString("te_encodedby", resourceCulture);
            }
        }

        public static string te_fileowner {
            get {
                return ResourceManager.GetString("te_fileowner", resourceCulture);
            }
        }

        public static string te_genre {
            get {
                return ResourceManager.GetString("te_genre", resourceCulture);
            }
        }

        public static string te_grouping {
            get {
                return ResourceManager.GetString("te_grouping", resourceCulture);
            }
        }

        public static string te_initialkey {
            get {
                return ResourceManager.GetString("te_initialkey", resourceCulture);
            }
        }

        public static string te_ipls {
            get {
                return ResourceManager.GetString("te_ipls", resourceCulture);
            }
        }

        public static string te_isrc {
            get {
                return ResourceManager.GetString("te_isrc", resourceCulture);
            }
        }

        public static string te_label {
            get {
                return ResourceManager.GetString("te_label", resourceCulture);
            }
        }

        public static string te_labelurl {
            get {
                return ResourceManager.GetString("te_labelurl", resourceCulture);
            }
        }

        public static string te_language {
            get {
                return ResourceManager.GetString("te_language", resourceCulture);
            }
        }

        public static string te_lyricist {
            get {
                return ResourceManager.GetString("te_lyricist", resourceCulture);
            }
        }

        public static string te_lyrics {
            get {
                return ResourceManager.GetString("te_lyrics", resourceCulture);
            }
        }

        public static string te_mcl {
            get {
                return ResourceManager.GetString("te_mcl", resourceCulture);
            }
        }

        public static string te_media {
            get {
                return ResourceManager.GetString("te_media", resourceCulture);
            }
        }

        public static string te_mood {
            get {
                return ResourceManager.GetString("te_mood", resourceCulture);
            }
        }

        public static string te_multiplecomments {
            get {
                return ResourceManager.GetString("te_multiplecomments", resourceCulture);
            }
        }

        public static string te_orgartist {
            get {
                return ResourceManager.GetString("te_orgartist", resourceCulture);
            }
        }

        public static string te_orgfilename {
            get {
                return ResourceManager.GetString("te_orgfilename", resourceCulture);
            }
        }

        public static string te_orglyricist {
            get {
                return ResourceManager.GetString("te_orglyricist", resourceCulture);
            }
        }

        public static string te_orgtitle {
            get {
                return ResourceManager.GetString("te_orgtitle", resourceCulture);
            }
        }

        public static string te_orgyear {
            get {
                return ResourceManager.GetString("te_orgyear", resourceCulture);
            }
        }

        public static string te_partofseries {
            get {
                return ResourceManager.GetString("te_partofseries", resourceCulture);
            }
        }

        public static string te_pictures {
            get {
                return ResourceManager.GetString("te_pictures", resourceCulture);
            }
        }

        public static string te_popularity {
            get {
                return ResourceManager.GetString("te_popularity", resourceCulture);
            }
        }

        public static string te_preference {
            get {
                return ResourceManager.GetString("te_preference", resourceCulture);
            }
        }

        public static string te_produced {
            get {
                return ResourceManager.GetString("te_produced", resourceCulture);
            }
        }

        public static string te_quality {
            get {
                return ResourceManager.GetString("te_quality", resourceCulture);
            }
        }

        public static string te_radiourl {
            get {
                return ResourceManager.GetString("te_radiourl", resourceCulture);
            }
        }

        public static string te_rating {
            get {
                return ResourceManager.GetString("te_rating", resourceCulture);
            }
        }

        public static string te_recordingyear {
            get {
                return ResourceManager.GetString("te_recordingyear", resourceCulture);
            }
        }

        public static string te_releasetype {
            get {
                return ResourceManager.GetString("te_releasetype", resourceCulture);
            }
        }

        public static string te_releaseyear {
            get {
                return ResourceManager.GetString("te_releaseyear", resourceCulture);
            }
        }

        public static string te_remix {
            get {
                return ResourceManager.GetString("te_remix", resourceCulture);
            }
        }

        public static string te_singlecomment {
            get {
                return ResourceManager.GetString("te_singlecomment", resourceCulture);
            }
        }

        public static string te_situation {
            get {
                return ResourceManager.GetString("te_situation", resourceCulture);
            }
        }

        public static string te_softwaresettings {
            get {
                return ResourceManager.GetString("te_softwaresettings", resourceCulture);
            }
        }

        public static string te_studio {
            get {
                return ResourceManager.GetString("te_studio", resourceCulture);
            }
        }

        public static string te_subtitle {
            get {
                return ResourceManager.GetString("te_subtitle", resourceCulture);
            }
        }

        public static string te_temperature {
            get {
                return ResourceManager.GetString("te_temperature", resourceCulture);
            }
        }

        public static string te_tempo {
            get {
                return ResourceManager.GetString("te_tempo", resourceCulture);
            }
        }

        public static string te_title {
            get {
                return ResourceManager.GetString("te_title", resourceCulture);
            }
        }

        public static string te_titlesortorder {
            get {
                return ResourceManager.GetString("te_titlesortorder", resourceCulture);
            }
        }

        public static string te_totalcds {
            get {
                return ResourceManager.GetString("te_totalcds", resourceCulture);
            }
        }

        public static string te_totaltracks {
            get {
                return ResourceManager.GetString("te_totaltracks", resourceCulture);
            }
        }

        public static string te_txxx {
            get {
                return ResourceManager.GetString("te_txxx", resourceCulture);
            }
        }

        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string TemperatureModel {
            get {
                return ResourceManager.GetString("TemperatureModel", resourceCulture);
            }
        }
        
        public static string TemperatureModelActive {
            get {
                return ResourceManager.GetString("TemperatureModelActive", resourceCulture);
            }
        }
        
        public static string TemperatureModelReset {
            get {
                return ResourceManager.GetString("TemperatureModelReset", resourceCulture);
            }
        }
        
        public static string TemperatureModelResetButton {
            get {
                return ResourceManager.GetString("TemperatureModelResetButton", resourceCulture);
            }
        }
        
        public static string TemperatureModelResetDesc {
            get {
                return ResourceManager.GetString("TemperatureModelResetDesc", resourceCulture);
            }
        }
        
        public static string TemperatureModelRetrain {
            get {
                return ResourceManager.GetString("TemperatureModelRetrain", resourceCulture);
            }
        }
        
        public static string TemperatureModelRetrainButton {
            get {
                return ResourceManager.GetString("TemperatureModelRetrainButton", resourceCulture);
            }
        }
        
        public static string TemperatureModelRetrainDesc {
            get {
                return ResourceManager.GetString("TemperatureModelRetrainDesc", resourceCulture);
            }
        }
        
        public static string Template {
            get {
                return ResourceManager.GetString("Template", resourceCulture);
            }
        }
        
        public static string TemplateExistsOverwrite {
            get {
                return ResourceManager.GetString("TemplateExistsOverwrite", resourceCulture);
            }
        }
        
        public static string TemplateNameEmpty {
            get {
                return ResourceManager.GetString("TemplateNameEmpty", resourceCulture);
            }
        }
        
        public static string Tempo {
            get {
                return ResourceManager.GetString("Tempo", resourceCulture);
            }
        }
        
        public static string TempoRoot {
            get {
                return ResourceManager.GetString("TempoRoot", resourceCulture);
            }
        }
        
        public static string TheActiveDatabaseCannotBeDeleted {
            get {
                return ResourceManager.GetString("TheActiveDatabaseCannotBeDeleted", resourceCulture);
            }
        }
        
        public static string TheActiveDatabaseIsNotEmpty {
            get {
                return ResourceManager.GetString("TheActiveDatabaseIsNotEmpty", resourceCulture);
            }
        }
        
        public static string TheActiveUserCannotBeRemoved {
            get {
                return ResourceManager.GetString("TheActiveUserCannotBeRemoved", resourceCulture);
            }
        }
        
        public static string TheaterMode {
            get {
                return ResourceManager.GetString("TheaterMode", resourceCulture);
            }
        }
        
        public static string TheDefaultUserCannotBeRemoved {
            get {
                return ResourceManager.GetString("TheDefaultUserCannotBeRemoved", resourceCulture);
            }
        }
        
        public static string Theme {
            get {
                return ResourceManager.GetString("Theme", resourceCulture);
            }
        }
        
        public static string ThemeChanged {
            get {
                return ResourceManager.GetString("ThemeChanged", resourceCulture);
            }
        }
        
        public static string ThemeDefaultDark {
            get {
                return ResourceManager.GetString("ThemeDefaultDark", resourceCulture);
            }
        }
        
        public static string ThemeDefaultLight {
            get {
                return ResourceManager.GetString("ThemeDefaultLight", resourceCulture);
            }
        }
        
        public static string ThemeWarmDark {
            get {
                return ResourceManager.GetString("ThemeWarmDark", resourceCulture);
            }
        }
        
        public static string ThemeWarmLight {
            get {
                return ResourceManager.GetString("ThemeWarmLight", resourceCulture);
            }
        }
        
        public static string ThenBy {
            get {
                return ResourceManager.GetString("ThenBy", resourceCulture);
            }
        }
        
        public static string ThereAreErrors {
            get {
                return ResourceManager.GetString("ThereAreErrors", resourceCulture);
            }
        }
        
        public static string ThereAreRenameErrors {
            get {
                return ResourceManager.GetString("ThereAreRenameErrors", resourceCulture);
            }
        }
        
        public static string ThreeColumns {
            get {
                return ResourceManager.GetString("ThreeColumns", resourceCulture);
            }
        }
        
        public static string ThumbnailAspectRatio {
            get {
                return ResourceManager.GetString("ThumbnailAspectRatio", resourceCulture);
            }
        }
        
        public static string ThumbnailRatioChanged {
            get {
                return ResourceManager.GetString("ThumbnailRatioChanged", resourceCulture);
            }
        }
        
        public static string Thumbnails {
            get {
                return ResourceManager.GetString("Thumbnails", resourceCulture);
            }
        }
        
        public static string ThumbnailSize {
            get {
                return ResourceManager.GetString("ThumbnailSize", resourceCulture);
            }
        }
        
        public static string ThumbnailSizeChanged {
            get {
                return ResourceManager.GetString("ThumbnailSizeChanged", resourceCulture);
            }
        }
        
        public static string TileByX {
            get {
                return ResourceManager.GetString("TileByX", resourceCulture);
            }
        }
        
        public static string TileByXy {
            get {
                return ResourceManager.GetString("TileByXy", resourceCulture);
            }
        }
        
        public static string TileHalf {
            get {
                return ResourceManager.GetString("TileHalf", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeOffset {
            get {
                return ResourceManager.GetString("TimeOffset", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string TitleFirstLetter {
            get {
                return ResourceManager.GetString("TitleFirstLetter", resourceCulture);
            }
        }
        
        public static string TitleRoot {
            get {
                return ResourceManager.GetString("TitleRoot", resourceCulture);
            }
        }
        
        public static string Titles {
            get {
                return ResourceManager.GetString("Titles", resourceCulture);
            }
        }
        
        public static string TitleSortOrder {
            get {
                return ResourceManager.GetString("TitleSortOrder", resourceCulture);
            }
        }
        
        public static string TL_Ambient {
            get {
                return ResourceManager.GetString("TL_Ambient", resourceCulture);
            }
        }
        
        public static string TL_Chillout {
            get {
                return ResourceManager.GetString("TL_Chillout", resourceCulture);
            }
        }
        
        public static string TL_Downtempo {
            get {
                return ResourceManager.GetString("TL_Downtempo", resourceCulture);
            }
        }
        
        public static string TL_Energetic {
            get {
                return ResourceManager.GetString("TL_Energetic", resourceCulture);
            }
        }
        
        public static string TL_FullParty {
            get {
                return ResourceManager.GetString("TL_FullParty", resourceCulture);
            }
        }
        
        public static string TL_Groovy {
            get {
                return ResourceManager.GetString("TL_Groovy", resourceCulture);
            }
        }
        
        public static string TL_Intense {
            get {
                return ResourceManager.GetString("TL_Intense", resourceCulture);
            }
        }
        
        public static string TL_LaidBack {
            get {
                return ResourceManager.GetString("TL_LaidBack", resourceCulture);
            }
        }
        
        public static string TL_PeakTime {
            get {
                return ResourceManager.GetString("TL_PeakTime", resourceCulture);
            }
        }
        
        public static string TL_Uptempo {
            get {
                return ResourceManager.GetString("TL_Uptempo", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string ToggleAutoIncTracks {
            get {
                return ResourceManager.GetString("ToggleAutoIncTracks", resourceCulture);
            }
        }
        
        public static string ToggleAutoSetTotalTracks {
            get {
                return ResourceManager.GetString("ToggleAutoSetTotalTracks", resourceCulture);
            }
        }
        
        public static string ToggleAutoSort {
            get {
                return ResourceManager.GetString("ToggleAutoSort", resourceCulture);
            }
        }
        
        public static string ToggleCapitalizer {
            get {
                return ResourceManager.GetString("ToggleCapitalizer", resourceCulture);
            }
        }
        
        public static string ToggleColumnFilters {
            get {
                return ResourceManager.GetString("ToggleColumnFilters", resourceCulture);
            }
        }
        
        public static string ToggleEditMode {
            get {
                return ResourceManager.GetString("ToggleEditMode", resourceCulture);
            }
        }
        
        public static string ToggleEq {
            get {
                return ResourceManager.GetString("ToggleEq", resourceCulture);
            }
        }
        
        public static string ToggleFullscreen {
            get {
                return ResourceManager.GetString("ToggleFullscreen", resourceCulture);
            }
        }
        
        public static string ToggleGraphicPositionBar {
            get {
                return ResourceManager.GetString("ToggleGraphicPositionBar", resourceCulture);
            }
        }
        
        public static string ToggleLock {
            get {
                return ResourceManager.GetString("ToggleLock", resourceCulture);
            }
        }
        
        public static string ToggleLyrics {
            get {
                return ResourceManager.GetString("ToggleLyrics", resourceCulture);
            }
        }
        
        public static string ToggleMultiSelectMenu {
            get {
                return ResourceManager.GetString("ToggleMultiSelectMenu", resourceCulture);
            }
        }
        
        public static string ToggleNavigationPane {
            get {
                return ResourceManager.GetString("ToggleNavigationPane", resourceCulture);
            }
        }
        
        public static string ToggleNavigationPaneWidth {
            get {
                return ResourceManager.GetString("ToggleNavigationPaneWidth", resourceCulture);
            }
        }
        
        public static string TogglePreview {
            get {
                return ResourceManager.GetString("TogglePreview", resourceCulture);
            }
        }
        
        public static string ToggleShare {
            get {
                return ResourceManager.GetString("ToggleShare", resourceCulture);
            }
        }
        
        public static string ToggleVisualizations {
            get {
                return ResourceManager.GetString("ToggleVisualizations", resourceCulture);
            }
        }
        
        public static string ToLarge {
            get {
                return ResourceManager.GetString("ToLarge", resourceCulture);
            }
        }
        
        public static string Toolbar {
            get {
                return ResourceManager.GetString("Toolbar", resourceCulture);
            }
        }
        
        public static string ToolbarDockBottom {
            get {
                return ResourceManager.GetString("ToolbarDockBottom", resourceCulture);
            }
        }
        
        public static string ToolbarDockLeft {
            get {
                return ResourceManager.GetString("ToolbarDockLeft", resourceCulture);
            }
        }
        
        public static string ToolbarDockRight {
            get {
                return ResourceManager.GetString("ToolbarDockRight", resourceCulture);
            }
        }
        
        public static string ToolbarDockTop {
            get {
                return ResourceManager.GetString("ToolbarDockTop", resourceCulture);
            }
        }
        
        public static string ToolbarPosition {
            get {
                return ResourceManager.GetString("ToolbarPosition", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string TooltipFormat {
            get {
                return ResourceManager.GetString("TooltipFormat", resourceCulture);
            }
        }
        
        public static string TopAlbums {
            get {
                return ResourceManager.GetString("TopAlbums", resourceCulture);
            }
        }
        
        public static string TopAlbumsFor {
            get {
                return ResourceManager.GetString("TopAlbumsFor", resourceCulture);
            }
        }
        
        public static string TopArtists {
            get {
                return ResourceManager.GetString("TopArtists", resourceCulture);
            }
        }
        
        public static string TopArtistsFor {
            get {
                return ResourceManager.GetString("TopArtistsFor", resourceCulture);
            }
        }
        
        public static string TopCountries {
            get {
                return ResourceManager.GetString("TopCountries", resourceCulture);
            }
        }
        
        public static string TopCountry {
            get {
                return ResourceManager.GetString("TopCountry", resourceCulture);
            }
        }
        
        public static string TopFileTypes {
            get {
                return ResourceManager.GetString("TopFileTypes", resourceCulture);
            }
        }
        
        public static string TopGenre {
            get {
                return ResourceManager.GetString("TopGenre", resourceCulture);
            }
        }
        
        public static string TopGenres {
            get {
                return ResourceManager.GetString("TopGenres", resourceCulture);
            }
        }
        
        public static string TopLabels {
            get {
                return ResourceManager.GetString("TopLabels", resourceCulture);
            }
        }
        
        public static string TopPlayedArtists {
            get {
                return ResourceManager.GetString("TopPlayedArtists", resourceCulture);
            }
        }
        
        public static string TopPlayedTracks {
            get {
                return ResourceManager.GetString("TopPlayedTracks", resourceCulture);
            }
        }
        
        public static string TopRated {
            get {
                return ResourceManager.GetString("TopRated", resourceCulture);
            }
        }
        
        public static string TopReleaseTypes {
            get {
                return ResourceManager.GetString("TopReleaseTypes", resourceCulture);
            }
        }
        
        public static string Tops {
            get {
                return ResourceManager.GetString("Tops", resourceCulture);
            }
        }
        
        public static string TopTracks {
            get {
                return ResourceManager.GetString("TopTracks", resourceCulture);
            }
        }
        
        public static string TopTracksFor {
            get {
                return ResourceManager.GetString("TopTracksFor", resourceCulture);
            }
        }
        
        public static string TopYears {
            get {
                return ResourceManager.GetString("TopYears", resourceCulture);
            }
        }
        
        public static string TotalAlbums {
            get {
                return ResourceManager.GetString("TotalAlbums", resourceCulture);
            }
        }
        
        public static string TotalArtists {
            get {
                return ResourceManager.GetString("TotalArtists", resourceCulture);
            }
        }
        
        public static string TotalCDs {
            get {
                return ResourceManager.GetString("TotalCDs", resourceCulture);
            }
        }
        
        public static string TotalCountries {
            get {
                return ResourceManager.GetString("TotalCountries", resourceCulture);
            }
        }
        
        public static string TotalDuration {
            get {
                return ResourceManager.GetString("TotalDuration", resourceCulture);
            }
        }
        
        public static string TotalGenres {
            get {
                return ResourceManager.GetString("TotalGenres", resourceCulture);
            }
        }
        
        public static string TotalItems {
            get {
                return ResourceManager.GetString("TotalItems", resourceCulture);
            }
        }
        
        public static string TotalLabels {
            get {
                return ResourceManager.GetString("TotalLabels", resourceCulture);
            }
        }
        
        public static string TotalLength {
            get {
                return ResourceManager.GetString("TotalLength", resourceCulture);
            }
        }
        
        public static string TotalPlays {
            get {
                return ResourceManager.GetString("TotalPlays", resourceCulture);
            }
        }
        
        public static string TotalPlaytime {
            get {
                return ResourceManager.GetString("TotalPlaytime", resourceCulture);
            }
        }
        
        public static string TotalPlaytimeInLibrary {
            get {
                return ResourceManager.GetString("TotalPlaytimeInLibrary", resourceCulture);
            }
        }
        
        public static string TotalProgress {
            get {
                return ResourceManager.GetString("TotalProgress", resourceCulture);
            }
        }
        
        public static string TotalReleases {
            get {
                return ResourceManager.GetString("TotalReleases", resourceCulture);
            }
        }
        
        public static string TotalSamples {
            get {
                return ResourceManager.GetString("TotalSamples", resourceCulture);
            }
        }
        
        public static string TotalSize {
            get {
                return ResourceManager.GetString("TotalSize", resourceCulture);
            }
        }
        
        public static string TotalSteps {
            get {
                return ResourceManager.GetString("TotalSteps", resourceCulture);
            }
        }
        
        public static string TotalSyncs {
            get {
                return ResourceManager.GetString("TotalSyncs", resourceCulture);
            }
        }
        
        public static string TotalTracks {
            get {
                return ResourceManager.GetString("TotalTracks", resourceCulture);
            }
        }
        
        public static string TotalTracksPlayed {
            get {
                return ResourceManager.GetString("TotalTracksPlayed", resourceCulture);
            }
        }
        
        public static string TotalYears {
            get {
                return ResourceManager.GetString("TotalYears", resourceCulture);
            }
        }
        
        public static string Track {
            get {
                return ResourceManager.GetString("Track", resourceCulture);
            }
        }
        
        public static string TrackCharts {
            get {
                return ResourceManager.GetString("TrackCharts", resourceCulture);
            }
        }
        
        public static string TrackDetails {
            get {
                return ResourceManager.GetString("TrackDetails", resourceCulture);
            }
        }
        
        public static string TrackGain {
            get {
                return ResourceManager.GetString("TrackGain", resourceCulture);
            }
        }
        
        public static string TrackInsights_PlayedText {
            get {
                return ResourceManager.GetString("TrackInsights_PlayedText", resourceCulture);
            }
        }
        
        public static string TrackLength {
            get {
                return ResourceManager.GetString("TrackLength", resourceCulture);
            }
        }
        
        public static string TrackList {
            get {
                return ResourceManager.GetString("TrackList", resourceCulture);
            }
        }
        
        public static string TrackNormalization {
            get {
                return ResourceManager.GetString("TrackNormalization", resourceCulture);
            }
        }
        
        public static string TrackNumber {
            get {
                return ResourceManager.GetString("TrackNumber", resourceCulture);
            }
        }
        
        public static string TrackParameters {
            get {
                return ResourceManager.GetString("TrackParameters", resourceCulture);
            }
        }
        
        public static string TrackRatings {
            get {
                return ResourceManager.GetString("TrackRatings", resourceCulture);
            }
        }
        
        public static string Tracks {
            get {
                return ResourceManager.GetString("Tracks", resourceCulture);
            }
        }
        
        public static string TracksByDecade {
            get {
                return ResourceManager.GetString("TracksByDecade", resourceCulture);
            }
        }
        
        public static string TracksByGenre {
            get {
                return ResourceManager.GetString("TracksByGenre", resourceCulture);
            }
        }
        
        public static string TracksLower {
            get {
                return ResourceManager.GetString("TracksLower", resourceCulture);
            }
        }
        
        public static string TracksPlayed {
            get {
                return ResourceManager.GetString("TracksPlayed", resourceCulture);
            }
        }
        
        public static string TracksPlayedThisMonth {
            get {
                return ResourceManager.GetString("TracksPlayedThisMonth", resourceCulture);
            }
        }
        
        public static string TracksPlayedThisWeek {
            get {
                return ResourceManager.GetString("TracksPlayedThisWeek", resourceCulture);
            }
        }
        
        public static string TracksPlayedThisYear {
            get {
                return ResourceManager.GetString("TracksPlayedThisYear", resourceCulture);
            }
        }
        
        public static string TracksPlayedToday {
            get {
                return ResourceManager.GetString("TracksPlayedToday", resourceCulture);
            }
        }
        
        public static string TracksSelected {
            get {
                return ResourceManager.GetString("TracksSelected", resourceCulture);
            }
        }
        
        public static string TracksView {
            get {
                return ResourceManager.GetString("TracksView", resourceCulture);
            }
        }
        
        public static string TrailingSilence {
            get {
                return ResourceManager.GetString("TrailingSilence", resourceCulture);
            }
        }
        
        public static string TranslationComment {
            get {
                return ResourceManager.GetString("TranslationComment", resourceCulture);
            }
        }
        
        public static string TranslationInfo {
            get {
                return ResourceManager.GetString("TranslationInfo", resourceCulture);
            }
        }
        
        public static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        public static string TwoColumns {
            get {
                return ResourceManager.GetString("TwoColumns", resourceCulture);
            }
        }
        
        public static string Txxx {
            get {
                return ResourceManager.GetString("Txxx", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string TypeToFilter {
            get {
                return ResourceManager.GetString("TypeToFilter", resourceCulture);
            }
        }
        
        public static string TypeToSearch {
            get {
                return ResourceManager.GetString("TypeToSearch", resourceCulture);
            }
        }
        
        public static string UL_RemovingFiles {
            get {
                return ResourceManager.GetString("UL_RemovingFiles", resourceCulture);
            }
        }
        
        public static string UL_ScanningExistingFiles {
            get {
                return ResourceManager.GetString("UL_ScanningExistingFiles", resourceCulture);
            }
        }
        
        public static string UL_SearchingForNewFiles {
            get {
                return ResourceManager.GetString("UL_SearchingForNewFiles", resourceCulture);
            }
        }
        
        public static string UL_UpdatingExistingFiles {
            get {
                return ResourceManager.GetString("UL_UpdatingExistingFiles", resourceCulture);
            }
        }
        
        public static string UnableToPerformUpdateCheck {
            get {
                return ResourceManager.GetString("UnableToPerformUpdateCheck", resourceCulture);
            }
        }
        
        public static string UnableToStartWebService {
            get {
                return ResourceManager.GetString("UnableToStartWebService", resourceCulture);
            }
        }
        
        public static string UnavailableTracks {
            get {
                return ResourceManager.GetString("UnavailableTracks", resourceCulture);
            }
        }
        
        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }
        
        public static string Underline {
            get {
                return ResourceManager.GetString("Underline", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string Unexplored {
            get {
                return ResourceManager.GetString("Unexplored", resourceCulture);
            }
        }
        
        public static string UniqueArtists {
            get {
                return ResourceManager.GetString("UniqueArtists", resourceCulture);
            }
        }
        
        public static string UnknownAcoustId {
            get {
                return ResourceManager.GetString("UnknownAcoustId", resourceCulture);
            }
        }
        
        public static string UnknownCountry {
            get {
                return ResourceManager.GetString("UnknownCountry", resourceCulture);
            }
        }
        
        public static string UnknownMetadataBlocks {
            get {
                return ResourceManager.GetString("UnknownMetadataBlocks", resourceCulture);
            }
        }
        
        public static string UnknownNumberOfTracks {
            get {
                return ResourceManager.GetString("UnknownNumberOfTracks", resourceCulture);
            }
        }
        
        public static string Unlink {
            get {
                return ResourceManager.GetString("Unlink", resourceCulture);
            }
        }
        
        public static string UnlockAll {
            get {
                return ResourceManager.GetString("UnlockAll", resourceCulture);
            }
        }
        
        public static string Unplayed {
            get {
                return ResourceManager.GetString("Unplayed", resourceCulture);
            }
        }
        
        public static string UnsetAsFavourite {
            get {
                return ResourceManager.GetString("UnsetAsFavourite", resourceCulture);
            }
        }
        
        public static string UntaggedItems {
            get {
                return ResourceManager.GetString("UntaggedItems", resourceCulture);
            }
        }
        
        public static string UntitledAlbum {
            get {
                return ResourceManager.GetString("UntitledAlbum", resourceCulture);
            }
        }
        
        public static string UntitledArtist {
            get {
                return ResourceManager.GetString("UntitledArtist", resourceCulture);
            }
        }
        
        public static string UntitledLabel {
            get {
                return ResourceManager.GetString("UntitledLabel", resourceCulture);
            }
        }
        
        public static string Up {
            get {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }
        
        public static string UpcomingTracksInPlayQueue {
            get {
                return ResourceManager.GetString("UpcomingTracksInPlayQueue", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateDatabase {
            get {
                return ResourceManager.GetString("UpdateDatabase", resourceCulture);
            }
        }
        
        public static string UpdateFiles {
            get {
                return ResourceManager.GetString("UpdateFiles", resourceCulture);
            }
        }
    }
}
