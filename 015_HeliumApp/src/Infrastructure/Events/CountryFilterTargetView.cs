/*
 * Three views a country filter can target; Albums is the zero default.
 */
namespace Helium.App.Infrastructure.Events;

public enum CountryFilterTargetView
{
    Albums,
    Artists,
    Labels
}
