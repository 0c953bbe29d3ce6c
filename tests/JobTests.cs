using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of JOBS.md, run from the start with typed commands.
/// </summary>
public class JobTests : GameTest
{
    /// <summary>
    /// The prefix of the menu popup's show line. Tests compare whole lines or starts against it.
    /// </summary>
    private const string Menu = "popup PopupMainMenu: ";

    /// <summary>
    /// With no save file every level is open, so the menu shows level 1 with no best time and no
    /// Choose button. The background holds 20 cubes, counted by the opening brackets of their
    /// positions. Both game cameras stay off until a match runs.
    /// </summary>
    [Fact]
    public void J1_StartShowsTheMainMenuAlone()
    {
        Start();
        string show = Show();

        Assert.Equal(Menu + "TxtLevel \"1\", TxtBestTime \"Best Time: --/--\", buttons Play, Games, Exit", Line(show, "popup"));
        Assert.Equal(20, Regex.Matches(Line(show, "background:"), @"\(").Count);
        Assert.DoesNotContain("hud:", show);
        Assert.False(MainCamera.Instance.gameObject.activeSelf || PartsCamera.Instance.gameObject.activeSelf);
        Assert.Equal(720, Screen.width);
    }

    /// <summary>
    /// Start with doneLevels 1 marks level 0 won with best time 00:01:05, which the menu shows as
    /// level 1 with "01:05". The menu opens on level 2, the first not won. Plus on level 2 stays
    /// there, so stepping never passes the first open level.
    /// </summary>
    [Fact]
    public void J2_MenuStepsThroughDoneLevelsOnly()
    {
        Start(doneLevels: 1);
        Assert.Equal(Menu + "TxtLevel \"2\", TxtBestTime \"Best Time: --/--\", buttons Choose, Play, Games, Exit", Line(Show(), "popup"));

        Do("click Choose");
        Assert.EndsWith("buttons First, Minus, Plus, Last, Close, Play, Games, Exit", Line(Show(), "popup"));
        Do("click Plus");
        Assert.Contains("TxtLevel \"2\"", Show());
        Do("click Minus");
        Assert.Contains("TxtLevel \"1\", TxtBestTime \"Best Time: 01:05\"", Show());
        Do("click Plus");
        Assert.Contains("TxtLevel \"2\"", Show());
        Do("click First");
        Assert.Contains("TxtLevel \"1\"", Show());
        Do("click Last");
        Assert.Contains("TxtLevel \"2\"", Show());

        Do("click Close");
        Assert.EndsWith("buttons Choose, Play, Games, Exit", Line(Show(), "popup"));
    }

    /// <summary>
    /// The Games button's store link reaches the captured console through Application.OpenURL. Exit
    /// only sets the engine's quit flag, so the test can read it back afterwards.
    /// </summary>
    [Fact]
    public void J3_GamesOpensTheStorePageAndExitEnds()
    {
        Start();
        Do("click Games");
        Assert.Contains("open url: https://play.google.com/store/apps/dev?id=DEVELOPER_ID", Printed.ToString());
        Assert.False(Engine.QuitRequested);

        Do("click Exit");
        Assert.True(Engine.QuitRequested);
    }

    /// <summary>
    /// After 1.2 seconds the preview shows the two-part cube on the ground and part 2 in cell
    /// (1,0,0). Three seconds later the match runs with both parts in the tray and no preview cubes
    /// left. The first level shows no interstitial when it starts.
    /// </summary>
    [Fact]
    public void J4_PlayShowsTheCubeThenDealsItsParts()
    {
        Start();
        Do("click Play", "wait 1.2");
        string preview = Show();
        Assert.Contains("TopText \"Build this cube:\"", preview);
        Assert.Equal(2, Match.Instance.ContainerGround.transform.childCount);
        Assert.Contains("in game: part 2 cells (1,0,0)", preview);

        Do("wait 3");
        string show = Show();
        Assert.Equal(MatchState.Running, Match.Instance.State);
        Assert.DoesNotContain("in game:", show);
        Assert.Matches("^hud: TxtTimer \"00:0.\", TxtLevel \"Level: 1/6\", TxtParts \"Parts: 2\", buttons BtnAdd, BtnQuit, BtnLeft, BtnRight", Line(show, "hud:"));
        Assert.DoesNotContain("ad: interstitial", Printed.ToString());
    }

    /// <summary>
    /// doneLevels 3 makes the menu open on the fourth level, index 3. The SecondRule component is
    /// added to that level's prefab before Play so the match picks it up. The loop waits in 0.1
    /// second steps until the level's own rule text shows. The match must still be in state None at
    /// that point, and the four red cubes are compared as rounded cells in sorted order.
    /// </summary>
    [Fact]
    public void J4_MarkedLevelAdsFirstThenTellsItsRule()
    {
        Start(doneLevels: 3);
        Loader.Instance.Levels[3].AddComponent<SecondRule>();
        Do("click Play");
        Assert.Contains("ad: interstitial shown", Printed.ToString());

        while (Match.Instance.State != MatchState.Running && PanelHUD.Instance.TopText.text != "Put each red block in a corner")
        {
            Do("wait 0.1");
        }
        Assert.Equal(MatchState.None, Match.Instance.State);
        var red = Match.Instance.InGameObjectsAll.Where(c => c.GetComponent<PuzzleObject>().StandardColor == Color.red);
        Assert.Equal(new[] { "(0,1,0)", "(0,1,1)", "(2,1,0)", "(2,1,1)" }, red.Select(c => Cell(c.transform.position)).OrderBy(c => c));

        // The tap that ends one rule's text leaves the next rule's text showing.
        Do("press 360 50", "release");
        Assert.Equal("Second rule", PanelHUD.Instance.TopText.text);
    }

    /// <summary>
    /// A second mutator with text, beside the level's own.
    /// </summary>
    private class SecondRule : MonoBehaviour, ILevelMutator
    {
        /// <summary>
        /// Gives only text. IsDone is always true and both creation hooks change nothing, so the
        /// level plays as it would without this rule.
        /// </summary>
        public string GetInformation() => "Second rule";
        public bool IsDone() => true;
        public void OnSingleCubesCreated(List<GameObject> cubes) { }
        public void OnPartsCreated(List<PuzzleObject> parts) { }
    }

    /// <summary>
    /// doneLevels 1 plays level 2. From the first part, BtnLeft wraps to the tray's last child and
    /// BtnRight wraps back. The loop skips parts with no child cubes, because the turn is measured
    /// by the offset of child 0. The drag from x 360 to 150 is a leftward horizontal swipe, and it
    /// is expected to turn the part a quarter about world up, whatever the part's own axes are.
    /// </summary>
    [Fact]
    public void J5_TrayCyclesAndTurnsTheShownPart()
    {
        Start(doneLevels: 1);
        Play();
        int count = Match.Instance.ContainerParts.transform.childCount;
        Assert.Contains("TxtParts \"Parts: " + count + "\"", Show());

        GameObject first = Match.Instance.SelectedPart;
        Do("click BtnLeft");
        Assert.Same(Match.Instance.ContainerParts.transform.GetChild(count - 1).gameObject, Match.Instance.SelectedPart);
        Do("click BtnRight");
        Assert.Same(first, Match.Instance.SelectedPart);

        while (Match.Instance.SelectedPart.transform.childCount == 0)
        {
            Do("click BtnRight");
        }
        Transform part = Match.Instance.SelectedPart.transform;
        // On its side, as SetRandomRotation often leaves it: its own up is level, the turn's is not.
        part.rotation = Quaternion.Euler(0, 0, 90);
        Vector3 turned = Quaternion.AngleAxis(90, Vector3.up) * (part.GetChild(0).position - part.position);
        Do("press 360 260", "move 150 260", "release", "wait 1");
        Assert.Equal(Cell(turned), Cell(part.GetChild(0).position - part.position));
    }

    /// <summary>
    /// The first Add places the shown part at cell (0,0,0), selected. The other part stays active
    /// in the tray, and the count drops to 1. The second Add stacks part 2 at (0,1,0) and moves the
    /// selection to it. With the tray empty, BtnAdd is hidden, so the command returns its error
    /// text.
    /// </summary>
    [Fact]
    public void J6_AddPutsTheShownPartOnTopSelected()
    {
        Start();
        Play();
        GameObject second = Match.Instance.ContainerParts.transform.GetChild(1).gameObject;

        string show = Do("click BtnAdd", "show");
        Assert.StartsWith("in game: part 1 cells (0,0,0) ", Line(show, "in game: part 1"));
        Assert.Contains(" selected, press at", show);
        Assert.True(second.activeSelf);
        Assert.Contains("TxtParts \"Parts: 1\"", show);

        show = Do("click BtnAdd", "wait 0.5", "show");
        Assert.DoesNotContain("selected", Line(show, "in game: part 1"));
        Assert.StartsWith("in game: part 2 cells (0,1,0) ", Line(show, "in game: part 2"));
        Assert.Contains(" selected", Line(show, "in game: part 2"));
        Assert.Equal("no visible button BtnAdd", Do("click BtnAdd"));
    }

    /// <summary>
    /// The tap pixel comes from show's "press at" for part 1. Tapping there selects it alone and
    /// lights the three turn hints. Half a second later its colour has more blue than red, the sign
    /// of the selection pulse. A second tap on the same pixel clears the selection and empties the
    /// hints list.
    /// </summary>
    [Fact]
    public void J7_TapSelectsAndTapsAgainDeselect()
    {
        Start();
        Play();
        Do("click BtnAdd", "click BtnAdd", "wait 0.5");
        var (x, y) = PressAt(Line(Show(), "in game: part 1"));

        string show = Do($"press {x} {y}", "release", "show");
        Assert.Contains(" selected", Line(show, "in game: part 1"));
        Assert.DoesNotContain(" selected", Line(show, "in game: part 2"));
        Assert.Contains("hints ArrowLeft, ArrowRight, ArrowBottom", show);

        Do("wait 0.5");
        Color pulse = Match.Instance.InGameObjects[0].GetComponent<Renderer>().material.color;
        Assert.True(pulse.b > pulse.r, pulse.ToString());

        show = Do($"press {x} {y}", "release", "show");
        Assert.DoesNotContain(" selected", show);
        Assert.EndsWith("hints ", Line(show, "hud:"));
    }

    /// <summary>
    /// Each move step is about 50 pixels left and 28 down, and over the drag part 2 goes from
    /// (0,1,0) to (1,1,0). The press pixel is read again before each later drag, because the part
    /// has moved on screen. After the two upward drags the test expects (1,0,0).
    /// </summary>
    [Fact]
    public void J8_DragSlidesTheSelectedPartCellByCellAboveGround()
    {
        Start();
        Play();
        Do("click BtnAdd", "click BtnAdd", "wait 1");
        var (x, y) = PressAt(Line(Show(), "in game: part 2"));

        // Down-left on screen is +x on the ground from this view.
        Do($"press {x} {y}", $"move {x - 50} {y - 28}", $"move {x - 100} {y - 58}", $"move {x - 150} {y - 88}", $"move {x - 200} {y - 113}", "release", "wait 0.5");
        Assert.StartsWith("in game: part 2 cells (1,1,0) ", Line(Show(), "in game: part 2"));

        (x, y) = PressAt(Line(Show(), "in game: part 2"));
        Do($"press {x} {y}", $"move {x} {y - 76}", $"move {x} {y - 176}", $"move {x} {y - 276}", "release", "wait 0.5");
        (x, y) = PressAt(Line(Show(), "in game: part 2"));
        Do($"press {x} {y}", $"move {x} {y - 76}", $"move {x} {y - 176}", $"move {x} {y - 276}", "release", "wait 0.5");
        Assert.StartsWith("in game: part 2 cells (1,0,0) ", Line(Show(), "in game: part 2"));
    }

    /// <summary>
    /// The first move slides part 1 one cell to (1,0,0). The pointer then goes to y 10 and is held
    /// there for half a second before release, and the part stays in that cell.
    /// </summary>
    [Fact]
    public void J8_PointerHeldOffTheGroundAfterASlideSlidesNoFurther()
    {
        Start();
        Play();
        Do("click BtnAdd", "wait 1");
        var (x, y) = PressAt(Line(Show(), "in game: part 1"));

        // From this low view the screen's bottom edge lies below the ground plane.
        Do($"press {x} {y}", $"move {x - 250} {y - 140}", $"move {x - 250} 10", "wait 0.5", "release", "wait 0.5");
        Assert.StartsWith("in game: part 1 cells (1,0,0) ", Line(Show(), "in game: part 1"));
    }

    /// <summary>
    /// The horizontal swipe at y 500 lights ArrowBottom while it is held. After release, an offset
    /// (x,y,z) becomes (-z,y,x), for example (1,0,0) to (0,0,1): a quarter turn about y. The
    /// vertical swipe lights ArrowLeft and maps (x,y,z) to (-y,x,z), so (1,0,0) becomes (0,1,0).
    /// </summary>
    [Fact]
    public void J9_SwipeTurnsTheSelectedPartAQuarter()
    {
        Start(doneLevels: 1);
        Play();
        while (Match.Instance.SelectedPart.transform.childCount == 0)
        {
            Do("click BtnRight");
        }
        Do("click BtnAdd", "wait 0.5");
        Transform part = Match.Instance.SelectedPartInGame.transform;
        Vector3 offset = part.GetChild(0).position - part.position;

        Do("press 60 500", "move 300 500");
        Assert.EndsWith("hints ArrowLeft, ArrowRight, ArrowBottom red", Line(Show(), "hud:"));
        Do("release", "wait 1");
        Assert.Equal(Cell(new Vector3(-offset.z, offset.y, offset.x)), Cell(part.GetChild(0).position - part.position));

        // A vertical swipe on the left half turns about the view's axis, here z.
        offset = part.GetChild(0).position - part.position;
        Do("press 60 500", "move 60 740");
        Assert.EndsWith("hints ArrowLeft red, ArrowRight, ArrowBottom", Line(Show(), "hud:"));
        Do("release", "wait 1");
        Assert.Equal(Cell(new Vector3(-offset.y, offset.x, offset.z)), Cell(part.GetChild(0).position - part.position));
    }

    /// <summary>
    /// Remove undoes the Add right away. Nothing is left in the game, both parts are back in the
    /// tray, and BtnRemove is hidden again.
    /// </summary>
    [Fact]
    public void J10_RemoveTakesTheSelectedPartBack()
    {
        Start();
        Play();
        Do("click BtnAdd", "click BtnRemove");

        string show = Show();
        Assert.DoesNotContain("in game:", show);
        Assert.Equal(2, Match.Instance.ContainerParts.transform.childCount);
        Assert.Equal("no visible button BtnRemove", Do("click BtnRemove"));
    }

    /// <summary>
    /// A rightward swipe on the strip at y 1090 lights ArrowRight and names the new view at once.
    /// After 1.5 seconds the arrow is cleared. The camera's level heading is then within a degree
    /// of (1,0,-1), and every in-game cube projects inside the camera's pixel rect.
    /// </summary>
    [Fact]
    public void J11_StripSwipeTurnsTheViewAroundTheBuild()
    {
        Start();
        Play();
        Do("click BtnAdd", "click BtnAdd", "wait 0.5");

        Do("press 360 1090", "move 600 1090", "release");
        Assert.Equal("camera strip: arrows ArrowRight red; view from (-1, 1, 1)", Line(Show(), "camera strip"));
        Do("wait 1.5");
        Assert.Equal("camera strip: arrows ; view from (-1, 1, 1)", Line(Show(), "camera strip"));

        Camera cam = MainCamera.Instance.Cam;
        Assert.True(Vector3.Angle(new Vector3(cam.transform.forward.x, 0, cam.transform.forward.z), new Vector3(1, 0, -1)) < 1);
        Assert.All(Match.Instance.InGameObjectsAll, c => Assert.True(cam.pixelRect.Contains(cam.WorldToScreenPoint(c.transform.position))));
    }

    /// <summary>
    /// Four arrows show round the selected part while it rests. None show while it is being
    /// dragged, and four return after release. Quitting while they show and playing again still
    /// gives four, not eight.
    /// </summary>
    [Fact]
    public void J12_ArrowsLieRoundTheRestingSelectedPart()
    {
        Start();
        Play();
        Do("click BtnAdd", "click BtnAdd", "wait 0.5");
        Assert.Equal("arrows: 4", Line(Show(), "arrows:"));

        var (x, y) = PressAt(Line(Show(), "in game: part 2"));
        Do($"press {x} {y}", $"move {x - 200} {y - 113}");
        Assert.Equal("arrows: 0", Line(Show(), "arrows:"));
        Do("release", "wait 0.5");
        Assert.Equal("arrows: 4", Line(Show(), "arrows:"));

        // The arrows went with the match quit while they showed: a new match makes its own.
        Do("click BtnQuit", "click BtnYes");
        Play();
        Do("click BtnAdd", "wait 0.5");
        Assert.Equal("arrows: 4", Line(Show(), "arrows:"));
    }

    /// <summary>
    /// Half a second after Play the preview is still on, and the timer and level texts are both
    /// empty. One second after running starts, the timer reads 00:01.
    /// </summary>
    [Fact]
    public void J13_HudShowsTimeAndLevelWhileRunning()
    {
        Start();
        Do("click Play", "wait 0.5");
        Assert.Equal(string.Empty, PanelHUD.Instance.TxtTimer.text + PanelHUD.Instance.TxtLevel.text);

        ToRunning();
        Do("wait 1");
        Assert.Equal("00:01", PanelHUD.Instance.TxtTimer.text);
        Assert.Equal("Level: 1/6", PanelHUD.Instance.TxtLevel.text);
    }

    /// <summary>
    /// BtnQuit swaps the HUD buttons for Yes, No and Question with no hints. No returns to the
    /// running buttons. Yes goes to the menu and shows an interstitial.
    /// </summary>
    [Fact]
    public void J14_QuitAsksThenYesGoesToTheMenu()
    {
        Start();
        Play();
        Do("click BtnQuit");
        Assert.EndsWith("buttons BtnYes, BtnNo, BtnQuestion, BtnLeft, BtnRight; hints ", Line(Show(), "hud:"));
        Do("click BtnNo");
        Assert.Contains("buttons BtnAdd, BtnQuit, BtnLeft", Show());

        Do("click BtnQuit", "click BtnYes");
        Assert.StartsWith(Menu, Show());
        Assert.Contains("ad: interstitial shown", Printed.ToString());
    }

    /// <summary>
    /// Solve places the parts. 1.5 seconds later the top text reads "Well done!", and 2 seconds
    /// after that the level-end popup shows. Next starts the second level's prefab with an
    /// interstitial first.
    /// </summary>
    [Fact]
    public void J15_SolvedLevelEndsWithItsPopupAndNextPlaysOn()
    {
        Start();
        Play();
        Solve();
        Do("wait 1.5");
        Assert.Contains("TopText \"Well done!\"", Show());
        Do("wait 2");
        Assert.Matches("^popup PopupLevelEnd: TxtTime \"Your Time: 00:0.\", TxtBestTime \"Best Time: --/--\", TxtInfo \"You completed this level.\", buttons Next, Back$", Line(Show(), "popup"));

        Do("click Next", "wait 0.2");
        Assert.Contains("ad: interstitial shown", Printed.ToString());
        Assert.Same(Loader.Instance.Levels[1].GetComponent<Level>(), Match.Instance.CurrentLevelPrefab);
    }

    /// <summary>
    /// doneLevels 5 plays the sixth and last level, so the end popup offers only Back. Back opens
    /// the congratulations popup, and closing it returns to the menu still on level 6. By then two
    /// interstitials have shown.
    /// </summary>
    [Fact]
    public void J15_LastLevelCongratulatesBeforeTheMenu()
    {
        Start(doneLevels: 5);
        Play();
        Solve();
        Do("wait 3.5");
        Assert.EndsWith("buttons Back", Line(Show(), "popup PopupLevelEnd"));

        Do("click Back");
        Assert.Equal("popup PopupInfo: Txt \"Congratulations!\\n\\nYou completed all levels.\", buttons Close", Line(Show(), "popup"));
        Do("click Close");
        Assert.StartsWith(Menu + "TxtLevel \"6\"", Show());
        Assert.Equal(2, Regex.Matches(Printed.ToString(), "ad: interstitial shown").Count);
    }

    /// <summary>
    /// Winning level 1 moves the menu to level 2. Calling Commands.Start again on the same folder
    /// reads the save just written, so level 1's best time is no longer blank.
    /// </summary>
    [Fact]
    public void J16_ProgressStaysAcrossStarts()
    {
        Start();
        Play();
        Solve();
        Do("wait 3.5", "click Back");
        Assert.StartsWith(Menu + "TxtLevel \"2\", TxtBestTime \"Best Time: --/--\", buttons Choose", Show());

        Commands.Start(Folder);
        Do("click Choose", "click Minus");
        Assert.Matches("TxtLevel \"1\", TxtBestTime \"Best Time: 00:0.\"", Show());
    }

    /// <summary>
    /// The banner is 150 units high. The popups' first child, the HUD and the camera-rotate panel
    /// set their top edges below it, at -150, -150 and -240. The main camera's viewport height
    /// works out to 0.68 × (1 − 150/1920) ≈ 0.6269. Two quits in a row show one interstitial, and
    /// after the solve and waits, Next shows the second.
    /// </summary>
    [Fact]
    public void J17_BannerOnTopAndInterstitialsAtMostOncePerInterval()
    {
        Start();
        Assert.Contains("ad: banner shown at Top", Printed.ToString());
        Assert.Equal(150, UIStatic.Instance.PanelBanner.sizeDelta.y);
        Assert.Equal(-150, UIPopups.Instance.transform.GetChild(0).GetComponent<RectTransform>().offsetMax.y);

        Play();
        Assert.Equal(-150, PanelHUD.Instance.GetComponent<RectTransform>().offsetMax.y);
        Assert.Equal(-240, PanelCamRotate.Instance.GetComponent<RectTransform>().offsetMax.y);
        Assert.Equal(0.68f * (1 - 150 / 1920f), MainCamera.Instance.Cam.rect.height, 4);

        Do("click BtnQuit", "click BtnYes");
        Play();
        Do("click BtnQuit", "click BtnYes");
        Assert.Single(Regex.Matches(Printed.ToString(), "ad: interstitial shown"));

        Play();
        Solve();
        Do("wait 3.5", "click Next");
        Assert.Equal(2, Regex.Matches(Printed.ToString(), "ad: interstitial shown").Count);
    }

    /// <summary>
    /// Each of the 20 active cubes has moved after 3 seconds. Half the width is 5. Half the height
    /// is 10 / 0.5625 / 2 ≈ 8.89, and the banner takes 150 / 1920 × 17.78 ≈ 1.39 off the top, which
    /// leaves 7.5 as the upper bound.
    /// </summary>
    [Fact]
    public void J18_BackgroundCubesDriftInsideTheFreeScreen()
    {
        Start();
        Vector3[] before = Cubes().Select(c => c.localPosition).ToArray();
        Do("wait 3");
        Transform[] after = Cubes();

        Assert.Equal(20, after.Length);
        Assert.All(after.Zip(before), p => Assert.NotEqual(p.Second, p.First.localPosition));
        // 10 wide; the banner's 150 of 1920 rows cut from the top of the 10 / 0.5625 high screen.
        Assert.All(after, c => Assert.InRange(c.localPosition.x, -5f, 5f));
        Assert.All(after, c => Assert.InRange(c.localPosition.y, -8.89f, 7.5001f));
    }

    /// <summary>
    /// Only active children count, so hidden background cubes are left out of the check.
    /// </summary>
    private static Transform[] Cubes()
    {
        return Background.Instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// Rounds each axis so that float drift after turns still compares equal, for example (0.9999,
    /// 0, -1.0001) gives "(1,0,-1)".
    /// </summary>
    private static string Cell(Vector3 v)
    {
        return "(" + Mathf.RoundToInt(v.x) + "," + Mathf.RoundToInt(v.y) + "," + Mathf.RoundToInt(v.z) + ")";
    }
}
