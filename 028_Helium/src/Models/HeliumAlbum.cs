/*
 * Represents one album for the library views and for scripting. Plain fields hold the album's
 * values, and a handful of setters (selection, name, favourite, review, loading, image) raise
 * PropertyChanged for bindings. Many read-only properties turn those fields into display text,
 * image paths and WPF Visibility values. Several of them read HeliumGlobal.Instance on every get
 * (theme, sort-order display, album view template), so they follow setting changes without
 * notifying. Setting AlbumPicturePath also resolves _albumImage from the album id, so AlbumId must
 * be set first. ToScriptAlbum and FromScriptAlbum copy a chosen set of fields to and from the
 * scripting model.
 */
using Helium.App.Models;
using Helium.App.Models.Templates;
using Helium.App.Models.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Types;

namespace Helium.Models
{
    /// <summary>
    /// Only properties whose setters call OnPropertyChanged notify bindings; auto-properties and
    /// computed properties raise nothing, so views see their new values only when they re-read.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class HeliumAlbum : INotifyPropertyChanged, INeonAlbum
    {
        /// <summary>
        /// A named group of albums; the collection starts empty and, being observable, notifies
        /// bound views as albums are added or removed.
        /// </summary>
        public class AlbumViewRootItem
        {
            public AlbumViewRootItem(string name)
            {
                Name = name;
                Albums = new ObservableCollection<HeliumAlbum>();
            }

            public string Name { get; set; }

            public ObservableCollection<HeliumAlbum> Albums { get; set; } 
        }

        /// <summary>
        /// Index, internal name and display name of one grouping choice, held as plain settable
        /// data.
        /// </summary>
        public class AlbumGroupingItem
        {
            public int Index { get; set; }

            public string Name { get; set; }

            public string DisplayName { get; set; }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private Int32 _albumId;
        /// <summary>
        /// Raises no PropertyChanged. The AlbumPicturePath setter reads _albumId to pick the cached
        /// picture, so set the id first; an id set afterwards leaves _albumImage resolved from the
        /// earlier id.
        /// </summary>
        public Int32 AlbumId
        {
            get { return _albumId; }
            set
            {
                _albumId = value;
            }
        }

        private string _albumName;
        public string AlbumName
        {
            get { return _albumName; }
            set
            {
                _albumName = value;
                OnPropertyChanged("AlbumName");
            }
        }

        public string AlbumSortOrder { get; set; }
        public string AlbumSubtitle { get; set; }
        public string AlbumArtist { get; set; }

        /// <summary>
        /// The path exactly as assigned; the file actually displayed is kept in _albumImage, which
        /// the setter below derives.
        /// </summary>
        private string albumPicturePath;
        public string AlbumPicturePath
        {
            get
            {
                return albumPicturePath;
            }
            set
            {
                // A null value throws at the Length check below, so pass an empty string for no
                // picture; the raw path is stored before either branch runs.
                albumPicturePath = value;

                // Any path without "no-album.jpg", matched case-insensitively anywhere in the
                // string, swaps in the cached picture for this album id instead of the given path;
                // an empty path (no picture) takes the placeholder, as the library read does.
                // Writing _albumImage directly raises no AlbumImage notification.
                if (albumPicturePath.Length > 0 && albumPicturePath.IndexOf("no-album.jpg", StringComparison.InvariantCultureIgnoreCase) == -1)
                    _albumImage = TalrofenHelpers.CacheAlbumPictureFilename(_albumId);
                else
                {
                    // The placeholder comes from the application base directory: ImagesDark under
                    // the light theme, Images otherwise. For example, base C:\App\ with the light
                    // theme gives C:\App\ImagesDark\no-album.jpg. The theme is read only at
                    // assignment, so a later theme switch keeps the old placeholder.
                    string sDirPath = "Images";

                    if ( HeliumGlobal.Instance.UseLightTheme )
                        sDirPath = "ImagesDark";

                    string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sDirPath);
                    sPath = Path.Combine(sPath, "no-album.jpg");

                    _albumImage = sPath;
                }
                    
            }
        }

        /// <summary>
        /// The album has a picture of its own: a picture path that is not the no-album placeholder.
        /// </summary>
        public bool HasPicture => !string.IsNullOrEmpty(albumPicturePath)
                                  && albumPicturePath.IndexOf("no-album.jpg", StringComparison.InvariantCultureIgnoreCase) == -1;

        public string AlbumLabel { get; set; }
        
        public Int32 TotalItems { get; set; }
        /// <summary>
        /// TotalLength counts seconds, as DurationVis formats it; for example, 3725 is at least
        /// 3600, so hours are shown.
        /// </summary>
        public Int32 TotalLength { get; set; }
        public Int32 TotalSize { get; set; }
        /// <summary>
        /// The audio file type of the album's tracks (tblAlbums.ItemType), e.g. 1 for MPEG.
        /// </summary>
        public Int32 ItemType { get; set; }
        public string AlbumGenre { get; set; }
        /// <summary>
        /// Converts ItemType through ToAudioFileType and returns that enum member's name.
        /// </summary>
        public string ItemTypeString => ItemType.ToAudioFileType().ToString();

        /// <summary>
        /// Stored as a byte and cast to ReleaseTypes by the ReleaseTypeString properties.
        /// </summary>
        public byte ReleaseType { get; set; }
        public Int32 ReleaseYear { get; set; }

        public string PartOfSeries { get; set; }
        public Int32 TotalCds { get; set; }
        public string ArtistSortOrder { get; set; }
        public string AlbumPath { get; set; }
        public DateTime AddedDate { get; set; }
        public string AlbumVersion { get; set; }
        public Int32 RecordingYear { get; set; }

        /// <summary>
        /// Raw rating byte; RatingFilename and RatingText both pass it through DownsizeRating
        /// before use.
        /// </summary>
        public byte Rating { get; set; }

        private bool _isFavourite;
        public bool IsFavourite
        {
            get { return _isFavourite; }
            set
            {
                _isFavourite = value;
                this.OnPropertyChanged("IsFavourite");
            }
        }

        private bool _hasReview;
        public bool HasReview
        {
            get { return _hasReview; }
            set
            {
                _hasReview = value;
                this.OnPropertyChanged("HasReview");
            }
        }
        public bool IsVA { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips this value, so a deserialized album has 0 until it is set again.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Int32 ReleaseWeight { get; set; }

        public Int32 Index { get; set; }

        #region Album View Properties and Methods

        /// <summary>
        /// For example, AlbumArtist X and AlbumName Y give "X - Y"; a null part interpolates as
        /// empty, which leaves " - Y".
        /// </summary>
        public string AlbumNameWithArtist => $"{AlbumArtist} - {AlbumName}";

        /// <summary>
        /// TitleRowN gives the label for the field in template slot N, DisplayRowN gives this
        /// album's content for that field, and FieldTypeN gives its field type. All of them read
        /// HeliumGlobal.Instance.AlbumViewTemplate on each get, so changing the template alters
        /// their values without any notification from here.
        /// </summary>
        public string TitleRow1 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField1);

        public string TitleRow2 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField2);

        public string TitleRow3 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField3);

        public string TitleRow4 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField4);

        public string TitleRow5 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField5);

        public string TitleRow6 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField6);

        public string TitleRow7 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField7);

        public string TitleRow8 =>
            AlbumViewTemplateHelpers.VisualFieldToString(HeliumGlobal.Instance.AlbumViewTemplate.VisualField8);

        public string DisplayRow1 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField1, this);

        public string DisplayRow2 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField2, this);

        public string DisplayRow3 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField3, this);

        public string DisplayRow4 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField4, this);

        public string DisplayRow5 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField5, this);

        public string DisplayRow6 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField6, this);

        public string DisplayRow7 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField7, this);

        public string DisplayRow8 =>
            AlbumViewTemplateHelpers.ContentByField(HeliumGlobal.Instance.AlbumViewTemplate.VisualField8, this);

        public AlbumTemplateFieldTypes FieldType1 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField1);

        public AlbumTemplateFieldTypes FieldType2 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField2);

        public AlbumTemplateFieldTypes FieldType3 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField3);

        public AlbumTemplateFieldTypes FieldType4 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField4);

        public AlbumTemplateFieldTypes FieldType5 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField5);

        public AlbumTemplateFieldTypes FieldType6 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField6);

        public AlbumTemplateFieldTypes FieldType7 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField7);

        public AlbumTemplateFieldTypes FieldType8 =>
            AlbumViewTemplateHelpers.GetFieldType(HeliumGlobal.Instance.AlbumViewTemplate.VisualField8);

        /// <summary>
        /// The field assigned to slot 1, the only slot exposed directly.
        /// </summary>
        public AlbumVisualFields VisualField1 => HeliumGlobal.Instance.AlbumViewTemplate.VisualField1;

        #endregion

        public bool IsNotVariousArtists => !IsVA;

        /// <summary>
        /// In WPF, Collapsed removes the element from layout rather than just hiding it; the two VA
        /// visibility properties always return opposite values.
        /// </summary>
        public Visibility IsNotVariousArtistsVisible => IsVA ? Visibility.Collapsed : Visibility.Visible;

        public Visibility IsVariousArtistsVisible => IsVA ? Visibility.Visible : Visibility.Collapsed;

        public Visibility IsFavouriteVisible => IsFavourite ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A ReleaseYear of 0 or less hides the year.
        /// </summary>
        public Visibility YearIsVisible => ReleaseYear > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Returns an app-relative path such as /Images/isfav.png, or one under /ImagesDark/ with
        /// the light theme. The no-album placeholder, by contrast, is an absolute path under the
        /// base directory.
        /// </summary>
        public string FavouriteFilename
        {
            get
            {
                string sDirPath = "/Images/";

                if (HeliumGlobal.Instance.UseLightTheme)
                    sDirPath = "/ImagesDark/";

                return IsFavourite
                           ? sDirPath + "isfav.png"
                           : sDirPath + "isnfav.png";
            }
        }

        /// <summary>
        /// D4 pads the downsized rating to four digits; for example, 7 gives /Images/a0007.png, or
        /// /ImagesDark/a0007.png under the light theme.
        /// </summary>
        public string RatingFilename
        {
            get
            {
                return HeliumGlobal.Instance.UseLightTheme
                           ? $"/ImagesDark/a{TalrofenHelpers.DownsizeRating(Rating):D4}.png"
                           : $"/Images/a{TalrofenHelpers.DownsizeRating(Rating):D4}.png";
            }
        }

        /// <summary>
        /// Upper-cased with the invariant culture, so the result does not depend on the current
        /// culture.
        /// </summary>
        public string ReleaseTypeString => TalrofenHelpers.ReleaseTypeToString((ReleaseTypes)ReleaseType).ToUpperInvariant();

        /// <summary>
        /// The release type's name as the settings hold it, not upper-cased (the album details rows).
        /// </summary>
        public string ReleaseTypeStringNoFmt => TalrofenHelpers.ReleaseTypeToString((ReleaseTypes)ReleaseType);

        /// <summary>
        /// TotalLength (seconds) as shown in the album rows: hours only from one hour on.
        /// </summary>
        public string DurationVis => TalrofenHelpers.FormatTime((long)TotalLength, TotalLength >= 3600);

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        private string _albumImage;
        /// <summary>
        /// Assigning here sets the file directly and notifies bindings; a later AlbumPicturePath
        /// assignment overwrites it with the cached or placeholder path.
        /// </summary>
        public string AlbumImage {
            get
            {
                return _albumImage;
            }
            set
            {
                _albumImage = value;

                OnPropertyChanged("AlbumImage");
            }
        }

        public string RatingText
        {
            get
            {
                // Halves the downsized rating; for example, 7 becomes 3.5 and prints "3.5 stars".
                var f = TalrofenHelpers.DownsizeRating(Rating) / 2.0;

                // Exact double comparisons hold here because half of an integer is exactly
                // representable; 0 gives empty text.
                if (f == 0)
                    return string.Empty;

                // Only exactly 1 is singular; 0.5 still prints "0.5 stars".
                if (f == 1)
                    return $"{f} star";

                return $"{f} stars";
            }
        }

        /// <summary>
        /// With ShowSortOrderValues set, the sort-order title is combined with the subtitle instead
        /// of AlbumName. UntitledAlbum is returned only when the helper's result is null or empty;
        /// the property never falls back to the other name.
        /// </summary>
        public string AggregatedAlbumName
        {
            get
            {
                string nameString = string.Empty;

                if ( HeliumGlobal.Instance.ShowSortOrderValues )
                    nameString = TalrofenHelpers.AggregatedAlbumName(AlbumSortOrder, AlbumSubtitle);
                else
                    nameString = TalrofenHelpers.AggregatedAlbumName(AlbumName, AlbumSubtitle);

                if (string.IsNullOrEmpty(nameString))
                    return HeliumGlobal.Instance.UntitledAlbum;

                return nameString;
            }
        }

        public string AlbumArtistString
        {
            get
            {
                // Various-artists albums return the VariousArtists text before any artist field is
                // read, so their artist values never reach the display here.
                if ( IsVA )
                    return HeliumGlobal.Instance.VariousArtists;

                string name = string.Empty;

                // Mirrors AggregatedAlbumName: the sort-order value replaces the artist name when
                // ShowSortOrderValues is set, and UntitledArtist stands in for null or empty.
                if (HeliumGlobal.Instance.ShowSortOrderValues)
                    name = ArtistSortOrder;
                else
                    name = AlbumArtist;

                if (string.IsNullOrEmpty(name))
                    return HeliumGlobal.Instance.UntitledArtist;

                return name;
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local keeps a handler removed between the null check and the
        /// call from causing a null reference. Callers pass names as strings, which must match the
        /// property name for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies the listed fields into a new scripting album. AggregatedAlbumName and AlbumImage
        /// are taken as computed at call time, and fields not listed stay at the scripting model's
        /// defaults.
        /// </summary>
        public NeonScripting.Models.NeonScriptAlbum ToScriptAlbum()
            => new NeonScripting.Models.NeonScriptAlbum
            {
                IsFavourite = IsFavourite,
                Rating = Rating,
                TotalItems = TotalItems,
                ArtistSortOrder = ArtistSortOrder,
                AlbumArtist = AlbumArtist,
                AlbumId = AlbumId,
                AlbumSortOrder = AlbumSortOrder,
                PartOfSeries = PartOfSeries,
                AlbumSubtitle = AlbumSubtitle,
                AddedDate = AddedDate,
                AggregatedAlbumName = AggregatedAlbumName,
                AlbumLabel = AlbumLabel,
                AlbumPath = AlbumPath,
                AlbumPicturePath = AlbumPicturePath,
                AlbumVersion = AlbumVersion,
                IsVA = IsVA,
                RecordingYear = RecordingYear,
                ReleaseType = ReleaseType,
                ReleaseYear = ReleaseYear,
                TotalCds = TotalCds,
                TotalLength = TotalLength,
                TotalSize = TotalSize,
                AlbumImage = AlbumImage
            };

        /// <summary>
        /// Builds a new album from the scripting model. Initializers run in written order, so
        /// AlbumId is set before AlbumPicturePath and the setter resolves the picture for the right
        /// id. AlbumImage is derived that way rather than copied, and the computed
        /// AggregatedAlbumName is not read back. A null AlbumPicturePath in the source throws in
        /// that setter.
        /// </summary>
        public static INeonAlbum FromScriptAlbum(NeonScripting.Models.NeonScriptAlbum neonScriptAlbum)
            => new HeliumAlbum
               {
                   IsFavourite = neonScriptAlbum.IsFavourite,
                   Rating = neonScriptAlbum.Rating,
                   TotalItems = neonScriptAlbum.TotalItems,
                   ArtistSortOrder = neonScriptAlbum.ArtistSortOrder,
                   AlbumArtist = neonScriptAlbum.AlbumArtist,
                   AlbumId = neonScriptAlbum.AlbumId,
                   AlbumSortOrder = neonScriptAlbum.AlbumSortOrder,
                   PartOfSeries = neonScriptAlbum.PartOfSeries,
                   AlbumSubtitle = neonScriptAlbum.AlbumSubtitle,
                   AddedDate = neonScriptAlbum.AddedDate,
                   AlbumLabel = neonScriptAlbum.AlbumLabel,
                   AlbumPath = neonScriptAlbum.AlbumPath,
                   AlbumPicturePath = neonScriptAlbum.AlbumPicturePath,
                   AlbumVersion = neonScriptAlbum.AlbumVersion,
                   IsVA = neonScriptAlbum.IsVA,
                   RecordingYear = neonScriptAlbum.RecordingYear,
                   ReleaseType = neonScriptAlbum.ReleaseType,
                   ReleaseYear = neonScriptAlbum.ReleaseYear,
                   TotalCds = neonScriptAlbum.TotalCds,
                   TotalLength = neonScriptAlbum.TotalLength,
                   TotalSize = neonScriptAlbum.TotalSize
               };
    }
}
