using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the game's scene and prefabs hold, built as the engine would load them, with blank
/// placeholders for art: cameras, light, managers, the canvas, the popup, match, cube, ground and
/// background prefabs, and the levels.
/// </summary>
public static class Scene
{
    public static void Load()
    {
        SceneManager.LoadScene(Build);
    }

    private static IEnumerable<GameObject> Build()
    {
        var roots = new List<GameObject>();

        // Updates run in the order the objects are built, so UserInput comes first, as the
        // project's script execution order has it: the scripts that read its drag see this frame's.
        Add<UserInput>(roots, "UserInput");

        #region Cameras and light
        roots.Add(new GameObject("Main Camera", typeof(Camera), typeof(MainCamera)));

        var partsCamera = new GameObject("Parts Camera", typeof(Camera), typeof(PartsCamera));
        // The parts view lies below the main view, above the button bar.
        partsCamera.GetComponent<Camera>().rect = new Rect(0, 0.1f, 1, 0.22f);
        roots.Add(partsCamera);

        roots.Add(new GameObject("UI Camera", typeof(Camera), typeof(UICamera)));
        roots.Add(new GameObject("Light", typeof(Light), typeof(GlobalLight)));
        #endregion

        #region Managers
        var loader = Add<Loader>(roots, "Loader");
        loader.PrefabMatch = MatchPrefab();
        loader.PrefabBackground = BackgroundPrefab();
        loader.Levels = Levels();

        Add<SaveGame>(roots, "SaveGame");
        Add<AdManager>(roots, "AdManager").MinuteInterval = 3;
        Add<ColorManager>(roots, "ColorManager");
        Add<Icon3DManager>(roots, "Icon3DManager").SpriteArrow = new Sprite();
        #endregion

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        roots.Add(canvas);
        BuildStatic(canvas.transform);
        var popups = Ui("UIPopups", canvas.transform, Vector2.zero, Vector2.one).AddComponent<UIPopups>();
        popups.Popups = new List<Popup> { MainMenuPrefab(), LevelEndPrefab(), InfoPrefab() };

        return roots;
    }

    #region Canvas
    private static void BuildStatic(Transform canvas)
    {
        var ui = Ui("UIStatic", canvas, Vector2.zero, Vector2.one).AddComponent<UIStatic>();
        // The banner panel is a strip at the top whose height UIStatic keeps at the banner's.
        ui.PanelBanner = (RectTransform)Ui("PanelBanner", ui.transform, new Vector2(0, 1), Vector2.one, 1).transform;

        var hud = Ui("PanelHUD", ui.transform, Vector2.zero, Vector2.one);
        var rotation = Ui("HUDRotation", hud.transform, Vector2.zero, Vector2.one);
        var hint = new Color(1, 1, 1, 0.5f);
        var panelHud = hud.AddComponent<PanelHUD>();
        panelHud.HUDRotation = rotation;
        panelHud.ArrowLeft = Graphic<Image>("ArrowLeft", rotation.transform);
        panelHud.ArrowRight = Graphic<Image>("ArrowRight", rotation.transform);
        panelHud.ArrowBottom = Graphic<Image>("ArrowBottom", rotation.transform);
        panelHud.ArrowLeft.color = panelHud.ArrowRight.color = panelHud.ArrowBottom.color = hint;
        panelHud.TopText = Graphic<TextMeshProUGUI>("TopText", hud.transform);
        panelHud.TxtTimer = Graphic<Text>("TxtTimer", hud.transform);
        panelHud.TxtLevel = Graphic<Text>("TxtLevel", hud.transform);

        // The button bar at the bottom, each button in a group of its own.
        var bar = Ui("PanelButtons", ui.transform, Vector2.zero, new Vector2(1, 0.1f));
        var buttons = bar.AddComponent<PanelButtons>();
        buttons.BtnAdd = Grouped("BtnAdd", bar.transform, buttons.Place_Click);
        buttons.BtnRemove = Grouped("BtnRemove", bar.transform, buttons.Remove_Click);
        buttons.BtnQuit = Grouped("BtnQuit", bar.transform, buttons.Quit_Click);
        buttons.BtnYes = Grouped("BtnYes", bar.transform, buttons.Yes_Click);
        buttons.BtnNo = Grouped("BtnNo", bar.transform, buttons.No_Click);
        // The question ("quit?") has no handler of its own.
        buttons.BtnQuestion = Grouped("BtnQuestion", bar.transform, null);

        // The tray panel lies over the parts view.
        var tray = Ui("PanelParts", ui.transform, new Vector2(0, 0.1f), new Vector2(1, 0.32f));
        var parts = tray.AddComponent<PanelParts>();
        parts.BtnLeft = ButtonUi("BtnLeft", tray.transform, parts.BtnLeft_Click);
        parts.BtnRight = ButtonUi("BtnRight", tray.transform, parts.BtnRight_Click);
        parts.TxtParts = Graphic<Text>("TxtParts", tray.transform);

        // The camera strip at the top; PanelCamRotate lays it out below the banner every frame.
        var strip = Ui("PanelCamRotate", ui.transform, new Vector2(0, 1), Vector2.one, 1);
        ((RectTransform)strip.transform).offsetMax = new Vector2(0, -90);
        ((RectTransform)strip.transform).sizeDelta = new Vector2(0, 90);
        var camRotate = strip.AddComponent<PanelCamRotate>();
        camRotate.ArrowLeft = Graphic<Image>("ArrowLeft", strip.transform);
        camRotate.ArrowRight = Graphic<Image>("ArrowRight", strip.transform);
        camRotate.Txt = Graphic<Text>("Txt", strip.transform);
    }

    private static PopupMainMenu MainMenuPrefab()
    {
        var root = Ui("PopupMainMenu", null, Vector2.zero, Vector2.one);
        var menu = root.AddComponent<PopupMainMenu>();
        menu.TxtLevel = Graphic<Text>("TxtLevel", root.transform);
        menu.TxtBestTime = Graphic<Text>("TxtBestTime", root.transform);
        menu.BtnChooseLvl = ButtonUi("Choose", root.transform, menu.Choose_Click).gameObject;

        menu.PanelChooseLvl = Ui("PanelChooseLvl", root.transform, Vector2.zero, Vector2.one);
        ButtonUi("First", menu.PanelChooseLvl.transform, menu.LevelFirst);
        ButtonUi("Minus", menu.PanelChooseLvl.transform, menu.LevelMinus);
        ButtonUi("Plus", menu.PanelChooseLvl.transform, menu.LevelPlus);
        ButtonUi("Last", menu.PanelChooseLvl.transform, menu.LevelLast);
        ButtonUi("Close", menu.PanelChooseLvl.transform, menu.ChooseClose_Click);

        ButtonUi("Play", root.transform, menu.Play_Click);
        ButtonUi("Games", root.transform, menu.Games_Click);
        ButtonUi("Exit", root.transform, menu.Exit_Click);
        return menu;
    }

    private static PopupLevelEnd LevelEndPrefab()
    {
        var root = Dialog("PopupLevelEnd");
        var popup = root.AddComponent<PopupLevelEnd>();
        popup.TxtTime = Graphic<Text>("TxtTime", root.transform);
        popup.TxtBestTime = Graphic<Text>("TxtBestTime", root.transform);
        popup.TxtInfo = Graphic<Text>("TxtInfo", root.transform);
        popup.BtnNext = Grouped("Next", root.transform, popup.Next_Click);
        ButtonUi("Back", root.transform, popup.Back_Click);
        return popup;
    }

    private static PopupInfo InfoPrefab()
    {
        var root = Dialog("PopupInfo");
        var popup = root.AddComponent<PopupInfo>();
        popup.Txt = Graphic<Text>("Txt", root.transform);
        ButtonUi("Close", root.transform, popup.Close);
        return popup;
    }

    // A box in the middle of the screen, clear of the banner once Popup moves it down.
    private static GameObject Dialog(string name)
    {
        var root = Ui(name, null, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
        ((RectTransform)root.transform).sizeDelta = new Vector2(900, 1200);
        return root;
    }
    #endregion

    #region Prefabs
    private static GameObject MatchPrefab()
    {
        var root = new GameObject("Match");
        var match = root.AddComponent<Match>();
        match.ContainerParts = Child("ContainerParts", root.transform);
        match.ContainerInGame = Child("ContainerInGame", root.transform);
        match.ContainerGround = Child("ContainerGround", root.transform);
        match.ContainerIcons3D = Child("ContainerIcons3D", root.transform);
        var particles = Child("ParticlesWin", root.transform);
        particles.SetActive(false);
        match.ParticlesWin = particles.AddComponent<ParticleSystem>();

        match.PrefabCube = new GameObject("Cube", typeof(MeshRenderer), typeof(BoxCollider), typeof(PuzzleObject));

        // A unit quad, turned to lie flat.
        match.PrefabQuad = new GameObject("Ground", typeof(MeshRenderer));
        match.PrefabQuad.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
        match.PrefabQuad.transform.rotation = Quaternion.Euler(90, 0, 0);
        return root;
    }

    private static GameObject BackgroundPrefab()
    {
        var root = new GameObject("Background", typeof(Background));
        Child("Cube", root.transform).AddComponent<MeshRenderer>();
        return root;
    }

    /// <summary>
    /// A 2 x 1 x 1 level of one-cube parts, then small ones, easy to hard, that use no mutator,
    /// MutatorFixedCubes, and MutatorMarkedCubes with corners, the ground and the center.
    /// </summary>
    private static List<GameObject> Levels()
    {
        var levels = new List<GameObject>
        {
            NewLevel(2, 1, 1, 1),
            NewLevel(2, 1, 2, 2),
            NewLevel(2, 2, 2, 2),
            NewLevel(3, 2, 2, 3),
            NewLevel(3, 2, 3, 4),
            NewLevel(3, 3, 3, 5)
        };
        levels[2].AddComponent<MutatorFixedCubes>();
        levels[3].AddComponent<MutatorMarkedCubes>().MarkCorners = 4;
        levels[4].AddComponent<MutatorMarkedCubes>().MarkGround = true;
        levels[5].AddComponent<MutatorMarkedCubes>().MarkCenter = true;
        return levels;
    }

    private static GameObject NewLevel(int sizeX, int sizeHeight, int sizeZ, int maxPartSize)
    {
        var level = new GameObject("Level " + sizeX + "x" + sizeHeight + "x" + sizeZ);
        var component = level.AddComponent<Level>();
        component.SizeX = sizeX;
        component.SizeHeight = sizeHeight;
        component.SizeZ = sizeZ;
        component.MaxPartSize = maxPartSize;
        return level;
    }
    #endregion

    #region Helpers
    private static T Add<T>(List<GameObject> roots, string name) where T : Component
    {
        var gameObject = new GameObject(name, typeof(T));
        roots.Add(gameObject);
        return gameObject.GetComponent<T>();
    }

    private static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    /// <summary>
    /// A UI object spanning its anchors; a pivot y of 1 keeps its top edge when its height is set.
    /// </summary>
    private static GameObject Ui(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, float pivotY = 0.5f)
    {
        var gameObject = new GameObject(name, typeof(RectTransform));
        var rect = (RectTransform)gameObject.transform;
        rect.SetParent(parent, false);
        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;
        rect.pivot = new Vector2(0.5f, pivotY);
        rect.sizeDelta = Vector2.zero;
        return gameObject;
    }

    private static T Graphic<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent, Vector2.zero, Vector2.one).AddComponent<T>();
    }

    private static Button ButtonUi(string name, Transform parent, Action handler)
    {
        var button = Graphic<Button>(name, parent);
        if (handler != null)
        {
            button.onClick.AddListener(handler);
        }
        return button;
    }

    private static Button Grouped(string name, Transform parent, Action handler)
    {
        return ButtonUi(name, Ui(name + "Group", parent, Vector2.zero, Vector2.one).transform, handler);
    }
    #endregion
}
