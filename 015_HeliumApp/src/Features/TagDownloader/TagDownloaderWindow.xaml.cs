/*
 * Runs a three-page tag download wizard over a set of files: an input page, a search results page
 * and a details page, all held in one window and switched by the integer Step. Back, Next and the
 * view model's commands all go through the two click handlers. These move Step and call
 * ChangeStep, which shows the matching page, runs the search or the details download, then
 * refreshes the buttons from the current page. Init must run before the window is shown, because
 * it gives every page its data and wires their callbacks. Moving past the details step saves
 * through the details page instead of changing page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Downloading;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader
{
  public partial class TagDownloaderWindow : ImBaseWindow
  {
    #region Fields
    /// <summary>
    /// Supplies Next and Previous commands, which the constructor routes to the same handlers as
    /// the buttons.
    /// </summary>
    private readonly TagDownloaderWindowVm _vm = new();
    /// <summary>
    /// CD number chosen for a multi-disc album, 1-based, or -1 when none has been picked; it is
    /// reset whenever the input or results step is entered.
    /// </summary>
    private int _selectedCd = -1;
    private TagDownloaderSource _source;
    /// <summary>
    /// True when the results step ended without the grid being shown, so Back from details jumps
    /// straight to the input page.
    /// </summary>
    private bool _resultsSkipped;
    #endregion

    #region Properties
    private string DownloaderFile { get; set; }
    private IMFileList Files { get; set; }
    /// <summary>
    /// Holds one of the Constants values: 0 input, 1 results, 2 details, 3 done.
    /// </summary>
    private int Step { get; set; }
    #endregion

    #region Constructors

    public TagDownloaderWindow()
    {
      InitializeComponent();
      Owner = (Window)Application.Current.MainWindow;
      // These calls pass a null sender, so neither handler may depend on it.
      _vm.GoNextAction += () => NextButton_OnClick(null, new RoutedEventArgs());
      _vm.GoBackAction += () => BackButton_OnClick(null, new RoutedEventArgs());
      DataContext = _vm;
    }
    #endregion
    #region Windows
    /// <summary>
    /// Init runs before Show so the Loaded handler finds UpdateUi already wired to the input page.
    /// </summary>
    public static void InvokeTagDownloader(IMFileList files, TagDownloaderSource source, string downloaderFile)
    {
      var win = new TagDownloaderWindow();
      win.Init(files, source, downloaderFile);
      win.Show();
    }
    #endregion
    #region Private methods

    /// <summary>
    /// Setup the object with the files and the source
    /// </summary>
    /// <param name="files"></param>
    /// <param name="source"></param>
    /// <param name="downloaderFile"></param>
    private void Init(IMFileList files, TagDownloaderSource source, string downloaderFile)
    {
      // Showing the input page first only sets visibility and button text, so it can run before
      // the pages are initialised.
      Step = Constants.SELECT_INPUT;
      ShowStepUi();
      _source = source;
      DownloaderFile = downloaderFile;
      Files = files;

      // Init input type page
      InputSelectPage.UpdateUiAction += UpdateUi;
      InputSelectPage.Init(files, _source, DownloaderFile, false);

      // Init Select result page
      ResultsPage.Init(source, DownloaderFile);
      ResultsPage.UpdateUiAction += UpdateUi;
      // Lets the results page advance the wizard itself, but only when it reports that its
      // selection allows it.
      ResultsPage.GoNextAction += () =>
      {
        if (ResultsPage.CanGoNext())
          NextButton_OnClick(NextButton, new RoutedEventArgs());
      };

      // Init details page
      DetailsPage.Init(files, _source, DownloaderFile);
      DetailsPage.CloseWindowAction += () =>
      {
        DialogResult = true;
        Close();
      };

      // The details page drives the window-wide busy indicator during its own work.
      DetailsPage.SetBusyAction += (state) =>
      {
        BusyIndicator.IsBusy = state;
      };
    }

    /// <summary>
    /// Update the ui according to the current step and page ui requirements
    /// </summary>
    private void UpdateUi()
    {
      // TagDownloaderPage is null for any step outside 0 to 2, which disables both navigation
      // buttons.
      if (TagDownloaderPage != null)
      {
        BackButton.IsEnabled = TagDownloaderPage.CanGoBack();
        NextButton.IsEnabled = TagDownloaderPage.CanGoNext();
      }
      else // unhandled step
      {
        BackButton.IsEnabled = false;
        NextButton.IsEnabled = false;
      }
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    /// <summary>
    /// Maps the current step to its page, so UpdateUi asks the visible page whether navigation is
    /// allowed.
    /// </summary>
    private ITagDownloaderPage TagDownloaderPage
    {
      get
      {
        return Step switch
        {
          Constants.SELECT_INPUT => InputSelectPage,
          Constants.SELECT_RESULT => ResultsPage,
          Constants.DETAILS => DetailsPage,
          _ => null
        };
      }
    }

    private void ShowStepUi()
    {
      InputSelectPage.Visibility = Step == Constants.SELECT_INPUT ? Visibility.Visible : Visibility.Collapsed;
      ResultsPage.Visibility = Step == Constants.SELECT_RESULT ? Visibility.Visible : Visibility.Collapsed;
      DetailsPage.Visibility = Step == Constants.DETAILS ? Visibility.Visible : Visibility.Collapsed;

      // On the last page Next reads Finish, because the next click reaches DONE and saves instead
      // of changing page.
      var buttonText = Step == Constants.DETAILS ? "Finish" : "NextArrow";
      NextButton.Content = TranslationHelper.GetString(buttonText);
      PreviewButton.Visibility = Step == Constants.SELECT_RESULT ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Change the step, and update the ui
    /// </summary>
    /// <returns></returns>
    private async Task ChangeStep()
    {
      ShowStepUi();

      switch (Step)
      {
        case Constants.SELECT_INPUT:
          _selectedCd = -1;
          break;

        case Constants.SELECT_RESULT:
          _selectedCd = -1;
          BusyIndicator.IsBusy = true;

          await ResultsPage.PerformSearch(InputSelectPage.Payload);

          BusyIndicator.IsBusy = false;
          // From the file count, the results page reports whether a CD must be chosen and how many
          // CDs there are.
          var (select, cds) = ResultsPage.ShouldSelectCd(Files.Files.Count);
          _resultsSkipped = select || ResultsPage.ShouldSkipPage;
          if (select)
          {
            _selectedCd = SelectCd(cds);
            // This nested click is not awaited, so this call goes on to its own UpdateUi without
            // waiting for the details step.
            NextButton_OnClick(null, new RoutedEventArgs());
          }
          else if (ResultsPage.ShouldSkipPage)
          {
            NextButton_OnClick(null, new RoutedEventArgs());
          }
          else
          {
            ResultsPage.ShowResultGrid();
          }
          break;

        case Constants.DETAILS:
          {
            BusyIndicator.IsBusy = true;
            // No CD was picked at the results step, for example when a result was chosen in the
            // grid, so the album is predownloaded and the CD question is asked now.
            if (_selectedCd == -1)
            {
              await ResultsPage.PredownloadSelectedAlbum(false);
              (select, cds) = ResultsPage.ShouldSelectCd(Files.Files.Count);
              if (select)
              {
                _selectedCd = SelectCd(cds);
              }
            }

            await DetailsPage.DownloadDetails(ResultsPage.SelectedId, _selectedCd, false, ResultsPage.SelectedAlbum);
            BusyIndicator.IsBusy = false;
            break;
          }
      }

      UpdateUi();
    }

    /// <summary>
    /// Offers the labels "1" to totalCDs and turns the zero-based pick into a CD number: with 3 CDs
    /// and the second item picked, the combo returns 1 and this returns 2.
    /// </summary>
    private int SelectCd(int totalCDs)
    {
      var secondCds = new List<string>();
      for (int cd = 1; cd <= totalCDs; cd++)
        secondCds.Add(cd.ToString());

      return SelectComboItemWindow.SelectComboItem(secondCds, TranslationHelper.GetString("SelectCd"), this) + 1;

    }

    #endregion

    #region Events

    private async void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
      // From details (2) Back lands on results (1), which becomes input (0) when results were
      // skipped or the input mode works on the current selection or a single track.
      Step--;
      if (Step == Constants.SELECT_RESULT)
      {
        if (_resultsSkipped || InputSelectPage.Payload.Mode is TrackDownloadMode.CurrentSelection or TrackDownloadMode.SingleTrack)
          Step = Constants.SELECT_INPUT;
      }


      await ChangeStep();
    }

    private async void NextButton_OnClick(object sender, RoutedEventArgs e)
    {
      // From details (2) this gives DONE, where the details page saves all data and no page change
      // happens.
      Step++;
      if (Step == Constants.DONE)
      {
        await SaveAllData();
        return;
      }

      await ChangeStep();
    }

    private void PreviewButton_Click(object sender, RoutedEventArgs e)
    {
      ResultsPage.PreviewSelected();
    }
    #endregion

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
      GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
      // Invoking the input page's callback, which includes UpdateUi, sets the initial Back and
      // Next states.
      InputSelectPage.UpdateUiAction?.Invoke();
    }

    private async Task SaveAllData()
    {
      await DetailsPage.SaveAllData();
    }

    private void ImBaseWindow_PreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
      GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    /// <summary>
    /// Step values in wizard order; they must stay consecutive, because the handlers move by adding
    /// or subtracting one.
    /// </summary>
    internal class Constants
    {
      public const int SELECT_INPUT = 0;
      public const int SELECT_RESULT = 1;
      public const int DETAILS = 2;
      public const int DONE = 3;
    }
  }
}
