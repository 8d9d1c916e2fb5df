/*
 * Pages a label query with optional free text; page size starts at 30, and any assigned value, 0
 * included, is kept.
 */
using Helium.Api.Models.Entities.Filters.Base;

namespace Helium.Api.Models.Entities.Filters;

public class LabelFilter : IPaginationFilter
{
	public string? FreeText { get; set; }
	public int StartIndex { get; set; }

	private int _pageSize = 30;
	public int PageSize
	{
		get { return _pageSize; }
		set {  _pageSize = value; }
	}
}
