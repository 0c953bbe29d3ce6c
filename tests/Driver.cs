using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in holds one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start does, in a fresh data folder, with what it prints captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    protected readonly StringWriter Printed = new StringWriter();
    private readonly TextWriter Console0 = Console.Out;
    private readonly Dictionary<GameObject, Vector3> Cells = new Dictionary<GameObject, Vector3>();

    protected GameTest()
    {
        Console.SetOut(Printed);
    }

    public void Dispose()
    {
        Console.SetOut(Console0);
        if (Directory.Exists(Folder))
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Starts the game; levels below doneLevels count as won in the save file.
    /// </summary>
    protected void Start(int doneLevels = 0)
    {
        Directory.CreateDirectory(Folder);
        if (doneLevels > 0)
        {
            string states = string.Concat(Enumerable.Range(0, 6).Select(i =>
                $"<levelState level=\"{i}\" done=\"{i < doneLevels}\" bestTime=\"{(i < doneLevels ? "00:01:05" : "")}\" />"));
            File.WriteAllText(Path.Combine(Folder, "savegame.xml"), "<root>" + states + "</root>");
        }
        Commands.Start(Folder);
    }

    protected string Do(params string[] lines)
    {
        return string.Join("\n", lines.Select(Commands.Execute).Where(o => o.Length > 0));
    }

    protected string Show() => Do("show");

    protected void Play()
    {
        Do("click Play");
        ToRunning();
    }

    /// <summary>
    /// Runs the new match until its parts are in the tray, tapping through the preview off both
    /// views, and notes the cell each cube showed in.
    /// </summary>
    protected void ToRunning()
    {
        Cells.Clear();
        while (Match.Instance.State != MatchState.Running)
        {
            if (Cells.Count == 0 && Match.Instance.ContainerInGame.transform.childCount > 0)
            {
                Match.Instance.InGameObjects.ForEach(c => Cells[c] = c.transform.position);
            }
            Do("press 360 50", "release");
        }
        Do("wait 0.3");
    }

    /// <summary>
    /// Puts every part in the cells its cubes showed in, through the game's own calls.
    /// </summary>
    protected void Solve()
    {
        var parts = Match.Instance.InGameObjects.Concat(Match.Instance.ContainerParts.transform.Cast<Transform>().Select(t => t.gameObject)).ToList();
        foreach (GameObject part in parts)
        {
            Match.Instance.PutInGame(part, false);
            part.transform.SetPositionAndRotation(Cells[part], Quaternion.identity);
            part.GetComponent<PuzzleObject>().Move(Cells[part]);
        }
    }

    /// <summary>
    /// The line of show that starts with start.
    /// </summary>
    protected string Line(string show, string start)
    {
        return show.Split('\n').FirstOrDefault(l => l.StartsWith(start)) ?? string.Empty;
    }

    /// <summary>
    /// The "press at" pixel of a show line.
    /// </summary>
    protected static (int x, int y) PressAt(string line)
    {
        var m = Regex.Match(line, @"press at \((\d+), (\d+)\)");
        Assert.True(m.Success, line);
        return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
    }
}
