/*
 * Runs the in-match HUD. While the match timer runs, it shows elapsed time and the level number,
 * and colours the three rotation arrows to match the rotation the user is making. Otherwise it
 * blanks both texts and hides the arrows. Each frame it also keeps its top edge below the ad
 * banner. Arrow choice reads drag, rotation axis and touched part from UserInput, and axes from
 * MainCamera.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelHUD : MonoBehaviour {
    public static PanelHUD Instance;

    public GameObject HUDRotation;
    public Image ArrowLeft;
    public Image ArrowRight;
    public Image ArrowBottom;
    public TextMeshProUGUI TopText;
    public Text TxtTimer;
    public Text TxtLevel;

    private List<Image> Arrows;
    private Color StandardArrowColor;
    private int OldSeconds;

    private RectTransform RectT;

    private void Awake() {
        Instance = this;
        // The arrow colour set in the scene becomes the colour every non-highlighted arrow reverts
        // to.
        StandardArrowColor = ArrowLeft.color;

        Arrows = new List<Image>();
        Arrows.Add(ArrowLeft);
        Arrows.Add(ArrowRight);
        Arrows.Add(ArrowBottom);
        HUDRotation.SetActive(false);

        TopText.text = string.Empty;
        Instance.TopText.gameObject.SetActive(false);
        TxtTimer.text = string.Empty;
        TxtLevel.text = string.Empty;

        RectT = GetComponent<RectTransform>();
    }

    private void Update() {
        RectT.offsetMax = new Vector2(0, -AdManager.Instance.CurrentBannerHeight);

        if (Match.Instance != null && Match.Instance.GameTimer.IsRunning) {
            ColorizeArrows();
            System.TimeSpan time = Match.Instance.GameTimer.Elapsed;
            // Texts are rebuilt only when the whole-second count passes OldSeconds or is 0, so
            // roughly once per second. For example, 61.4 s shows 01:01, and since TimeSpan.Minutes
            // runs 0–59, hours are not shown.
            if ((int)time.TotalSeconds > OldSeconds || (int)time.TotalSeconds == 0) {
                TxtTimer.text = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
                int level_count = Loader.Instance.Levels.Count;
                // The level number is the prefab's 1-based position in Loader.Levels; for example,
                // index 2 of 10 shows "Level: 3/10".
                TxtLevel.text = "Level: " + (Loader.Instance.Levels.IndexOf(Match.Instance.CurrentLevelPrefab.gameObject) + 1) + "/" + level_count;
                OldSeconds = (int)time.TotalSeconds;
            }
        } else {
            TxtTimer.text = string.Empty;
            TxtLevel.text = string.Empty;
            foreach (Image arrow in Arrows) {
                arrow.gameObject.SetActive(false);
            }
        }
    }

    private void ColorizeArrows() {
        Image axis = null;

        // Nothing is highlighted while the rotate strip is pressed or a part is touched.
        if (!PanelCamRotate.Instance.Touched && UserInput.Instance.TouchedPart == null) {
            // With no fixed rotation axis, the drag direction picks the arrow: within 45° of
            // vertical picks left or right by screen half, and within 45° of horizontal picks
            // bottom.
            if (UserInput.Instance.RotationAxis.magnitude == 0) {
                if (Input.GetKey(KeyCode.Mouse0)) {
                    if (UserInput.Instance.TouchDrag.magnitude > 0) {
                        Vector3 touchDrag = UserInput.Instance.TouchDrag;
                        if (Vector3.Angle(Vector3.up, touchDrag) <= 45f || Vector3.Angle(Vector3.down, touchDrag) <= 45f) {
                            if (Input.mousePosition.x <= MainCamera.Instance.Cam.pixelWidth / 2f) {
                                axis = ArrowLeft;
                            }
                            else {
                                axis = ArrowRight;
                            }
                        }
                        // This test runs after the vertical one, so a drag at exactly 45° ends on
                        // ArrowBottom.
                        if (Vector3.Angle(Vector3.right, touchDrag) <= 45f || Vector3.Angle(Vector3.left, touchDrag) <= 45f) {
                            axis = ArrowBottom;
                        }
                    }
                }
            } else {
                // With an axis set, camera X maps to the right arrow, camera Z to the left and
                // world up to the bottom, using Unity's approximate Vector3 equality.
                if (UserInput.Instance.RotationAxis == MainCamera.Instance.LocalAxisX) {
                    axis = ArrowRight;
                }
                if (UserInput.Instance.RotationAxis == MainCamera.Instance.LocalAxisZ) {
                    axis = ArrowLeft;
                }
                if (UserInput.Instance.RotationAxis == Vector3.up) {
                    axis = ArrowBottom;
                }
            }
        }

        foreach (Image arrow in Arrows) {
            // Arrows show when no part is touched, or when a part is touched without dragging.
            // Left and right are then hidden if the selected in-game part only rotates about Y.
            bool active = UserInput.Instance.TouchDrag.magnitude == 0 && UserInput.Instance.TouchedPart != null;
            active |= UserInput.Instance.TouchedPart == null;
            if (arrow == ArrowLeft || arrow == ArrowRight) {
                if (Match.Instance.SelectedPartInGame != null && Match.Instance.SelectedPartInGame.OnlyYRotatable) {
                    active = false;
                }
            }

            arrow.gameObject.SetActive(active);
            if (arrow != axis) {
                arrow.color = StandardArrowColor;
            } else {
                arrow.color = new Color(1, 0, 0, 0.5f);
            }
        }
    }
}
