/*
 * Describes a track query with nullable favourite, rating and text conditions, a free-form order
 * column, sort direction and paging.
 */
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Entities.Filters;

public class TrackFilter : IPaginationFilter
{
	public const int DEFAULT_PAGE_SIZE = 30;
	private int _pageSize;
	public bool? IsFavourite { get; set; }
	public byte? MinRating { get; set; }
	public string? FreeText { get; set; }
	public string? OrderBy { get; set; }
	public SortOrder SortOrder { get; set; }
	public int StartIndex { get; set; }

	public int PageSize
	{
		// Zero, including never set, reads back as 30; setting 50 returns 50, setting 0 returns
		// 30.
		get { return _pageSize == 0 ? DEFAULT_PAGE_SIZE : _pageSize; }
		set { _pageSize = value; }
	}
}
