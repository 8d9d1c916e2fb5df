using System.ComponentModel;

namespace Helium.App.Models.Types;

/// <summary>
/// Boolean flags indicating which artist relation data categories are available
/// for a given artist. Drives empty-state logic in the relations UI sections.
/// </summary>
public class HeliumArtistRelations : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler? PropertyChanged;

	private bool _hasAkas;
	/// <summary>
	/// All flags start false, so a new instance reports no relations until each flag is set.
	/// </summary>
	public bool HasAkas // Artist has aliases loaded
	{
		get => _hasAkas;
		set { _hasAkas = value; OnPropertyChanged(nameof(HasAkas)); }
	}

	private bool _hasGroupMembers;
	public bool HasGroupMembers // Artist is a group and has member relations
	{
		get => _hasGroupMembers;
		set { _hasGroupMembers = value; OnPropertyChanged(nameof(HasGroupMembers)); }
	}

	private bool _hasMemberOf;
	public bool HasMemberOf // Artist is a member of one or more groups
	{
		get => _hasMemberOf;
		set { _hasMemberOf = value; OnPropertyChanged(nameof(HasMemberOf)); }
	}

	private bool _hasSimilar;
	public bool HasSimilar // Artist has similar artist relations
	{
		get => _hasSimilar;
		set { _hasSimilar = value; OnPropertyChanged(nameof(HasSimilar)); }
	}

	private bool _hasInfluences;
	/// <summary>
	/// One flag covers influences in either direction; there is no separate flag per direction.
	/// </summary>
	public bool HasInfluences // Artist has influence relations (any direction)
	{
		get => _hasInfluences;
		set { _hasInfluences = value; OnPropertyChanged(nameof(HasInfluences)); }
	}

	private bool _hasFollowers;
	public bool HasFollowers // Artist has followers relations
	{
		get => _hasFollowers;
		set { _hasFollowers = value; OnPropertyChanged(nameof(HasFollowers)); }
	}

	private bool _hasSeeAlso;
	public bool HasSeeAlso // Artist has see also relations
	{
		get => _hasSeeAlso;
		set { _hasSeeAlso = value; OnPropertyChanged(nameof(HasSeeAlso)); }
	}

	private bool _hasPerformedSongs;
	public bool HasPerformedSongs // Artist has performed songs relations
	{
		get => _hasPerformedSongs;
		set { _hasPerformedSongs = value; OnPropertyChanged(nameof(HasPerformedSongs)); }
	}

	/// <summary>
	/// True if at least one relation flag is set
	/// </summary>
	public bool HasRelations =>
		_hasAkas || _hasGroupMembers || _hasMemberOf || _hasSimilar || _hasInfluences || _hasFollowers || HasSeeAlso || _hasPerformedSongs;

	/// <summary>
	/// Raised on every assignment, even when the value is unchanged, so setting a flag to its
	/// current value still refreshes bindings.
	/// </summary>
	protected virtual void OnPropertyChanged(string propertyName)
	{
		// The null-conditional call skips raising when nothing is subscribed.
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
