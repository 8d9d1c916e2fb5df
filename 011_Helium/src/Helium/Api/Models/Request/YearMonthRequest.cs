/*
 * Defines seven small request models of one or two fields each; AddedDate stays a string, so any
 * date parsing happens outside these types.
 */
namespace Helium.Api.Models.Request {
	public class YearMonthRequest {
		public int Year { get; set; }
		public int Month { get; set; }
	}

	public class AlbumAddedDateRequest {
		public string AddedDate { get; set; }
	}

	public class AlbumLabelRequest {
		public string Label { get; set; }
	}

	public class ArtistDetailsRequest {
		public int ArtistId { get; set; }
	}

	public class LetterRequest {
		public string Letter { get; set; }
	}

	public class AlbumYearRequest {
		public int Year { get; set; }
	}

	public class AlbumCollectionRequest {
		public int CollectionId { get; set; }
	}
}
