using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: dotnet run --project player -- [DATA_FOLDER]. Loads the game's scene, then reads
/// commands, one a line, until quit, the game's Exit or the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Commands.Start(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string output = Commands.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}
