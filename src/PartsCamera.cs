/*
 * Shows the selected part in its own orthographic camera from a fixed diagonal view. A horizontal
 * drag inside that camera's viewport spins the part 90° about world Y. TimedUpdate runs every
 * quarter second while enabled and on each rotation step, refitting Bounds and OrthoSize around
 * the part's renderers, and UpdatePosition applies them every frame. IsRotating is true while the
 * RotateObject coroutine runs; it blocks new drags and freezes the zoom.
 */
using System.Collections;
using UnityEngine;

public class PartsCamera : MonoBehaviour
{
    public static PartsCamera Instance;

    public Camera Cam;
    /// <summary>
    /// Null means no drag has started inside the viewport.
    /// </summary>
    private Vector2? TouchPos1;
    private Vector2 TouchDrag;
    private float OrthoSize;

    public bool IsRotating { get; private set; }
    private Bounds Bounds;

    private void Awake()
    {
        Instance = this;
        Cam = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void OnEnable()
    {
        CancelInvoke();
        InvokeRepeating("TimedUpdate", 0, 0.25f);
    }

    /// <summary>
    /// Refits and places the camera immediately, so the framing follows each rotation step without
    /// waiting for the next quarter-second call.
    /// </summary>
    public void UpdateTransform()
    {
        TimedUpdate();
        UpdatePosition();
    }

    private void TimedUpdate()
    {
        if (Match.Instance == null)
        {
            return;
        }

        GameObject part = Match.Instance.SelectedPart;
        if (part != null)
        {
            // The box starts as a unit cube at the origin, so the fit always includes the origin
            // as well as the part's renderers.
            Bounds = new Bounds(Vector3.zero, Vector3.one);
            foreach (Renderer renderer in part.GetComponentsInChildren<Renderer>())
            {
                Bounds.Encapsulate(renderer.bounds);
            }

            float diagonal = Mathf.Max(Bounds.size.x, Bounds.size.y * Cam.aspect, Bounds.size.z) * 2;

            Vector3 pointA = Bounds.ClosestPoint(Bounds.center + transform.right * diagonal);
            Vector3 pointB = Bounds.ClosestPoint(Bounds.center + -transform.right * diagonal);
            Vector3 pointC = Bounds.ClosestPoint(Bounds.center + transform.up * diagonal);
            Vector3 pointD = Bounds.ClosestPoint(Bounds.center + -transform.up * diagonal);

            float distanceAB = Vector3.Distance(pointA, pointB);
            float distanceCD = Vector3.Distance(pointC, pointD);

            float camAspect = Cam.aspect;
            float boundsAspect = distanceAB / distanceCD;

            // Zoom is refitted only while no turn runs, so the size holds still as the part spins;
            // the margin here is 0.1.
            if (!IsRotating)
            {
                if (camAspect >= boundsAspect)
                {
                    OrthoSize = distanceCD / 2;
                }
                else
                {
                    float differenceInAspect = boundsAspect / camAspect;
                    OrthoSize = (distanceCD / 2) * differenceInAspect;
                }
                OrthoSize += 0.1f;
            }
        }
    }

    private void Update()
    {
        UpdatePosition();
        CheckForRotation();
    }

    private void UpdatePosition()
    {
        if (Cam.orthographicSize != OrthoSize)
        {
            Cam.orthographicSize = OrthoSize;
        }

        // The camera sits along (1,1,1) at the box's diagonal length from its centre and looks
        // straight back, so the view angle never changes.
        Vector3 position = Bounds.center + Vector3.one.normalized * Bounds.size.magnitude;
        transform.position = position;
        transform.forward = -Vector3.one.normalized;
    }

    private void CheckForRotation()
    {
        // Tracking is skipped when more than one touch is down. A press inside the camera's pixel
        // rect records the start, holding updates the offset, and releasing clears both.
        if (Input.touchCount <= 1 && !IsRotating)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                if (Cam.pixelRect.Contains(Input.mousePosition))
                {
                    TouchPos1 = Input.mousePosition;
                }
            }

            if (Input.GetKey(KeyCode.Mouse0))
            {
                if (TouchPos1 != null)
                {
                    TouchDrag = (Vector2)Input.mousePosition - (Vector2)TouchPos1;
                }
            }

            if (!Input.GetKey(KeyCode.Mouse0))
            {
                TouchPos1 = null;
                TouchDrag = Vector2.zero;
            }
        }

        // A drag of 15% of the camera's width triggers one turn: leftward passes true, rightward
        // false. Clearing the start means a fresh press inside the view is needed for the next
        // turn.
        if (TouchDrag.magnitude >= Cam.pixelWidth * 0.15f && !IsRotating && Match.Instance.SelectedPart != null)
        {
            if (TouchDrag.x < 0)
            {
                StartCoroutine(RotateObject(true));
            }
            if (TouchDrag.x > 0)
            {
                StartCoroutine(RotateObject(false));
            }

            TouchPos1 = null;
            TouchDrag = Vector2.zero;
        }
    }

    /// <summary>
    /// Turns the part by per-frame steps until 90° in total, cutting the last step to the remainder
    /// so max reaches exactly 0. Because v is reset each frame, step moves toward 10 degrees by an
    /// amount that depends on the frame time.
    /// </summary>
    private IEnumerator RotateObject(bool right)
    {
        IsRotating = true;
        GameObject obj = Match.Instance.SelectedPart;
        float max = 90;
        float step = 0;
        float targetStep = 10;
        while (max > 0)
        {
            float v = 0;
            step = Mathf.SmoothDamp(step, targetStep, ref v, 0.1f);

            if (max - step < 0)
            {
                step = max;
            }

            // right == true gives a positive angle about world up, and false a negative one.
            obj.transform.Rotate(Vector3.up, step * (right ? 1 : -1), Space.World);
            max -= step;
            UpdateTransform();
            yield return null;
        }

        IsRotating = false;
        yield return null;
    }
}
