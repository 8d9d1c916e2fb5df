using System;

namespace Helium.Abstractions.Types;

/// <summary>
/// Immutable request when code wants the UI to navigate.
/// Field meanings match <see cref="NavigationArguments"/>; <see cref="AddToHistory"/> defaults to true for normal navigation.
/// </summary>
public class NavigationRequest
{
    public NavPageType Page { get; init; }

    public int Data { get; init; }

    public DateTime? Date { get; init; }

    public NavFilterArguments FilterArguments { get; init; }

    public HeliumRelationTypes RelationType { get; init; }

    public string Artist { get; init; }

    public string StringData { get; init; }

    public int SubPage { get; init; }

    /// <summary>
    /// Callers must set this false explicitly when replaying history.
    /// </summary>
    public bool AddToHistory { get; init; } = true;

    public bool NoRefresh { get; init; }

    /// <summary>
    /// AddToHistory and NoRefresh are not carried into the arguments; only the page and its data
    /// are.
    /// </summary>
    public NavigationArguments ToNavigationArguments() => new()
    {
        NavigationPageType = Page,
        Data = Data,
        Date = Date,
        FilterArguments = FilterArguments,
        RelationType = RelationType,
        Artist = Artist,
        StringData = StringData,
        SubPage = SubPage
    };

    /// <summary>
    /// Builds a restore request from history (sets <see cref="AddToHistory"/> false so nav buttons do not duplicate entries).
    /// </summary>
    public static NavigationRequest FromNavigationArguments(NavigationArguments args) => new()
    {
        Page = args.NavigationPageType,
        Data = args.Data,
        Date = args.Date,
        FilterArguments = args.FilterArguments,
        RelationType = args.RelationType,
        Artist = args.Artist,
        StringData = args.StringData,
        SubPage = args.SubPage,
        AddToHistory = false
    };
}
