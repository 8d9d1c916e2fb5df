/*
 * Calculates a file's tempo as a double, given its file name.
 */
namespace Helium.Api.Models.Interfaces;

public interface IBpmCalculator
{
	double Calculate(string filename);
}
