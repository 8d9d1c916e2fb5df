/*
 * Generic pair of two integers with no fixed meaning of its own.
 */
namespace Helium.Abstractions.Models
{
    public class DoubleIntItem
    {
        public int Value1 { get; set; }
        public int Value2 { get; set; }
    }
}
