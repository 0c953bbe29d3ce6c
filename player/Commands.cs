using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start's side of the engine: the phone's display, the scene, and typed commands, each one
/// frame but wait: press X Y, move X Y, release (the pointer, in game pixels), click NAME, wait S,
/// show.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Loads the scene on a 1080 x 1920 display, with the save file in dataFolder, and runs its
    /// first frames.
    /// </summary>
    public static void Start(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        Engine.Setup(1080, 1920, Path.GetFullPath(dataFolder));
        Scene.Load();
        Engine.Run(0.25f);
    }

    /// <summary>
    /// Runs one command and gives back what it prints.
    /// </summary>
    public static string Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        bool held = Input.GetKey(KeyCode.Mouse0);
        switch (words.FirstOrDefault())
        {
            case null:
                return string.Empty;
            case "press" when words.Length == 3 && TryPoint(words, out Vector2 point):
                Engine.Frame(true, point);
                return string.Empty;
            case "move" when words.Length == 3 && TryPoint(words, out Vector2 point):
                Engine.Frame(held, point);
                return string.Empty;
            case "release" when words.Length == 1:
                Engine.Frame(false, Input.mousePosition);
                return string.Empty;
            case "click" when words.Length == 2:
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null)
                {
                    return "no visible button " + words[1];
                }
                Engine.Frame(held, Input.mousePosition, button);
                return string.Empty;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Engine.Run(seconds);
                return string.Empty;
            case "show" when words.Length == 1:
                Engine.Frame(held, Input.mousePosition);
                return Show();
            default:
                return "unknown command: " + line.Trim() + " (press X Y, move X Y, release, click NAME, wait S, show, quit)";
        }
    }

    private static bool TryPoint(string[] words, out Vector2 point)
    {
        bool ok = float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            & float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y);
        point = new Vector2(x, y);
        return ok;
    }

    #region Show
    /// <summary>
    /// What the screen shows: popups, the menu's background, the HUD, the camera strip and the
    /// parts in game and in the tray.
    /// </summary>
    private static string Show()
    {
        var lines = new List<string>();
        foreach (Transform popup in UIPopups.Instance.transform)
        {
            if (popup.gameObject.activeInHierarchy)
            {
                lines.Add("popup " + popup.name + ": " + Ui(popup));
            }
        }

        if (Background.Instance != null)
        {
            var cubes = Background.Instance.gameObject.GetComponentsInChildren<Transform>().Where(t => t != Background.Instance.transform);
            lines.Add("background: " + string.Join(" ", cubes.Select(t => Format((Vector2)t.localPosition, "F1"))));
        }

        if (PanelHUD.Instance.gameObject.activeInHierarchy)
        {
            Image[] hints = { PanelHUD.Instance.ArrowLeft, PanelHUD.Instance.ArrowRight, PanelHUD.Instance.ArrowBottom };
            lines.Add("hud: " + Ui(UIStatic.Instance.transform) + "; hints "
                + string.Join(", ", hints.Where(h => h.gameObject.activeInHierarchy).Select(h => h.name + (h.color.g == 0 ? " red" : string.Empty))));
        }

        if (PanelCamRotate.Instance.gameObject.activeInHierarchy)
        {
            Image[] arrows = { PanelCamRotate.Instance.ArrowLeft, PanelCamRotate.Instance.ArrowRight };
            lines.Add("camera strip: arrows " + string.Join(", ", arrows.Where(a => a.color.a > 0).Select(a => a.name + (a.color.g == 0 ? " red" : string.Empty)))
                + "; view from " + Format(MainCamera.Instance.TargetPosition * (float)Math.Sqrt(3), "F0"));
        }

        if (Match.Instance != null)
        {
            int number = 0;
            foreach (Transform part in Match.Instance.ContainerInGame.transform)
            {
                var puzzle = part.GetComponent<PuzzleObject>();
                lines.Add("in game: part " + ++number + " " + Cells(part) + (puzzle.Selected ? " selected" : string.Empty)
                    + PressAt(InGamePixel(part)));
            }
            lines.Add("arrows: " + Match.Instance.ContainerIcons3D.transform.childCount);
            foreach (Transform part in Match.Instance.ContainerParts.transform)
            {
                Vector3? pixel = part.gameObject.activeSelf ? PartsCamera.Instance.Cam.WorldToScreenPoint(part.position) : (Vector3?)null;
                lines.Add("tray: " + Cells(part) + (pixel.HasValue ? " shown" : string.Empty) + PressAt(pixel));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    // The visible texts and buttons under root.
    private static string Ui(Transform root)
    {
        var texts = root.gameObject.GetComponentsInChildren<Text>().Select(t => (t.name, t.text))
            .Concat(root.gameObject.GetComponentsInChildren<TextMeshProUGUI>().Select(t => (t.name, t.text)))
            .Where(t => !string.IsNullOrEmpty(t.text));
        var parts = texts.Select(t => t.name + " \"" + t.text.Replace("\n", "\\n") + "\"").ToList();
        parts.Add("buttons " + string.Join(", ", root.gameObject.GetComponentsInChildren<Button>().Select(b => b.name)));
        return string.Join(", ", parts);
    }

    // A part's cubes by grid cell and its colour; where its cubes differ, each cube's colour.
    private static string Cells(Transform part)
    {
        List<Transform> cubes = new List<Transform> { part }.Concat(part.Cast<Transform>()).ToList();
        Color colour = part.GetComponent<Renderer>().material.color;
        bool oneColour = cubes.All(c => c.GetComponent<Renderer>().material.color == colour);
        return "cells " + string.Join(" ", cubes.Select(c => Format(c.position, "F0").Replace(" ", string.Empty)
            + (oneColour ? string.Empty : " " + c.GetComponent<Renderer>().material.color)))
            + (oneColour ? " colour " + colour : string.Empty);
    }

    /// <summary>
    /// A pixel on one of the part's cubes, its middle or near a face, that a press picks: in the main
    /// view, off the camera strip, with no other part in game in front of it.
    /// </summary>
    private static Vector3? InGamePixel(Transform part)
    {
        Camera cam = MainCamera.Instance.Cam;
        Vector3[] spots = { Vector3.zero, Vector3.up, Vector3.right, Vector3.forward, Vector3.left, -Vector3.forward, Vector3.down };
        foreach (Vector3 spot in new List<Transform> { part }.Concat(part.Cast<Transform>()).SelectMany(c => spots.Select(s => c.position + s * 0.4f)))
        {
            Vector3 pixel = cam.WorldToScreenPoint(spot);
            // The pixel as printed, so that pressing it is what was checked here.
            pixel = new Vector3((float)Math.Round(pixel.x), (float)Math.Round(pixel.y), pixel.z);
            if (!cam.pixelRect.Contains(pixel) || RectTransformUtility.RectangleContainsScreenPoint((RectTransform)PanelCamRotate.Instance.transform, pixel))
            {
                continue;
            }
            RaycastHit hit = Physics.RaycastAll(cam.ScreenPointToRay(pixel)).OrderBy(h => h.distance)
                .FirstOrDefault(h => h.transform.GetComponent<PuzzleObject>() != null && h.transform.GetComponent<PuzzleObject>().IsInGame);
            if (hit.transform != null && hit.transform.GetComponent<PuzzleObject>().RootObject.transform == part)
            {
                return pixel;
            }
        }
        return null;
    }

    private static string PressAt(Vector3? pixel)
    {
        return pixel.HasValue ? ", press at (" + Math.Round(pixel.Value.x) + ", " + Math.Round(pixel.Value.y) + ")" : string.Empty;
    }

    private static string Format(Vector3 v, string format)
    {
        string F(float f) => (Math.Abs(f) < 0.5 && format == "F0" ? 0 : f).ToString(format, CultureInfo.InvariantCulture);
        return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
    }

    private static string Format(Vector2 v, string format)
    {
        return "(" + v.x.ToString(format, CultureInfo.InvariantCulture) + ", " + v.y.ToString(format, CultureInfo.InvariantCulture) + ")";
    }
    #endregion
}
