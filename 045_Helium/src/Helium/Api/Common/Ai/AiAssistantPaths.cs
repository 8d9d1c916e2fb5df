namespace Helium.Api.Common.Ai;

/// <summary>
/// Where the CLI connection mode runs its binaries: an empty directory the user owns, whether they
/// signed in there or not.
/// </summary>
/// <remarks>
/// CLIs load the project-scoped config found by walking up from their working directory. Keeping
/// that walk pointed at one empty directory makes the mode behave the same for every user of a
/// shared server: it can never see a project file, so the configured prompt and the Helium MCP
/// endpoint are the whole session.
/// </remarks>
/// <param name="CliWorkingDirectory">The empty folder CLI child processes run in.</param>
public sealed record AiAssistantPaths(string CliWorkingDirectory);
