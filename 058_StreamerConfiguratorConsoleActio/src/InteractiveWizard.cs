namespace Streamer.Configurator.Console
{
    /// <summary>
    /// Asks the user on the console, one line per answer.
    /// </summary>
    public static class InteractiveWizard
    {
        public static string Prompt(string label)
        {
            System.Console.Write(label + ": ");
            return (System.Console.ReadLine() ?? string.Empty).Trim();
        }

        /// <summary>
        /// An empty answer (just Enter) gives defaultValue; otherwise an answer starting with y is yes.
        /// The end of the input is a no.
        /// </summary>
        public static bool PromptYesNo(string question, bool defaultValue = true)
        {
            System.Console.Write(question + (defaultValue ? " [Y/n]: " : " [y/N]: "));
            var answer = System.Console.ReadLine();
            if (answer == null)
                return false;

            answer = answer.Trim();
            if (answer.Length == 0)
                return defaultValue;

            return answer.StartsWith("y", System.StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
