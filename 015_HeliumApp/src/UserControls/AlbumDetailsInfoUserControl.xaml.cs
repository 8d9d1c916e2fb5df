/*
 * Builds the album details panel in code, turning fourteen numeric field settings from
 * HeliumGlobal into rows that each show one album property. On Loaded the rows are built and the
 * control subscribes to AlbumDetailsUpdatedEvent, whose handler calls Regenerate; Unloaded removes
 * that subscription. BuildDynamic snapshots the settings and rebuilds only when they differ from
 * the last build, clearing DynamicContent and calling AddComponentForLine once per setting.
 * AddComponentForLine maps a setting value to a row made by BoundText and HStack, or by the
 * CDs/tracks and favourite/rating helpers. Rows from settings 9 to 14 go into tagged wrappers that
 * ToggleControls shows or hides, and they start collapsed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.UserControls.Views;

namespace Helium.App.UserControls;

/// <summary>
///     Interaction logic for AlbumDetailsInfoUserControl.xaml
///     Rows are built in code behind from the user's field settings.
///     Columns have auto widths for Name Labels and expand based on the containing control width for contents.
///     Labels can be hidden in settings. Empty rows can be hidden.
///     The later rows are wrapped so they can be collapsed and expanded.
///     There are multiple types of row to be handled in code behind:
///     Favourite and Rating stars
///     CDs and Tracks counts.
/// </summary>
public partial class AlbumDetailsInfoUserControl : UserControl
{
    /// <summary>
    /// Picks the text style in BoundText: Italic uses "TextStyleItalic", Bold uses
    /// "TextStyleBoldHeader", and Normal uses "TextStyle".
    /// </summary>
    public enum TextFormattingModes
    {
        Normal,
        Italic,
        Bold
    }

    /// <summary>
    /// The settings snapshot from the last build. Null means nothing has been built yet, or
    /// Regenerate asked for a forced rebuild.
    /// </summary>
    private int[]? _builtWithConfig;

    public AlbumDetailsInfoUserControl()
    {
        InitializeComponent();
        // Loaded can fire again when the control is re-added to the tree. The snapshot check in
        // BuildDynamic then skips the rebuild, and the subscription is renewed after Unloaded
        // dropped it.
        Loaded += delegate
        {
            BuildDynamic();
            ServiceLocator.Instance.EventAggregator.Subscribe<AlbumDetailsUpdatedEvent>(OnAlbumDetailsUpdated);
        };
        // Unsubscribing here stops settings events from rebuilding a control that is out of the
        // tree. The next Loaded subscribes again.
        Unloaded += delegate
        {
            ServiceLocator.Instance.EventAggregator.Unsubscribe<AlbumDetailsUpdatedEvent>(OnAlbumDetailsUpdated);
        };
    }

    /// <summary>
    ///     The album details options (fields, labels, empty rows) were saved: the rows are built again.
    /// </summary>
    private void OnAlbumDetailsUpdated(AlbumDetailsUpdatedEvent data) => Regenerate();

    /// <summary>
    ///     Call from VM after changing HeliumGlobal field properties to force a rebuild.
    /// </summary>
    public void Regenerate()
    {
        // Clearing the snapshot makes BuildDynamic's equality check fail, so the rows are rebuilt
        // even when no setting changed.
        _builtWithConfig = null;
        BuildDynamic();
    }

    /// <summary>
    ///     Snapshot all field + display-setting values into an int[] so we can
    ///     compare rather than rebuild.
    /// </summary>
    private static int[] SnapshotConfig(HeliumGlobal opts)
    {
        // Elements 0–13 hold the field settings, 14 holds the labels flag and 15 holds the
        // hide-empty flag. Only values in this array can trigger a rebuild. For example, turning
        // labels off changes element 14 from 1 to 0, so SequenceEqual fails and the rows are
        // rebuilt.
        return new[]
        {
            opts.AdField1, opts.AdField2, opts.AdField3, opts.AdField4,
            opts.AdField5, opts.AdField6, opts.AdField7, opts.AdField8,
            opts.AdField9, opts.AdField10, opts.AdField11, opts.AdField12, opts.AdField13, opts.AdField14,
            opts.AdShowLabels ? 1 : 0, opts.AdHideEmpty ? 1 : 0
        };
    }

    private void BuildDynamic()
    {
        var heliumGlobal = HeliumGlobal.Instance;
        var newConfig = SnapshotConfig(heliumGlobal);

        // SequenceEqual compares the two arrays element by element, so an identical configuration
        // returns without touching the existing rows.
        if (_builtWithConfig != null && newConfig.SequenceEqual(_builtWithConfig))
            return;

        // The snapshot is stored before building. A second call with the same settings returns at
        // the check above.
        _builtWithConfig = newConfig;

        // If the "TextStyle" resource is missing, this is null and the label TextBlocks keep their
        // default style.
        var labelStyle = TryFindResource("TextStyle") as Style;
        // Removes all old rows, including the collapsible wrappers, so each build starts empty.
        DynamicContent.Children.Clear();

        // Fields 1 and 2 at top.
        AddComponentForLine(heliumGlobal.AdField1, labelStyle, TextFormattingModes.Italic, 0.85);
        // The formatting mode and opacity passed here only affect line types 0 and 1. Every other
        // type uses fixed styles and opacities inside AddComponentForLine.
        AddComponentForLine(heliumGlobal.AdField2, labelStyle, TextFormattingModes.Bold);

        // Fields 3–8: regular rows.
        AddComponentForLine(heliumGlobal.AdField3, labelStyle);
        // Settings 3 to 8 use the default Normal mode and opacity 1, and each row is added to
        // DynamicContent directly.
        AddComponentForLine(heliumGlobal.AdField4, labelStyle);
        AddComponentForLine(heliumGlobal.AdField5, labelStyle);
        AddComponentForLine(heliumGlobal.AdField6, labelStyle);
        AddComponentForLine(heliumGlobal.AdField7, labelStyle);
        AddComponentForLine(heliumGlobal.AdField8, labelStyle);

        // Fields 9–14: wrapped in a collapsible container so
        // they can be toggled by the expander toggle.
        var extraElements = new[]
        {
            AddComponentForLine(heliumGlobal.AdField9, labelStyle, returnElement: true),
            AddComponentForLine(heliumGlobal.AdField10, labelStyle, returnElement: true),
            AddComponentForLine(heliumGlobal.AdField11, labelStyle, returnElement: true),
            AddComponentForLine(heliumGlobal.AdField12, labelStyle, returnElement: true),
            AddComponentForLine(heliumGlobal.AdField13, labelStyle, returnElement: true),
            AddComponentForLine(heliumGlobal.AdField14, labelStyle, returnElement: true)
        };

        // Null entries are skipped. Type 5 returns null because AddCdsTracksRow has already added
        // its row to DynamicContent, and unknown values produce no element at all.
        foreach (var element in extraElements)
            if (element != null)
            {
                // ToggleControls finds these wrappers by this exact Tag string, so the two must
                // stay in sync.
                var wrapper = new ContentControl
                {
                    Content = element,
                    Tag = "CollapsibleWrapper"
                };
                DynamicContent.Children.Add(wrapper);
            }

        // Initially collapse fields 9–14 (the panel starts collapsed).
        ToggleControls(false);
    }

    /// <summary>
    ///     Use a switch statement to build each line based on its field type.
    ///     Each line type is manually added and special care needs to be paid to each.
    ///     HStack takes care of the label and content columns.
    /// </summary>
    private UIElement? AddComponentForLine(int lineType, Style? textStyle, TextFormattingModes formattingMode = TextFormattingModes.Normal, double opacity = 1, bool returnElement = false)
    {
        // Stays null for type 5, whose row is added directly, and for any value outside 0–13.
        UIElement? hStackElement = null;
        switch (lineType)
        {
            case 0:
                // Types 0 and 1 have no label and skip HStack, so the show-labels setting does not
                // apply to them. When hide-empty is on, BoundText still binds their visibility.
                hStackElement = BoundText("AlbumName", formattingMode, null, opacity);
                break;
            case 1:
                hStackElement = BoundText("AlbumArtist", formattingMode, null, opacity);
                break;
            case 2:
                // Every labelled row follows this pattern: a translated label at opacity 0.6 with
                // a 6-pixel right margin, then the content at 0.85. HStack drops the label when
                // labels are turned off.
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Label_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("AlbumLabel", TextFormattingModes.Normal, null, 0.85));
                break;
            case 3:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("RelYear_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("ReleaseYear", TextFormattingModes.Normal, "{0}", 0.85));
                break;
            case 4:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Duration_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("DurationVis", TextFormattingModes.Normal, null, 0.85));
                break;
            case 5:
                // Type 5 adds its row inside AddCdsTracksRow and leaves hStackElement null.
                AddCdsTracksRow();
                break;
            case 6:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Series_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("PartOfSeries", TextFormattingModes.Normal, null, 0.85));
                break;
            case 7:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("RelType_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("ReleaseTypeStringNoFmt", TextFormattingModes.Normal, null, 0.85));
                break;
            case 8:
                // The favourite/rating panel does not go through HStack, so neither the labels
                // setting nor hide-empty changes it.
                hStackElement = GetFavRatingPanel();
                break;
            case 9:
                // The format appends the unit. For example, a TotalSize of 120 displays as "120
                // Mb".
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("TotalSize_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("TotalSize", TextFormattingModes.Normal, "{0} Mb", 0.85));
                break;
            case 10:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("AddedDate_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("AddedDate", TextFormattingModes.Normal, null, 0.85));
                break;
            case 11:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Genres_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("AlbumGenre", TextFormattingModes.Normal, null, 0.85));
                break;
            case 12:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Subtitle_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("AlbumSubtitle", TextFormattingModes.Normal, null, 0.85));
                break;
            case 13:
                hStackElement = HStack(
                    new TextBlock
                    {
                        Text = TranslationHelper.GetString("Version_ENDINGCOLON"),
                        Margin = new Thickness(0, 0, 6, 0),
                        Style = textStyle,
                        Opacity = 0.6
                    },
                    BoundText("AlbumVersion", TextFormattingModes.Normal, null, 0.85));
                break;
        }

        // When returnElement is set, the caller decides where the row goes, so it is not added to
        // DynamicContent here.
        if (returnElement)
            return hStackElement;
        if (hStackElement != null) DynamicContent.Children.Add(hStackElement);

        return null;
    }

    /// <summary>
    /// Only looks at direct children of DynamicContent that are tagged wrappers, which hold the
    /// rows from settings 9–14. BuildDynamic calls this with false, so every rebuild collapses
    /// these rows again whatever their previous state.
    /// </summary>
    public void ToggleControls(bool isExpanded)
    {
        var containers = DynamicContent.Children.OfType<ContentControl>()
            .Where(c => c.Tag as string == "CollapsibleWrapper")
            .ToList();

        foreach (var container in containers)
            container.Visibility = isExpanded ? Visibility.Visible : Visibility.Collapsed;
    }

    private void AddCdsTracksRow()
    {
        // Read at build time. A later change reaches this row through a rebuild, because
        // AdShowLabels is part of the snapshot.
        var showLabel = HeliumGlobal.Instance.AdShowLabels;

        var container = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 2)
        };

        // Determine if that should be a label or nothing.
        var labelStyle = TryFindResource("TextStyle") as Style;
        // With labels off, both the CDs and Tracks labels are omitted but the ", " separator
        // stays. For example, 2 CDs and 24 tracks display as "2, 24".
        if (showLabel)
            container.Children.Add(new TextBlock
            {
                Text = TranslationHelper.GetString("Cds_ENDINGCOLON"),
                Style = labelStyle,
                Opacity = 0.6
            });

        var cdBlock = new TextBlock
        {
            Margin = new Thickness(6, 0, 0, 0),
            Style = labelStyle,
            Opacity = 0.85
        };
        // OneTime takes the value when the binding resolves and ignores later property change
        // notifications for TotalCds; the same applies to TotalItems below.
        cdBlock.SetBinding(TextBlock.TextProperty, new Binding("TotalCds") { Mode = BindingMode.OneTime });
        container.Children.Add(cdBlock);

        container.Children.Add(new TextBlock
        {
            Text = ", ",
            Style = labelStyle,
            Opacity = 0.6
        });

        // Determine if that should be a label or nothing.
        if (showLabel)
            container.Children.Add(new TextBlock
            {
                Text = TranslationHelper.GetString("Tracks_ENDINGCOLON"),
                Style = labelStyle,
                Opacity = 0.6,
                Margin = new Thickness(2, 0, 0, 0)
            });

        var trackBlock = new TextBlock
        {
            Margin = new Thickness(6, 0, 0, 0),
            Style = labelStyle,
            Opacity = 0.85
        };
        trackBlock.SetBinding(TextBlock.TextProperty, new Binding("TotalItems") { Mode = BindingMode.OneTime });
        container.Children.Add(trackBlock);

        // This row gets no hide-empty visibility binding, so it shows even when its values are
        // empty.
        DynamicContent.Children.Add(container);
    }

    private DockPanel GetFavRatingPanel()
    {
        // With LastChildFill off, the rating image keeps its own width and is not stretched across
        // the rest of the row.
        var panel = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 1)
        };

        var favButton = new HeartUserControl
        {
            Margin = new Thickness(0, 0, 4, 0)
        };
        // AlbumId and IsFavourite come from the row's inherited DataContext.
        favButton.SetBinding(HeartUserControl.ItemIdProperty, new Binding("AlbumId") { Mode = BindingMode.OneWay });
        favButton.SetBinding(HeartUserControl.IsFavouriteProperty,
            new Binding("IsFavourite") { Mode = BindingMode.OneWay });
        // The command does not come from the row's DataContext. It is read from the DataContext of
        // the nearest AlbumDetailsViewUserControl ancestor (AncestorLevel 1).
        favButton.SetBinding(HeartUserControl.ChangeFavouriteCommandProperty,
            new Binding("DataContext.ChangeFavCommand")
            {
                Mode = BindingMode.OneWay,
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor,
                    typeof(AlbumDetailsViewUserControl), 1)
            });

        // Evaluates to an opacity of 0.5.
        var rateImage = new Image
        {
            Opacity = 50 / 100d,
            Margin = new Thickness(4, 0, 0, 0)
        };
        rateImage.SetBinding(Image.SourceProperty, new Binding("RatingFilename") { Mode = BindingMode.OneWay });
        // The size is set only when the resources exist and hold doubles. Otherwise the image
        // sizes itself from its source.
        if (TryFindResource("RatingWidth") is double ratingWidth)
            rateImage.Width = ratingWidth;
        if (TryFindResource("RatingHeight") is double ratingHeight)
            rateImage.Height = ratingHeight;

        // The favourite button keeps DockPanel's default Left dock, so the heart and rating image
        // sit side by side from the left.
        DockPanel.SetDock(rateImage, Dock.Left);

        panel.Children.Add(favButton);
        panel.Children.Add(rateImage);

        return panel;
    }

    private static FrameworkElement HStack(params UIElement[] children)
    {
        var showLabel = HeliumGlobal.Instance.AdShowLabels;

        // It is possible to hide the label in settings.
        // Grid underneath is always HStack compatible, and since we are defining columns we can auto size the 0th.
        var container = new Grid
        {
            Margin = new Thickness(0, 0, 0, 1)
        };

        // Requires at least two children with the label first. The Auto column fits the label and
        // the Star column gives the content the remaining width. Any children after the second are
        // ignored.
        if (showLabel && children.Length > 1)
        {
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            var label = children[0];
            var content = children[1];
            Grid.SetColumn(label, 0);
            Grid.SetColumn(content, 1);
            container.Children.Add(label);
            container.Children.Add(content);
        }
        else
        {
            // With labels off, or with a single child, only the last child is added, which is the
            // content; the label element is never attached.
            container.Children.Add(children.Last());
        }

        // Row visibility: if enabled, hide the whole Grid row when its content block is Collapsed.
        var hideEmpty = HeliumGlobal.Instance.AdHideEmpty;
        // Uses the same setting that makes BoundText add its visibility binding, so the content
        // block has a Visibility to follow.
        if (hideEmpty)
        {
            // Children with a Visibility binding already collapse themselves;
            // we bind the Grid's Visibility to the last child (the content block)'s Visibility.
            var contentBlock = children.Last();
            // When the content block collapses, the whole Grid collapses with it, so a label is
            // not left showing beside an empty value.
            container.SetBinding(VisibilityProperty, new Binding("Visibility")
            {
                Source = contentBlock,
                Mode = BindingMode.OneWay
            });
        }

        return container;
    }

    /// <summary>
    /// Builds a trimmed TextBlock bound to the named property of the current DataContext. When
    /// hide-empty is on, it also binds its own visibility.
    /// </summary>
    private TextBlock BoundText(string path, TextFormattingModes formattingMode = TextFormattingModes.Normal,
        string? stringFormat = null, double opacity = 1)
    {
        var text = new TextBlock
        {
            Margin = new Thickness(0, 0, 0, 2)
        };

        // Chooses the style resource from the formatting mode. A missing resource yields null.
        var style =
            TryFindResource(formattingMode == TextFormattingModes.Italic
                ? "TextStyleItalic"
                : formattingMode == TextFormattingModes.Bold
                    ? "TextStyleBoldHeader"
                    : "TextStyle") as Style;

        var binding = new Binding(path)
        {
            Mode = BindingMode.OneWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };

        // A null or empty format leaves the bound value's default string conversion in place.
        if (!string.IsNullOrEmpty(stringFormat)) binding.StringFormat = stringFormat;

        text.SetBinding(TextBlock.TextProperty, binding);

        // The tooltip follows the displayed Text, including any StringFormat, so a value cut off
        // by the ellipsis can still be read in full.
        text.SetBinding(ToolTipProperty, new Binding("Text")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.Self)
        });

        if (HeliumGlobal.Instance.AdHideEmpty)
        {
            // A second binding on the same path feeds the "StringToVisibilityConverterAd"
            // resource, and its result drives Visibility. HStack forwards that Visibility to the
            // row.
            var visibilityBinding = new Binding(path)
            {
                Mode = BindingMode.OneWay,
                Converter = TryFindResource("StringToVisibilityConverterAd") as IValueConverter
            };
            text.SetBinding(VisibilityProperty, visibilityBinding);
        }

        // These local values take precedence over the same properties set through the style
        // assigned next.
        text.Opacity = opacity;
        text.Style = style;
        // With the content in HStack's Star column, text longer than the available width ends in
        // an ellipsis instead of overflowing.
        text.TextTrimming = TextTrimming.CharacterEllipsis;

        return text;
    }
}
