/*
 * Turns one CLI run into chat events: each output line from the runner goes through the parser, a
 * non-zero exit becomes an AiProviderException, and so does output ending before the parser
 * reports completion.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using Helium.Abstractions;

namespace Helium.Ai.Cli;

internal static class CliTurn
{
	public static async IAsyncEnumerable<AiChatEvent> RunAsync(
		ICliProcessRunner runner,
		CliCommand command,
		ICliEventParser parser,
		[EnumeratorCancellation] CancellationToken cancellationToken)
	{
		await using var lines = runner.RunAsync(command, cancellationToken).GetAsyncEnumerator(
			cancellationToken
		);
		while (true)
		{
			// Only the MoveNextAsync call is wrapped, since C# forbids yield return inside a try
			// block that has a catch clause.
			try
			{
				if (!await lines.MoveNextAsync())
					break;
			}
			catch (CliProcessException ex)
			{
				throw new AiProviderException(ex.Message, ex);
			}

			foreach (var ev in parser.Parse(lines.Current)) yield return ev;
		}

		if (!parser.Completed)
			throw new AiProviderException(parser.CliName + " ended without a result.");
	}
}
