namespace Helium.App.Languages {
    
    
    public partial class Translation {
        
        public static string SelectMergeTarget {
            get {
                return ResourceManager.GetString("SelectMergeTarget", resourceCulture);
            }
        }
        
        public static string SelectNone {
            get {
                return ResourceManager.GetString("SelectNone", resourceCulture);
            }
        }
        
        public static string SelectPlaylist {
            get {
                return ResourceManager.GetString("SelectPlaylist", resourceCulture);
            }
        }
        
        public static string SelectResult {
            get {
                return ResourceManager.GetString("SelectResult", resourceCulture);
            }
        }
        
        public static string SelectScriptTitle {
            get {
                return ResourceManager.GetString("SelectScriptTitle", resourceCulture);
            }
        }
        
        public static string SelectShaderWindow {
            get {
                return ResourceManager.GetString("SelectShaderWindow", resourceCulture);
            }
        }
        
        public static string SelectSmartPlaylist {
            get {
                return ResourceManager.GetString("SelectSmartPlaylist", resourceCulture);
            }
        }
        
        public static string SelectSourceFolder {
            get {
                return ResourceManager.GetString("SelectSourceFolder", resourceCulture);
            }
        }
        
        public static string SelectStartingKey {
            get {
                return ResourceManager.GetString("SelectStartingKey", resourceCulture);
            }
        }
        
        public static string SelectTagsToRemove {
            get {
                return ResourceManager.GetString("SelectTagsToRemove", resourceCulture);
            }
        }
        
        public static string SelectTracks {
            get {
                return ResourceManager.GetString("SelectTracks", resourceCulture);
            }
        }
        
        public static string SelectTracksToRip {
            get {
                return ResourceManager.GetString("SelectTracksToRip", resourceCulture);
            }
        }
        
        public static string SelectVolume {
            get {
                return ResourceManager.GetString("SelectVolume", resourceCulture);
            }
        }
        
        public static string SelectVolumeWindow {
            get {
                return ResourceManager.GetString("SelectVolumeWindow", resourceCulture);
            }
        }
        
        public static string Sentence {
            get {
                return ResourceManager.GetString("Sentence", resourceCulture);
            }
        }
        
        public static string Series {
            get {
                return ResourceManager.GetString("Series", resourceCulture);
            }
        }
        
        public static string SeriesRoot {
            get {
                return ResourceManager.GetString("SeriesRoot", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string SetAsDefaultPlaylist {
            get {
                return ResourceManager.GetString("SetAsDefaultPlaylist", resourceCulture);
            }
        }
        
        public static string SetAsFavourite {
            get {
                return ResourceManager.GetString("SetAsFavourite", resourceCulture);
            }
        }
        
        public static string SetEndToDuration {
            get {
                return ResourceManager.GetString("SetEndToDuration", resourceCulture);
            }
        }
        
        public static string SetFavourite {
            get {
                return ResourceManager.GetString("SetFavourite", resourceCulture);
            }
        }
        
        public static string SetRating {
            get {
                return ResourceManager.GetString("SetRating", resourceCulture);
            }
        }
        
        public static string SetReleaseType {
            get {
                return ResourceManager.GetString("SetReleaseType", resourceCulture);
            }
        }
        
        public static string SetStartOffset {
            get {
                return ResourceManager.GetString("SetStartOffset", resourceCulture);
            }
        }
        
        public static string SetTemperature {
            get {
                return ResourceManager.GetString("SetTemperature", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingsAndFilter {
            get {
                return ResourceManager.GetString("SettingsAndFilter", resourceCulture);
            }
        }
        
        public static string SharedPlaylist {
            get {
                return ResourceManager.GetString("SharedPlaylist", resourceCulture);
            }
        }
        
        public static string Shortcuts {
            get {
                return ResourceManager.GetString("Shortcuts", resourceCulture);
            }
        }
        
        public static string ShortcutsHelper {
            get {
                return ResourceManager.GetString("ShortcutsHelper", resourceCulture);
            }
        }
        
        public static string ShowAlerts {
            get {
                return ResourceManager.GetString("ShowAlerts", resourceCulture);
            }
        }
        
        public static string ShowAlertsNotActive {
            get {
                return ResourceManager.GetString("ShowAlertsNotActive", resourceCulture);
            }
        }
        
        public static string ShowAllArtists {
            get {
                return ResourceManager.GetString("ShowAllArtists", resourceCulture);
            }
        }
        
        public static string ShowAllItems {
            get {
                return ResourceManager.GetString("ShowAllItems", resourceCulture);
            }
        }
        
        public static string ShowCharts {
            get {
                return ResourceManager.GetString("ShowCharts", resourceCulture);
            }
        }
        
        public static string ShowColumnFilters {
            get {
                return ResourceManager.GetString("ShowColumnFilters", resourceCulture);
            }
        }
        
        public static string ShowDatabases {
            get {
                return ResourceManager.GetString("ShowDatabases", resourceCulture);
            }
        }
        
        public static string ShowDiff {
            get {
                return ResourceManager.GetString("ShowDiff", resourceCulture);
            }
        }
        
        public static string ShowDiffTooltip {
            get {
                return ResourceManager.GetString("ShowDiffTooltip", resourceCulture);
            }
        }
        
        public static string ShowDropToPlaylist {
            get {
                return ResourceManager.GetString("ShowDropToPlaylist", resourceCulture);
            }
        }
        
        public static string ShowHiddenAlbums {
            get {
                return ResourceManager.GetString("ShowHiddenAlbums", resourceCulture);
            }
        }
        
        public static string ShowHideAdvancedFilter {
            get {
                return ResourceManager.GetString("ShowHideAdvancedFilter", resourceCulture);
            }
        }
        
        public static string ShowHideContentFilter {
            get {
                return ResourceManager.GetString("ShowHideContentFilter", resourceCulture);
            }
        }
        
        public static string ShowInVisualizationsView {
            get {
                return ResourceManager.GetString("ShowInVisualizationsView", resourceCulture);
            }
        }
        
        public static string ShowItemsWithNoPictures {
            get {
                return ResourceManager.GetString("ShowItemsWithNoPictures", resourceCulture);
            }
        }
        
        public static string ShowItemsWithPictures {
            get {
                return ResourceManager.GetString("ShowItemsWithPictures", resourceCulture);
            }
        }
        
        public static string ShowLabels {
            get {
                return ResourceManager.GetString("ShowLabels", resourceCulture);
            }
        }
        
        public static string ShowLetterNavigation {
            get {
                return ResourceManager.GetString("ShowLetterNavigation", resourceCulture);
            }
        }
        
        public static string Shown {
            get {
                return ResourceManager.GetString("Shown", resourceCulture);
            }
        }
        
        public static string ShowNavigationMenu {
            get {
                return ResourceManager.GetString("ShowNavigationMenu", resourceCulture);
            }
        }
        
        public static string ShownLower {
            get {
                return ResourceManager.GetString("ShownLower", resourceCulture);
            }
        }
        
        public static string ShowOnlyAlbumArtists {
            get {
                return ResourceManager.GetString("ShowOnlyAlbumArtists", resourceCulture);
            }
        }
        
        public static string ShowParenthesisForMultipleArtists {
            get {
                return ResourceManager.GetString("ShowParenthesisForMultipleArtists", resourceCulture);
            }
        }
        
        public static string ShowParentTrackForSubtracks {
            get {
                return ResourceManager.GetString("ShowParentTrackForSubtracks", resourceCulture);
            }
        }
        
        public static string ShowPitch {
            get {
                return ResourceManager.GetString("ShowPitch", resourceCulture);
            }
        }
        
        public static string ShowPlayer {
            get {
                return ResourceManager.GetString("ShowPlayer", resourceCulture);
            }
        }
        
        public static string ShowQuickMoods {
            get {
                return ResourceManager.GetString("ShowQuickMoods", resourceCulture);
            }
        }
        
        public static string ShowQuickTagEditor {
            get {
                return ResourceManager.GetString("ShowQuickTagEditor", resourceCulture);
            }
        }
        
        public static string ShowRightSidebar {
            get {
                return ResourceManager.GetString("ShowRightSidebar", resourceCulture);
            }
        }
        
        public static string ShowScriptLog {
            get {
                return ResourceManager.GetString("ShowScriptLog", resourceCulture);
            }
        }
        
        public static string ShowSearchBar {
            get {
                return ResourceManager.GetString("ShowSearchBar", resourceCulture);
            }
        }
        
        public static string ShowShortOrderWarning {
            get {
                return ResourceManager.GetString("ShowShortOrderWarning", resourceCulture);
            }
        }
        
        public static string ShowSortOrderValues {
            get {
                return ResourceManager.GetString("ShowSortOrderValues", resourceCulture);
            }
        }
        
        public static string ShowStartupGuideOnStart {
            get {
                return ResourceManager.GetString("ShowStartupGuideOnStart", resourceCulture);
            }
        }
        
        public static string ShowToolbar {
            get {
                return ResourceManager.GetString("ShowToolbar", resourceCulture);
            }
        }
        
        public static string ShowTopImageOnDetailPages {
            get {
                return ResourceManager.GetString("ShowTopImageOnDetailPages", resourceCulture);
            }
        }
        
        public static string ShowTrackFilters {
            get {
                return ResourceManager.GetString("ShowTrackFilters", resourceCulture);
            }
        }
        
        public static string ShowTrackListInAlbumView {
            get {
                return ResourceManager.GetString("ShowTrackListInAlbumView", resourceCulture);
            }
        }
        
        public static string ShowTrackListInArtistView {
            get {
                return ResourceManager.GetString("ShowTrackListInArtistView", resourceCulture);
            }
        }
        
        public static string ShowTrackListInLabelView {
            get {
                return ResourceManager.GetString("ShowTrackListInLabelView", resourceCulture);
            }
        }
        
        public static string ShowTrackListInSplitMode {
            get {
                return ResourceManager.GetString("ShowTrackListInSplitMode", resourceCulture);
            }
        }
        
        public static string ShowViewsBar {
            get {
                return ResourceManager.GetString("ShowViewsBar", resourceCulture);
            }
        }
        
        public static string ShowViewsBarExpanded {
            get {
                return ResourceManager.GetString("ShowViewsBarExpanded", resourceCulture);
            }
        }
        
        public static string ShowVisualisations {
            get {
                return ResourceManager.GetString("ShowVisualisations", resourceCulture);
            }
        }
        
        public static string ShowVisualPositionBar {
            get {
                return ResourceManager.GetString("ShowVisualPositionBar", resourceCulture);
            }
        }
        
        public static string ShowWaveForm {
            get {
                return ResourceManager.GetString("ShowWaveForm", resourceCulture);
            }
        }
        
        public static string Shuffle {
            get {
                return ResourceManager.GetString("Shuffle", resourceCulture);
            }
        }
        
        public static string ShufflePlayQueue {
            get {
                return ResourceManager.GetString("ShufflePlayQueue", resourceCulture);
            }
        }
        
        public static string Similar {
            get {
                return ResourceManager.GetString("Similar", resourceCulture);
            }
        }
        
        public static string SimilarArtists {
            get {
                return ResourceManager.GetString("SimilarArtists", resourceCulture);
            }
        }
        
        public static string SimilarReleases {
            get {
                return ResourceManager.GetString("SimilarReleases", resourceCulture);
            }
        }
        
        public static string SimpleSearchTooltip {
            get {
                return ResourceManager.GetString("SimpleSearchTooltip", resourceCulture);
            }
        }
        
        public static string SimpleSearchTrackFields {
            get {
                return ResourceManager.GetString("SimpleSearchTrackFields", resourceCulture);
            }
        }
        
        public static string Single {
            get {
                return ResourceManager.GetString("Single", resourceCulture);
            }
        }
        
        public static string Situation {
            get {
                return ResourceManager.GetString("Situation", resourceCulture);
            }
        }
        
        public static string SituationRoot {
            get {
                return ResourceManager.GetString("SituationRoot", resourceCulture);
            }
        }
        
        public static string Situations {
            get {
                return ResourceManager.GetString("Situations", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string SkewItems {
            get {
                return ResourceManager.GetString("SkewItems", resourceCulture);
            }
        }
        
        public static string SkipConversion {
            get {
                return ResourceManager.GetString("SkipConversion", resourceCulture);
            }
        }
        
        public static string SkipSourceAndUseDiscogs {
            get {
                return ResourceManager.GetString("SkipSourceAndUseDiscogs", resourceCulture);
            }
        }
        
        public static string SkipVisualMatches {
            get {
                return ResourceManager.GetString("SkipVisualMatches", resourceCulture);
            }
        }
        
        public static string Slide {
            get {
                return ResourceManager.GetString("Slide", resourceCulture);
            }
        }
        
        public static string SlidePictures {
            get {
                return ResourceManager.GetString("SlidePictures", resourceCulture);
            }
        }
        
        public static string Small {
            get {
                return ResourceManager.GetString("Small", resourceCulture);
            }
        }
        
        public static string SmallNavigationBar {
            get {
                return ResourceManager.GetString("SmallNavigationBar", resourceCulture);
            }
        }
        
        public static string SmartPlay {
            get {
                return ResourceManager.GetString("SmartPlay", resourceCulture);
            }
        }
        
        public static string SmartPlaylist {
            get {
                return ResourceManager.GetString("SmartPlaylist", resourceCulture);
            }
        }
        
        public static string SmartPlaylists {
            get {
                return ResourceManager.GetString("SmartPlaylists", resourceCulture);
            }
        }
        
        public static string SoftwareSettings {
            get {
                return ResourceManager.GetString("SoftwareSettings", resourceCulture);
            }
        }
        
        public static string SongLength {
            get {
                return ResourceManager.GetString("SongLength", resourceCulture);
            }
        }
        
        public static string SonglengthTolerance {
            get {
                return ResourceManager.GetString("SonglengthTolerance", resourceCulture);
            }
        }
        
        public static string Songs {
            get {
                return ResourceManager.GetString("Songs", resourceCulture);
            }
        }
        
        public static string Sort {
            get {
                return ResourceManager.GetString("Sort", resourceCulture);
            }
        }
        
        public static string SortBy {
            get {
                return ResourceManager.GetString("SortBy", resourceCulture);
            }
        }
        
        public static string SortByBpm {
            get {
                return ResourceManager.GetString("SortByBpm", resourceCulture);
            }
        }
        
        public static string SortByFilename {
            get {
                return ResourceManager.GetString("SortByFilename", resourceCulture);
            }
        }
        
        public static string SortByTrack {
            get {
                return ResourceManager.GetString("SortByTrack", resourceCulture);
            }
        }
        
        public static string SortOrder {
            get {
                return ResourceManager.GetString("SortOrder", resourceCulture);
            }
        }
        
        public static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }
        
        public static string SourceFolder {
            get {
                return ResourceManager.GetString("SourceFolder", resourceCulture);
            }
        }
        
        public static string SourceImageNotFound {
            get {
                return ResourceManager.GetString("SourceImageNotFound", resourceCulture);
            }
        }
        
        public static string SpecificFolder {
            get {
                return ResourceManager.GetString("SpecificFolder", resourceCulture);
            }
        }
        
        public static string Spectrogram {
            get {
                return ResourceManager.GetString("Spectrogram", resourceCulture);
            }
        }
        
        public static string SpectrogramInfo {
            get {
                return ResourceManager.GetString("SpectrogramInfo", resourceCulture);
            }
        }
        
        public static string SpectrogramPalettes {
            get {
                return ResourceManager.GetString("SpectrogramPalettes", resourceCulture);
            }
        }
        
        public static string SpectrogramQuality {
            get {
                return ResourceManager.GetString("SpectrogramQuality", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string SplitFile {
            get {
                return ResourceManager.GetString("SplitFile", resourceCulture);
            }
        }
        
        public static string SplitFileHeader {
            get {
                return ResourceManager.GetString("SplitFileHeader", resourceCulture);
            }
        }
        
        public static string Splitter {
            get {
                return ResourceManager.GetString("Splitter", resourceCulture);
            }
        }
        
        public static string SplitView {
            get {
                return ResourceManager.GetString("SplitView", resourceCulture);
            }
        }
        
        public static string SpotifySearchWindow {
            get {
                return ResourceManager.GetString("SpotifySearchWindow", resourceCulture);
            }
        }
        
        public static string SpotlightAlbum {
            get {
                return ResourceManager.GetString("SpotlightAlbum", resourceCulture);
            }
        }
        
        public static string SpotlightArtist {
            get {
                return ResourceManager.GetString("SpotlightArtist", resourceCulture);
            }
        }
        
        public static string SpotlightCountry {
            get {
                return ResourceManager.GetString("SpotlightCountry", resourceCulture);
            }
        }
        
        public static string SpotlightGenre {
            get {
                return ResourceManager.GetString("SpotlightGenre", resourceCulture);
            }
        }
        
        public static string SpotlightLabel {
            get {
                return ResourceManager.GetString("SpotlightLabel", resourceCulture);
            }
        }
        
        public static string SpotlightTrack {
            get {
                return ResourceManager.GetString("SpotlightTrack", resourceCulture);
            }
        }
        
        public static string SpotlightYear {
            get {
                return ResourceManager.GetString("SpotlightYear", resourceCulture);
            }
        }
        
        public static string SqlAuth {
            get {
                return ResourceManager.GetString("SqlAuth", resourceCulture);
            }
        }
        
        public static string SqliteOptions {
            get {
                return ResourceManager.GetString("SqliteOptions", resourceCulture);
            }
        }
        
        public static string SqlServerAllAreRequired {
            get {
                return ResourceManager.GetString("SqlServerAllAreRequired", resourceCulture);
            }
        }
        
        public static string SqlServerBackupRootInfo {
            get {
                return ResourceManager.GetString("SqlServerBackupRootInfo", resourceCulture);
            }
        }
        
        public static string SqlServerCompactOptions {
            get {
                return ResourceManager.GetString("SqlServerCompactOptions", resourceCulture);
            }
        }
        
        public static string SqlServerDestinationInfo {
            get {
                return ResourceManager.GetString("SqlServerDestinationInfo", resourceCulture);
            }
        }
        
        public static string SqlServerInstance {
            get {
                return ResourceManager.GetString("SqlServerInstance", resourceCulture);
            }
        }
        
        public static string SqlServerOptions {
            get {
                return ResourceManager.GetString("SqlServerOptions", resourceCulture);
            }
        }
        
        public static string SslRootCertificate {
            get {
                return ResourceManager.GetString("SslRootCertificate", resourceCulture);
            }
        }
        
        public static string Stars_0 {
            get {
                return ResourceManager.GetString("Stars_0", resourceCulture);
            }
        }
        
        public static string Stars_0_5 {
            get {
                return ResourceManager.GetString("Stars_0_5", resourceCulture);
            }
        }
        
        public static string Stars_1 {
            get {
                return ResourceManager.GetString("Stars_1", resourceCulture);
            }
        }
        
        public static string Stars_1_5 {
            get {
                return ResourceManager.GetString("Stars_1_5", resourceCulture);
            }
        }
        
        public static string Stars_2 {
            get {
                return ResourceManager.GetString("Stars_2", resourceCulture);
            }
        }
        
        public static string Stars_2_5 {
            get {
                return ResourceManager.GetString("Stars_2_5", resourceCulture);
            }
        }
        
        public static string Stars_3 {
            get {
                return ResourceManager.GetString("Stars_3", resourceCulture);
            }
        }
        
        public static string Stars_3_5 {
            get {
                return ResourceManager.GetString("Stars_3_5", resourceCulture);
            }
        }
        
        public static string Stars_4 {
            get {
                return ResourceManager.GetString("Stars_4", resourceCulture);
            }
        }
        
        public static string Stars_4_5 {
            get {
                return ResourceManager.GetString("Stars_4_5", resourceCulture);
            }
        }
        
        public static string Stars_5 {
            get {
                return ResourceManager.GetString("Stars_5", resourceCulture);
            }
        }
        
        public static string StartOffset {
            get {
                return ResourceManager.GetString("StartOffset", resourceCulture);
            }
        }
        
        public static string StartPosition {
            get {
                return ResourceManager.GetString("StartPosition", resourceCulture);
            }
        }
        
        public static string StartStopVisualization {
            get {
                return ResourceManager.GetString("StartStopVisualization", resourceCulture);
            }
        }
        
        public static string StartupGuideAddFilesHelp {
            get {
                return ResourceManager.GetString("StartupGuideAddFilesHelp", resourceCulture);
            }
        }
        
        public static string StartupGuideCdRipperHelp {
            get {
                return ResourceManager.GetString("StartupGuideCdRipperHelp", resourceCulture);
            }
        }
        
        public static string StartupGuideDefaultHelp {
            get {
                return ResourceManager.GetString("StartupGuideDefaultHelp", resourceCulture);
            }
        }
        
        public static string StartupGuideMenu {
            get {
                return ResourceManager.GetString("StartupGuideMenu", resourceCulture);
            }
        }
        
        public static string StartupGuideSubtitle {
            get {
                return ResourceManager.GetString("StartupGuideSubtitle", resourceCulture);
            }
        }
        
        public static string StartupGuideTitle {
            get {
                return ResourceManager.GetString("StartupGuideTitle", resourceCulture);
            }
        }
        
        public static string StartupGuideUpdateLibraryHelp {
            get {
                return ResourceManager.GetString("StartupGuideUpdateLibraryHelp", resourceCulture);
            }
        }
        
        public static string StartVisDlg {
            get {
                return ResourceManager.GetString("StartVisDlg", resourceCulture);
            }
        }
        
        public static string Stat_OneMonthAgo {
            get {
                return ResourceManager.GetString("Stat_OneMonthAgo", resourceCulture);
            }
        }
        
        public static string Stat_OneWeekAgo {
            get {
                return ResourceManager.GetString("Stat_OneWeekAgo", resourceCulture);
            }
        }
        
        public static string Stat_OneYearAgo {
            get {
                return ResourceManager.GetString("Stat_OneYearAgo", resourceCulture);
            }
        }
        
        public static string Stat_XMonthsAgo {
            get {
                return ResourceManager.GetString("Stat_XMonthsAgo", resourceCulture);
            }
        }
        
        public static string Stat_XWeeksAgo {
            get {
                return ResourceManager.GetString("Stat_XWeeksAgo", resourceCulture);
            }
        }
        
        public static string Stat_XYearsAgo {
            get {
                return ResourceManager.GetString("Stat_XYearsAgo", resourceCulture);
            }
        }
        
        public static string Statistics {
            get {
                return ResourceManager.GetString("Statistics", resourceCulture);
            }
        }
        
        public static string StatisticsView {
            get {
                return ResourceManager.GetString("StatisticsView", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        public static string StopWebservice {
            get {
                return ResourceManager.GetString("StopWebservice", resourceCulture);
            }
        }
        
        public static string StopWhenTrackFinished {
            get {
                return ResourceManager.GetString("StopWhenTrackFinished", resourceCulture);
            }
        }
        
        public static string StreamCannotBeDecoded {
            get {
                return ResourceManager.GetString("StreamCannotBeDecoded", resourceCulture);
            }
        }
        
        public static string StreamPlaying {
            get {
                return ResourceManager.GetString("StreamPlaying", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String2 {
            get {
                return ResourceManager.GetString("String2", resourceCulture);
            }
        }
        
        public static string Studio {
            get {
                return ResourceManager.GetString("Studio", resourceCulture);
            }
        }
        
        public static string Style {
            get {
                return ResourceManager.GetString("Style", resourceCulture);
            }
        }
        
        public static string SubGrouping {
            get {
                return ResourceManager.GetString("SubGrouping", resourceCulture);
            }
        }
        
        public static string Sublabels {
            get {
                return ResourceManager.GetString("Sublabels", resourceCulture);
            }
        }
        
        public static string Subtitle {
            get {
                return ResourceManager.GetString("Subtitle", resourceCulture);
            }
        }
        
        public static string SubtrackEditor {
            get {
                return ResourceManager.GetString("SubtrackEditor", resourceCulture);
            }
        }
        
        public static string Subtracks {
            get {
                return ResourceManager.GetString("Subtracks", resourceCulture);
            }
        }
        
        public static string SuccessFullRegistration {
            get {
                return ResourceManager.GetString("SuccessFullRegistration", resourceCulture);
            }
        }
        
        public static string Suffix {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }
        
        public static string SuggestedAlbums {
            get {
                return ResourceManager.GetString("SuggestedAlbums", resourceCulture);
            }
        }
        
        public static string SuggestedTracks {
            get {
                return ResourceManager.GetString("SuggestedTracks", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string SupportedAudioFileFormats {
            get {
                return ResourceManager.GetString("SupportedAudioFileFormats", resourceCulture);
            }
        }
        
        public static string SupportedFormatsHelperText {
            get {
                return ResourceManager.GetString("SupportedFormatsHelperText", resourceCulture);
            }
        }
        
        public static string Switch {
            get {
                return ResourceManager.GetString("Switch", resourceCulture);
            }
        }
        
        public static string SwitchWithAlbum {
            get {
                return ResourceManager.GetString("SwitchWithAlbum", resourceCulture);
            }
        }
        
        public static string SwitchWithArtist {
            get {
                return ResourceManager.GetString("SwitchWithArtist", resourceCulture);
            }
        }
        
        public static string SwitchWithRemix {
            get {
                return ResourceManager.GetString("SwitchWithRemix", resourceCulture);
            }
        }
        
        public static string SwitchWithSubtitle {
            get {
                return ResourceManager.GetString("SwitchWithSubtitle", resourceCulture);
            }
        }
        
        public static string SwitchWithTitle {
            get {
                return ResourceManager.GetString("SwitchWithTitle", resourceCulture);
            }
        }
        
        public static string Sync {
            get {
                return ResourceManager.GetString("Sync", resourceCulture);
            }
        }
        
        public static string SyncDeleteExistingContents {
            get {
                return ResourceManager.GetString("SyncDeleteExistingContents", resourceCulture);
            }
        }
        
        public static string SyncDestinationOrFolder {
            get {
                return ResourceManager.GetString("SyncDestinationOrFolder", resourceCulture);
            }
        }
        
        public static string SyncDestinationType {
            get {
                return ResourceManager.GetString("SyncDestinationType", resourceCulture);
            }
        }
        
        public static string SynchronizationCompletedNoErrors {
            get {
                return ResourceManager.GetString("SynchronizationCompletedNoErrors", resourceCulture);
            }
        }
        
        public static string SynchronizationCompletedWithErrors {
            get {
                return ResourceManager.GetString("SynchronizationCompletedWithErrors", resourceCulture);
            }
        }
        
        public static string Synchronize {
            get {
                return ResourceManager.GetString("Synchronize", resourceCulture);
            }
        }
        
        public static string SyncNumber {
            get {
                return ResourceManager.GetString("SyncNumber", resourceCulture);
            }
        }
        
        public static string SyncStep_BuildWorkList {
            get {
                return ResourceManager.GetString("SyncStep_BuildWorkList", resourceCulture);
            }
        }
        
        public static string SyncStep_CalculatingGain {
            get {
                return ResourceManager.GetString("SyncStep_CalculatingGain", resourceCulture);
            }
        }
        
        public static string SyncStep_CalculatingGainAlbum {
            get {
                return ResourceManager.GetString("SyncStep_CalculatingGainAlbum", resourceCulture);
            }
        }
        
        public static string SyncStep_CopyingTranscodedFiles {
            get {
                return ResourceManager.GetString("SyncStep_CopyingTranscodedFiles", resourceCulture);
            }
        }
        
        public static string SyncStep_ReadAllSourceFiles {
            get {
                return ResourceManager.GetString("SyncStep_ReadAllSourceFiles", resourceCulture);
            }
        }
        
        public static string SyncStep_ReadExistingFiles {
            get {
                return ResourceManager.GetString("SyncStep_ReadExistingFiles", resourceCulture);
            }
        }
        
        public static string SyncStep_RemoveDestinationFiles {
            get {
                return ResourceManager.GetString("SyncStep_RemoveDestinationFiles", resourceCulture);
            }
        }
        
        public static string SyncStep_SynchronizeFiles {
            get {
                return ResourceManager.GetString("SyncStep_SynchronizeFiles", resourceCulture);
            }
        }
        
        public static string SyncStep_SynchronizeFilesTranscoding {
            get {
                return ResourceManager.GetString("SyncStep_SynchronizeFilesTranscoding", resourceCulture);
            }
        }
        
        public static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }
        
        public static string Ta16To10 {
            get {
                return ResourceManager.GetString("Ta16To10", resourceCulture);
            }
        }
        
        public static string Ta16To9 {
            get {
                return ResourceManager.GetString("Ta16To9", resourceCulture);
            }
        }
        
        public static string Ta1To1 {
            get {
                return ResourceManager.GetString("Ta1To1", resourceCulture);
            }
        }
        
        public static string Ta4To3 {
            get {
                return ResourceManager.GetString("Ta4To3", resourceCulture);
            }
        }
        
        public static string TagDownloader {
            get {
                return ResourceManager.GetString("TagDownloader", resourceCulture);
            }
        }
        
        public static string TagDownloaderSelectAlbumResults {
            get {
                return ResourceManager.GetString("TagDownloaderSelectAlbumResults", resourceCulture);
            }
        }
        
        public static string TagEditor {
            get {
                return ResourceManager.GetString("TagEditor", resourceCulture);
            }
        }
        
        public static string TagEditorAll {
            get {
                return ResourceManager.GetString("TagEditorAll", resourceCulture);
            }
        }
        
        public static string TagEditorSelected {
            get {
                return ResourceManager.GetString("TagEditorSelected", resourceCulture);
            }
        }
        
        public static string TaggingTime {
            get {
                return ResourceManager.GetString("TaggingTime", resourceCulture);
            }
        }
        
        public static string TaggingTools {
            get {
                return ResourceManager.GetString("TaggingTools", resourceCulture);
            }
        }
        
        public static string TagInformation {
            get {
                return ResourceManager.GetString("TagInformation", resourceCulture);
            }
        }
        
        public static string TagName {
            get {
                return ResourceManager.GetString("TagName", resourceCulture);
            }
        }
        
        public static string TagNameMustBeUnique {
            get {
                return ResourceManager.GetString("TagNameMustBeUnique", resourceCulture);
            }
        }
        
        public static string Tags {
            get {
                return ResourceManager.GetString("Tags", resourceCulture);
            }
        }
        
        public static string TagToFilename {
            get {
                return ResourceManager.GetString("TagToFilename", resourceCulture);
            }
        }
        
        public static string TagToFilenameMenu {
            get {
                return ResourceManager.GetString("TagToFilenameMenu", resourceCulture);
            }
        }
        
        public static string TakeFirstMatchByName {
            get {
                return ResourceManager.GetString("TakeFirstMatchByName", resourceCulture);
            }
        }
        
        public static string TakeOnlyExactMatches {
            get {
                return ResourceManager.GetString("TakeOnlyExactMatches", resourceCulture);
            }
        }
        
        public static string TappedBpm {
            get {
                return ResourceManager.GetString("TappedBpm", resourceCulture);
            }
        }
        
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        public static string Tasks {
            get {
                return ResourceManager.GetString("Tasks", resourceCulture);
            }
        }
        
        public static string te_album {
            get {
                return ResourceManager.GetString("te_album", resourceCulture);
            }
        }
        
        public static string te_albumartist {
            get {
                return ResourceManager.GetString("te_albumartist", resourceCulture);
            }
        }
        
        public static string te_albumartistsortorder {
            get {
                return ResourceManager.GetString("te_albumartistsortorder", resourceCulture);
            }
        }
        
        public static string te_albumsortorder {
            get {
                return ResourceManager.GetString("te_albumsortorder", resourceCulture);
            }
        }
    }
}
