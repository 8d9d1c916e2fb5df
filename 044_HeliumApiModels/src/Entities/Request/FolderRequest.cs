/*
 * Pages through a folder path's contents.
 */
using Helium.Api.Models.Entities.Filters.Base;


namespace Helium.Api.Models.Entities.Request;

public class FolderRequest : IPaginationFilter
{
	public const int DEFAULT_PAGE_SIZE = 200;

	private int _pageSize;
	
	public string Path { get; set; }
	public int StartIndex { get; set; }

	public int PageSize
	{
		// Zero, including never set, reads back as 200; any other value is returned as set.
		get => _pageSize != 0 ? _pageSize : DEFAULT_PAGE_SIZE;
		set => _pageSize = value;
	}
}
