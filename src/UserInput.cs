/*
 * Turns single-pointer mouse input into piece picking, grid steps and 90-degree turns. Each frame,
 * Update records where the press began (TouchPos1) and the drag since then, both in screen pixels
 * and on the y = 0 plane. It then runs picking, clears all gesture state once the button is up,
 * and finally tries translation and rotation. Each step or turn resets TouchPos1 to the pointer,
 * so a long drag fires once per threshold crossed, and the TranslatingPart and RotatedPart flags
 * lock the gesture to whichever began first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserInput : MonoBehaviour {
    public static UserInput Instance;

    public Vector3 TranslationAxis {
        get; private set;
    }
    public GameObject TouchedPart {
        get; private set;
    }
    public Vector3 RotationAxis {
        get; private set;
    }

    public Vector2 TouchDrag {
        get; private set;
    }

    /// <summary>
    /// When false, Update ignores all input and the gesture state stays as it was.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Screen point the current drag is measured from; null when no press began inside the camera
    /// view.
    /// </summary>
    private Vector2? TouchPos1;
    private Vector3 TouchDrag3D;

    private bool PickedWithMouseDown;

    private bool RotatedPart;
    private bool TranslatingPart;

    void Awake() {
        Instance = this;
    }

    void Update() {
        // Skipped while two or more fingers touch.
        if (Active&&Input.touchCount<=1) {
            if (Input.GetKeyDown(KeyCode.Mouse0)) {
                // A press outside the camera's pixel rectangle starts no drag.
                if (MainCamera.Instance.Cam.pixelRect.Contains(Input.mousePosition)) {
                    TouchPos1 = Input.mousePosition;
                }
            }
            if (Input.GetKey(KeyCode.Mouse0)) {
                if (TouchPos1.HasValue) {
                    Vector2 lastDrag = TouchDrag;
                    TouchDrag = (Vector2)Input.mousePosition - TouchPos1.Value;
                    // The ground drag is recomputed only when the screen drag has changed.
                    if (lastDrag != TouchDrag) {
                        Ray ray = MainCamera.Instance.Cam.ScreenPointToRay(TouchPos1.Value);
                        Ray dragRay = MainCamera.Instance.Cam.ScreenPointToRay(Input.mousePosition);
                        Plane plane = new Plane(Vector3.up, Vector3.zero);
                        float dis = 0;
                        float dis2 = 0;
                        // Both rays must hit the y = 0 plane; if either misses, there is no ground
                        // drag, so a slide's last drag cannot repeat while the pointer rests.
                        if (plane.Raycast(ray, out dis) && plane.Raycast(dragRay, out dis2)) {
                            TouchDrag3D = dragRay.GetPoint(dis2) - ray.GetPoint(dis);
                        } else {
                            TouchDrag3D = Vector3.zero;
                        }
                    }
                }
            }

            CheckForPicking();
            // Clearing comes after picking, so a release frame still sees the drag and flags it
            // needs, and before translation and rotation, which then find no TouchPos1 and do
            // nothing.
            if (!Input.GetKey(KeyCode.Mouse0)) {
                TouchPos1 = null;
                TouchDrag = Vector2.zero;
                TouchDrag3D = Vector3.zero;
                PickedWithMouseDown = false;
                TranslatingPart = false;
                RotatedPart = false;
                RotationAxis = Vector3.zero;
                TranslationAxis = Vector3.zero;
                TouchedPart = null;
            }
            CheckForTranslation();
            CheckForRotation();
        }
    }

    private void CheckForPicking() {
        // Entry happens on any press, or on a release after a short drag (under a fifth of the
        // camera width, so under 192 px at 960 wide) that was not picked on the press. Any press
        // that hits a piece sets TouchedPart even if nothing is selected, and that blocks rotation
        // for the rest of the gesture.
        bool pickOnMouseDown = Input.GetKeyDown(KeyCode.Mouse0) && Match.Instance.SelectedPartInGame == null;
        bool pickOnMouseUp = Input.GetKeyUp(KeyCode.Mouse0) && TouchDrag.magnitude < MainCamera.Instance.Cam.pixelWidth*0.2f && !PickedWithMouseDown;
        bool pressed = Input.GetKeyDown(KeyCode.Mouse0);
        if (pickOnMouseDown || pickOnMouseUp || pressed) {
            if (!TranslatingPart&&!RotatedPart) {
                if (TouchPos1.HasValue && !PanelCamRotate.Instance.Touched) {
                    if (MainCamera.Instance.Cam.pixelRect.Contains(Input.mousePosition)) {
                        if (MainCamera.Instance.Cam.pixelRect.Contains(TouchPos1??Vector3.zero)) {
                            Ray touchRay = MainCamera.Instance.Cam.ScreenPointToRay(TouchPos1??Vector3.zero);
                            // Hits are sorted nearest first, so the closest in-game piece under
                            // the press point is taken even when other objects lie in front of it.
                            List<RaycastHit> hits = Physics.RaycastAll(touchRay).OrderBy(x => x.distance).ToList();
                            RaycastHit newPart = hits.Find(x => x.transform.GetComponent<PuzzleObject>() != null && x.transform.GetComponent<PuzzleObject>().IsInGame);
                            if (newPart.transform != null) {
                                if (pickOnMouseDown) {
                                    PickedWithMouseDown = true;
                                }
                                TouchedPart = newPart.transform.gameObject;
                                bool wasSelected = newPart.transform.GetComponent<PuzzleObject>().Selected;
                                // A release toggles the root's selection, while a press only
                                // selects it.
                                if (pickOnMouseUp) {
                                    Match.Instance.SelectPart(newPart.transform.GetComponent<PuzzleObject>().RootObject, !wasSelected);
                                }
                                if (pickOnMouseDown) {
                                    Match.Instance.SelectPart(newPart.transform.GetComponent<PuzzleObject>().RootObject, true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void CheckForTranslation() {
        if (!RotatedPart && !PanelCamRotate.Instance.Touched) {
            // A step needs a drag of at least 1 unit on the ground plane.
            if (TouchPos1.HasValue && TouchDrag3D.magnitude >= 1) {
                PuzzleObject selectedPart = Match.Instance.SelectedPartInGame;
                if (selectedPart != null) {
                    GameObject part = null;
                    // The first step requires the press to start on a selected in-game piece;
                    // later steps in the same drag use the selected part directly.
                    if (!TranslatingPart) {
                        Ray touchRay = MainCamera.Instance.Cam.ScreenPointToRay(TouchPos1??Vector3.zero);
                        List<RaycastHit> hits = Physics.RaycastAll(touchRay).OrderBy(x => x.distance).ToList();
                        if (hits.Count > 0) {
                            RaycastHit hit = hits.Find(x => x.transform.GetComponent<PuzzleObject>()!=null&&x.transform.GetComponent<PuzzleObject>().IsInGame && x.transform.GetComponent<PuzzleObject>().Selected);
                            if (hit.transform != null) {
                                part = hit.transform.gameObject;
                            }
                        }
                    } else {
                        part = selectedPart.gameObject;
                    }
                    if (part != null) {
                        PuzzleObject partPuzzle = part.GetComponent<PuzzleObject>();
                        if (partPuzzle.Selected && partPuzzle != null) {
                            part = partPuzzle.RootObject.gameObject;
                            partPuzzle = part.GetComponent<PuzzleObject>();
                            List<Vector3> axis = new List<Vector3>();
                            axis.Add(Vector3.right);
                            axis.Add(-Vector3.right);
                            axis.Add(Vector3.forward);
                            axis.Add(-Vector3.forward);

                            // Snaps the ground drag to the nearest of four horizontal directions;
                            // a screen drag within 22.5 degrees of straight up or down overrides
                            // this with vertical movement.
                            float angle = axis.Min(x => Vector3.Angle(x, TouchDrag3D.normalized));
                            Vector3 direction = axis.Find(x => Vector3.Angle(x, TouchDrag3D.normalized) == angle);
                            if (Vector3.Angle(Vector3.up, TouchDrag)<=22.5f) {
                                direction = Vector3.up;
                            }
                            if (Vector3.Angle(Vector3.down, TouchDrag) <= 22.5f) {
                                direction = Vector3.down;
                            }
                            // The axis is fixed at the first step, and later steps only flip its
                            // sign when the drag turns back by more than 90 degrees, measured on
                            // the ground for horizontal axes and on screen for vertical ones.
                            // Dragging right and then back left gives +x steps and then -x steps,
                            // never forward ones.
                            if (!TranslatingPart) {
                                TranslationAxis = direction;
                            } else {
                                if (TranslationAxis != Vector3.up && TranslationAxis != -Vector3.up) {
                                    if (Vector3.Angle(TouchDrag3D.normalized, TranslationAxis) > 90) {
                                        TranslationAxis *= -1;
                                    }
                                } else {
                                    if (Vector3.Angle(TouchDrag.normalized, TranslationAxis) > 90) {
                                        TranslationAxis *= -1;
                                    }
                                }
                            }
                            // Steps from MoveTarget rather than the current position, so steps
                            // queue while the piece still glides; resetting TouchPos1 means the
                            // next step needs another unit of drag.
                            partPuzzle.Move(partPuzzle.MoveTarget + TranslationAxis);
                            TouchPos1 = Input.mousePosition;
                            TranslatingPart = true;
                        }
                    }
                }
            }
        }
    }

    private void CheckForRotation() {
        // Rotation needs a drag that began on no piece and has reached a fifth of the camera
        // width.
        if (!TranslatingPart&&TouchedPart==null&&!PanelCamRotate.Instance.Touched) {
            if (TouchPos1.HasValue) {
                if (TouchDrag.magnitude >= MainCamera.Instance.Cam.pixelWidth * 0.2f) {
                    PuzzleObject selectedPart = Match.Instance.SelectedPartInGame;
                    if (selectedPart != null) {
                        Vector3 axis = Vector3.zero;
                        float turnSign = 1;
                        if (TouchPos1 != null) {
                            // A drag that starts on the left half turns about the camera's local Z
                            // axis; one on the right half turns about its local X axis with the
                            // sign reversed.
                            if (TouchPos1.Value.x <= MainCamera.Instance.Cam.pixelWidth / 2f) {
                                axis = MainCamera.Instance.LocalAxisZ;
                            } else {
                                axis = MainCamera.Instance.LocalAxisX;
                                turnSign = -1;
                            }
                            // Snaps the camera axis to the world axis of its largest component and
                            // keeps its sign, so (0.3, -0.9, 0.1) becomes (0, -1, 0). On a tie the
                            // later checks win, z over y over x.
                            float dominantSide = Mathf.Max(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
                            if (Mathf.Abs(axis.x) == dominantSide) {
                                axis = new Vector3(Mathf.Sign(axis.x), 0, 0);
                            }
                            if (Mathf.Abs(axis.y) == dominantSide) {
                                axis = new Vector3(0, Mathf.Sign(axis.y), 0);
                            }
                            if (Mathf.Abs(axis.z) == dominantSide) {
                                axis = new Vector3(0, 0, Mathf.Sign(axis.z));
                            }
                        }
                        // Vertical screen drags turn about the chosen axis, and only for pieces
                        // free to turn on all axes; horizontal drags turn about world up for any
                        // piece.
                        if (!selectedPart.OnlyYRotatable) {
                            if (Vector3.Angle(Vector3.up, TouchDrag) <= 22.5f) {
                                if (TouchPos1 != null) {
                                    // Once a gesture has turned about one axis, only further turns
                                    // about that same axis are accepted until release.
                                    if (RotationAxis.magnitude == 0 || RotationAxis == axis) {
                                        RotationAxis = axis;
                                        selectedPart.Rotate(RotationAxis, 90 * turnSign);
                                        TouchPos1 = Input.mousePosition;
                                        RotatedPart = true;
                                    }
                                }
                            }
                            if (Vector3.Angle(Vector3.down, TouchDrag) <= 22.5f) {
                                if (TouchPos1 != null) {
                                    if (RotationAxis.magnitude == 0 || RotationAxis == axis) {
                                        RotationAxis = axis;
                                        selectedPart.Rotate(RotationAxis, -90 * turnSign);
                                        TouchPos1 = Input.mousePosition;
                                        RotatedPart = true;
                                    }
                                }
                            }
                        }
                        if (TouchPos1 != null) {
                            if (Vector3.Angle(Vector3.right, TouchDrag) <= 22.5f || Vector3.Angle(Vector3.left, TouchDrag) <= 22.5f) {
                                axis = Vector3.up;
                                if (RotationAxis.magnitude == 0 || RotationAxis == axis) {
                                    RotationAxis = axis;
                                    // A rightward drag gives -90 degrees about world up, and a
                                    // leftward drag gives +90.
                                    selectedPart.Rotate(RotationAxis, 90 * -Mathf.Sign(TouchDrag.x));
                                    TouchPos1 = Input.mousePosition;
                                    RotatedPart = true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
