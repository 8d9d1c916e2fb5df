/*
 * Plain settable record of one artist's data passed between host and script; every string starts
 * empty, and numbers and flags start at zero or false.
 */
namespace NeonScripting.Models;

public class NeonScriptArtist
{
    public string ArtistName { get; set; } = string.Empty;
    public int ArtistId { get; set; }
    public string Country { get; set; } = string.Empty;
    public int CountryId { get; set; }
    public string ArtistSortOrder { get; set; } = string.Empty;
    public string ArtistPicturePath { get; set; } = string.Empty;
    /// <summary>
    /// Formed and Disbanded are ints, held alongside the separate FormedDate and DisbandedDate
    /// strings.
    /// </summary>
    public int Formed { get; set; }
    public int Disbanded { get; set; }
    public string ArtistUrl { get; set; } = string.Empty;
    public string BornName { get; set; } = string.Empty;
    public bool IsArtist { get; set; }
    public int TotalItems { get; set; }
    public byte Rating { get; set; }
    public bool IsFavourite { get; set; }
    public string Biography { get; set; } = string.Empty;
    /// <summary>
    /// A plain flag: nothing in this class sets it when other properties change.
    /// </summary>
    public bool IsChanged { get; set; }
    public string ArtistImage { get; set; } = string.Empty;
    public string FormedDate { get; set; } = string.Empty;
    public string DisbandedDate { get; set; } = string.Empty;
}
