/*
 * Request body naming an image by id, with a requested width and height.
 */
namespace Helium.Api.Models.Request {
	public class ImageRequest {
		public int Id { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
