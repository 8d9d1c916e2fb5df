/*
 * Backs an artist edit window. Populate loads the artist, its biography, the country list and
 * eight relation lists, each shown as newline-joined text. Picture commands only change
 * SelectedPicture. Download paths merge plugin results into the loaded Artist, or build a new one
 * with id -1. StoreChanges resolves or creates the id, writes artist fields and the picture,
 * rebuilds relations from the text, recaches and closes the window. _originalPicture,
 * _oldBiography and _relationsLoadFailed are set by Populate and read later, and Artist must be
 * set before the picture commands or StoreChanges run, since they dereference it without a check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Helium.Abstractions.Types;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.Core.Utils;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;
using Helium.App.Types;

namespace Helium.App.ViewModels
{
	public class EditArtistVm : ViewModelBase
	{
		private DateTime _bornDate;
		private DateTime _diedDate;
		private bool _isDownloading;
		private string _progressText;
		private string _selectedPicture;
		private string _biography;
		private ObservableCollection<HeliumCountry> _countries;
		private HeliumArtist _artist;
		private string _aka;
		private string _groupMembers;
		private string _memberOf;
		private string _similar;
		private string _influencedBy;
		private string _followers;
		private string _seeAlso;
		private string _performed;
		/// <summary>
		/// Callback properties below are assigned from outside; each call site uses ?.Invoke, so
		/// any of them may be left null.
		/// </summary>
		public IMFileList Files { get; set; }
		public Action<PluginArtist> UpdateDownloadAction { get; set; }
		/// <summary>
		/// Read once per save in InternalExecuteStoreChanges to get the chosen country name and
		/// whether the entry is a single artist rather than a group.
		/// </summary>
		public Func<(string country, bool isArtist)> GetCountryFunc { get; set; }
		public Action CloseWindowAction { get; set; }
		public Action UpdateAction { get; set; }
		public DateTime BornDate
		{
			get => _bornDate;
			set
			{
				_bornDate = value;
				OnPropertyChanged(() => BornDate);
			}
		}
		public DateTime DiedDate
		{
			get => _diedDate;
			set
			{
				_diedDate = value;
				OnPropertyChanged(() => DiedDate);
			}
		}

		/// <summary>
		/// Set at the start of StoreChanges, before the id is replaced, so it records whether the
		/// artist entered that save with id -1.
		/// </summary>
		public bool NeedToBindTracks { get; set; }

		public Action BindAction { get; set; }
		/// <summary>
		/// Setting this to true also resets ProgressText to the translated downloading message, so
		/// callers that want other text must set ProgressText afterwards.
		/// </summary>
		public bool IsDownloading
		{
			get => _isDownloading;
			set
			{
				if (value)
				{
					ProgressText = TranslationHelper.GetString("DownloadingData");
				}
				_isDownloading = value;
				OnPropertyChanged(() => IsDownloading);
			}
		}
		public string ProgressText
		{
			get => _progressText;
			set
			{
				_progressText = value;
				OnPropertyChanged(() => ProgressText);
			}
		}
		/// <summary>
		/// Biography as loaded by Populate; RestoreData copies it back into Artist.Biography.
		/// </summary>
		private string _oldBiography = string.Empty;

		/// <summary>
		/// Set only when a save sees a picture change, to whatever path the picture helper returns.
		/// </summary>
		public string ResultingImage { get; private set; }
		public RelayCommand ChangePictureCommand { get; }
		public RelayCommand DownloadPictureCommand { get; }
		public RelayCommand RemovePictureCommand { get; }
		public RelayCommand DownloadInfoCommand { get; }
		public RelayCommand DropPictureCommand { get; }
		public RelayCommand StoreChangesCommand { get; }
		public RelayCommand PastePictureCommand { get; }

		/// <summary>
		/// Each command has only an execute handler, so all of them stay enabled whatever the
		/// state.
		/// </summary>
		public EditArtistVm()
		{
			ChangePictureCommand = new RelayCommand(ExecuteChangePicture);
			DownloadPictureCommand = new RelayCommand(ExecuteDownloadPicture);
			RemovePictureCommand = new RelayCommand(ExecuteRemovePicture);
			DropPictureCommand = new RelayCommand(ExecuteDropPicture);
			DownloadInfoCommand = new RelayCommand(ExecuteDownloadInfo);
			StoreChangesCommand = new RelayCommand(ExecuteStoreChanges);
			PastePictureCommand = new RelayCommand(ExecutePastePicture);
		}

		public string SelectedPicture
		{
			get => _selectedPicture;
			set
			{
				_selectedPicture = value;
				OnPropertyChanged(() => SelectedPicture);
			}
		}


		/// <summary>
		/// Appends each non-empty item of newData not already present (exact, case-sensitive match)
		/// to the lines of existingData. A null newData keeps existingData, and a null existingData
		/// just joins newData. Example: existing "A" NewLine "B", new ["B", "C", ""] gives "A"
		/// NewLine "B" NewLine "C".
		/// </summary>
		private string MergeResultContents(string existingData, List<string> newData)
		{
			if (newData == null)
			{
				return existingData;
			}

			if (existingData == null)
			{
				return string.Join(Environment.NewLine, newData).Trim();
			}

			var artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
			// Splitting on Environment.NewLine matches the separator used everywhere else in this
			// class to join relation lists.
			var existingList = new List<string>(existingData.Split(new[] { Environment.NewLine }, StringSplitOptions.None));

			foreach (var item in newData)
			{
				if (!string.IsNullOrEmpty(item) && existingList.IndexOf(item) == -1)
				{
					artistViewBusiness.ArtistIdByNameFromCache(item);

					existingList.Add(item);
				}
			}

			return string.Join(Environment.NewLine, existingList).Trim();
		}

		/// <summary>
		/// Runs one download plugin, chosen by exact PluginName match, for the current artist. It
		/// returns silently if there is no artist, no plugins or no match. Being async void, its
		/// exceptions cannot reach the caller, so the catch logs them and IsDownloading is cleared
		/// after it.
		/// </summary>
		public async void DownloadUsingSpecificPlugin(string name)
		{
			if (Artist == null)
			{
				return;
			}

			IHeliumDownloadPluginEngine downloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;

			if (downloadPluginEngine.AvailablePlugins.Count == 0)
			{
				return;
			}

			var plugin = downloadPluginEngine.AvailablePlugins
				.Where(x => x.PluginName == name).FirstOrDefault();

			if (plugin == null)
			{
				return;
			}

			IsDownloading = true;
			var pliInf = new PluginArtist { Name = Artist.ArtistName };
			ServiceLocator.Instance.Log.Warning($"DownloadUsingSpecificPlugin: {plugin.PluginName}");

			try
			{
				var res = await plugin.DownloadArtistInformation(pliInf, CancellationToken.None);
				if (res == null)
				{
					ServiceLocator.Instance.Log.Warning($"No data found");
					IsDownloading = false;

					return;
				}

				var serialized = System.Text.Json.JsonSerializer.Serialize(res);
				ServiceLocator.Instance.Log.Warning($"Got result: {serialized}");

				GeneralAppHelpers.MergeArtistWithPluginArtist(Artist, res);
				Biography = Artist.Biography;


				// A downloaded picture is offered only when the artist has no picture file on disk
				// and the plugin's ImageName is an existing local file.
				if (!File.Exists(Artist.ArtistPicturePath))
				{
                    if (File.Exists(res.ImageName))
				    {
						SelectedPicture = res.ImageName;
					}
				}

				Aka = MergeResultContents(Aka, res.Akas);
				GroupMembers = MergeResultContents(GroupMembers, res.GroupMembers);
				MemberOf = MergeResultContents(MemberOf, res.MemberOf);
				Similar = MergeResultContents(Similar, res.SimilarArtists);
				InfluencedBy = MergeResultContents(InfluencedBy, res.InfluencedBy);
				Followers = MergeResultContents(Followers, res.Followers);
				SeeAlso = MergeResultContents(SeeAlso, res.SeeAlso);
				Performed = MergeResultContents(Performed, res.PerformedSongsBy);
				// Unlike the merged lists above, the born name is overwritten with the plugin
				// value, even when that value is empty.
				Artist.BornName = res.BornName;

				// UpdateDownloadAction receives the raw result, then UpdateAction is invoked;
				// SetDownloadedData calls only the first.
				UpdateDownloadAction?.Invoke(res);
				UpdateAction?.Invoke();
			}
			catch (Exception ex)
			{
				ServiceLocator.Instance.Log.Error($"Error DownloadUsingSpecificPlugin: {ex.Message}\n{ex.StackTrace}");
			}

			IsDownloading = false;
		}

		/// <summary>
		/// Applies a download result. With a loaded Artist it merges into it and appends new
		/// relation names. Without one it builds a new HeliumArtist with id -1, which StoreChanges
		/// later resolves by name, and fills the relation texts straight from the result.
		/// </summary>
		public void SetDownloadedData(PluginArtist res)
		{
			// Let's log the result for debugging
			var serialized = System.Text.Json.JsonSerializer.Serialize(res);
			ServiceLocator.Instance.Log.Info($"Download result:\n{serialized}");

			if (Artist != null)
			{
				GeneralAppHelpers.MergeArtistWithPluginArtist(Artist, res);
				Biography = Artist.Biography;
				try
				{
					if (!string.IsNullOrEmpty(res.ImageName))
					{
						// Image names starting with "http" (any case) are fetched through
						// PluginHelper; other values are used as a path without checking that the
						// file exists. Failures here are swallowed so the remaining fields are
						// still applied.
						if (res.ImageName.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
						{
							SelectedPicture = PluginHelper.DownloadImageIfNeeded(res.ImageName);
						}
						else
						{
							SelectedPicture = res.ImageName;
						}
					}
				}
				catch
				{
					// ignore
				}
				Aka = MergeResultContents(Aka, res.Akas);
				GroupMembers = MergeResultContents(GroupMembers, res.GroupMembers);
				MemberOf = MergeResultContents(MemberOf, res.MemberOf);
				Similar = MergeResultContents(Similar, res.SimilarArtists);
				InfluencedBy = MergeResultContents(InfluencedBy, res.InfluencedBy);
				Followers = MergeResultContents(Followers, res.Followers);
				SeeAlso = MergeResultContents(SeeAlso, res.SeeAlso);
				Performed = MergeResultContents(Performed, res.PerformedSongsBy);

				// Formed and Disbanded are filled only when not already positive, so existing
				// years win over downloaded ones.
				if (Artist.Formed <= 0)
				{
					Artist.Formed = res.Formed;
				}

				if (Artist.Disbanded <= 0)
				{
					Artist.Disbanded = res.Disbanded;
				}

				// A group result clears IsArtist, but a non-group result never sets it back to
				// true.
				if (res.IsGroup)
				{
					Artist.IsArtist = false;
				}
			}
			else
			{
				Artist = new HeliumArtist
				{
					ArtistId = -1,
					BornName = res.BornName,
					ArtistUrl = res.ArtistUrl,
					Biography = res.Biography,
					Formed = res.Formed,
					Disbanded = res.Disbanded,
					Country = res.Country,
					ArtistName = res.Name
				};
				Biography = res.Biography;

				if (Artist.Formed <= 0)
				{
					Artist.Formed = res.Formed;
				}

				if (Artist.Disbanded <= 0)
				{
					Artist.Disbanded = res.Disbanded;
				}

				if (res.IsGroup)
				{
					Artist.IsArtist = false;
				}

				if (File.Exists(res.ImageName))
				{
					SelectedPicture = res.ImageName;
				}

				// A null list from the plugin becomes an empty string rather than null.
				Aka = string.Join(Environment.NewLine, res.Akas ?? new List<string>());
				GroupMembers = string.Join(Environment.NewLine, res.GroupMembers ?? new List<string>());
				MemberOf = string.Join(Environment.NewLine, res.MemberOf ?? new List<string>());
				Similar = string.Join(Environment.NewLine, res.SimilarArtists ?? new List<string>());
				InfluencedBy = string.Join(Environment.NewLine, res.InfluencedBy ?? new List<string>());
				Followers = string.Join(Environment.NewLine, res.Followers ?? new List<string>());
				SeeAlso = string.Join(Environment.NewLine, res.SeeAlso ?? new List<string>());
				Performed = string.Join(Environment.NewLine, res.PerformedSongsBy ?? new List<string>());
			}

			UpdateDownloadAction?.Invoke(res);
		}

		/// <summary>
		/// Downloads from every plugin in HeliumGlobal.SelectedArtistInfoPlugins through the
		/// engine, which returns one result, and applies it via SetDownloadedData. Errors are shown
		/// in a message box on the UI dispatcher.
		/// </summary>
		private async void ExecuteDownloadInfo(object param)
		{
			if (Artist == null)
			{
				return;
			}

			try
			{
				// ReSharper disable once PossibleNullReferenceException
				IsDownloading = true;
				IHeliumDownloadPluginEngine downloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;

				var pliInf = new PluginArtist { Name = Artist.ArtistName };

				// Logs one line per selected plugin name with the lookup input; it does not call
				// the plugins itself.
				foreach (var name in HeliumGlobal.SelectedArtistInfoPlugins)
				{
					ServiceLocator.Instance.Log.Warning($"EditArtistAllDownload: {name}. Input:{pliInf.Name}");
				}

				var res =
					await downloadPluginEngine.DownloadArtistInformation(pliInf, HeliumGlobal.SelectedArtistInfoPlugins);

				if (res == null)
				{
					ServiceLocator.Instance.Log.Warning("Download result is null");
					IsDownloading = false;

					return;
				}

				SetDownloadedData(res);
			}
			catch (Exception ex)
			{
				GeneralAppHelpers.CurrentDispatcher.Invoke(() => { MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex); });
			}

			IsDownloading = false;
		}

		/// <summary>
		/// Opens the file picker in the folder derived from the artist's current picture path; a
		/// cancelled picker returns an empty name and leaves the selection unchanged.
		/// </summary>
		private void ExecuteChangePicture(object param)
		{
			var filename = SelectPictureFileHelper.SelectFile(GeneralAppHelpers.GetPath(GeneralAppHelpers.GetImagePath(_artist.ArtistPicturePath, HeliumGlobal.Instance.ArtistImageFolder)));
			if (!string.IsNullOrEmpty(filename))
			{
				SelectedPicture = filename;
			}
		}

		private void ExecutePastePicture(object param)
		{
			// The paste helper is given the artist id; an empty return means nothing usable was
			// pasted.
			var filename = GeneralAppHelpers.PerformPasteArtistImage(_artist.ArtistId);
			if (!string.IsNullOrEmpty(filename))
			{
				SelectedPicture = filename;
			}
		}

		/// <summary>
		/// Accepts either a DropHelper, whose Filename is taken without checking, or a plain string
		/// that is used only if that file exists.
		/// </summary>
		private void ExecuteDropPicture(object param)
		{
			if (param is DropHelper helper)
			{
				SelectedPicture = helper.Filename;
				return;
			}
			else if (param is string str)
			{
				if (File.Exists(str))
				{
					SelectedPicture = str;
				}
			}
		}

		private async void ExecuteDownloadPicture(object param)
		{
			var pliImage = await PluginHelper.DownloadArtistPictureAsync(_artist);
			if (pliImage != null)
			{
				if (File.Exists(pliImage.Filename))
				{
					SelectedPicture = pliImage.Filename;
				}
			}
		}

		/// <summary>
		/// Selects the bundled placeholder image from the application folder instead of clearing
		/// the path. Because the path is non-empty, a save stores it through UpdateArtistPicture
		/// rather than RemoveArtistPicture.
		/// </summary>
		private void ExecuteRemovePicture(object param)
		{
			var picturesFolder = "Images";
			// The light theme reads from the "ImagesDark" folder.
			if (HeliumGlobal.Instance.UseLightTheme)
			{
				picturesFolder = "ImagesDark";
			}

			var missingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, picturesFolder);
			missingPath = Path.Combine(missingPath, "no-artist.jpg");
			SelectedPicture = missingPath;
		}

		// ReSharper disable once InconsistentNaming
		public string Biography
		{
			get => _biography;
			// Every assignment, including those made while loading or downloading, also runs
			// BindAction.
			set
			{
				_biography = value;
				OnPropertyChanged(() => Biography);

				BindAction?.Invoke();
			}
		}

		// ReSharper disable once InconsistentNaming
		public ObservableCollection<HeliumCountry> Countries
		{
			get => _countries;
			set
			{
				// Populate writes _countries directly, so that load raises no change notification
				// for Countries.
				_countries = value;
				OnPropertyChanged(() => Countries);
			}
		}

		public HeliumArtist Artist
		{
			get => _artist;
			set
			{
				_artist = value;
				OnPropertyChanged(() => Artist);
			}
		}

		public string Aka
		{
			get => _aka;
			set
			{
				_aka = value;
				OnPropertyChanged(() => Aka);
			}
		}

		public string GroupMembers
		{
			get => _groupMembers;
			set
			{
				_groupMembers = value;
				OnPropertyChanged(() => GroupMembers);
			}
		}

		public string MemberOf
		{
			get => _memberOf;
			set
			{
				_memberOf = value;
				OnPropertyChanged(() => MemberOf);
			}
		}

		public string Similar
		{
			get => _similar;
			set
			{
				_similar = value;
				OnPropertyChanged(() => Similar);
			}
		}

		public string InfluencedBy
		{
			get => _influencedBy;
			set
			{
				_influencedBy = value;
				OnPropertyChanged(() => InfluencedBy);
			}
		}

		public string Followers
		{
			get => _followers;
			set
			{
				_followers = value;
				OnPropertyChanged(() => Followers);
			}
		}

		public string SeeAlso
		{
			get => _seeAlso;
			set
			{
				_seeAlso = value;
				OnPropertyChanged(() => SeeAlso);
			}
		}

		public string Performed
		{
			get => _performed;
			set
			{
				_performed = value;
				OnPropertyChanged(() => Performed);
			}
		}



		/// <summary>
		/// Loads the artist without details and returns early if none is found. Then it snapshots
		/// biography and picture for RestoreData and the save-time change test, and fills each
		/// relation text from its relation type. Any exception sets _relationsLoadFailed, so a
		/// later save leaves stored relations untouched rather than rebuilding them from partly
		/// loaded text.
		/// </summary>
		public async Task Populate(int artistId)
		{
			try
			{
				_relationsLoadFailed = false;
				var ab = ServiceLocator.Instance.ArtistViewBusiness;
				Artist = await ab.GetSpecificArtistNoDetailAsync(artistId);
				if (Artist == null)
				{
					return;
				}

				_countries = new ObservableCollection<HeliumCountry>(await ab.CountriesAsync());
				var bio = ab.GetBiography(artistId, false);
				Biography = bio;
				// ReSharper disable once InvertIf
				_oldBiography = _biography;
					
				SelectedPicture = Artist.ArtistImage;
				_originalPicture = SelectedPicture;

				var data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Aka);
				Aka = string.Join(Environment.NewLine, data);

				// GroupMembers is filled from MemberOf relations and MemberOf from GroupMembers;
				// CreateRelationsAsync writes each text back with the same first relation type, so
				// the two must be changed together.
				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.MemberOf);
				GroupMembers = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.GroupMembers);
				MemberOf = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Similar);
				Similar = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.InfluencedBy);
				InfluencedBy = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.Followers);
				Followers = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.SeeAlso);
				SeeAlso = string.Join(Environment.NewLine, data);

				data = await ab.GetArtistRelationNamesAsync(artistId, HeliumRelationTypes.PerformedSongsBy);
				Performed = string.Join(Environment.NewLine, data);
			}
			catch
			{
				// ignore for now
				_relationsLoadFailed = true;
			}
		}

		/// <summary>
		/// Sets Biography to a fixed sample text, which also runs BindAction.
		/// </summary>
		public void Mock()
		{
			Biography = "Astral Projection are an electronic musical group producing goa/psytrance music originally formed under the name SFX in 1989, and are based in Israel. Its members are Avi Nissim and Lior Perlmutter, although they started out with Yaniv Haviv and Guy Sabbag as well.\n\nIn addition to an extensive discography (mostly with their own record company, \"Trust in Trance\", which later merged with Phonokol, although they used Transient in the very beginning and for the re-release of \"Trust in Trance 3\" under their own name), the group has an extensive worldwide touring schedule. They have produced 9 albums, the most recent of which is compilation entitled \"Back to Galaxy\", released in 2005. With their fast-paced, innovative style, they have created such hits as Liquid Sun, Mahadeva, Axis, and Dancing Galaxy\n\nFrom Israel, Astral Projection are the \"maestros of layeristic Trance!\"\nAstral Projection is considered to be one of the most important goa-psy trance projects for the 90's worldwide. Astral Projection's previous albums were released worldwide: United Kingdom, Germany, France, Scandinavia, Greece (as a whole - Balkan peninsula) and in Asia and Japan.\n\nThe band features a home page and online shop on http://www.astral-projection.com/ <a href=\"https://www.last.fm/music/Astral+Projection\">Read more on Last.fm</a>. User-contributed text is available under the Creative Commons By-SA License; additional terms may apply.";
		}

		/// <summary>
		/// Undoes only the biography that download merges may have written into Artist; relation
		/// texts, picture and other fields are left as they are.
		/// </summary>
		public void RestoreData()
		{
			if (Artist == null)
			{
				return;
			}

			Artist.Biography = _oldBiography;
		}

		/// <summary>
		/// Finds the country whose DisplayName matches Artist.Country, ignoring case; it is null
		/// when Countries is null or nothing matches, and throws if Artist is null while Countries
		/// is set.
		/// </summary>
		public HeliumCountry SelectedCountry => Countries?.FirstOrDefault(x => x.DisplayName.Equals(Artist.Country, StringComparison.InvariantCultureIgnoreCase));



		/// <summary>
		/// Splits data into lines with StringReader, so CRLF, LF and CR all separate names. Each
		/// line, trimmed, is stored as a relation from this artist with relation1 and the paired
		/// relation2, and the returned names are collected for recaching. Null data yields an empty
		/// list.
		/// </summary>
		private async Task<IEnumerable<string>> StoreRelationsAsync(string data, HeliumRelationTypes relation1,
			HeliumRelationTypes relation2)
		{
			var newArtists = new List<string>();
			if (data == null)
			{
				return newArtists;
			}

			var ab = ServiceLocator.Instance.ArtistViewBusiness;
			using var reader = new StringReader(data);
			string line;
			do
			{
				line = reader.ReadLine();
				if (line != null)
				{
					newArtists.AddRange(await ab.AddRelationsAsync(Artist.ArtistId, line.Trim(), relation1, relation2));
				}
			}
			while (line != null);

			return newArtists;
		}

		/// <summary>
		/// Removes every relation type that CreateRelationsAsync writes, using the same pairs, so a
		/// save replaces the stored relations instead of adding to them.
		/// </summary>
		private async Task DeleteRelationsAsync()
		{
			var ab = ServiceLocator.Instance.ArtistViewBusiness;
			var sw2 = new Stopwatch();
			sw2.Start();
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.Similar, HeliumRelationTypes.Similar);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.InfluencedBy, HeliumRelationTypes.Followers);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.Followers, HeliumRelationTypes.InfluencedBy);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.SeeAlso, HeliumRelationTypes.SeeAlso);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.PerformedSongsBy, HeliumRelationTypes.None);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.MemberOf, HeliumRelationTypes.GroupMembers);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.GroupMembers, HeliumRelationTypes.MemberOf);
			await ab.DeleteRelationsAsync(Artist.ArtistId, HeliumRelationTypes.Aka, HeliumRelationTypes.Aka);
		}

		/// <summary>
		/// The pairs are directional: InfluencedBy pairs with Followers and the reverse, MemberOf
		/// with GroupMembers and the reverse, Similar, SeeAlso and Aka pair with themselves, and
		/// PerformedSongsBy has no paired type.
		/// </summary>
		private async Task<List<string>> CreateRelationsAsync()
		{
			var sw2 = new Stopwatch();
			var newArtists = new List<string>();

			sw2.Start();
			newArtists.AddRange(await StoreRelationsAsync(Similar, HeliumRelationTypes.Similar, HeliumRelationTypes.Similar));
			newArtists.AddRange(await StoreRelationsAsync(InfluencedBy, HeliumRelationTypes.InfluencedBy, HeliumRelationTypes.Followers));
			newArtists.AddRange(await StoreRelationsAsync(Followers, HeliumRelationTypes.Followers, HeliumRelationTypes.InfluencedBy));
			newArtists.AddRange(await StoreRelationsAsync(SeeAlso, HeliumRelationTypes.SeeAlso, HeliumRelationTypes.SeeAlso));
			newArtists.AddRange(await StoreRelationsAsync(Performed, HeliumRelationTypes.PerformedSongsBy, HeliumRelationTypes.None));
			newArtists.AddRange(await StoreRelationsAsync(GroupMembers, HeliumRelationTypes.MemberOf, HeliumRelationTypes.GroupMembers));
			newArtists.AddRange(await StoreRelationsAsync(MemberOf, HeliumRelationTypes.GroupMembers, HeliumRelationTypes.MemberOf));
			newArtists.AddRange(await StoreRelationsAsync(Aka, HeliumRelationTypes.Aka, HeliumRelationTypes.Aka));
			return newArtists;
		}

		/// <summary>
		/// Picture path right after Populate; a save writes the picture only when SelectedPicture
		/// differs from it by ordinal comparison.
		/// </summary>
		private string _originalPicture;
		/// <summary>
		/// Set when Populate throws; it makes InternalExecuteStoreChanges skip deleting and
		/// recreating relations.
		/// </summary>
		private bool _relationsLoadFailed;

		/// <summary>
		/// An id of -1 marks an artist built from download data. It is resolved first against the
		/// cached artist with the same name, and a new artist is created only if none exists, so
		/// saving twice does not duplicate it. Any failure is logged, clears IsDownloading and is
		/// shown on the UI dispatcher, and the window stays open.
		/// </summary>
		public async Task StoreChanges()
		{
			NeedToBindTracks = Artist.ArtistId == -1;

			try
			{
				if (Artist.ArtistId == -1)
				{
					var ab = ServiceLocator.Instance.ArtistViewBusiness;
					var ex = ab.GetArtistByNameFromCache(Artist.ArtistName);
					if (ex == null)
					{
						// New artist
						Artist.ArtistId = await ab.CreateArtistAsync(Artist.ArtistName);
					}
					else
					{
						// We have an existing artist
						Artist.ArtistId = ex.ArtistId;
					}
				}

				await InternalExecuteStoreChanges();
			}
			catch (Exception ex)
			{
				ServiceLocator.Instance.Log.Warning($"EditArtistVm: ExecuteStoreChanges: {ex.Message}");
				IsDownloading = false;
				GeneralAppHelpers.CurrentDispatcher.Invoke(() => { MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex); });
			}
		}

		/// <summary>
		/// async void wrapper for the command; StoreChanges catches its own exceptions.
		/// </summary>
		private async void ExecuteStoreChanges(object param)
		{
			await StoreChanges();
		}

		/// <summary>
		/// The steps run in a fixed order. Artist fields are updated first, then the picture, then
		/// relations are wiped and rebuilt from the text fields (unless loading them failed), and finally the cache is
		/// refreshed. Relations are replaced wholesale rather than diffed, so a name removed from a
		/// text box disappears only because DeleteRelationsAsync ran first.
		/// </summary>
		private async Task InternalExecuteStoreChanges()
		{
			IsDownloading = true;
			// Must follow the IsDownloading assignment, whose setter would otherwise replace this
			// text.
			ProgressText = "Saving data";


			var data = GetCountryFunc?.Invoke();
			var country = string.Empty;
			// Without a country callback the country stays empty and IsArtist is left unchanged.
			if (data != null && data.HasValue)
			{
				country = data.Value.country;
				Artist.IsArtist = data.Value.isArtist;
			}

			var ab = ServiceLocator.Instance.ArtistViewBusiness;
			// A known country gives its id directly; otherwise EnsureCountry is asked for an id
			// for that name, even when it is empty.
			var matchingCountry = _countries?.FirstOrDefault(x => x.DisplayName.Equals(country, StringComparison.InvariantCultureIgnoreCase));
			if (matchingCountry != null)
			{
				Artist.CountryId = matchingCountry.Id;
			}
			else
			{
				Artist.CountryId = ab.EnsureCountry(country);
			}

			Artist.Country = country;
			Artist.Biography = Biography;
			ab.UpdateArtistInformation(Artist);

			if (!string.Equals(_originalPicture, _selectedPicture))
			{
				// An empty selection removes the stored picture; any other changed path is handed
				// to UpdateArtistPicture.
				if (string.IsNullOrEmpty(_selectedPicture))
				{
					ResultingImage = SelectPictureFileHelper.RemoveArtistPicture(_artist);
				}
				else
				{
					ResultingImage = SelectPictureFileHelper.UpdateArtistPicture(_artist, _selectedPicture);
				}
			}

			var newArtists = new List<string>();
			if (!_relationsLoadFailed)
			{
				await DeleteRelationsAsync();
				newArtists = await CreateRelationsAsync();
			}
			var sw2 = new Stopwatch();

			// The artist's own name is always recached, even when relations were skipped, so its
			// updated fields reach the cache.
			newArtists.Add(Artist.ArtistName);
			await ab.RecacheArtistsAsync(newArtists);

			IsDownloading = false;

			// This function can be called in a form it is initiated from a task, so we'll need to close the window in
			// the application thread
			GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
			{
				// Update UI stuff
				CloseWindowAction?.Invoke();
			});
		}
	}
}
