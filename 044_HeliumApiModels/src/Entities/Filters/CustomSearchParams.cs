/*
 * Pairs a field name with a search value and pages the results.
 */
using Helium.Api.Models.Entities.Filters.Base;

namespace Helium.Api.Models.Entities.Filters
{
	public class CustomSearchParams : IPaginationFilter
	{
		private int DEFAULT_PAGE_SIZE = 100;

		public string Field { get; set; }

		public string Value { get; set; }

		public int StartIndex { get; set; }

		private int _pageSize;
		public int PageSize
		{
			get
			{
				// An unset or zero page size falls back to 100, so assigning 0 reads back as 100.
				if (_pageSize == 0)
					return DEFAULT_PAGE_SIZE;

				return _pageSize;
			}
			set { _pageSize = value; }
		}
	}
}
