namespace Helium.App.Languages {
    using System;
    
    
    public partial class Translation {
        
        public static string QueueNext {
            get {
                return ResourceManager.GetString("QueueNext", resourceCulture);
            }
        }
        
        public static string QuickEdit {
            get {
                return ResourceManager.GetString("QuickEdit", resourceCulture);
            }
        }
        
        public static string QuickEditorTitle {
            get {
                return ResourceManager.GetString("QuickEditorTitle", resourceCulture);
            }
        }
        
        public static string QuickTagEditor {
            get {
                return ResourceManager.GetString("QuickTagEditor", resourceCulture);
            }
        }
        
        public static string RadioUrl {
            get {
                return ResourceManager.GetString("RadioUrl", resourceCulture);
            }
        }
        
        public static string Ramping {
            get {
                return ResourceManager.GetString("Ramping", resourceCulture);
            }
        }
        
        public static string Random {
            get {
                return ResourceManager.GetString("Random", resourceCulture);
            }
        }
        
        public static string Rating {
            get {
                return ResourceManager.GetString("Rating", resourceCulture);
            }
        }
        
        public static string RatingRoot {
            get {
                return ResourceManager.GetString("RatingRoot", resourceCulture);
            }
        }
        
        public static string Ratings {
            get {
                return ResourceManager.GetString("Ratings", resourceCulture);
            }
        }
        
        public static string RatingStatistics {
            get {
                return ResourceManager.GetString("RatingStatistics", resourceCulture);
            }
        }
        
        public static string ReadingPlaylist {
            get {
                return ResourceManager.GetString("ReadingPlaylist", resourceCulture);
            }
        }
        
        public static string ReadingPlayQueue {
            get {
                return ResourceManager.GetString("ReadingPlayQueue", resourceCulture);
            }
        }
        
        public static string ReadMore {
            get {
                return ResourceManager.GetString("ReadMore", resourceCulture);
            }
        }
        
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        public static string Rearrange {
            get {
                return ResourceManager.GetString("Rearrange", resourceCulture);
            }
        }
        
        public static string RebuildingCache {
            get {
                return ResourceManager.GetString("RebuildingCache", resourceCulture);
            }
        }
        
        public static string RecentlyPlayed {
            get {
                return ResourceManager.GetString("RecentlyPlayed", resourceCulture);
            }
        }
        
        public static string RecommendedKeep {
            get {
                return ResourceManager.GetString("RecommendedKeep", resourceCulture);
            }
        }
        
        public static string Recorded {
            get {
                return ResourceManager.GetString("Recorded", resourceCulture);
            }
        }
        
        public static string RecordingYear {
            get {
                return ResourceManager.GetString("RecordingYear", resourceCulture);
            }
        }
        
        public static string RecordingYears {
            get {
                return ResourceManager.GetString("RecordingYears", resourceCulture);
            }
        }
        
        public static string RecurseScan {
            get {
                return ResourceManager.GetString("RecurseScan", resourceCulture);
            }
        }
        
        public static string RecYear {
            get {
                return ResourceManager.GetString("RecYear", resourceCulture);
            }
        }
        
        public static string RecYearDecade {
            get {
                return ResourceManager.GetString("RecYearDecade", resourceCulture);
            }
        }
        
        public static string RecYearRoot {
            get {
                return ResourceManager.GetString("RecYearRoot", resourceCulture);
            }
        }
        
        public static string Rediscover {
            get {
                return ResourceManager.GetString("Rediscover", resourceCulture);
            }
        }
        
        public static string RediscoverAlbumsDescription {
            get {
                return ResourceManager.GetString("RediscoverAlbumsDescription", resourceCulture);
            }
        }
        
        public static string RediscoverArtists {
            get {
                return ResourceManager.GetString("RediscoverArtists", resourceCulture);
            }
        }
        
        public static string RediscoverArtistsDescription {
            get {
                return ResourceManager.GetString("RediscoverArtistsDescription", resourceCulture);
            }
        }
        
        public static string RediscoverCountryDescription {
            get {
                return ResourceManager.GetString("RediscoverCountryDescription", resourceCulture);
            }
        }
        
        public static string RediscoverGenreDescription {
            get {
                return ResourceManager.GetString("RediscoverGenreDescription", resourceCulture);
            }
        }
        
        public static string RediscoverLabelDescription {
            get {
                return ResourceManager.GetString("RediscoverLabelDescription", resourceCulture);
            }
        }
        
        public static string RediscoverTracksDescription {
            get {
                return ResourceManager.GetString("RediscoverTracksDescription", resourceCulture);
            }
        }
        
        public static string RediscoverYearDescription {
            get {
                return ResourceManager.GetString("RediscoverYearDescription", resourceCulture);
            }
        }
        
        public static string Refine {
            get {
                return ResourceManager.GetString("Refine", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        public static string RegisterHelium {
            get {
                return ResourceManager.GetString("RegisterHelium", resourceCulture);
            }
        }
        
        public static string RegisterHeliumTitle {
            get {
                return ResourceManager.GetString("RegisterHeliumTitle", resourceCulture);
            }
        }
        
        public static string Relations {
            get {
                return ResourceManager.GetString("Relations", resourceCulture);
            }
        }
        
        public static string Released {
            get {
                return ResourceManager.GetString("Released", resourceCulture);
            }
        }
        
        public static string ReleaseDetails {
            get {
                return ResourceManager.GetString("ReleaseDetails", resourceCulture);
            }
        }
        
        public static string Releases {
            get {
                return ResourceManager.GetString("Releases", resourceCulture);
            }
        }
        
        public static string ReleasesByRecordingYear {
            get {
                return ResourceManager.GetString("ReleasesByRecordingYear", resourceCulture);
            }
        }
        
        public static string ReleasesByReleaseYear {
            get {
                return ResourceManager.GetString("ReleasesByReleaseYear", resourceCulture);
            }
        }
        
        public static string ReleasesOrdering {
            get {
                return ResourceManager.GetString("ReleasesOrdering", resourceCulture);
            }
        }
        
        public static string ReleasesOrderingHelper {
            get {
                return ResourceManager.GetString("ReleasesOrderingHelper", resourceCulture);
            }
        }
        
        public static string ReleasesView {
            get {
                return ResourceManager.GetString("ReleasesView", resourceCulture);
            }
        }
        
        public static string ReleasesYouMightAlsoEnjoy {
            get {
                return ResourceManager.GetString("ReleasesYouMightAlsoEnjoy", resourceCulture);
            }
        }
        
        public static string ReleaseType {
            get {
                return ResourceManager.GetString("ReleaseType", resourceCulture);
            }
        }
        
        public static string ReleaseTypeMappings {
            get {
                return ResourceManager.GetString("ReleaseTypeMappings", resourceCulture);
            }
        }
        
        public static string ReleaseTypeRoot {
            get {
                return ResourceManager.GetString("ReleaseTypeRoot", resourceCulture);
            }
        }
        
        public static string ReleaseTypes {
            get {
                return ResourceManager.GetString("ReleaseTypes", resourceCulture);
            }
        }
        
        public static string ReleaseYear {
            get {
                return ResourceManager.GetString("ReleaseYear", resourceCulture);
            }
        }
        
        public static string ReleaseYears {
            get {
                return ResourceManager.GetString("ReleaseYears", resourceCulture);
            }
        }
        
        public static string Reload {
            get {
                return ResourceManager.GetString("Reload", resourceCulture);
            }
        }
        
        public static string RelType {
            get {
                return ResourceManager.GetString("RelType", resourceCulture);
            }
        }
        
        public static string RelYear {
            get {
                return ResourceManager.GetString("RelYear", resourceCulture);
            }
        }
        
        public static string RelyearDecade {
            get {
                return ResourceManager.GetString("RelyearDecade", resourceCulture);
            }
        }
        
        public static string RelYearRoot {
            get {
                return ResourceManager.GetString("RelYearRoot", resourceCulture);
            }
        }
        
        public static string Remap {
            get {
                return ResourceManager.GetString("Remap", resourceCulture);
            }
        }
        
        public static string RemapPathMenu {
            get {
                return ResourceManager.GetString("RemapPathMenu", resourceCulture);
            }
        }
        
        public static string RemapPathTitle {
            get {
                return ResourceManager.GetString("RemapPathTitle", resourceCulture);
            }
        }
        
        public static string RememberMe {
            get {
                return ResourceManager.GetString("RememberMe", resourceCulture);
            }
        }
        
        public static string Remix {
            get {
                return ResourceManager.GetString("Remix", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveAlbum {
            get {
                return ResourceManager.GetString("RemoveAlbum", resourceCulture);
            }
        }
        
        public static string RemoveAlbumMenu {
            get {
                return ResourceManager.GetString("RemoveAlbumMenu", resourceCulture);
            }
        }
        
        public static string RemoveAll {
            get {
                return ResourceManager.GetString("RemoveAll", resourceCulture);
            }
        }
        
        public static string RemoveAllFilesAndSubfolders {
            get {
                return ResourceManager.GetString("RemoveAllFilesAndSubfolders", resourceCulture);
            }
        }
        
        public static string RemoveApeTag {
            get {
                return ResourceManager.GetString("RemoveApeTag", resourceCulture);
            }
        }
        
        public static string RemoveCheckmarked {
            get {
                return ResourceManager.GetString("RemoveCheckmarked", resourceCulture);
            }
        }
        
        public static string RemoveDoubleId3v1Tags {
            get {
                return ResourceManager.GetString("RemoveDoubleId3v1Tags", resourceCulture);
            }
        }
        
        public static string RemoveDoubleId3v2Tags {
            get {
                return ResourceManager.GetString("RemoveDoubleId3v2Tags", resourceCulture);
            }
        }
        
        public static string RemoveDuplicates {
            get {
                return ResourceManager.GetString("RemoveDuplicates", resourceCulture);
            }
        }
        
        public static string RemoveEndList {
            get {
                return ResourceManager.GetString("RemoveEndList", resourceCulture);
            }
        }
        
        public static string RemoveFile {
            get {
                return ResourceManager.GetString("RemoveFile", resourceCulture);
            }
        }
        
        public static string RemoveFilesFromLibrary {
            get {
                return ResourceManager.GetString("RemoveFilesFromLibrary", resourceCulture);
            }
        }
        
        public static string RemoveFolder {
            get {
                return ResourceManager.GetString("RemoveFolder", resourceCulture);
            }
        }
        
        public static string RemoveFormatting {
            get {
                return ResourceManager.GetString("RemoveFormatting", resourceCulture);
            }
        }
        
        public static string RemoveFromFavourites {
            get {
                return ResourceManager.GetString("RemoveFromFavourites", resourceCulture);
            }
        }
        
        public static string RemoveFromLibraryAndDisc {
            get {
                return ResourceManager.GetString("RemoveFromLibraryAndDisc", resourceCulture);
            }
        }
        
        public static string RemoveFromLibraryOnly {
            get {
                return ResourceManager.GetString("RemoveFromLibraryOnly", resourceCulture);
            }
        }
        
        public static string RemoveFromPlaylist {
            get {
                return ResourceManager.GetString("RemoveFromPlaylist", resourceCulture);
            }
        }
        
        public static string RemoveFromPlaylistAndLibrary {
            get {
                return ResourceManager.GetString("RemoveFromPlaylistAndLibrary", resourceCulture);
            }
        }
        
        public static string RemoveItemsTitle {
            get {
                return ResourceManager.GetString("RemoveItemsTitle", resourceCulture);
            }
        }
        
        public static string RemoveLeadingBytes {
            get {
                return ResourceManager.GetString("RemoveLeadingBytes", resourceCulture);
            }
        }
        
        public static string RemoveList {
            get {
                return ResourceManager.GetString("RemoveList", resourceCulture);
            }
        }
        
        public static string RemoveMenu {
            get {
                return ResourceManager.GetString("RemoveMenu", resourceCulture);
            }
        }
        
        public static string RemoveNode {
            get {
                return ResourceManager.GetString("RemoveNode", resourceCulture);
            }
        }
        
        public static string RemovePicture {
            get {
                return ResourceManager.GetString("RemovePicture", resourceCulture);
            }
        }
        
        public static string RemovePictures {
            get {
                return ResourceManager.GetString("RemovePictures", resourceCulture);
            }
        }
        
        public static string RemoveRoot {
            get {
                return ResourceManager.GetString("RemoveRoot", resourceCulture);
            }
        }
        
        public static string RemoveSelectedFiles {
            get {
                return ResourceManager.GetString("RemoveSelectedFiles", resourceCulture);
            }
        }
        
        public static string RemoveSelectedSyncItem {
            get {
                return ResourceManager.GetString("RemoveSelectedSyncItem", resourceCulture);
            }
        }
        
        public static string RemoveSelectedTemplate {
            get {
                return ResourceManager.GetString("RemoveSelectedTemplate", resourceCulture);
            }
        }
        
        public static string RemoveSourceFile {
            get {
                return ResourceManager.GetString("RemoveSourceFile", resourceCulture);
            }
        }
        
        public static string RemoveStartList {
            get {
                return ResourceManager.GetString("RemoveStartList", resourceCulture);
            }
        }
        
        public static string RemoveTheSelectedItems {
            get {
                return ResourceManager.GetString("RemoveTheSelectedItems", resourceCulture);
            }
        }
        
        public static string RemoveTheSelectedUser {
            get {
                return ResourceManager.GetString("RemoveTheSelectedUser", resourceCulture);
            }
        }
        
        public static string RemoveTracks {
            get {
                return ResourceManager.GetString("RemoveTracks", resourceCulture);
            }
        }
        
        public static string RemovingTracks {
            get {
                return ResourceManager.GetString("RemovingTracks", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string RenameAndCopy {
            get {
                return ResourceManager.GetString("RenameAndCopy", resourceCulture);
            }
        }
        
        public static string RenameAndMove {
            get {
                return ResourceManager.GetString("RenameAndMove", resourceCulture);
            }
        }
        
        public static string RenameDots {
            get {
                return ResourceManager.GetString("RenameDots", resourceCulture);
            }
        }
        
        public static string RenameFiles {
            get {
                return ResourceManager.GetString("RenameFiles", resourceCulture);
            }
        }
        
        public static string RenameFolder {
            get {
                return ResourceManager.GetString("RenameFolder", resourceCulture);
            }
        }
        
        public static string RenameMenu {
            get {
                return ResourceManager.GetString("RenameMenu", resourceCulture);
            }
        }
        
        public static string RenamingFiles {
            get {
                return ResourceManager.GetString("RenamingFiles", resourceCulture);
            }
        }
        
        public static string RenamingFileXofY {
            get {
                return ResourceManager.GetString("RenamingFileXofY", resourceCulture);
            }
        }
        
        public static string RenderDetailPageStatistics {
            get {
                return ResourceManager.GetString("RenderDetailPageStatistics", resourceCulture);
            }
        }
        
        public static string RepairFlacFiles {
            get {
                return ResourceManager.GetString("RepairFlacFiles", resourceCulture);
            }
        }
        
        public static string Repeat {
            get {
                return ResourceManager.GetString("Repeat", resourceCulture);
            }
        }
        
        public static string RepeatPlayQueue {
            get {
                return ResourceManager.GetString("RepeatPlayQueue", resourceCulture);
            }
        }
        
        public static string RepeatTrack {
            get {
                return ResourceManager.GetString("RepeatTrack", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string ReplaceList {
            get {
                return ResourceManager.GetString("ReplaceList", resourceCulture);
            }
        }
        
        public static string Replacement {
            get {
                return ResourceManager.GetString("Replacement", resourceCulture);
            }
        }
        
        public static string ReplaceWith {
            get {
                return ResourceManager.GetString("ReplaceWith", resourceCulture);
            }
        }
        
        public static string ReplayGain {
            get {
                return ResourceManager.GetString("ReplayGain", resourceCulture);
            }
        }
        
        public static string ReRipCd {
            get {
                return ResourceManager.GetString("ReRipCd", resourceCulture);
            }
        }
        
        public static string ReRipperMenu {
            get {
                return ResourceManager.GetString("ReRipperMenu", resourceCulture);
            }
        }
        
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        public static string ResolveDiscogsLinks {
            get {
                return ResourceManager.GetString("ResolveDiscogsLinks", resourceCulture);
            }
        }
        
        public static string RestartWebservice {
            get {
                return ResourceManager.GetString("RestartWebservice", resourceCulture);
            }
        }
        
        public static string Restore {
            get {
                return ResourceManager.GetString("Restore", resourceCulture);
            }
        }
        
        public static string RestoreFile {
            get {
                return ResourceManager.GetString("RestoreFile", resourceCulture);
            }
        }
        
        public static string RestoreMenu {
            get {
                return ResourceManager.GetString("RestoreMenu", resourceCulture);
            }
        }
        
        public static string RestoreNotEnoughDiskSpace {
            get {
                return ResourceManager.GetString("RestoreNotEnoughDiskSpace", resourceCulture);
            }
        }
        
        public static string RestoreOverwriteWarn {
            get {
                return ResourceManager.GetString("RestoreOverwriteWarn", resourceCulture);
            }
        }
        
        public static string RestoreWarnings {
            get {
                return ResourceManager.GetString("RestoreWarnings", resourceCulture);
            }
        }
        
        public static string RestoreWindow {
            get {
                return ResourceManager.GetString("RestoreWindow", resourceCulture);
            }
        }
        
        public static string RestoringBackup {
            get {
                return ResourceManager.GetString("RestoringBackup", resourceCulture);
            }
        }
        
        public static string RestoringPictures {
            get {
                return ResourceManager.GetString("RestoringPictures", resourceCulture);
            }
        }
        
        public static string RestoringScripts {
            get {
                return ResourceManager.GetString("RestoringScripts", resourceCulture);
            }
        }
        
        public static string RestoringSettings {
            get {
                return ResourceManager.GetString("RestoringSettings", resourceCulture);
            }
        }
        
        public static string ResultsFor {
            get {
                return ResourceManager.GetString("ResultsFor", resourceCulture);
            }
        }
        
        public static string RetrainTemperatureModelMenu {
            get {
                return ResourceManager.GetString("RetrainTemperatureModelMenu", resourceCulture);
            }
        }
        
        public static string RetrainTemperatureModelSave {
            get {
                return ResourceManager.GetString("RetrainTemperatureModelSave", resourceCulture);
            }
        }
        
        public static string RetrainTemperatureModelTitle {
            get {
                return ResourceManager.GetString("RetrainTemperatureModelTitle", resourceCulture);
            }
        }
        
        public static string RetryOnReadError {
            get {
                return ResourceManager.GetString("RetryOnReadError", resourceCulture);
            }
        }
        
        public static string RightSidebar {
            get {
                return ResourceManager.GetString("RightSidebar", resourceCulture);
            }
        }
        
        public static string Rip {
            get {
                return ResourceManager.GetString("Rip", resourceCulture);
            }
        }
        
        public static string RipAnotherCdConfirm {
            get {
                return ResourceManager.GetString("RipAnotherCdConfirm", resourceCulture);
            }
        }
        
        public static string RipFiles_PleaseWait {
            get {
                return ResourceManager.GetString("RipFiles_PleaseWait", resourceCulture);
            }
        }
        
        public static string RipFiles_RippingFiles {
            get {
                return ResourceManager.GetString("RipFiles_RippingFiles", resourceCulture);
            }
        }
        
        public static string RippingTrack {
            get {
                return ResourceManager.GetString("RippingTrack", resourceCulture);
            }
        }
        
        public static string RipSingleFileInfo {
            get {
                return ResourceManager.GetString("RipSingleFileInfo", resourceCulture);
            }
        }
        
        public static string RipToSingleFile {
            get {
                return ResourceManager.GetString("RipToSingleFile", resourceCulture);
            }
        }
        
        public static string RollingSixMonths {
            get {
                return ResourceManager.GetString("RollingSixMonths", resourceCulture);
            }
        }
        
        public static string RollingThreeMonths {
            get {
                return ResourceManager.GetString("RollingThreeMonths", resourceCulture);
            }
        }
        
        public static string RollingYearly {
            get {
                return ResourceManager.GetString("RollingYearly", resourceCulture);
            }
        }
        
        public static string RootPaths {
            get {
                return ResourceManager.GetString("RootPaths", resourceCulture);
            }
        }
        
        public static string RT_Album {
            get {
                return ResourceManager.GetString("RT_Album", resourceCulture);
            }
        }
        
        public static string RT_Anthology {
            get {
                return ResourceManager.GetString("RT_Anthology", resourceCulture);
            }
        }
        
        public static string RT_AudioBook {
            get {
                return ResourceManager.GetString("RT_AudioBook", resourceCulture);
            }
        }
        
        public static string RT_Bootleg {
            get {
                return ResourceManager.GetString("RT_Bootleg", resourceCulture);
            }
        }
        
        public static string RT_Compilation {
            get {
                return ResourceManager.GetString("RT_Compilation", resourceCulture);
            }
        }
        
        public static string RT_Digital {
            get {
                return ResourceManager.GetString("RT_Digital", resourceCulture);
            }
        }
        
        public static string RT_DVD {
            get {
                return ResourceManager.GetString("RT_DVD", resourceCulture);
            }
        }
        
        public static string RT_EP {
            get {
                return ResourceManager.GetString("RT_EP", resourceCulture);
            }
        }
        
        public static string RT_LivePerformance {
            get {
                return ResourceManager.GetString("RT_LivePerformance", resourceCulture);
            }
        }
        
        public static string RT_Maxi {
            get {
                return ResourceManager.GetString("RT_Maxi", resourceCulture);
            }
        }
        
        public static string RT_Sampler {
            get {
                return ResourceManager.GetString("RT_Sampler", resourceCulture);
            }
        }
        
        public static string RT_SoundEffects {
            get {
                return ResourceManager.GetString("RT_SoundEffects", resourceCulture);
            }
        }
        
        public static string RT_Soundtrack {
            get {
                return ResourceManager.GetString("RT_Soundtrack", resourceCulture);
            }
        }
        
        public static string RT_Undefined {
            get {
                return ResourceManager.GetString("RT_Undefined", resourceCulture);
            }
        }
        
        public static string RT_Video {
            get {
                return ResourceManager.GetString("RT_Video", resourceCulture);
            }
        }
        
        public static string Run {
            get {
                return ResourceManager.GetString("Run", resourceCulture);
            }
        }
        
        public static string RunAction {
            get {
                return ResourceManager.GetString("RunAction", resourceCulture);
            }
        }
        
        public static string RunActions {
            get {
                return ResourceManager.GetString("RunActions", resourceCulture);
            }
        }
        
        public static string RunDefaultAction {
            get {
                return ResourceManager.GetString("RunDefaultAction", resourceCulture);
            }
        }
        
        public static string RunDefaultAction1 {
            get {
                return ResourceManager.GetString("RunDefaultAction1", resourceCulture);
            }
        }
        
        public static string RunDefaultAction2 {
            get {
                return ResourceManager.GetString("RunDefaultAction2", resourceCulture);
            }
        }
        
        public static string RunDefaultAction3 {
            get {
                return ResourceManager.GetString("RunDefaultAction3", resourceCulture);
            }
        }
        
        public static string RunDefaultScript {
            get {
                return ResourceManager.GetString("RunDefaultScript", resourceCulture);
            }
        }
        
        public static string RunScript {
            get {
                return ResourceManager.GetString("RunScript", resourceCulture);
            }
        }
        
        public static string RunScriptMenu {
            get {
                return ResourceManager.GetString("RunScriptMenu", resourceCulture);
            }
        }
        
        public static string SampleRate {
            get {
                return ResourceManager.GetString("SampleRate", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveAlbumPicturesToTags {
            get {
                return ResourceManager.GetString("SaveAlbumPicturesToTags", resourceCulture);
            }
        }
        
        public static string SaveAlbumPictureToTags {
            get {
                return ResourceManager.GetString("SaveAlbumPictureToTags", resourceCulture);
            }
        }
        
        public static string SaveAlbumPictureToTagsTitle {
            get {
                return ResourceManager.GetString("SaveAlbumPictureToTagsTitle", resourceCulture);
            }
        }
        
        public static string SaveAllTags {
            get {
                return ResourceManager.GetString("SaveAllTags", resourceCulture);
            }
        }
        
        public static string SaveArtistPicturesToTags {
            get {
                return ResourceManager.GetString("SaveArtistPicturesToTags", resourceCulture);
            }
        }
        
        public static string SaveArtistPictureToTagsTitle {
            get {
                return ResourceManager.GetString("SaveArtistPictureToTagsTitle", resourceCulture);
            }
        }
        
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }
        
        public static string SaveAsId3v23 {
            get {
                return ResourceManager.GetString("SaveAsId3v23", resourceCulture);
            }
        }
        
        public static string SaveAutomaticallyMyComputer {
            get {
                return ResourceManager.GetString("SaveAutomaticallyMyComputer", resourceCulture);
            }
        }
        
        public static string SaveBpmAsInt {
            get {
                return ResourceManager.GetString("SaveBpmAsInt", resourceCulture);
            }
        }
        
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        public static string SaveID3v1 {
            get {
                return ResourceManager.GetString("SaveID3v1", resourceCulture);
            }
        }
        
        public static string SaveId3v2WithUtf8 {
            get {
                return ResourceManager.GetString("SaveId3v2WithUtf8", resourceCulture);
            }
        }
        
        public static string SaveInCompatibleId3v2Mode {
            get {
                return ResourceManager.GetString("SaveInCompatibleId3v2Mode", resourceCulture);
            }
        }
        
        public static string SaveJoinTemplate {
            get {
                return ResourceManager.GetString("SaveJoinTemplate", resourceCulture);
            }
        }
        
        public static string SaveOnlyIds {
            get {
                return ResourceManager.GetString("SaveOnlyIds", resourceCulture);
            }
        }
        
        public static string SavePcntToTags {
            get {
                return ResourceManager.GetString("SavePcntToTags", resourceCulture);
            }
        }
        
        public static string SaveSpecificTags {
            get {
                return ResourceManager.GetString("SaveSpecificTags", resourceCulture);
            }
        }
        
        public static string SaveTemplate {
            get {
                return ResourceManager.GetString("SaveTemplate", resourceCulture);
            }
        }
        
        public static string SaveToFolder {
            get {
                return ResourceManager.GetString("SaveToFolder", resourceCulture);
            }
        }
        
        public static string Scale {
            get {
                return ResourceManager.GetString("Scale", resourceCulture);
            }
        }
        
        public static string ScanningCD {
            get {
                return ResourceManager.GetString("ScanningCD", resourceCulture);
            }
        }
        
        public static string ScanSubfolders {
            get {
                return ResourceManager.GetString("ScanSubfolders", resourceCulture);
            }
        }
        
        public static string Score {
            get {
                return ResourceManager.GetString("Score", resourceCulture);
            }
        }
        
        public static string ScriptCompletedSuccessfully {
            get {
                return ResourceManager.GetString("ScriptCompletedSuccessfully", resourceCulture);
            }
        }
        
        public static string ScriptCompletedWithErrors {
            get {
                return ResourceManager.GetString("ScriptCompletedWithErrors", resourceCulture);
            }
        }
        
        public static string ScriptLog {
            get {
                return ResourceManager.GetString("ScriptLog", resourceCulture);
            }
        }
        
        public static string ScriptProgressWindow {
            get {
                return ResourceManager.GetString("ScriptProgressWindow", resourceCulture);
            }
        }
        
        public static string Scripts {
            get {
                return ResourceManager.GetString("Scripts", resourceCulture);
            }
        }
        
        public static string ScriptScope {
            get {
                return ResourceManager.GetString("ScriptScope", resourceCulture);
            }
        }
        
        public static string ScrollSpeed {
            get {
                return ResourceManager.GetString("ScrollSpeed", resourceCulture);
            }
        }
        
        public static string ScrollSpeedLarge {
            get {
                return ResourceManager.GetString("ScrollSpeedLarge", resourceCulture);
            }
        }
        
        public static string ScrollSpeedMedium {
            get {
                return ResourceManager.GetString("ScrollSpeedMedium", resourceCulture);
            }
        }
        
        public static string ScrollSpeedSmall {
            get {
                return ResourceManager.GetString("ScrollSpeedSmall", resourceCulture);
            }
        }
        
        public static string ScrollToActive {
            get {
                return ResourceManager.GetString("ScrollToActive", resourceCulture);
            }
        }
        
        public static string ScrollWindowTitle {
            get {
                return ResourceManager.GetString("ScrollWindowTitle", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchingFor {
            get {
                return ResourceManager.GetString("SearchingFor", resourceCulture);
            }
        }
        
        public static string SearchResults {
            get {
                return ResourceManager.GetString("SearchResults", resourceCulture);
            }
        }
        
        public static string SearchSpotifyWindow {
            get {
                return ResourceManager.GetString("SearchSpotifyWindow", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string SecureConnection {
            get {
                return ResourceManager.GetString("SecureConnection", resourceCulture);
            }
        }
        
        public static string SeeAlso {
            get {
                return ResourceManager.GetString("SeeAlso", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string SelectAction {
            get {
                return ResourceManager.GetString("SelectAction", resourceCulture);
            }
        }
        
        public static string SelectAlbum {
            get {
                return ResourceManager.GetString("SelectAlbum", resourceCulture);
            }
        }
        
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        public static string SelectAllWithoutPictures {
            get {
                return ResourceManager.GetString("SelectAllWithoutPictures", resourceCulture);
            }
        }
        
        public static string SelectAMatchToViewItInThisPane {
            get {
                return ResourceManager.GetString("SelectAMatchToViewItInThisPane", resourceCulture);
            }
        }
        
        public static string SelectAnItemInTheTreeToEdit {
            get {
                return ResourceManager.GetString("SelectAnItemInTheTreeToEdit", resourceCulture);
            }
        }
        
        public static string SelectAResultInTheListToPreviewIt {
            get {
                return ResourceManager.GetString("SelectAResultInTheListToPreviewIt", resourceCulture);
            }
        }
        
        public static string SelectArtist {
            get {
                return ResourceManager.GetString("SelectArtist", resourceCulture);
            }
        }
        
        public static string SelectATemplateFromTheList {
            get {
                return ResourceManager.GetString("SelectATemplateFromTheList", resourceCulture);
            }
        }
        
        public static string SelectCd {
            get {
                return ResourceManager.GetString("SelectCd", resourceCulture);
            }
        }
        
        public static string SelectColumns {
            get {
                return ResourceManager.GetString("SelectColumns", resourceCulture);
            }
        }
        
        public static string SelectColumnsMenu {
            get {
                return ResourceManager.GetString("SelectColumnsMenu", resourceCulture);
            }
        }
        
        public static string SelectDatabaseTypeImport {
            get {
                return ResourceManager.GetString("SelectDatabaseTypeImport", resourceCulture);
            }
        }
        
        public static string SelectDate {
            get {
                return ResourceManager.GetString("SelectDate", resourceCulture);
            }
        }
        
        public static string SelectDestinationFolder {
            get {
                return ResourceManager.GetString("SelectDestinationFolder", resourceCulture);
            }
        }
        
        public static string SelectDownloadSource {
            get {
                return ResourceManager.GetString("SelectDownloadSource", resourceCulture);
            }
        }
        
        public static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }
    }
}
