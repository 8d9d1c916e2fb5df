/*
 * A window for editing the subtracks stored inside one audio file, using a TrackListControl bound
 * to a SubtrackEditorVm. The caller sets ActiveFile, which is forwarded to the view model, and
 * awaits PopulateAsync before showing the window. On OK, the edited subtrack list is serialized
 * into the file's tag caches, written to temporary tag files, and pushed to the database through
 * GeneralToolHelpers.UpdateTagsInDatabase. When the list of subtrack ids is unchanged, existing
 * history records are moved from the old subtrack ids to the new ones by position. Closing stops
 * sole playback and saves the window layout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.App.Features.TagEditor;
using Telerik.Windows.Controls;

namespace Helium.App.Features.SubtrackEditor
{
    /// <summary>
    /// Interaction logic for SubtrackEditor.xaml
    /// </summary>
    public partial class SubtrackEditor : ImBaseWindow
    {
        private string _activeFile;

        public string ActiveFile
        {
            get
            {
                return _activeFile;
            }
            set
            {
                _activeFile = value;
                // Keeps the view model's ActiveFile in step with the window's; _vm is created at
                // field initialization, so this works even before the constructor body runs.
                _vm.ActiveFile = _activeFile;
            }
        }

        private readonly SubtrackEditorVm _vm = new SubtrackEditorVm();

        private readonly IBassPlayer _player;

        public SubtrackEditor()
        {
            InitializeComponent();  

            _player = ServiceLocator.Instance.BassPlayer;

            Owner = (Window)Application.Current.MainWindow;

            // The view model drives the control directly, so it must hold this reference before
            // PopulateAsync or any command runs.
            _vm.TrackListControl = this.TrackListControl;
            TrackListControl.SetViewMode(TracklistViewMode.Subtracks);
            DataContext = _vm;
        }

        /// <summary>
        /// Used as a delegate, so the control reads ActiveFile at call time rather than a copy
        /// taken when it was assigned.
        /// </summary>
        private string GetSubtrackSourceFile()
        {
            return ActiveFile;
        }

        public async Task PopulateAsync()
        {
            await _vm.PopulateAsync();

            TrackListControl.ViewModel.GetSubtrackSourceFile = GetSubtrackSourceFile;
        }

        private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;

                var bus = ServiceLocator.Instance.TrackViewBusiness;

                // Database ids of the file's subtracks before saving; they serve both to update
                // the database and as the positional key for the history remap below.
                var oldids = await bus.SubtracksForFileAsync(_activeFile);

                var ownDetailId = bus.GetDetailIdByFilename(ActiveFile);

                IMFileList fileList = new IMFileList();
                // A single-entry file list; its entry supplies the temporary file names that the
                // tag caches are written to.
                fileList.AddItem(ActiveFile, ownDetailId, true);

                var mf = AudioFileFactory.GetInstance(false);
                mf.LoadFile(_activeFile, false);
                // Steps run in order: the active tag type is copied to ID3v2, the new subtrack XML
                // is set, the ID3v2 cache is saved to its temp file, and only then is the ID3v1
                // copy made and saved.
                mf.CopyActiveTagTypeToId3V2();

                var tempFilename = fileList.FileList[0].TempFilename;
                var tempFilenameId3v1 = fileList.FileList[0].TempFilenameId3v1;

                // The two TalrofenHelpers functions are passed to the XML serializer for rating
                // and obscure values.
                mf.SetSubtracks(TrackListControl.Subtracks.ToXml(TalrofenHelpers.UpsizeRating, TalrofenHelpers.UpsizeObscure));
                mf.SaveId3V2CacheAsFile(tempFilename, false);
                mf.CopyToId3V1();
                mf.SaveId3V1CacheAsFile(tempFilenameId3v1, true);

                var gen = ServiceLocator.Instance.Resolve<IFromGenerator>();

                GeneralBusiness genb = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, gen);

                // psearch result history needs to be capable of modified subtracks
                List<HistoryHolderHelper> existingHistory = null;
                // History is fetched only when TracksModified is false, meaning the id list
                // matches the original in count and order, so each old id has a new id at the same
                // index.
                if (!_vm.TracksModified)
                {
                    existingHistory = await genb.GetHistoryForSubtracksAsync(oldids);
                }

                await GeneralToolHelpers.UpdateTagsInDatabase(fileList, true, oldids, false);

                // psearch result history needs to be capable of modified subtracks
                if (!_vm.TracksModified && existingHistory != null)
                {
                    // After the update the file's subtracks are read again, and their ids can
                    // differ from oldids.
                    var newIds = await bus.SubtracksForFileAsync(_activeFile);

                    foreach (HistoryHolderHelper history in existingHistory)
                    {
                        // Example: oldids [10, 11, 12] and newIds [40, 41, 42]; a record with
                        // DetailId 11 is found at index 1 and gets 41.
                        var key = history.DetailId;
                        var pos = oldids.IndexOf(key);
                        var newId = newIds[pos];
                        history.DetailId = newId;
                    }

                    genb.AddToHistory(existingHistory);
                }

                Close();
            }
            catch (Exception ex)
            {
                // Errors are shown on the UI thread and labeled with this window's full type name.
                GeneralAppHelpers.InvokeOnUiThread(() => MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex));
            }
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SelectColumns_Click(object sender, RoutedEventArgs e)
        {
            TrackListControl.SelectColumns();
        }

        private void SubtrackEditor_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Window state is stored under the type name, so RestoreWindowState and
            // SaveWindowState below share the same key.
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        }

        private void SubtrackEditor_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Playback started through the sole-player methods is stopped when the editor closes.
            _player.StopSole();

            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

    }
}
