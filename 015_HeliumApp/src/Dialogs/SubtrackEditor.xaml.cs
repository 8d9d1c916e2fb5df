/*
 * A dialog that edits the subtracks of one audio file and, on OK, writes them into the file's tags
 * and the database, carrying history over to the new subtrack ids. ActiveFile should be set before
 * Populate, because the track list asks the dialog for its source file through a delegate that
 * returns it. While the window is open, a timer shows the player position once a second until the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using ZalreLia;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
  public partial class SubtrackEditor : ImBaseWindow
  {
    bool _isClosing;
    Timer _playerTimer;
    private readonly SubtrackEditorVm _vm = new SubtrackEditorVm();
    string _activeFile;
    /// <summary>
    /// Setting the path also passes it to the view model, so the two always hold the same file.
    /// </summary>
    public string ActiveFile {
      get { return _activeFile; }
      set {
        _activeFile = value;
        _vm.ActiveFile = _activeFile;
      }
    }

    public SubtrackEditor()
    {
      InitializeComponent();
      Owner = (ContentControl)Application.Current.MainWindow;
      _vm.TrackListControl = TrackListControl;
      TrackListControl.SetViewMode(TracklistViewMode.Subtracks);
      DataContext = _vm;
    }

    string GetSubtrackSourceFile()
    {
      return ActiveFile;
    }

    public void Populate()
    {
      _vm.Populate();

      TrackListControl.ViewModel.GetSubtrackSourceFile = GetSubtrackSourceFile;
    }

    async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      try {
        DialogResult = true;

        var svc = ServiceLocator.Instance.TrackViewBusiness;
        // The old subtrack ids are read before the database update replaces them, so they can
        // later be matched to the new ids by position.
        var oldids = svc.SubtracksForFile(_activeFile);
        
        var oldid = svc.GetDetailIdByFilename(ActiveFile);
        var list = new IMFileList();
        list.AddItem(ActiveFile, oldid, true);

        var file = AudioFileFactory.GetInstance(false);
        file.LoadFile(_activeFile, false);
        file.CopyActiveTagTypeToId3V2();
        var tempFile = list.FileList[0].TempFilename;
        var tempFile2 = list.FileList[0].TempFilenameId3v1;


        // The edited subtracks go into the ID3v2 cache, which is saved to a temp file and then
        // copied to ID3v1 and saved to a second temp file. Both temp files come from the list
        // entry used by the database update.
        file.SetSubtracks(TrackListControl.Subtracks.ToXml(TalrofenHelpers.UpsizeRating, TalrofenHelpers.UpsizeObscure));
        file.SaveId3V2CacheAsFile(tempFile, false);
        file.CopyToId3V1();
        file.SaveId3V1CacheAsFile(tempFile2, true);

        var generalBusiness = new Helium.Business.GeneralBusiness();
        List<Helium.Models.HistoryHolderHelper> existingHistory = null;
        // History is carried over only when the track list is unchanged. It must be read before
        // the update removes the old ids.
        if (!_vm.TracksModified) {
          existingHistory = generalBusiness.GetHistoryForSubtracks(oldids);
        }
        await GeneralAppHelpers.UpdateTagsInDatabase(list, true, oldids, false);
        
        if (!_vm.TracksModified) {
          var newids = svc.SubtracksForFile(_activeFile);
          // Each entry is moved to the new id at the same index. For example, history for the
          // second old subtrack goes to the second new subtrack.
          foreach (var historyEntry in existingHistory) {
            var oldid1 = historyEntry.DetailId;
            var i = oldids.IndexOf(oldid1);
            var newid = newids[i];
            historyEntry.DetailId = newid;
          }
          generalBusiness.AddToHistory(existingHistory);
        }

        Close();
      }
      catch (Exception ex) {
        // Errors are shown through the dispatcher.
        GeneralAppHelpers.CurrentDispatcher.Invoke(() => MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex));
      }
    }

    void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }


    void SelectColumns_Click(object sender, RoutedEventArgs e)
    {
      TrackListControl.SelectColumns();
    }

    void SubtrackEditor_OnLoaded(object sender, RoutedEventArgs e)
    {
      GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

      // The timer fires right away and then every 1000 ms on a worker thread, so the text box is
      // updated through the dispatcher.
      _playerTimer = new Timer(x => {
        if (!_isClosing) {
          GeneralAppHelpers.CurrentDispatcher.Invoke(() => {
            PositionTb.Text = BassPlayer.Instance.VisualPositionSole;
          });
        }
      }, null, 0, 1000);

    }

    void SubtrackEditor_OnClosed(object sender, WindowClosedEventArgs e)
    {
      BassPlayer.Instance.StopSole();
      // The flag is set before the timer is disposed, so a tick that is still running skips its UI
      // update.
      _isClosing = true;
      _playerTimer.Dispose();
      GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }
  }
}
