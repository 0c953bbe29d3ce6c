/*
 * Checks game rules as xUnit facts. Most tests call the inherited Start and then drive the scene
 * through the singletons Match, SaveGame, UIPopups and AdManager, or through scripted input
 * strings passed to Do. Assertions read component state, transform positions, or the text returned
 * by Show and collected in Printed. The marked-cube tests build their own inactive Level object so
 * the component can be set up before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules the jobs rest on, in the scene the start builds.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void MarkedCubesRuleTextJoinsTheMarks()
    {
        var level = new GameObject("Level");
        // The object stays inactive, so Unity calls no Awake or OnEnable on the added component,
        // and the text comes from its fields alone.
        level.SetActive(false);
        var marks = level.AddComponent<MutatorMarkedCubes>();
        // With no mark set, the rule text is empty.
        Assert.Equal(string.Empty, marks.GetInformation());

        marks.MarkCenter = true;
        Assert.Equal("Put the yellow block in the center", marks.GetInformation());

        marks.MarkCorners = 2;
        marks.MarkGround = true;
        // The phrases follow corners, center, ground, even though center was set first.
        Assert.Equal("Put each red block in a corner and the yellow one in the center and each green block in the bottom row", marks.GetInformation());
    }

    [Fact]
    public void LevelIsNotDoneWithACellEmpty()
    {
        Start();
        Play();
        Solve();
        Assert.True(Match.Instance.CurrentLevel.IsDone);

        Match.Instance.TakeBack(Match.Instance.InGameObjects[0]);
        Assert.False(Match.Instance.CurrentLevel.IsDone);
    }

    [Fact]
    public void MarkedCubesMustStandInTheirPlaces()
    {
        Start();
        var level = new GameObject("Level", typeof(Level));
        level.SetActive(false);
        // A 3×3×3 level has 27 cells and exactly one center cell.
        level.GetComponent<Level>().SizeX = level.GetComponent<Level>().SizeHeight = level.GetComponent<Level>().SizeZ = 3;
        var marks = level.AddComponent<MutatorMarkedCubes>();
        marks.MarkCorners = 1;
        marks.MarkCenter = true;
        marks.MarkGround = true;
        // The level is activated only after all three marks are set.
        level.SetActive(true);

        var cubes = new List<GameObject>();
        foreach (int i in Enumerable.Range(0, 27))
        {
            cubes.Add(Object.Instantiate(Loader.Instance.PrefabMatch.GetComponent<Match>().PrefabCube));
            // Each index maps to a distinct cell: x = i % 3, y = i / 9, z = i / 3 % 3. For
            // example, i = 14 gives (2, 1, 1).
            cubes[i].transform.position = new Vector3(i % 3, i / 9, i / 3 % 3);
        }
        // Once the component has marked the cubes, the untouched grid meets every mark.
        marks.OnSingleCubesCreated(cubes);
        Assert.True(marks.IsDone());

        // (1, 2, 0) is in the top layer and is neither a corner nor the center, so it breaks every
        // mark.
        GameObject edge = cubes.Single(c => c.transform.position == new Vector3(1, 2, 0));
        Func<PuzzleObject, bool>[] markings = { p => p.SpecialCornerBlock, p => p.SpecialCenterBlock, p => p.SpecialGroundBlock };
        foreach (var marked in markings)
        {
            GameObject cube = cubes.First(c => marked(c.GetComponent<PuzzleObject>()));
            Swap(cube, edge);
            Assert.False(marks.IsDone());
            // Swapping back restores the grid, so each marking is tested on its own.
            Swap(cube, edge);
        }
    }

    [Fact]
    public void MoveRefusesToTakeAnyCubeBelowGround()
    {
        Start();
        GameObject root = Object.Instantiate(Loader.Instance.PrefabMatch.GetComponent<Match>().PrefabCube);
        GameObject child = Object.Instantiate(root);
        root.transform.position = Vector3.up;
        child.transform.SetParent(root.transform);
        var part = root.GetComponent<PuzzleObject>();
        part.Move(Vector3.up);

        // The move to the origin is refused, and MoveTarget keeps (0, 1, 0).
        part.Move(Vector3.zero);
        Assert.Equal(Vector3.up, part.MoveTarget);
        // A sideways move at the same height is accepted.
        part.Move(new Vector3(1, 1, 0));
        Assert.Equal(new Vector3(1, 1, 0), part.MoveTarget);

        // Still at (0, 1, 0), not yet glided there: the step down would take the lower cube below.
        part.Move(new Vector3(1, 0, 0));
        Assert.Equal(new Vector3(1, 1, 0), part.MoveTarget);
    }

    [Fact]
    public void QuarterTurnsAboutXYAndZLandCubesOnCells()
    {
        Start();
        Play();
        var cubes = Enumerable.Range(0, 3).Select(i => Object.Instantiate(Match.Instance.PrefabCube)).ToList();
        Match.Instance.PutInGame(cubes[0], false);
        cubes[0].transform.position = new Vector3(5, 0, 5);
        cubes[1].transform.position = new Vector3(6, 0, 5);
        cubes[2].transform.position = new Vector3(5, 1, 5);
        cubes[1].transform.SetParent(cubes[0].transform);
        cubes[2].transform.SetParent(cubes[0].transform);
        var part = cubes[0].GetComponent<PuzzleObject>();
        // Moving to its own position sets MoveTarget before the turns.
        part.Move(cubes[0].transform.position);

        part.Rotate(Vector3.right, 90);
        part.Rotate(Vector3.up, 90);
        part.Rotate(Vector3.forward, 90);
        // The three turns finish within the wait, so IsRotating must be false afterwards.
        Do("wait 2.5");

        Assert.False(part.IsRotating);
        // Taken in turn about the world axes, the offset (1,0,0) goes to (1,0,0), then (0,0,-1),
        // then stays (0,0,-1). The offset (0,1,0) goes to (0,0,1), then (1,0,0), then (0,1,0).
        Assert.True(cubes[1].transform.position == new Vector3(5, 0, 4));
        Assert.True(cubes[2].transform.position == new Vector3(5, 1, 5));
    }

    [Fact]
    public void FixedCubesTurnOnlyAboutY()
    {
        // With two levels done, the level that is played allows adding parts.
        Start(doneLevels: 2);
        Play();
        Do("click BtnAdd", "wait 0.5");
        Vector3 before = Match.Instance.SelectedPartInGame.transform.rotation.eulerAngles;

        Do("press 60 500", "move 60 740");
        Assert.EndsWith("hints ArrowBottom", Line(Show(), "hud:"));
        Do("release", "wait 1");
        // The drag shows a hint but leaves the selected part's rotation as it was.
        Assert.Equal(before, Match.Instance.SelectedPartInGame.transform.rotation.eulerAngles);
    }

    [Fact]
    public void LevelStateRoundTripsThroughXml()
    {
        Start();
        var state = new LevelSaveState { Level = Loader.Instance.Levels[2].GetComponent<Level>(), Done = true, BestTime = TimeSpan.FromSeconds(75.5) };
        var copy = new LevelSaveState();

        copy.Load(state.GetXml(new XmlDocument()));
        Assert.Same(state.Level, copy.Level);
        Assert.True(copy.Done);
        Assert.Equal(TimeSpan.FromSeconds(75.5), copy.BestTime);

        // The same copy is reused, so loading a null best time must clear the 75.5 seconds set
        // earlier.
        state.BestTime = null;
        copy.Load(state.GetXml(new XmlDocument()));
        Assert.Null(copy.BestTime);
    }

    [Fact]
    public void NextLevelIsTheFirstNotDoneOrTheOneAfter()
    {
        Start(doneLevels: 2);
        List<GameObject> levels = Loader.Instance.Levels;

        // Levels 0 and 1 are done, so with no current level the first level not done, index 2, is
        // returned.
        Assert.Same(levels[2], SaveGame.Instance.GetNextLevel(null).gameObject);
        // After level 0 comes level 1, even though level 1 is already done.
        Assert.Same(levels[1], SaveGame.Instance.GetNextLevel(levels[0].GetComponent<Level>()).gameObject);
        Assert.Null(SaveGame.Instance.GetNextLevel(levels[5].GetComponent<Level>()));
        // A level outside the list leads to the first level.
        Assert.Same(levels[0], SaveGame.Instance.GetNextLevel(new GameObject("Other", typeof(Level)).GetComponent<Level>()).gameObject);
    }

    [Fact]
    public void KilledPopupShowsThePopupBelow()
    {
        Start();
        var info = UIPopups.Instance.Create<PopupInfo>();
        // Creating a popup hides the one below it.
        Assert.False(UIPopups.Instance.transform.GetChild(0).gameObject.activeSelf);

        info.Close();
        Assert.True(UIPopups.Instance.transform.GetChild(0).gameObject.activeSelf);
        Assert.StartsWith("popup PopupMainMenu", Show());
        // Close removes the popup at once, leaving only the main menu.
        Assert.Equal(1, UIPopups.Instance.transform.childCount);
    }

    [Fact]
    public void InterstitialWaitsOutItsIntervalUnlessItIsZero()
    {
        Start();
        int afterAds = 0;
        AdManager.Instance.TryShowAd(() => afterAds++);
        AdManager.Instance.TryShowAd(() => afterAds++);
        // Both callbacks run, but the second call falls inside the interval, so only one
        // interstitial is printed.
        Assert.Equal(2, afterAds);
        Assert.Single(Regex.Matches(Printed.ToString(), "ad: interstitial shown"));

        AdManager.Instance.MinuteInterval = 0;
        AdManager.Instance.TryShowAd(null);
        // With the interval set to zero, the next call shows another interstitial.
        Assert.Equal(2, Regex.Matches(Printed.ToString(), "ad: interstitial shown").Count);
    }

    /// <summary>
    /// Exchanges two cubes' world positions; calling it twice restores both.
    /// </summary>
    private static void Swap(GameObject a, GameObject b)
    {
        Vector3 position = a.transform.position;
        a.transform.position = b.transform.position;
        b.transform.position = position;
    }
}
