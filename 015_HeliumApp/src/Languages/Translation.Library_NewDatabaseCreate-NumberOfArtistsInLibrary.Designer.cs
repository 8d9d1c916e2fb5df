#pragma warning disable 1591

namespace Helium.App.Languages {
    public partial class Translation {
        
        public static string Library_NewDatabaseCreate {
            get {
                return ResourceManager.GetString("Library_NewDatabaseCreate", resourceCulture);
            }
        }
        
        public static string Library_OldSqlServer {
            get {
                return ResourceManager.GetString("Library_OldSqlServer", resourceCulture);
            }
        }
        
        public static string LibraryManagement {
            get {
                return ResourceManager.GetString("LibraryManagement", resourceCulture);
            }
        }
        
        public static string LibraryManagmentTitle {
            get {
                return ResourceManager.GetString("LibraryManagmentTitle", resourceCulture);
            }
        }
        
        public static string LibraryNeedsUpdate {
            get {
                return ResourceManager.GetString("LibraryNeedsUpdate", resourceCulture);
            }
        }
        
        public static string LibraryVolumeRoot {
            get {
                return ResourceManager.GetString("LibraryVolumeRoot", resourceCulture);
            }
        }
        
        public static string LicenseKey {
            get {
                return ResourceManager.GetString("LicenseKey", resourceCulture);
            }
        }
        
        public static string LightTheme {
            get {
                return ResourceManager.GetString("LightTheme", resourceCulture);
            }
        }
        
        public static string LimitedInFree {
            get {
                return ResourceManager.GetString("LimitedInFree", resourceCulture);
            }
        }
        
        public static string LimitTo {
            get {
                return ResourceManager.GetString("LimitTo", resourceCulture);
            }
        }
        
        public static string Line1 {
            get {
                return ResourceManager.GetString("Line1", resourceCulture);
            }
        }
        
        public static string Line2 {
            get {
                return ResourceManager.GetString("Line2", resourceCulture);
            }
        }
        
        public static string Line3 {
            get {
                return ResourceManager.GetString("Line3", resourceCulture);
            }
        }
        
        public static string Link {
            get {
                return ResourceManager.GetString("Link", resourceCulture);
            }
        }
        
        public static string LinkType {
            get {
                return ResourceManager.GetString("LinkType", resourceCulture);
            }
        }
        
        public static string ListeningHabits {
            get {
                return ResourceManager.GetString("ListeningHabits", resourceCulture);
            }
        }
        
        public static string ListeningHistory {
            get {
                return ResourceManager.GetString("ListeningHistory", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string LoadAlbumPictureFromTags {
            get {
                return ResourceManager.GetString("LoadAlbumPictureFromTags", resourceCulture);
            }
        }
        
        public static string LoadCue {
            get {
                return ResourceManager.GetString("LoadCue", resourceCulture);
            }
        }
        
        public static string LoadFrames {
            get {
                return ResourceManager.GetString("LoadFrames", resourceCulture);
            }
        }
        
        public static string LoadFromFolders {
            get {
                return ResourceManager.GetString("LoadFromFolders", resourceCulture);
            }
        }
        
        public static string LoadFromTags {
            get {
                return ResourceManager.GetString("LoadFromTags", resourceCulture);
            }
        }
        
        public static string LoadingApp {
            get {
                return ResourceManager.GetString("LoadingApp", resourceCulture);
            }
        }
        
        public static string LoadingData {
            get {
                return ResourceManager.GetString("LoadingData", resourceCulture);
            }
        }
        
        public static string LoadJoinTemplate {
            get {
                return ResourceManager.GetString("LoadJoinTemplate", resourceCulture);
            }
        }
        
        public static string LoadPicture {
            get {
                return ResourceManager.GetString("LoadPicture", resourceCulture);
            }
        }
        
        public static string LoadPlaylist {
            get {
                return ResourceManager.GetString("LoadPlaylist", resourceCulture);
            }
        }
        
        public static string LoadSlide {
            get {
                return ResourceManager.GetString("LoadSlide", resourceCulture);
            }
        }
        
        public static string LoadTemplate {
            get {
                return ResourceManager.GetString("LoadTemplate", resourceCulture);
            }
        }
        
        public static string LoadVisual {
            get {
                return ResourceManager.GetString("LoadVisual", resourceCulture);
            }
        }
        
        public static string Lock {
            get {
                return ResourceManager.GetString("Lock", resourceCulture);
            }
        }
        
        public static string LockAll {
            get {
                return ResourceManager.GetString("LockAll", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        public static string LogoutAndRestart {
            get {
                return ResourceManager.GetString("LogoutAndRestart", resourceCulture);
            }
        }
        
        public static string LogoutMenu {
            get {
                return ResourceManager.GetString("LogoutMenu", resourceCulture);
            }
        }
        
        public static string Long {
            get {
                return ResourceManager.GetString("Long", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string Lowercase {
            get {
                return ResourceManager.GetString("Lowercase", resourceCulture);
            }
        }
        
        public static string LowestRating {
            get {
                return ResourceManager.GetString("LowestRating", resourceCulture);
            }
        }
        
        public static string Lyricist {
            get {
                return ResourceManager.GetString("Lyricist", resourceCulture);
            }
        }
        
        public static string Lyrics {
            get {
                return ResourceManager.GetString("Lyrics", resourceCulture);
            }
        }
        
        public static string LyricsHeight {
            get {
                return ResourceManager.GetString("LyricsHeight", resourceCulture);
            }
        }
        
        public static string LyricsUseExactMatching {
            get {
                return ResourceManager.GetString("LyricsUseExactMatching", resourceCulture);
            }
        }
        
        public static string m {
            get {
                return ResourceManager.GetString("m", resourceCulture);
            }
        }
        
        public static string MainMenu {
            get {
                return ResourceManager.GetString("MainMenu", resourceCulture);
            }
        }
        
        public static string Manage {
            get {
                return ResourceManager.GetString("Manage", resourceCulture);
            }
        }
        
        public static string ManageAlbumCollections {
            get {
                return ResourceManager.GetString("ManageAlbumCollections", resourceCulture);
            }
        }
        
        public static string ManageAlbumCollectionsWindow {
            get {
                return ResourceManager.GetString("ManageAlbumCollectionsWindow", resourceCulture);
            }
        }
        
        public static string ManageCollections {
            get {
                return ResourceManager.GetString("ManageCollections", resourceCulture);
            }
        }
        
        public static string ManageCollectionsMenu {
            get {
                return ResourceManager.GetString("ManageCollectionsMenu", resourceCulture);
            }
        }
        
        public static string ManageCollectionVolumes {
            get {
                return ResourceManager.GetString("ManageCollectionVolumes", resourceCulture);
            }
        }
        
        public static string ManageGenres {
            get {
                return ResourceManager.GetString("ManageGenres", resourceCulture);
            }
        }
        
        public static string ManageGenresMenu {
            get {
                return ResourceManager.GetString("ManageGenresMenu", resourceCulture);
            }
        }
        
        public static string ManageGenresWindow {
            get {
                return ResourceManager.GetString("ManageGenresWindow", resourceCulture);
            }
        }
        
        public static string ManageLibrary {
            get {
                return ResourceManager.GetString("ManageLibrary", resourceCulture);
            }
        }
        
        public static string ManageUsers {
            get {
                return ResourceManager.GetString("ManageUsers", resourceCulture);
            }
        }
        
        public static string ManageUsersMenu {
            get {
                return ResourceManager.GetString("ManageUsersMenu", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string ManualBpm {
            get {
                return ResourceManager.GetString("ManualBpm", resourceCulture);
            }
        }
        
        public static string ManuallySavePlaylists {
            get {
                return ResourceManager.GetString("ManuallySavePlaylists", resourceCulture);
            }
        }
        
        public static string MapToFrame {
            get {
                return ResourceManager.GetString("MapToFrame", resourceCulture);
            }
        }
        
        public static string MarkAsBadMatch {
            get {
                return ResourceManager.GetString("MarkAsBadMatch", resourceCulture);
            }
        }
        
        public static string MatchRating {
            get {
                return ResourceManager.GetString("MatchRating", resourceCulture);
            }
        }
        
        public static string MatchScore {
            get {
                return ResourceManager.GetString("MatchScore", resourceCulture);
            }
        }
        
        public static string MaxPicturesToDownload {
            get {
                return ResourceManager.GetString("MaxPicturesToDownload", resourceCulture);
            }
        }
        
        public static string MaxPoolSize {
            get {
                return ResourceManager.GetString("MaxPoolSize", resourceCulture);
            }
        }
        
        public static string Mcl {
            get {
                return ResourceManager.GetString("Mcl", resourceCulture);
            }
        }
        
        public static string McpAnalysisConfirm {
            get {
                return ResourceManager.GetString("McpAnalysisConfirm", resourceCulture);
            }
        }
        
        public static string McpAnalysisHeader {
            get {
                return ResourceManager.GetString("McpAnalysisHeader", resourceCulture);
            }
        }
        
        public static string McpApply {
            get {
                return ResourceManager.GetString("McpApply", resourceCulture);
            }
        }
        
        public static string McpClaudeDesktopHint {
            get {
                return ResourceManager.GetString("McpClaudeDesktopHint", resourceCulture);
            }
        }
        
        public static string McpConfirmHeader {
            get {
                return ResourceManager.GetString("McpConfirmHeader", resourceCulture);
            }
        }
        
        public static string McpConfirmSummary {
            get {
                return ResourceManager.GetString("McpConfirmSummary", resourceCulture);
            }
        }
        
        public static string McpConnectClients {
            get {
                return ResourceManager.GetString("McpConnectClients", resourceCulture);
            }
        }
        
        public static string McpCopyClaudeCode {
            get {
                return ResourceManager.GetString("McpCopyClaudeCode", resourceCulture);
            }
        }
        
        public static string McpCopyClaudeDesktop {
            get {
                return ResourceManager.GetString("McpCopyClaudeDesktop", resourceCulture);
            }
        }
        
        public static string McpDescription {
            get {
                return ResourceManager.GetString("McpDescription", resourceCulture);
            }
        }
        
        public static string McpEnable {
            get {
                return ResourceManager.GetString("McpEnable", resourceCulture);
            }
        }
        
        public static string McpEndpoint {
            get {
                return ResourceManager.GetString("McpEndpoint", resourceCulture);
            }
        }
        
        public static string McpExternalClients {
            get {
                return ResourceManager.GetString("McpExternalClients", resourceCulture);
            }
        }
        
        public static string McpField {
            get {
                return ResourceManager.GetString("McpField", resourceCulture);
            }
        }
        
        public static string McpNewValue {
            get {
                return ResourceManager.GetString("McpNewValue", resourceCulture);
            }
        }
        
        public static string McpOldValue {
            get {
                return ResourceManager.GetString("McpOldValue", resourceCulture);
            }
        }
        
        public static string McpPreview {
            get {
                return ResourceManager.GetString("McpPreview", resourceCulture);
            }
        }
        
        public static string McpRegenerateToken {
            get {
                return ResourceManager.GetString("McpRegenerateToken", resourceCulture);
            }
        }
        
        public static string McpReject {
            get {
                return ResourceManager.GetString("McpReject", resourceCulture);
            }
        }
        
        public static string McpRequiresPremium {
            get {
                return ResourceManager.GetString("McpRequiresPremium", resourceCulture);
            }
        }
        
        public static string McpServer {
            get {
                return ResourceManager.GetString("McpServer", resourceCulture);
            }
        }
        
        public static string McpStart {
            get {
                return ResourceManager.GetString("McpStart", resourceCulture);
            }
        }
        
        public static string McpStartFailed {
            get {
                return ResourceManager.GetString("McpStartFailed", resourceCulture);
            }
        }
        
        public static string McpStatusRunning {
            get {
                return ResourceManager.GetString("McpStatusRunning", resourceCulture);
            }
        }
        
        public static string McpStatusStopped {
            get {
                return ResourceManager.GetString("McpStatusStopped", resourceCulture);
            }
        }
        
        public static string McpStop {
            get {
                return ResourceManager.GetString("McpStop", resourceCulture);
            }
        }
        
        public static string McpToken {
            get {
                return ResourceManager.GetString("McpToken", resourceCulture);
            }
        }
        
        public static string Md5Signature {
            get {
                return ResourceManager.GetString("Md5Signature", resourceCulture);
            }
        }
        
        public static string Media {
            get {
                return ResourceManager.GetString("Media", resourceCulture);
            }
        }
        
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        public static string Megabytes {
            get {
                return ResourceManager.GetString("Megabytes", resourceCulture);
            }
        }
        
        public static string MemberOf {
            get {
                return ResourceManager.GetString("MemberOf", resourceCulture);
            }
        }
        
        public static string Merge {
            get {
                return ResourceManager.GetString("Merge", resourceCulture);
            }
        }
        
        public static string MergeArtistsConfirm {
            get {
                return ResourceManager.GetString("MergeArtistsConfirm", resourceCulture);
            }
        }
        
        public static string MigrateFromOlderVersion {
            get {
                return ResourceManager.GetString("MigrateFromOlderVersion", resourceCulture);
            }
        }
        
        public static string MigrateSettingsMessage {
            get {
                return ResourceManager.GetString("MigrateSettingsMessage", resourceCulture);
            }
        }
        
        public static string Miniaturansichten {
            get {
                return ResourceManager.GetString("Miniaturansichten", resourceCulture);
            }
        }
        
        public static string Minimize {
            get {
                return ResourceManager.GetString("Minimize", resourceCulture);
            }
        }
        
        public static string MinMaxBlockSize {
            get {
                return ResourceManager.GetString("MinMaxBlockSize", resourceCulture);
            }
        }
        
        public static string MinMaxFrameSize {
            get {
                return ResourceManager.GetString("MinMaxFrameSize", resourceCulture);
            }
        }
        
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        public static string MixMaster {
            get {
                return ResourceManager.GetString("MixMaster", resourceCulture);
            }
        }
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        public static string Modified {
            get {
                return ResourceManager.GetString("Modified", resourceCulture);
            }
        }
        
        public static string Modifiers {
            get {
                return ResourceManager.GetString("Modifiers", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", resourceCulture);
            }
        }
        
        public static string MonthlyStatistics {
            get {
                return ResourceManager.GetString("MonthlyStatistics", resourceCulture);
            }
        }
        
        public static string Months {
            get {
                return ResourceManager.GetString("Months", resourceCulture);
            }
        }
        
        public static string Mood {
            get {
                return ResourceManager.GetString("Mood", resourceCulture);
            }
        }
        
        public static string MoodRoot {
            get {
                return ResourceManager.GetString("MoodRoot", resourceCulture);
            }
        }
        
        public static string Moods {
            get {
                return ResourceManager.GetString("Moods", resourceCulture);
            }
        }
        
        public static string More {
            get {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        public static string MostActiveDecade {
            get {
                return ResourceManager.GetString("MostActiveDecade", resourceCulture);
            }
        }
        
        public static string MostPlayed {
            get {
                return ResourceManager.GetString("MostPlayed", resourceCulture);
            }
        }
        
        public static string MostPlayedArtists {
            get {
                return ResourceManager.GetString("MostPlayedArtists", resourceCulture);
            }
        }
        
        public static string MostPlayedGenres {
            get {
                return ResourceManager.GetString("MostPlayedGenres", resourceCulture);
            }
        }
        
        public static string MostPlayedYears {
            get {
                return ResourceManager.GetString("MostPlayedYears", resourceCulture);
            }
        }
        
        public static string MostRecentlyAdded {
            get {
                return ResourceManager.GetString("MostRecentlyAdded", resourceCulture);
            }
        }
        
        public static string MostRecentlyPlayed {
            get {
                return ResourceManager.GetString("MostRecentlyPlayed", resourceCulture);
            }
        }
        
        public static string Move {
            get {
                return ResourceManager.GetString("Move", resourceCulture);
            }
        }
        
        public static string MoveAlbumPicturesConfirm {
            get {
                return ResourceManager.GetString("MoveAlbumPicturesConfirm", resourceCulture);
            }
        }
        
        public static string MoveAlbumPicturesToAlbumFolders {
            get {
                return ResourceManager.GetString("MoveAlbumPicturesToAlbumFolders", resourceCulture);
            }
        }
        
        public static string MoveDown {
            get {
                return ResourceManager.GetString("MoveDown", resourceCulture);
            }
        }
        
        public static string MoveFilesMenu {
            get {
                return ResourceManager.GetString("MoveFilesMenu", resourceCulture);
            }
        }
        
        public static string MoveFilesToFolderConfirm {
            get {
                return ResourceManager.GetString("MoveFilesToFolderConfirm", resourceCulture);
            }
        }
        
        public static string MoveFirst {
            get {
                return ResourceManager.GetString("MoveFirst", resourceCulture);
            }
        }
        
        public static string MoveFolder {
            get {
                return ResourceManager.GetString("MoveFolder", resourceCulture);
            }
        }
        
        public static string MoveItems {
            get {
                return ResourceManager.GetString("MoveItems", resourceCulture);
            }
        }
        
        public static string MoveLast {
            get {
                return ResourceManager.GetString("MoveLast", resourceCulture);
            }
        }
        
        public static string MoveMenu {
            get {
                return ResourceManager.GetString("MoveMenu", resourceCulture);
            }
        }
        
        public static string MoveRemainingFiles {
            get {
                return ResourceManager.GetString("MoveRemainingFiles", resourceCulture);
            }
        }
        
        public static string MoveToAlbum {
            get {
                return ResourceManager.GetString("MoveToAlbum", resourceCulture);
            }
        }
        
        public static string MoveToAlbumMenu {
            get {
                return ResourceManager.GetString("MoveToAlbumMenu", resourceCulture);
            }
        }
        
        public static string MoveToExternalFolder {
            get {
                return ResourceManager.GetString("MoveToExternalFolder", resourceCulture);
            }
        }
        
        public static string MoveToFolder {
            get {
                return ResourceManager.GetString("MoveToFolder", resourceCulture);
            }
        }
        
        public static string MoveToStyle {
            get {
                return ResourceManager.GetString("MoveToStyle", resourceCulture);
            }
        }
        
        public static string MoveUp {
            get {
                return ResourceManager.GetString("MoveUp", resourceCulture);
            }
        }
        
        public static string Moving {
            get {
                return ResourceManager.GetString("Moving", resourceCulture);
            }
        }
        
        public static string MovingAlbumPictures {
            get {
                return ResourceManager.GetString("MovingAlbumPictures", resourceCulture);
            }
        }
        
        public static string MovingRemainingFiles {
            get {
                return ResourceManager.GetString("MovingRemainingFiles", resourceCulture);
            }
        }
        
        public static string MpegOverview {
            get {
                return ResourceManager.GetString("MpegOverview", resourceCulture);
            }
        }
        
        public static string MpegSyncErrors {
            get {
                return ResourceManager.GetString("MpegSyncErrors", resourceCulture);
            }
        }
        
        public static string MtpDeviceReadError {
            get {
                return ResourceManager.GetString("MtpDeviceReadError", resourceCulture);
            }
        }
        
        public static string MultipleArtists {
            get {
                return ResourceManager.GetString("MultipleArtists", resourceCulture);
            }
        }
        
        public static string MultipleArtistsCommandHelperText {
            get {
                return ResourceManager.GetString("MultipleArtistsCommandHelperText", resourceCulture);
            }
        }
        
        public static string MultipleArtistsExclusionsHelperText {
            get {
                return ResourceManager.GetString("MultipleArtistsExclusionsHelperText", resourceCulture);
            }
        }
        
        public static string MusicExplorer {
            get {
                return ResourceManager.GetString("MusicExplorer", resourceCulture);
            }
        }
        
        public static string MusicExplorerOptions {
            get {
                return ResourceManager.GetString("MusicExplorerOptions", resourceCulture);
            }
        }
        
        public static string MusicExplorerUserdefinedFieldNames {
            get {
                return ResourceManager.GetString("MusicExplorerUserdefinedFieldNames", resourceCulture);
            }
        }
        
        public static string MusicExplorerUserDefinedNames {
            get {
                return ResourceManager.GetString("MusicExplorerUserDefinedNames", resourceCulture);
            }
        }
        
        public static string MusicianCredits {
            get {
                return ResourceManager.GetString("MusicianCredits", resourceCulture);
            }
        }
        
        public static string MusicKeyEngineUnavailable {
            get {
                return ResourceManager.GetString("MusicKeyEngineUnavailable", resourceCulture);
            }
        }
        
        public static string MyComputer {
            get {
                return ResourceManager.GetString("MyComputer", resourceCulture);
            }
        }
        
        public static string MyComputerView {
            get {
                return ResourceManager.GetString("MyComputerView", resourceCulture);
            }
        }
        
        public static string MySql_IncorrectCase {
            get {
                return ResourceManager.GetString("MySql_IncorrectCase", resourceCulture);
            }
        }
        
        public static string MySql8Version {
            get {
                return ResourceManager.GetString("MySql8Version", resourceCulture);
            }
        }
        
        public static string MySql8Warning {
            get {
                return ResourceManager.GetString("MySql8Warning", resourceCulture);
            }
        }
        
        public static string MySqlOptions {
            get {
                return ResourceManager.GetString("MySqlOptions", resourceCulture);
            }
        }
        
        public static string MySqlServer {
            get {
                return ResourceManager.GetString("MySqlServer", resourceCulture);
            }
        }
        
        public static string MySqlToolsPath {
            get {
                return ResourceManager.GetString("MySqlToolsPath", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NavBarButtons {
            get {
                return ResourceManager.GetString("NavBarButtons", resourceCulture);
            }
        }
        
        public static string NavigateUp {
            get {
                return ResourceManager.GetString("NavigateUp", resourceCulture);
            }
        }
        
        public static string NavigationButtons {
            get {
                return ResourceManager.GetString("NavigationButtons", resourceCulture);
            }
        }
        
        public static string NavigationPaneFullWidth {
            get {
                return ResourceManager.GetString("NavigationPaneFullWidth", resourceCulture);
            }
        }
        
        public static string NavigationPaneViews {
            get {
                return ResourceManager.GetString("NavigationPaneViews", resourceCulture);
            }
        }
        
        public static string NeverPlayed {
            get {
                return ResourceManager.GetString("NeverPlayed", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string NewAlbumName {
            get {
                return ResourceManager.GetString("NewAlbumName", resourceCulture);
            }
        }
        
        public static string NewAlbumPictureManager {
            get {
                return ResourceManager.GetString("NewAlbumPictureManager", resourceCulture);
            }
        }
        
        public static string NewArtistName {
            get {
                return ResourceManager.GetString("NewArtistName", resourceCulture);
            }
        }
        
        public static string NewArtistPictureManager {
            get {
                return ResourceManager.GetString("NewArtistPictureManager", resourceCulture);
            }
        }
        
        public static string NewBpm {
            get {
                return ResourceManager.GetString("NewBpm", resourceCulture);
            }
        }
        
        public static string NewCollection {
            get {
                return ResourceManager.GetString("NewCollection", resourceCulture);
            }
        }
        
        public static string NewCollectionWindow {
            get {
                return ResourceManager.GetString("NewCollectionWindow", resourceCulture);
            }
        }
        
        public static string NewCommand {
            get {
                return ResourceManager.GetString("NewCommand", resourceCulture);
            }
        }
        
        public static string NewEllipsed {
            get {
                return ResourceManager.GetString("NewEllipsed", resourceCulture);
            }
        }
        
        public static string NewFilename {
            get {
                return ResourceManager.GetString("NewFilename", resourceCulture);
            }
        }
        
        public static string NewFolder {
            get {
                return ResourceManager.GetString("NewFolder", resourceCulture);
            }
        }
        
        public static string NewFolderMenu {
            get {
                return ResourceManager.GetString("NewFolderMenu", resourceCulture);
            }
        }
        
        public static string NewLabels {
            get {
                return ResourceManager.GetString("NewLabels", resourceCulture);
            }
        }
        
        public static string NewPlaylist {
            get {
                return ResourceManager.GetString("NewPlaylist", resourceCulture);
            }
        }
        
        public static string NewSmartPlaylist {
            get {
                return ResourceManager.GetString("NewSmartPlaylist", resourceCulture);
            }
        }
        
        public static string NewSortOrder {
            get {
                return ResourceManager.GetString("NewSortOrder", resourceCulture);
            }
        }
        
        public static string NewStyle {
            get {
                return ResourceManager.GetString("NewStyle", resourceCulture);
            }
        }
        
        public static string NewUser {
            get {
                return ResourceManager.GetString("NewUser", resourceCulture);
            }
        }
        
        public static string NewValue {
            get {
                return ResourceManager.GetString("NewValue", resourceCulture);
            }
        }
        
        public static string NewVolume {
            get {
                return ResourceManager.GetString("NewVolume", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NextArrow {
            get {
                return ResourceManager.GetString("NextArrow", resourceCulture);
            }
        }
        
        public static string NextFilename {
            get {
                return ResourceManager.GetString("NextFilename", resourceCulture);
            }
        }
        
        public static string NextInQueue {
            get {
                return ResourceManager.GetString("NextInQueue", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoActionSelected {
            get {
                return ResourceManager.GetString("NoActionSelected", resourceCulture);
            }
        }
        
        public static string NoAlbumPicturesToMove {
            get {
                return ResourceManager.GetString("NoAlbumPicturesToMove", resourceCulture);
            }
        }
        
        public static string NoAlbumsAvailable {
            get {
                return ResourceManager.GetString("NoAlbumsAvailable", resourceCulture);
            }
        }
        
        public static string NoCdDrivesFound {
            get {
                return ResourceManager.GetString("NoCdDrivesFound", resourceCulture);
            }
        }
        
        public static string NoCollection {
            get {
                return ResourceManager.GetString("NoCollection", resourceCulture);
            }
        }
        
        public static string NoDataAvailable {
            get {
                return ResourceManager.GetString("NoDataAvailable", resourceCulture);
            }
        }
        
        public static string NoDatabaseSelected {
            get {
                return ResourceManager.GetString("NoDatabaseSelected", resourceCulture);
            }
        }
        
        public static string Node {
            get {
                return ResourceManager.GetString("Node", resourceCulture);
            }
        }
        
        public static string NoDefaultActionSelected {
            get {
                return ResourceManager.GetString("NoDefaultActionSelected", resourceCulture);
            }
        }
        
        public static string NoDefaultPlaylistSelected {
            get {
                return ResourceManager.GetString("NoDefaultPlaylistSelected", resourceCulture);
            }
        }
        
        public static string NoDefaultScriptSelected {
            get {
                return ResourceManager.GetString("NoDefaultScriptSelected", resourceCulture);
            }
        }
        
        public static string NoErrorsInFlacFile {
            get {
                return ResourceManager.GetString("NoErrorsInFlacFile", resourceCulture);
            }
        }
        
        public static string NoFilesAvailable {
            get {
                return ResourceManager.GetString("NoFilesAvailable", resourceCulture);
            }
        }
        
        public static string NoFileSelected {
            get {
                return ResourceManager.GetString("NoFileSelected", resourceCulture);
            }
        }
        
        public static string NoFilesSelected {
            get {
                return ResourceManager.GetString("NoFilesSelected", resourceCulture);
            }
        }
        
        public static string NoGrouping {
            get {
                return ResourceManager.GetString("NoGrouping", resourceCulture);
            }
        }
        
        public static string NoMatch {
            get {
                return ResourceManager.GetString("NoMatch", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string NoNextFile {
            get {
                return ResourceManager.GetString("NoNextFile", resourceCulture);
            }
        }
        
        public static string NoOptionsAvailable {
            get {
                return ResourceManager.GetString("NoOptionsAvailable", resourceCulture);
            }
        }
        
        public static string NoPasswordEntered {
            get {
                return ResourceManager.GetString("NoPasswordEntered", resourceCulture);
            }
        }
        
        public static string NoPathMapped {
            get {
                return ResourceManager.GetString("NoPathMapped", resourceCulture);
            }
        }
        
        public static string NoPathSelected {
            get {
                return ResourceManager.GetString("NoPathSelected", resourceCulture);
            }
        }
        
        public static string NoRating {
            get {
                return ResourceManager.GetString("NoRating", resourceCulture);
            }
        }
        
        public static string NoResultsAvailable {
            get {
                return ResourceManager.GetString("NoResultsAvailable", resourceCulture);
            }
        }
        
        public static string NoResultsFound {
            get {
                return ResourceManager.GetString("NoResultsFound", resourceCulture);
            }
        }
        
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        public static string NormalizationMode {
            get {
                return ResourceManager.GetString("NormalizationMode", resourceCulture);
            }
        }
        
        public static string NormalizeFiles {
            get {
                return ResourceManager.GetString("NormalizeFiles", resourceCulture);
            }
        }
        
        public static string NormalizeFilesMenu {
            get {
                return ResourceManager.GetString("NormalizeFilesMenu", resourceCulture);
            }
        }
        
        public static string NormalizeTranscodedFiles {
            get {
                return ResourceManager.GetString("NormalizeTranscodedFiles", resourceCulture);
            }
        }
        
        public static string NormalizingFile {
            get {
                return ResourceManager.GetString("NormalizingFile", resourceCulture);
            }
        }
        
        public static string NormalizingTrack {
            get {
                return ResourceManager.GetString("NormalizingTrack", resourceCulture);
            }
        }
        
        public static string NormalizingTracks {
            get {
                return ResourceManager.GetString("NormalizingTracks", resourceCulture);
            }
        }
        
        public static string NoSmartPlaylistSelected {
            get {
                return ResourceManager.GetString("NoSmartPlaylistSelected", resourceCulture);
            }
        }
        
        public static string NoSorting {
            get {
                return ResourceManager.GetString("NoSorting", resourceCulture);
            }
        }
        
        public static string NotInLibrary {
            get {
                return ResourceManager.GetString("NotInLibrary", resourceCulture);
            }
        }
        
        public static string NotInTheLast {
            get {
                return ResourceManager.GetString("NotInTheLast", resourceCulture);
            }
        }
        
        public static string NoTrackPlaying {
            get {
                return ResourceManager.GetString("NoTrackPlaying", resourceCulture);
            }
        }
        
        public static string NoTracksSelected {
            get {
                return ResourceManager.GetString("NoTracksSelected", resourceCulture);
            }
        }
        
        public static string NoUpdatesAreAvailable {
            get {
                return ResourceManager.GetString("NoUpdatesAreAvailable", resourceCulture);
            }
        }
        
        public static string NoUpdatesPerformed {
            get {
                return ResourceManager.GetString("NoUpdatesPerformed", resourceCulture);
            }
        }
        
        public static string NoVolumeSelected {
            get {
                return ResourceManager.GetString("NoVolumeSelected", resourceCulture);
            }
        }
        
        public static string NoVolumesSelected {
            get {
                return ResourceManager.GetString("NoVolumesSelected", resourceCulture);
            }
        }
        
        public static string NowPlaying {
            get {
                return ResourceManager.GetString("NowPlaying", resourceCulture);
            }
        }
        
        public static string NumberOfAlbumsInLibrary {
            get {
                return ResourceManager.GetString("NumberOfAlbumsInLibrary", resourceCulture);
            }
        }
        
        public static string NumberOfArtistsInLibrary {
            get {
                return ResourceManager.GetString("NumberOfArtistsInLibrary", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
