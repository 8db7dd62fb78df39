using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    ///     The start: plays the game in the terminal. Boots the first scene, then runs one command
    ///     a line from standard input until "quit", the end of the input or the game quitting.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Settings and saves outlast a run, outside the repository.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var prefs = Path.Combine(folder.Length > 0 ? folder : Path.GetTempPath(), "GloballManager", "prefs.txt");
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs" && i + 1 < args.Length)
                {
                    prefs = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: dotnet run --project host [-- --prefs FILE]");
                    return 2;
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefs)));
            Scenes.Start(prefs);

            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Player.Execute(line, Console.WriteLine))
                {
                    break;
                }
            }

            return 0;
        }
    }
}
