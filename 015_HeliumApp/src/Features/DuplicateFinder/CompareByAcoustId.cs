/*
 * Groups a given set of tracks by their AcoustID in a window. Populate must run before the window
 * loads, because the Loaded handler reads the stored track list. On load the handler first reads
 * any fingerprint already held in each file's tags. It then computes the missing fingerprints one
 * file at a time off the UI thread, writes them into temporary tag files and queues those as
 * pending jobs. Next it looks each fingerprint up online, using the file's duration. Finally it
 * shows the results sorted and grouped by the returned id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using ZalreLia;

namespace Helium.App.Features.DuplicateFinder;

public partial class CompareByAcoustId : ImBaseWindow
{
    /// <summary>
    /// Holds the list handed to Populate, which the Loaded handler alone reads.
    /// </summary>
    private List<HeliumTrack> _sourceData;
    /// <summary>
    /// Replaced in the Loaded handler by the sorted results, which are shown through a grouped
    /// view.
    /// </summary>
    private ObservableCollection<AcoustIdMatchResults> _matches = new ObservableCollection<AcoustIdMatchResults>();

    public CompareByAcoustId()
    {
        InitializeComponent();
            
        //Will use a parent window if this is still alive when that window closes
        Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow;
    }

    /// <summary>
    /// Stores the list reference only; call this before the window is shown.
    /// </summary>
    public void Populate(List<HeliumTrack> tracks)
    {
        _sourceData = tracks;
    }

    private async void CompareByAcoustId_OnLoaded(object sender, RoutedEventArgs e)
    {
            //If the AcoustId fingerprint is NOT stored in the tags, then generate it now.
            //Any track with a saved AcoustId will not be re-processed.
            //Fingerprint's can be altered byte the amount of encoder delay added to the head of the file, also occasionally
            //due to internal delays silence can be removed from the start of the track.
            var filesToProcess = new List<string>();
            // Holds one entry per track file that exists on disk. Each entry carries the
            // fingerprint at first and the AcoustID after the web lookup.
            var tmp = new List<AcoustIdMatchResults>();
            // One audio-file instance is reused for every load, tag write and duration read below.
            var af = AudioFileFactory.GetInstance(false);
            foreach (HeliumTrack ht in _sourceData)
            {
                var fnameWithPath = Path.Combine(ht.Path, ht.Filename);
                // Files that are missing on disk are skipped, so they do not appear in the
                // results.
                if (File.Exists(fnameWithPath))
                {
                    af.LoadFile(fnameWithPath);

                    var acoustId = af.AcoustIdFingerprint;
                    if (string.IsNullOrEmpty(acoustId))
                    {
                        //if not file to process
                        filesToProcess.Add(fnameWithPath);
                        // Turns a null fingerprint into an empty string, so the later checks and
                        // the sort treat it consistently.
                        acoustId = string.Empty;
                    }

                    //Add the filenames here;
                    var ami = new AcoustIdMatchResults()
                    {
                        Filename = fnameWithPath,
                        AcoustId = acoustId,
                    };
                    tmp.Add(ami);
                }

            }

            //Process the files
            if (filesToProcess.Count > 0)
            {
                // Collects the tag writes for newly computed fingerprints, to be committed
                // together as pending jobs.
                var tagList = new IMFileList();
                foreach (var filename in filesToProcess)
                {
                    // Each file's task is awaited before the next one starts, so tmp, tagList and
                    // the shared audio-file instance are used by one task at a time.
                    await Task.Run(() =>
                    {
                        if (File.Exists(filename))
                        {
                            var fp = AcoustId.GetFingerprint(filename, out var fpDuration);

                            //Update the tmp var
                            tmp.FirstOrDefault(x => x.Filename.Equals(filename, StringComparison.InvariantCultureIgnoreCase)).AcoustId = fp;

                            //Save fingerprint to tags
                            if (string.IsNullOrEmpty(fp)) return;

                            var ht = _sourceData.FirstOrDefault(x => x.FullFilename.Equals(filename, StringComparison.InvariantCultureIgnoreCase));
                            af.LoadFile(filename);
                            af.SetAcoustIdFingerprint(fp);
                            // The entry just added is the last in FileList, and its temp filenames
                            // receive the ID3v2 cache. That cache is then copied to ID3v1 and
                            // saved as the second temp file.
                            tagList.AddItem(filename, ht.DetailId, true);

                            var lastFile = tagList.FileList[tagList.FileList.Count-1];
                            af.SaveId3V2CacheAsFile(lastFile.TempFilename);
                            af.CopyToId3V1();
                            af.SaveId3V1CacheAsFile(lastFile.TempFilenameId3v1, true);
                        }
                    });
                }

                //Commit the changes
                ServiceLocator.Instance.PendingJobQueue.AddJobs(tagList);
                // Published after the jobs are queued, so the commit includes this tag list.
                ServiceLocator.Instance.EventAggregator.Publish(new CommitPendingJobsEvent());

            }

            //Go to the internet
             var acoustIdWeb = new AcoustIdWeb();            
            foreach (var item in tmp)
            {
                if (!string.IsNullOrEmpty(item.AcoustId))
                {
                    af.LoadFile(item.Filename);
                    // Item1 of the returned pair is the AcoustID. It replaces the fingerprint in
                    // the same property, and the file's duration is sent as text along with it.
                    item.AcoustId = (await AcoustIdWeb.GetAcoustIdAndScoreAsync(af.GetAudioProperties.Duration.ToString(), item.AcoustId)).Item1;

                    
                    if (string.IsNullOrEmpty(item.AcoustId))
                    {
                        // A failed lookup and a missing fingerprint both get the same translated
                        // label, so all such files fall into one group.
                        item.AcoustId = TranslationHelper.GetString("UnknownAcoustId");
                    }
                }
                else
                {
                    item.AcoustId = TranslationHelper.GetString("UnknownAcoustId");
                }
            }

            //Turn off the animation
            BusyIndicator.IsBusy = false;

            //Show the data
            ContentGrid.Visibility = Visibility.Visible;

            // Sorting by the lowercased id keeps each group's rows together. The view then groups
            // by AcoustId and orders rows by filename within each group.
            _matches = new ObservableCollection<AcoustIdMatchResults>(tmp.OrderBy(x => x.AcoustId.ToLowerInvariant()).ToList());
            var vw = CollectionViewSource.GetDefaultView(_matches);
            vw.GroupDescriptions.Add(new PropertyGroupDescription("AcoustId"));
            vw.SortDescriptions.Add(new SortDescription("Filename",ListSortDirection.Ascending));

            ResultsLb.ItemsSource = vw;
        }

        
        /// <summary>
        /// One row per track file, bound to the results list.
        /// </summary>
        internal class AcoustIdMatchResults
        {
            public string Filename { get; set; }
            public string AcoustId { get; set; }
            public bool IsMatch { get; set; }
        }

    /// <summary>
    /// Closes the window without changing anything further.
    /// </summary>
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
