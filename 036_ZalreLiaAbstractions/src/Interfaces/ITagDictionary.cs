/*
 * Exposes every parsed tag frame as a list of PlainTagFrame items, covering frames beyond the
 * typed properties; only a getter is declared.
 */
namespace ZalreLia.Abstractions.Interfaces
{
    public interface ITagDictionary
    {
        /// <value>
        ///     A list of <see cref="Models.PlainTagFrame" /> objects representing unknown tags to describe all tags and not just the
        ///     ones defined as properties.
        /// </value>
        System.Collections.Generic.List<Models.PlainTagFrame> Frames { get; }
    }
}
