/*
 * Runs user scripts against an INeonScriptHost. A `.js` file goes to the JavaScript engine. Any
 * other file is read as JSON metadata naming a C# entry point and optional extra files. These are
 * merged into one source, compiled with CS-Script on Roslyn, and run. Each path returns a bool for
 * success, and compile or run failures are kept in a static message that callers read through
 * ErrorMessage.
 */
using System.Text;
using System.Text.Json;
using CSScripting;
using CSScriptLib;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using NeonScripting;
using NeonScripting.Models;
using System.IO;

namespace Helium.App.Classes.Scripting
{
    public class RunScriptService : IRunScriptService
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is assigned only when compiling or running
        /// fails, so it holds the text of the most recent failure, and a later success does not
        /// reset it.
        /// </summary>
        private static string _errorMessage = string.Empty;

        public async Task<bool> ExecuteScriptFile(string filename, INeonScriptHost scriptHost)
        {
            // JavaScript files skip the metadata step and are handed straight to the script engine
            // by path, with a case-insensitive extension check.
            if (Path.GetExtension(filename).Equals(".js", StringComparison.CurrentCultureIgnoreCase))
            {
                return await HandleJavascript(filename, scriptHost);
            }

            // Any other extension is treated as a JSON metadata file. An empty result means
            // GetScriptCode has already shown the user why it failed.
            string script = await GetScriptCode(filename);
            if (string.IsNullOrEmpty(script))
            {
                return false;
            }

            return await ExecuteScript(script, scriptHost);
        }

        public async Task<bool> ExecuteScript(string code, INeonScriptHost scriptHost)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            // These evaluator settings are global to CS-Script and are set again before every run.
            CSScript.EvaluatorConfig.Engine = EvaluatorEngine.Roslyn;
            CSScript.EvaluatorConfig.RefernceDomainAsemblies = false;

            bool res;

            // The choice depends on an exact text match of the async signature. Any other
            // spelling, spacing or parameter name falls through to the synchronous path, which
            // needs a Run method instead.
            if (IsAsync(code))
            {
                res = await RunCodeAsync(code, scriptHost);
            }
            else
            {
                res = await RunCodeSync(code, scriptHost);
            }

            return res;
        }

        /// <summary>
        /// Resolves the metadata file into C# source, returning an empty string after showing a
        /// message on any failure. For example, metadata in folder `scripts` with EntryPoint
        /// `main.cs` reads `scripts/main.cs`.
        /// </summary>
        public static async Task<string> GetScriptCode(string scriptFile)
        {
            if (!File.Exists(scriptFile))
            {
                MessageBoxWindow.ShowMessage("File not found: " + scriptFile);
                return string.Empty;
            }

            string json = await File.ReadAllTextAsync(scriptFile);
            // A file that is not valid JSON throws here; it is reported and no script is returned.
            NeonScriptMetadata? scriptMetadata;
            try
            {
                scriptMetadata = JsonSerializer.Deserialize<NeonScriptMetadata>(json);
            }
            catch (JsonException)
            {
                MessageBoxWindow.ShowMessage("Invalid script file: " + scriptFile);
                return string.Empty;
            }

            if (scriptMetadata == null || string.IsNullOrEmpty(scriptMetadata.EntryPoint))
            {
                MessageBoxWindow.ShowMessage("Invalid script file: " + scriptFile);
                return string.Empty;
            }

            string? path = Path.GetDirectoryName(scriptFile);

            if (string.IsNullOrEmpty(path))
            {
                MessageBoxWindow.ShowMessage("Invalid script file path: " + scriptFile);
                return string.Empty;
            }

            string entryPointFile = Path.Combine(path, scriptMetadata.EntryPoint);
            if (!File.Exists(entryPointFile))
            {
                MessageBoxWindow.ShowMessage("File not found: " + entryPointFile);
                return string.Empty;
            }

            // Relative entry and additional file names are resolved against the folder of the
            // metadata file.
            return InternalGetScriptCode(scriptMetadata, path, entryPointFile);
        }

        private static string InternalGetScriptCode(NeonScriptMetadata scriptMetadata,
            string? path, string entryPointFile)
        {
            var script = File.ReadAllText(entryPointFile);

            if (scriptMetadata.AdditionalFiles is { Count: > 0 })
            {
                // The additional files are merged inside the entry point's outermost block. The
                // closing brace is cut off, each file is appended on its own line, and a single
                // `}` is written back at the end.
                StringBuilder sb = new();
                // skip the last } in the script
                sb.Append(script.AsSpan(0, script.LastIndexOf("}", StringComparison.InvariantCultureIgnoreCase) - 1));

                foreach (var entrypoint in scriptMetadata.AdditionalFiles)
                {
                    var additionalFile = Path.Combine(path!, entrypoint);

                    // If any one additional file is missing, the whole script is rejected rather
                    // than compiled without it.
                    if(!File.Exists(additionalFile))
                    {
                        MessageBoxWindow.ShowMessage($"Script '{scriptMetadata.ScriptName}' is missing additional file: {additionalFile}\n" +
                            "It may have been deleted or quarantined by antivirus software. The script cannot run until the file is restored.");
                        return string.Empty;
                    }

                    var scriptCode = File.ReadAllText(additionalFile);

                    sb.AppendLine(scriptCode);
                }

                sb.AppendLine("}");
                script = sb.ToString();
            }

            return script;
        }

        public static string ErrorMessage => _errorMessage;

        private static bool IsAsync(string code)
        {
            return code.Contains("public async Task<bool> RunAsync(INeonScriptHost host)");
        }

        private static async Task<bool> RunCodeAsync(string code, INeonScriptHost scriptHost)
        {
            try
            {
                // The class must be named exactly `Script`. The host interface's assembly is
                // referenced so the script can use its types, and RunAsync is called dynamically
                // and cast to Task<bool>.
                dynamic scriptInstance = CSScript.RoslynEvaluator.ReferenceAssemblyOf<INeonScriptHost>()
                    .CompileCode(code)
                    .CreateObject("Script");

                return await (Task<bool>)scriptInstance.RunAsync(scriptHost);
            }
            catch (Exception ex)
            {
                _errorMessage = BuildErrorMessage(ex);
                return false;
            }
        }

        private static async Task<bool> RunCodeSync(string code, INeonScriptHost scriptHost)
        {
            bool res = false;
            dynamic scriptInstance;

            var evaluator = CSScript.Evaluator;

            try
            {
                scriptInstance = evaluator.LoadCode(code);

                // Run executes on a thread-pool thread and sets res through the closure. An
                // exception inside it surfaces at the await and is caught below.
                await Task.Run(() =>
                {
                    res = scriptInstance.Run(scriptHost);
                });
            }
            catch (Exception ex)
            {
                _errorMessage = BuildErrorMessage(ex);
                return false;
            }

            return res;
        }

        /// <summary>
        /// Joins the messages of the whole inner-exception chain, one per line. An outer "A"
        /// wrapping inner "B" gives "A\nB\n".
        /// </summary>
        private static string BuildErrorMessage(Exception ex)
        {
            StringBuilder sb = new();
            sb.AppendLine(ex.Message);

            var innerException = ex.InnerException;
            while (innerException != null)
            {
                sb.AppendLine(innerException.Message);
                innerException = innerException.InnerException;
            }

            return sb.ToString();
        }

        private static async Task<bool> HandleJavascript(string filename, INeonScriptHost scriptHost)
        {
            // The engine gets the service locator's logger and the caller's host.
            Features.JsEngine.JsEngine engine = new(ServiceLocator.Instance.Log, scriptHost);

            return await engine.RunScript(filename, null);
        }
    }
}
