/*
 * Lets the user pick a shader file, or a slide shader file, by browsing folders under the app's
 * shader or slide folders. SelectShader sets IsSlides before showing the window. The Loaded
 * handler then fills ShadersListBox from the matching root folder. Double-clicking a directory
 * rebuilds the list from that folder in the current mode, and double-clicking a file accepts the
 * dialog. The type combo switches modes and reloads from the new mode's root. SelectedShader reads
 * the current selection's FullPath, and window position is restored on load and saved on close.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows.Controls;
using MenuBuilder = Helium.App.Helpers.MenuBuilder;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectShaderWindow.xaml
    /// </summary>
    public partial class SelectShaderWindow : ImBaseWindow
    {
        public ObservableCollection<ShaderContainer> AvailableShaders { get; set; }

        private bool IsSlides { get; set; }

        public static (string Item, bool Ok) SelectShader(bool slideMode)
        {
            var d = new SelectShaderWindow
            {
                IsSlides = slideMode
            };
            // IsSlides is already set when the window loads, so the first list comes from the
            // folder for the requested mode.
            d.ShowDialog();
            if (d.DialogResult == true)
                return (d.SelectedShader, true);

            return (string.Empty, false);
        }

        public SelectShaderWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // The order matters: index 1 means slides in TypesCombo_OnSelectionChanged.
            TypesCombo.ItemsSource = new List<string> {"Shaders", "Slides"};
            TypesCombo.SelectedIndex = 0;
        }

        private ObservableCollection<ShaderContainer> GetItems(string folder)
        {
            if (!IsSlides)
            {
                return GetShaders(folder);
            }

            return GetSlides(folder);
        }

        private ObservableCollection<ShaderContainer> GetShaders(string folder)
        {
            return new ObservableCollection<ShaderContainer>(MenuBuilder.GetShadersInFolder(folder));
        }

        private ObservableCollection<ShaderContainer> GetSlides(string folder)
        {
            return new ObservableCollection<ShaderContainer>(MenuBuilder.GetShaderSlidesInFolder(folder));
        }

        private void SelectShaderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The type name is the key, so every instance of this dialog shares one saved window
            // state.
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

            AvailableShaders = GetItems(IsSlides
                ? Models.Helpers.TalrofenHelpers.AppShaderSlidesFolder
                : Models.Helpers.TalrofenHelpers.AppShadersFolder);

            ShadersListBox.ItemsSource = AvailableShaders;
        }

        private void SelectShaderWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ShadersListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click that lands with no ShaderContainer selected does nothing.
            if (ShadersListBox.SelectedItem is not ShaderContainer s) return;

            if (s.IsDirectory)
            {
                // Entering a folder replaces the whole list, and the new entries come from the
                // same mode (shaders or slides).
                AvailableShaders = GetItems(s.FullPath);
                ShadersListBox.ItemsSource = AvailableShaders;
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void ShadersListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ShadersListBox.SelectedItem is not ShaderContainer s)
            {
                DescTb.Text = string.Empty;
                return;
            }

            // Directories show no description, and files show their metadata title.
            DescTb.Text = s.IsDirectory ? string.Empty : s.Metadata.Title;
        }

        public string SelectedShader
        {
            get
            {
                // This gives an empty string when nothing is selected, so SelectShader can return
                // ("", true) if OK is pressed without a selection.
                return ShadersListBox.SelectedItem is not ShaderContainer s ? string.Empty : s.FullPath;
            }
        }

        private void TypesCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var oldValue = IsSlides;
            IsSlides = TypesCombo.SelectedIndex == 1;
            
            // The list reloads only when the mode actually changes, and switching goes back to
            // that mode's root folder, leaving any subfolder the user had entered.
            if (oldValue != IsSlides)
            {
                if (IsSlides)
                    AvailableShaders =
                        new ObservableCollection<ShaderContainer>(
                            MenuBuilder.GetShaderSlidesInFolder(Models.Helpers.TalrofenHelpers.AppShaderSlidesFolder));
                else
                    AvailableShaders =
                        new ObservableCollection<ShaderContainer>(
                            MenuBuilder.GetShadersInFolder(Models.Helpers.TalrofenHelpers.AppShadersFolder));

                ShadersListBox.ItemsSource = AvailableShaders;
            }
        }
    }
}
