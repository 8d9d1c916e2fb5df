/*
 * Three save scopes; OnlyIds is 0 and the default, then All and Specific.
 */
namespace Helium.App.Features.TagDownloader;

public enum DiscogsSaveTypes
{
    OnlyIds,
    
    All,
    
    Specific
}
