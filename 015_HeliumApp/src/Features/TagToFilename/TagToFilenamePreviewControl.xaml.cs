/*
 * Backs a rename preview that shows either a flat file list or a folder tree, chosen by two toggle
 * buttons. Each toggle keeps the view model's FilesMode, both buttons' selection and the global
 * folder-mode flag in step. Pressing F2 prompts for a new name: in files mode it edits the item
 * directly, and in folders mode it hands the change to the view model. Tree nodes load their
 * children from the view model on demand, and a rebind callback swaps in fresh roots.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename;

public partial class TagToFilenamePreviewControl
{
	public TagToFilenamePreviewControl()
	{
		InitializeComponent();

		this.FilesButton.OnSelected += (_, _) =>
		{
			ViewModel.FilesMode = true;
			this.FilesButton.IsSelected = true;
			this.FoldersButton.IsSelected = false;
			HeliumGlobal.Instance.FrwFolderMode = false;
		};

		this.FoldersButton.OnSelected += (_, _) =>
		{
			ViewModel.FilesMode = false;
			this.FilesButton.IsSelected = false;
			this.FoldersButton.IsSelected = true;
			HeliumGlobal.Instance.FrwFolderMode = true;

			this.TreeView.ExpandAll();
		};

		// DataContext may not be set yet, so ViewModel can be null here; the Loaded handler sets
		// FilesMode again from the same global flag.
		if (HeliumGlobal.Instance.FrwFolderMode)
		{
			if (ViewModel != null)
				ViewModel.FilesMode = false;

			this.FilesButton.IsSelected = false;
			this.FoldersButton.IsSelected = true;
		}
		else
		{
			if (ViewModel != null)
				ViewModel.FilesMode = true;

			this.FilesButton.IsSelected = true;
			this.FoldersButton.IsSelected = false;
		}
	}

	private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
	{
		if(e.Key != Key.F2)
			return;

		if (ViewModel.FilesMode)
		{
			// The sender cast depends on mode: a RadListBox in files mode and a RadTreeView
			// otherwise.
			var listBox = (RadListBox)sender;

			if (listBox.SelectedItem is { } obj)
			{
				var item = (TagToFilenameItem)obj;

				if (ImPromptWindow.PromptUser(TranslationHelper.GetString("EnterNewFilename"), item.DestinationFilename, out var filename))
				{
					item.DestinationFilename = filename;
				}
			}
		}
		else
		{
			var treeView = (RadTreeView)sender;

			if (treeView.SelectedItem is { } obj)
			{
				var item = (FrwFolderItem)obj;

				// Only file nodes can be renamed; the prompt starts with the node's full path.
				if (item.IsFileItem)
				{
					var originalPath = item.FullPath;

					if (ImPromptWindow.PromptUser(TranslationHelper.GetString("EnterNewFilename"), originalPath, out var destinationPath))
					{
						// IMPORTANT: pass the original path FIRST
						ViewModel.UpdateItemAndRebuildTree(originalPath, destinationPath);
					}
				}
			}
		}
	}

	private TagToFilenamePreview ViewModel => (TagToFilenamePreview)this.DataContext;

	readonly BitmapImage _trackImage = new(new Uri(StyleHelper.TracksIcon, UriKind.Relative));



	private void TreeView_ItemPrepared(object? sender, RadTreeViewItemPreparedEventArgs e)
	{
		var item = (FrwFolderItem)e.PreparedItem.Item;

		// Every folder starts with load on demand so it can be expanded, while file nodes turn it
		// off and show the track icon.
		e.PreparedItem.IsLoadOnDemandEnabled = true; // Assume all folders have children

		if (item.IsFileItem)
		{
			e.PreparedItem.IsLoadOnDemandEnabled = false;
		}

		if (item.IsFileItem)
		{
			e.PreparedItem.DefaultImageSrc = _trackImage;
			e.PreparedItem.ExpandedImageSrc = _trackImage;
		}
	}



	private void TreeView_OnLoadOnDemand(object? sender, RadRoutedEventArgs e)
	{
		// Marked handled so the event does not travel further up.
		e.Handled = true;

		if (e.OriginalSource is RadTreeViewItem item &&
			item.Item is FrwFolderItem node)
		{
			// LoadChildren fills the node's children before the node's expandability is set.
			ViewModel.LoadChildren(node);

			item.IsLoadOnDemandEnabled = true;

			if (node.IsFileItem)
			{
				item.IsLoadOnDemandEnabled = false;
			}
		}
	}

	private void TagToFilenamePreviewControl_OnLoaded(object sender, RoutedEventArgs e)
	{
		this.TreeView.ItemsSource = ViewModel?.Roots;

		if (ViewModel != null)
		{
			ViewModel.RebindAction += () =>
			{
				// Rebuilding the roots needs a new ItemsSource, and ExpandAll keeps the whole tree
				// open.
				this.TreeView.ItemsSource = ViewModel?.Roots;
				this.TreeView.ExpandAll();
			};

			ViewModel.FilesMode = !HeliumGlobal.Instance.FrwFolderMode;
			if (!ViewModel.FilesMode)
			{
				this.TreeView.ExpandAll();
			}
		}
	}
}
