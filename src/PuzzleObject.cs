/*
 * A puzzle piece that each frame fades its material color toward a target and works off queued
 * rotations and a move target. A piece with children is a multi-block group. Selection is passed
 * down to the children, and RootObject climbs at most one parent, using Match's in-game and parts
 * containers to decide which piece is a root. Rotate only queues angles per axis, and Move only
 * sets MoveTarget after checking the ground. UpdateRotation then animates both, snapping the
 * angles to multiples of 90 once an axis is used up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleObject : MonoBehaviour {
    public bool OnlyYRotatable;

    public bool SpecialCornerBlock;
    public bool SpecialCenterBlock;
    public bool SpecialGroundBlock;

    public bool IsSpecialBlock => SpecialCenterBlock || SpecialCornerBlock || SpecialGroundBlock;

    /// <summary>
    /// Setting this also jumps CurrentColor to the new value, so the fade starts over from it; a
    /// selected piece keeps heading to blue.
    /// </summary>
    public Color StandardColor {
        get { return standardColor; }
        set {
            standardColor = value;
            CurrentColor = value;
            TargetColor = Selected ? Color.blue : value;
        }
    }
    public Color TargetColor {
        get { return targetColor; }
        // Each new target restarts the fade timer at 0.
        set { targetColor = value; ColorT = 0; }
    }

    /// <summary>
    /// Selection is set on each child's PuzzleObject as well, so selecting a group selects all its
    /// blocks, and the fade turns toward blue while selected.
    /// </summary>
    public bool Selected {
        get { return selected; }
        set {
            ColorT = 0;
            selected = value;
            foreach(Transform child in transform) {
                child.GetComponent<PuzzleObject>().Selected = value;
            }
            TargetColor = value ? Color.blue : StandardColor;
        }
    }
    public bool IsMultiple => transform.childCount > 0;

    /// <summary>
    /// A group, or a piece sitting directly in either container, is its own root; any other piece
    /// is a block inside a group, and the parent is returned.
    /// </summary>
    public PuzzleObject RootObject {
        get {
            if(IsMultiple || transform.parent==Match.Instance.ContainerInGame.transform|| transform.parent == Match.Instance.ContainerParts.transform) {
                return this;
            } else {
                return transform.parent.GetComponent<PuzzleObject>();
            }
        }
    }

    public bool IsRootObject => IsMultiple || transform.parent == Match.Instance.ContainerInGame.transform || transform.parent == Match.Instance.ContainerParts.transform;

    /// <summary>
    /// True when the piece sits in the in-game container either directly or as a block of a group
    /// that does.
    /// </summary>
    public bool IsInGame {
        get {
            Transform parent = Match.Instance.ContainerInGame.transform;
            return transform.parent == parent || transform.parent.parent == parent;
        }
    }

    public bool IsRotating => Rotations.Count > 0;

    /// <summary>
    /// Combines the renderer bounds of the piece with those of each direct child.
    /// </summary>
    public Bounds Bounds {
        get {
            Bounds bounds = GetComponent<Renderer>().bounds;
            foreach(Transform child in transform) {
                bounds.Encapsulate(child.GetComponent<Renderer>().bounds);
            }
            return bounds;
        }
    }

    /// <summary>
    /// Lowest world y among the children, as a positive number; only values below 0 count. Children
    /// at y 1 and -2 give 2, and children all above ground give 0.
    /// </summary>
    public float ExtentDown {
        get {
            float extent = 0;
            foreach(Transform child in transform) {
                if (child.position.y < extent) {
                    extent = child.position.y;
                }
            }
            return Mathf.Abs(extent);
        }
    }

    public Vector3 MoveTarget { get; private set; }
    public List<GameObject> Children {
        get {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in transform) {
                children.Add(child.gameObject);
            }
            return children;
        }
    }

    /// <summary>
    /// Fade progress from 0 to 1; while the piece is selected it wraps to -1, and the Abs in
    /// UpdateColor turns that into a back-and-forth pulse.
    /// </summary>
    private float ColorT = 0;
    private bool selected;

    /// <summary>
    /// Degrees still to turn per world axis; the first key is worked off before any other.
    /// </summary>
    private Dictionary<Vector3, float> Rotations;
    private float CurrentRotationSpeed = 0;

    private Color targetColor;
    private Color standardColor;

    private Renderer Renderer;

    private Color CurrentColor;

    private void Awake() {
        Renderer = GetComponent<Renderer>();
        Rotations = new Dictionary<Vector3, float>();
        // Gives the renderer its own material copy, so the colors set here change only this piece.
        Renderer.material = new Material(Renderer.material);
        CurrentColor = Color.white;
        TargetColor = Color.white;
        StandardColor = Color.white;
    }

    private void Update() {
        UpdateColor();
        UpdateRotation();
    }

    /// <summary>
    /// Blends from CurrentColor to TargetColor by |ColorT|, at 0.75 of that weight for a selected
    /// single block. When not selected, reaching 1 commits TargetColor as CurrentColor and ends the
    /// blend. While selected, CurrentColor never catches up and ColorT wraps from above 1 to -1, so
    /// the weight runs 1 → 0 → 1 and the color pulses between the standard color and blue.
    /// </summary>
    private void UpdateColor() {
        if (CurrentColor != TargetColor) {
            float colorTMul = 1;
            if (Selected) {
                colorTMul = IsMultiple ? 1 : 0.75f;
            }
            Color currentUpdate = Color.Lerp(CurrentColor, TargetColor, Mathf.Abs(ColorT * colorTMul));
            Renderer.material.color = currentUpdate;
        } else {
            // Once the colors match, the material is written only if it differs.
            if (Renderer.material.color != CurrentColor) {
                Renderer.material.color = CurrentColor;
            }
        }
        ColorT += 1 * Time.deltaTime;
        if (!Selected && ColorT >= 1) {
            CurrentColor = TargetColor;
        }

        if (ColorT > 1) {
            if (Selected) {
                ColorT = -1;
            } else {
                ColorT = 1;
            }
        }
    }

    private void UpdateRotation() {
        if(Rotations.Count > 0) {
            Vector3 axis = Rotations.Keys.ElementAt(0);
            if (Mathf.Abs(Rotations[axis]) > 0) {
                float velocity = 0;
                // With 45 degrees or more left, the step eases toward 6 degrees per frame, and
                // near the end toward 1; the SmoothDamp velocity starts at zero on every call.
                if (Mathf.Abs(Rotations[axis]) >= 45) {
                    CurrentRotationSpeed = Mathf.SmoothDamp(CurrentRotationSpeed, 6, ref velocity, 0.05f);
                } else {
                    CurrentRotationSpeed = Mathf.SmoothDamp(CurrentRotationSpeed, 1, ref velocity, 0.05f);
                }
                // Steps toward zero and trims any overshoot. With 2 left and a step of 6, the
                // remainder is -4, so a becomes 2 and the axis ends at exactly 0.
                float a = Mathf.Sign(Rotations[axis]) * CurrentRotationSpeed;
                Rotations[axis] -= a;
                if ((Mathf.Sign(a) == 1 && Rotations[axis] < 0) || (Mathf.Sign(a) == -1 && Rotations[axis] > 0)) {
                    a += Rotations[axis];
                    Rotations[axis] = 0;
                    CurrentRotationSpeed = 0;
                }
                transform.Rotate(axis, a, Space.World);
            } else {
                // Once an axis is used up its entry is removed, and each Euler angle is rounded to
                // the nearest 90, so drift from many small float steps does not build up; 89.7
                // becomes 90.
                Rotations.Remove(axis);
                int xRot = (int)Mathf.Round(transform.rotation.eulerAngles.x / 90)*90;
                int yRot = (int)Mathf.Round(transform.rotation.eulerAngles.y / 90) * 90;
                int zRot = (int)Mathf.Round(transform.rotation.eulerAngles.z / 90) * 90;
                transform.SetPositionAndRotation(transform.position,Quaternion.Euler(xRot,yRot,zRot));
            }
        }
        // Only a root piece in play glides; blocks in a group ride along with their parent. Within
        // 0.01 of the target the position snaps onto it.
        if (transform.position != MoveTarget && IsInGame && IsRootObject) {
            Vector3 velocity = Vector3.zero;
            transform.position = Vector3.SmoothDamp(transform.position, MoveTarget, ref velocity, 0.05f);
            if (Vector3.Distance(transform.position, MoveTarget) <= 0.01f) {
                transform.position = MoveTarget;
            }
        }
    }

    public List<GameObject> GetNeighbours() {
        List<GameObject> neighbours = new List<GameObject>();

        // Counts the in-game objects, other than this one, whose centers lie within 1 unit.
        foreach(GameObject other in Match.Instance.InGameObjects.Where(x => x != gameObject && Vector3.Distance(transform.position,x.transform.position)<=1)) {
            neighbours.Add(other);
        }
        return neighbours;
    }

    /// <summary>
    /// Picks 0, 90, 180 or 270 degrees per local axis; pieces limited to Y keep their X and Z
    /// orientation.
    /// </summary>
    public void SetRandomRotation() {
        float[] rotations = new float[] { 0, 90, 180, 270 };
        if (!OnlyYRotatable) {
            transform.Rotate(Vector3.right, rotations[Random.Range(0, rotations.Length)]);
        }
        transform.Rotate(Vector3.up, rotations[Random.Range(0, rotations.Length)]);
        if (!OnlyYRotatable) {
            transform.Rotate(Vector3.forward, rotations[Random.Range(0, rotations.Length)]);
        }
    }

    /// <summary>
    /// Adds to any angle already pending on the same axis, so two quick 90-degree turns queue 180.
    /// </summary>
    public void Rotate(Vector3 axis, float angle) {
        if (!Rotations.ContainsKey(axis)) {
            Rotations.Add(axis, angle);
        } else {
            Rotations[axis] += angle;
        }
    }

    /// <summary>
    /// Rejects a downward step from a target at or below ground, any target below y 0, and, for a
    /// group, a downward step that would leave a child's rounded y under 0. A child 1 below the
    /// root with a target y of 0.4 lands at -0.6, which rounds to -1 and is rejected. When a step
    /// is rejected, MoveTarget is left unchanged.
    /// </summary>
    public void Move(Vector3 target) {
        bool canMove = true;
        // Taken from where the piece is going, so a step made while it still glides is judged right.
        Vector3 direction = (target - MoveTarget).normalized;
        if(direction==Vector3.down && MoveTarget.y <= 0) {
            canMove = false;
        }
        if (target.y < 0) {
            canMove = false;
        }
        if (IsMultiple) {
            foreach(Transform child in transform) {
                if (Mathf.RoundToInt((target + (child.position - transform.position)).y) < 0 && direction == Vector3.down) {
                    canMove = false;
                    break;
                }
            }
        }
        if (canMove) {
            MoveTarget = target;
        }
    }
}
