/*
 * One label paired with an integer value.
 */
namespace Helium.Api.Models.Entities;

public class StatisticsEntry
{
	public string Label { get; set; }
	public int Value { get; set; }
}
