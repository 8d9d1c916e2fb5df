/*
 * Signals a database version mismatch; the message and two properties both keep the expected and
 * reported version strings, e.g. expected '3' and reported '2'.
 */
namespace Helium.Api.Models.Exceptions;

public class HeliumDbInvalidVersionException : Exception
{
	public HeliumDbInvalidVersionException(string expectedVersion, string actualVersion)
		: base($"Database version mismatch: expected '{expectedVersion}', but database reports '{actualVersion}'.")
	{
		ExpectedVersion = expectedVersion;
		ActualVersion = actualVersion;
	}

	public string ExpectedVersion { get; set; }
	public string ActualVersion { get; set; }
}
