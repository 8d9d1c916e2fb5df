// Stand-in for the MetaBrainz.MusicBrainz package: the entity and search interfaces its callers read.
using System;
using System.Collections.Generic;

namespace MetaBrainz.MusicBrainz.Interfaces.Entities
{
    /// <summary>
    /// Each interface here has only some of the package's members; the package's IRelease, for one,
    /// also carries the status and the release group.
    /// </summary>
    public interface IRelease
    {
        Guid Id { get; }
        string Title { get; }
        string Barcode { get; }
        string Country { get; }
        PartialDate Date { get; }
        IReadOnlyList<INameCredit> ArtistCredit { get; }
        IReadOnlyList<ILabelInfo> LabelInfo { get; }
        IReadOnlyList<IGenre> Genres { get; }
        IReadOnlyList<IMedium> Media { get; }
        ICoverArtArchive CoverArtArchive { get; }
    }

    public interface IMedium
    {
        string Format { get; }
        int Position { get; }
        IReadOnlyList<ITrack> Tracks { get; }
        IReadOnlyList<IDisc> Discs { get; }
    }

    public interface ITrack
    {
        Guid Id { get; }
        string Title { get; }
        IReadOnlyList<INameCredit> ArtistCredit { get; }
        IRecording Recording { get; }
    }

    public interface IRecording
    {
        Guid Id { get; }
        IReadOnlyList<string> Isrcs { get; }
        IReadOnlyList<IGenre> Genres { get; }
        IReadOnlyList<INameCredit> ArtistCredit { get; }
    }

    public interface INameCredit
    {
        string Name { get; }
        string JoinPhrase { get; }
        IArtist Artist { get; }
    }

    public interface IArtist
    {
        Guid Id { get; }
        string Name { get; }
        string Type { get; }
        string Disambiguation { get; }
        IArea Area { get; }
        ILifeSpan LifeSpan { get; }
        IReadOnlyList<IRelationship> Relationships { get; }
    }

    public interface ILabel
    {
        Guid Id { get; }
        string Name { get; }
        string Disambiguation { get; }
        IArea Area { get; }
        ILifeSpan LifeSpan { get; }
        IReadOnlyList<IRelationship> Relationships { get; }
    }

    public interface ILabelInfo
    {
        string CatalogNumber { get; }
        ILabel Label { get; }
    }

    public interface IGenre
    {
        string Name { get; }
    }

    public interface IArea
    {
        string Name { get; }
    }

    public interface ILifeSpan
    {
        PartialDate Begin { get; }
        PartialDate End { get; }
    }

    /// <summary>A relation; Url is the target resource of a URL relation, else null.</summary>
    public interface IRelationship
    {
        string Type { get; }
        Uri Url { get; }
    }

    public interface ICoverArtArchive
    {
        int Count { get; }
    }

    public interface IDisc
    {
        string Id { get; }
        IReadOnlyList<IRelease> Releases { get; }
    }

    /// <summary>A CD stub: a disc the database holds only as artist, title and track list.</summary>
    public interface ICdStub
    {
        string Artist { get; }
        string Title { get; }
        IReadOnlyList<ISimpleTrack> Tracks { get; }
    }

    public interface ISimpleTrack
    {
        string Artist { get; }
        string Title { get; }
        TimeSpan Length { get; }
    }
}

namespace MetaBrainz.MusicBrainz.Interfaces
{
    using MetaBrainz.MusicBrainz.Interfaces.Entities;

    /// <summary>A disc id lookup gives either a disc (with its releases) or a CD stub.</summary>
    public interface IDiscIdLookupResult
    {
        IDisc Disc { get; }
        ICdStub Stub { get; }
    }
}

namespace MetaBrainz.MusicBrainz.Interfaces.Searches
{
    /// <summary>
    /// The package's search results also give the total number of hits and the offset; this stub
    /// gives only the listed results.
    /// </summary>
    public interface ISearchResults<out TItem>
    {
        IReadOnlyList<TItem> Results { get; }
    }

    public interface ISearchResult<out TItem>
    {
        TItem Item { get; }
        int Score { get; }
    }
}
