using System.CodeDom.Compiler;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.UserControls
{
	public class ArtistCardViewImageUserControl : UserControl, IComponentConnector
	{
		internal Border Image;

		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ArtistCardViewImageUserControl), new FrameworkPropertyMetadata());

		private bool _contentLoaded;

		public bool IsSelected
		{
			get
			{
				return (bool)GetValue(IsSelectedProperty);
			}
			set
			{
				SetValue(IsSelectedProperty, value);
			}
		}

		public static readonly DependencyProperty ArtistIdProperty = DependencyProperty.Register("ArtistId", typeof(int), typeof(ArtistCardViewImageUserControl), new FrameworkPropertyMetadata(ArtistIdPropertyChanged));

		public int ArtistId
		{
			get
			{
				return (int)GetValue(ArtistIdProperty);
			}
			set
			{
				SetValue(ArtistIdProperty, value);
			}
		}

		public HeliumArtist ActiveArtist { get; set; }

		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(ArtistCardViewImageUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

		public string Source
		{
			get
			{
				return (string)GetValue(SourceProperty);
			}
			set
			{
				SetValue(SourceProperty, value);
			}
		}

		public static readonly DependencyProperty ArtistProperty = DependencyProperty.Register("Artist", typeof(HeliumArtist), typeof(ArtistCardViewImageUserControl), new FrameworkPropertyMetadata());

		public HeliumArtist Artist
		{
			get
			{
				return (HeliumArtist)GetValue(ArtistProperty);
			}
			set
			{
				SetValue(ArtistProperty, value);
			}
		}

		public ArtistCardViewImageUserControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Find artist that has the ID, assign artist properties to this control and
		/// build a tooltip that can be assigned to the control
		/// </summary>
		private static void ArtistIdPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache((int)dependencyPropertyChangedEventArgs.NewValue);

			var sender = (ArtistCardViewImageUserControl)dependencyObject;
			sender.ActiveArtist = artist;
			sender.AssignToolTip();
		}		/// <summary>
		/// Assign tooltip based on the ActiveArtist if Thumbnails are not disabled globally
		/// </summary>
		private void AssignToolTip()
		{
			if (HeliumGlobal.Instance.DisableThumbnails)
			{
				return;
			}

			var artistToolTipPanel = TooltipHelpers.BuildArtistTooltip(ActiveArtist);
			if (artistToolTipPanel != null)
			{
				ToolTipService.SetToolTip(Image, artistToolTipPanel);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "11.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			var resourceLocater = new Uri("/Helium.App;component/usercontrols/views/artistcardviewimageusercontrol.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "11.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 1)
			{
				Image = (Border)target;
				return;
			}
			_contentLoaded = true;
		}
	}
}
