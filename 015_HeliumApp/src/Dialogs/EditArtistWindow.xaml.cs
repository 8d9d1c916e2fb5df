/*
 * Code-behind for a dialog that edits an artist or a group, with its data held in an EditArtistVm
 * instance. The constructor connects the view model's callbacks back to controls: born name, web
 * page, document rebinding, country query and closing. It also fills a download menu with one "all
 * plugins" entry plus one entry per plugin that supports artist information. Callers create the
 * window and await Populate with an artist id, which loads the view model, fills the country list
 * and picks person or group mode for UpdateUi to show. Rich text handlers provide bold, italic,
 * underline, link insertion and removal, and clearing of formatting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Helium.App.Features.SelectItemWindow;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.ViewModels;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Model;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for EditArtistWindow.xaml
    /// </summary>
    public partial class EditArtistWindow
    {
        public string SelectedPicture => _vm.SelectedPicture;

        public string ResultingImage => _vm.ResultingImage;

        private void RebindDocument()
        {
            // The 14 passed here is the same size OnDocumentChanged uses, so rebinding and later
            // edits are handled alike.
            HtmlDocumentHelper.RebindDocument(RadRichTextBox, 14d);
        }

        #region Fields

        private readonly EditArtistVm _vm = new EditArtistVm();

        #endregion


        public EditArtistWindow()
        {
            InitializeComponent();

            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;

            // The view model raises these callbacks to push values into controls that are set
            // directly rather than through bindings.
            _vm.UpdateAction += () =>
                    {
                        TextBoxBornName.Text = _vm.Artist.BornName;
                    };

            _vm.UpdateDownloadAction += res =>
                    {
                        TextBoxWebPage.Text = res.ArtistUrl;
                    };

            DataContext = _vm;

            // fix RadRichTextBox default caret color:
            HtmlDocumentHelper.SetCaretColor(RadRichTextBox);

            // fix paste options
            GeneralAppHelpers.AssignPasteModes(RadRichTextBox);

            // All plugins
            DownloadMenu.Items.Add(new RadMenuItem
                    {
                        Header = TranslationHelper.GetString("AllPlugins"),
                        Tag = 0
                    });

            // separator
            DownloadMenu.Items.Add(new RadMenuSeparatorItem());

            // Makes the rich text box's built-in hyperlink dialog open over this window.
            RadRichTextBox.InsertHyperlinkDialog.Owner = this;

            // get available download plugins
            var downloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            // Tag 0 is the "all plugins" entry. Each plugin gets its position in AvailablePlugins
            // plus one, because the counter advances even for skipped plugins. If plugin 0 lacks
            // artist support and plugin 1 has it, plugin 1 gets Tag 2, and MenuBase_OnItemClick
            // maps it back through index - 1.
            var menuIndex = 1;

            foreach (IHeliumDownloadPlugin plugin in downloadPluginEngine.AvailablePlugins)
            {
                if (!plugin.SupportsArtistInformation)
                {
                    menuIndex++;
                    continue;
                }

                // add item to context menu
                DownloadMenu.Items.Add(new RadMenuItem
                {
                    Header = plugin.PluginName,
                    Tag = menuIndex
                });

                menuIndex++;
            }

            _vm.BindAction += () =>
                    {
                        RebindDocument();
                    };

            // Gives the view model, on request, the country typed or chosen in the combo box and
            // whether the dialog is in person mode rather than group mode.
            _vm.GetCountryFunc += () =>
                    {
                        return (ComboBoxCountry.Text, RadioButtonArtist.IsChecked == true);
                    };

            _vm.CloseWindowAction += () =>
                    {
                        // Setting DialogResult to true before Close tells a ShowDialog caller that
                        // the edit was accepted; the cancel path closes without setting it.
                        DialogResult = true;
                        Close();
                    };

            var globals = HeliumGlobal.Instance;

            if (!globals.UseLightTheme)
            {
                // In the dark theme the editor gets a fixed dark grey background.
                RadRichTextBox.Background = new SolidColorBrush(Color.FromRgb(35, 35, 36));
            }

            // With rich text formatting disabled, the plain text box replaces the rich editor. The
            // format toolbar follows the rich editor's visibility, so it hides along with it.
            RadRichTextBox.Visibility = globals.DisableRichTextFormatting ? Visibility.Collapsed : Visibility.Visible;
            PlaintextTextBox.Visibility = globals.DisableRichTextFormatting ? Visibility.Visible : Visibility.Collapsed;
            FormatPanel.Visibility = RadRichTextBox.Visibility;
        }

        /// <summary>
        /// Swaps the date headings, the name label and the visible detail panel between the person
        /// wording (born, died, born name) and the group wording (formed, disbanded, group name).
        /// </summary>
        private void UpdateUi()
        {
            if (RadioButtonArtist.IsChecked == true)
            {
                TextBlockBornHeader.Text = TranslationHelper.GetString("Born");
                TextBlockDiedHeader.Text = TranslationHelper.GetString("Died");
                    
                BornNameLabel.Text = TranslationHelper.GetString("BornName");

                PersonPanel.Visibility = Visibility.Visible;
                GroupPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                TextBlockBornHeader.Text = TranslationHelper.GetString("Formed");
                TextBlockDiedHeader.Text = TranslationHelper.GetString("Disbanded");

                BornNameLabel.Text = TranslationHelper.GetString("GroupName");

                PersonPanel.Visibility = Visibility.Collapsed;
                GroupPanel.Visibility = Visibility.Visible;
            }
        }

        #region Methods

        /// <summary>
        /// The two try blocks are separate so that a failed load still leaves one radio button
        /// checked and the UI in a matching state.
        /// </summary>
        public async Task Populate(int artistId)
        {
            try
            {
                await _vm.Populate(artistId);

                // set static collection
                ComboBoxCountry.ItemsSource = _vm.Countries;

                // set current selected value
                ComboBoxCountry.SelectedItem = _vm.SelectedCountry;
            }
            catch
            {
                /* ignore */
            }

            try
            {
                // A null Artist falls through to group mode.
                if (_vm.Artist != null && _vm.Artist.IsArtist)
                {
                    RadioButtonArtist.IsChecked = true;
                }
                else
                {
                    RadioButtonGroup.IsChecked = true;
                }

                UpdateUi();
            }
            catch
            {
                /* ignore */
            }
        }

        /// <summary>
        /// Opens the web page text through the shell, so the system's default handler chooses the
        /// program. An empty field does nothing, and a failed launch reports the URL in a message
        /// box.
        /// </summary>
        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            string url = TextBoxWebPage.Text;

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch
            {
                MessageBox.Show("Unable to open url: " + url);
            }
        }

        private void RadioButtonArtist_OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        /// <summary>
        /// Closes the drop-down button that owns the clicked menu item, if the click came from one.
        /// </summary>
        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var item = e.Source as RadMenuItem;
            var menu = item?.ParentOfType<RadDropDownButton>();

            if (menu != null)
            {
                menu.IsOpen = false;
            }
        }

        private void MenuBase_OnItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var item = e.Source as RadMenuItem;
            var index = (int)item.Tag;


            var menu = item.ParentOfType<RadDropDownButton>();
            if (menu != null)
            {
                menu.IsOpen = false;
            }

            // Index 0 runs the view model's download across all plugins; any other index selects
            // one plugin by name.
            if (index == 0)
            {
                _vm.DownloadInfoCommand.Execute(null);
            }
            else
            {
                _vm.DownloadUsingSpecificPlugin(ServiceLocator.Instance.HeliumDownloadPluginEngine.AvailablePlugins[index - 1].PluginName);
            }
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gives the view model a chance to put back the values from before editing. Its
                // failure is swallowed so the window still closes.
                _vm.RestoreData();
            }
            catch
            {
                /* ignore */
            }

            Close();
        }

        private void EditArtistWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            RebindDocument();
        }

        private void RadRichTextBox_OnDocumentChanged(object sender, EventArgs e)
        {
            HtmlDocumentHelper.OnDocumentChanged(RadRichTextBox, 14d);
        }


        private void BoldButton_OnClick(object sender, RoutedEventArgs e)
        {
            RadRichTextBox.ToggleBold();
            RadRichTextBox.Focus();
        }

        private void ItalicButton_OnClick(object sender, RoutedEventArgs e)
        {
            RadRichTextBox.ToggleItalic();
            RadRichTextBox.Focus();
        }

        private void UnderlineButton_OnClick(object sender, RoutedEventArgs e)
        {
            RadRichTextBox.ToggleUnderline();
            RadRichTextBox.Focus();
        }

        /// <summary>
        /// Asks for a URL in a prompt. Only a confirmed, non-null answer is trimmed and inserted as
        /// a non-anchor hyperlink at the current position.
        /// </summary>
        private void LinkButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                RadWindow.Prompt("Enter url:", (o, args) =>
                {
                    if (args.DialogResult == true && args.PromptResult != null)
                    {
                        string url = args.PromptResult.Trim();

                        var info = new HyperlinkInfo
                        {
                            IsAnchor = false,
                            NavigateUri = url
                        };

                        RadRichTextBox.InsertHyperlink(info);
                    }
                });
            }
            catch
            {
                /* ignore */
            }
        }

        private void UnLinkButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With an empty selection, only the hyperlink at the caret is removed. Otherwise
                // every hyperlink touching a selected box is collected first.
                RadRichTextBox.ClearFormatting();

                if (RadRichTextBox.Document.Selection.IsEmpty)
                {
                    RadRichTextBox.RemoveHyperlink();
                }
                else
                {
                    // A hyperlink spanning several boxes is reached once per box. The set keeps
                    // one entry per hyperlink start, so each link is removed only once.
                    var annotations = new HashSet<HyperlinkRangeStart>();

                    foreach (var box in RadRichTextBox.Document.Selection.GetSelectedBoxes())
                    {
                        foreach (var annotation in RadRichTextBox.Document.GetContainingAnnotationRanges<HyperlinkRangeStart>(box.AssociatedInline, false))
                        {
                            annotations.Add(annotation);
                        }
                    }

                    // The undo group lets a single undo restore all the removed links together.
                    RadRichTextBox.BeginUndoGroup();

                    foreach (var annotation in annotations)
                    {
                        // RemoveHyperlink acts at the caret, so the caret is moved onto each link
                        // before it is removed.
                        RadRichTextBox.Document.CaretPosition.MoveToInline(annotation);
                        RadRichTextBox.RemoveHyperlink();
                    }

                    RadRichTextBox.EndUndoGroup("Remove hyperlink.");
                }
            }
            catch
            {
                /* ignore */
            }
        }

        private void HtmlDataProvider_OnSetupDocument(object sender, SetupDocumentEventArgs e)
        {
            HtmlDocumentHelper.SetupDocument(e);
        }


        /// <summary>
        /// Lets the user pick an artist and appends its name on a new line to one of eight relation
        /// text boxes. The clicked button's Tag is a string index from 0 to 7 that chooses the box.
        /// </summary>
        private void SelectArtist_Click(object sender, RoutedEventArgs e)
        {
            var res = SelectItemWindow.SelectArtist();

            if (res == null)
            {
                return;
            }

            if (sender is not System.Windows.Controls.Button button)
            {
                return;
            }

            // Any other number matches no case, so nothing is appended.
            int index = int.Parse((string)button.Tag);

            switch (index)
            {
                case 0:
                    AkaTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 1:
                    GroupMembersTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 2:
                    MemberOfTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 3:
                    SimilarTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 4:
                    InfluencedByTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 5:
                    FollowersTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 6:
                    SeeAlsoTextBox.Text += "\n" + res.ArtistName;
                    break;
                case 7:
                    PerformedTextBox.Text += "\n" + res.ArtistName;
                    break;
            }
        }

        private void RemoveFormatting_Click(object sender, RoutedEventArgs e)
        {
            // The editor is only used to select the whole document. The following ClearFormatting
            // then acts on that selection, stripping formatting from all the text, not just the
            // user's selection.
            var from = new RadDocumentEditor(RadRichTextBox.Document);
            from.Document.Selection.SelectAll();
            RadRichTextBox.ClearFormatting();
        }

        #endregion
    }
}
