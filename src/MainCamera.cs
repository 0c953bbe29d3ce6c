/*
 * Orbits an orthographic camera around the play area at 45° elevation, turning in 90° steps when
 * the user swipes sideways on the rotate panel. TargetPosition is the unit direction the camera
 * should view from, and Update eases CurrentPosition's horizontal part toward it. While enabled,
 * TimedUpdate refits Center, Bounds and OrthoSize to Match's ground and in-game boxes every
 * quarter second. A swipe sets the Rotating flags, and they clear once the eased direction is
 * within 2 degrees of the target.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static MainCamera Instance;

    public Camera Cam;
    public float OrthoSize { get; set; }

    public bool Rotating;
    public bool RotatingLeft;
    public bool RotatingRight;
    private bool Touching;

    private Vector3 Center;
    private Bounds Bounds;

    private Vector3 CurrentPosition;
    public Vector3 TargetPosition;

    /// <summary>
    /// LocalAxisZ and LocalAxisX are the flattened target direction turned 45° about Y one way or
    /// the other. From the starting target (1,1,1)/√3 they give world (0,0,1) and (1,0,0). Because
    /// turns are 90° steps, they stay on ± world X or Z.
    /// </summary>
    public Vector3 LocalAxisZ
    {
        get
        {
            Vector3 direction = TargetPosition;
            direction.y = 0;
            direction.Normalize();
            direction = Quaternion.Euler(0, -45, 0) * direction;
            direction.Normalize();

            return direction;
        }
    }
    public Vector3 LocalAxisX
    {
        get
        {
            Vector3 direction = TargetPosition;
            direction.y = 0;
            direction.Normalize();
            direction = Quaternion.Euler(0, +45, 0) * direction;
            direction.Normalize();

            return direction;
        }
    }

    private void Awake()
    {
        Instance = this;

        Cam = GetComponent<Camera>();
        TargetPosition = Vector3.one.normalized;
        CurrentPosition = TargetPosition;
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void OnEnable()
    {
        // Cancelling first keeps a re-enable from stacking a second repeating call.
        CancelInvoke();
        InvokeRepeating("TimedUpdate", 0, 0.25f);
    }

    private void TimedUpdate()
    {
        if (Match.Instance == null)
        {
            return;
        }

        // Center takes its horizontal position from the ground box but its height from the box
        // grown to include the in-game cubes.
        Bounds = Match.Instance.GroundBox;
        Center = Bounds.center;

        Bounds.Encapsulate(Match.Instance.InGameBox);
        Center.y = Bounds.center.y;

        // The probe distance is twice the largest size, so points pushed out along the camera's
        // right and up axes land outside the box, and ClosestPoint snaps them onto its surface. AB
        // and CD then measure the box across and up the view.
        float diagonal = Mathf.Max(Bounds.size.x, Bounds.size.y * Cam.aspect, Bounds.size.z) * 2;

        Vector3 pointA = Bounds.ClosestPoint(Bounds.center + transform.right * diagonal);
        Vector3 pointB = Bounds.ClosestPoint(Bounds.center + -transform.right * diagonal);
        Vector3 pointC = Bounds.ClosestPoint(Bounds.center + transform.up * diagonal);
        Vector3 pointD = Bounds.ClosestPoint(Bounds.center + -transform.up * diagonal);

        float distanceAB = Vector3.Distance(pointA, pointB);
        float distanceCD = Vector3.Distance(pointC, pointD);

        float camAspect = Cam.aspect;
        float boundsAspect = distanceAB / distanceCD;

        // When the box is wider than the view for its height, the height is scaled so the width
        // fits. Example: CD 4, AB 8 and aspect 0.5 give boundsAspect 2, a factor of 4, OrthoSize
        // 8, plus the 0.25 margin.
        if (camAspect >= boundsAspect)
        {
            OrthoSize = distanceCD / 2;
        }
        else
        {
            float differenceInAspect = boundsAspect / camAspect;
            OrthoSize = (distanceCD / 2) * differenceInAspect;
        }
        OrthoSize += 0.25f;
    }

    private void Update()
    {
        // The viewport starts at 32% of the screen height and covers up to 68% of it, trimmed by
        // the banner's share of the screen.
        float height = 0.68f * (1 - AdManager.Instance.CurrentBannerHeight / UnityEngine.Screen.currentResolution.height);
        Cam.rect = new Rect(0, 0.32f, 1, height);

        // A turn starts only if the drag began on the rotate panel, the button is held, no turn is
        // running, and this press has not already triggered one. Touching blocks repeats until
        // release.
        if (PanelCamRotate.Instance.Touched && Input.GetKey(KeyCode.Mouse0) && !Rotating && !Touching)
        {
            // The drag must reach 15% of the camera's pixel width and lie within 45° of
            // horizontal.
            if (UserInput.Instance.TouchDrag.magnitude >= Cam.pixelWidth * 0.15f)
            {
                // pointer gets swipped right or left
                if (Vector3.Angle(Vector2.right, UserInput.Instance.TouchDrag) <= 45 || Vector3.Angle(Vector2.left, UserInput.Instance.TouchDrag) <= 45)
                {
                    // A rightward drag turns the target -90° about Y and sets RotatingLeft; a
                    // leftward drag turns it +90° and sets RotatingRight.
                    TargetPosition = Quaternion.Euler(0, -90 * Mathf.Sign(UserInput.Instance.TouchDrag.x), 0) * TargetPosition;
                    if (UserInput.Instance.TouchDrag.x > 0) // wipe right
                    {
                        RotatingLeft = true;
                    }
                    else if (UserInput.Instance.TouchDrag.x < 0) // wipe left
                    {
                        RotatingRight = true;
                    }

                    Rotating = true;
                    Touching = true;
                }
            }
        }

        if (!Input.GetKey(KeyCode.Mouse0) && Touching)
        {
            Touching = false;
        }

        // The velocity starts at zero every frame, and the position easing below shares it.
        Vector3 velocity = Vector3.zero;

        Vector3 current = new Vector3(CurrentPosition.x, 0, CurrentPosition.z);
        Vector3 target = new Vector3(TargetPosition.x, 0, TargetPosition.z);
        if (current != target)
        {
            current = Vector3.SmoothDamp(current, target, ref velocity, 0.075f);
        }
        if (Vector3.Angle(current, target) <= 2 && Rotating)
        {
            Rotating = false;
            RotatingLeft = false;
            RotatingRight = false;
        }

        // Only the horizontal part is eased; setting y to 1 on the unit horizontal vector and
        // normalising gives 45° elevation. Example: (1,0,0) becomes (1,1,0)/√2.
        current.Normalize();
        CurrentPosition = current;
        CurrentPosition.y = 1;
        CurrentPosition.Normalize();

        float ortho = 0;
        if (Cam.orthographicSize != OrthoSize)
        {
            Cam.orthographicSize = Mathf.SmoothDamp(Cam.orthographicSize, OrthoSize, ref ortho, 0.2f);
        }

        // The camera sits Bounds.size.magnitude away from Center. While turning, it jumps there
        // each frame and looks at Center. Otherwise it eases in and looks along -CurrentPosition.
        Vector3 newPosition = Center + CurrentPosition * Bounds.size.magnitude;
        if (!Rotating)
        {
            if (transform.position != newPosition)
            {
                transform.position = Vector3.SmoothDamp(transform.position, newPosition, ref velocity, 0.1f);
            }
            transform.forward = -CurrentPosition;
        }
        else
        {
            transform.position = newPosition;
            transform.forward = Center - newPosition;
        }
    }
}
