/*
 * Describes a comment-style frame holding language, description and content text together with its
 * size, all settable except IsNative.
 */
namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// IsNative is get-only here, so only an implementation decides it; TagSize is a plain int with
    /// no range enforced by the interface.
    /// </summary>
    public interface IId3V2CommFrame
    {
        /// <value>
        ///     The language of the COMM or USLT frame
        /// </value>
        string Language { get; set; }

        /// <value>
        ///     A description of the reference
        /// </value>
        string Description { get; set; }

        /// <value>
        ///     Content of the COMM or USLT frame
        /// </value>
        string Content { get; set; }

        /// <summary>
        ///     Tag Size
        /// </summary>
        int TagSize { get; set; }

        /// <value>
        ///     If this frame is natively supported - false for JRiver this means that a MMJB WMP10 COMM frame must be converted
        ///     to UILT set this to false
        /// </value>
        bool IsNative { get; }
    }
}
