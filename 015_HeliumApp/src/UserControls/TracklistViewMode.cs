/*
 * Lists seven tracklist view modes; Undefined is zero, so an unset value is Undefined.
 */
namespace Helium.App.UserControls;

public enum TracklistViewMode
{
	Undefined,
	TagEditor,
	Splitter,
	Subtracks,
	Download,
	CdRipper,
	FilenameToTag
}
