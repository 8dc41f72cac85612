/*
 * Merges the process's command-line arguments with arguments added at runtime, and Contains
 * matches names ignoring case and dashes, so "--AutoStart" matches Contains("autostart").
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class CommandLineArgs
{
    static List<string> _additionnalArgs = new List<string>();

    public static List<string> Args
    {
        get
        {
            List<string> commandLineArgs = Environment.GetCommandLineArgs().ToList();
            // Union also drops duplicate entries.
            return commandLineArgs.Union(_additionnalArgs).ToList();
        }
        set
        {

        }
    }

    public static bool Contains(string arg)
    {
        return Args.Any(x => x.ToLower().Replace("-", "") == arg.ToLower());
    }

    public static void Add(string arg)
    {
        _additionnalArgs.Add(arg);
    }
}
