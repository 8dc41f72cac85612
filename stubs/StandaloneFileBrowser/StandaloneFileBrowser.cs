// Small working replacement for the native file dialogs (StandaloneFileBrowser): prints the dialog's title
// and reads the chosen path from standard input, several paths separated by ';'; an empty line cancels.
using System;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string answer = Ask($"{title} (open{(multiselect ? " one or more, separated by ';'" : "")}{(extension != "" ? ", " + extension : "")}):");
            string[] paths = answer.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            Ask($"{title} (save {defaultName}.{extension}):");

        private static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            return Console.ReadLine()?.Trim() ?? "";
        }
    }
}
