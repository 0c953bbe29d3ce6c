/*
 * Shows a strip with rotate arrows and a label that light up while the main camera rotates or the
 * strip is pressed. Presses are recorded through IPointerDownHandler and cleared once the primary
 * mouse button is up. Each frame the strip re-anchors itself just below the ad banner.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelCamRotate : MonoBehaviour, IPointerDownHandler {
    public static PanelCamRotate Instance;

    public Image ArrowLeft;
    public Image ArrowRight;
    public Text Txt;

    public bool Touched { get; private set; }

    private Color ArrowColorWhite;
    private Color ArrowColorRed;
    private Color TextColor;
    private Color TextColorMarked;

    private RectTransform RectT;

    private void Awake() {
        Instance = this;
        ArrowColorWhite = new Color(1, 1, 1, 0.25f);
        ArrowColorRed = new Color(1, 0, 0, 0.5f);
        TextColor = new Color(1, 1, 1, 0.66f);
        TextColorMarked = new Color(1, 1, 1, 1);
        RectT = GetComponent<RectTransform>();
    }

    private void Update() {
        // The top edge is placed banner height plus 90 below the parent's top, then the height is
        // set to 90. For example, a banner of 50 gives a top offset of -140.
        RectT.offsetMax = new Vector2(0, -AdManager.Instance.CurrentBannerHeight - 90);
        RectT.sizeDelta = new Vector2(0, 90);

        // Touched is cleared every frame the primary button is not held, so it lasts only as long
        // as the press.
        if (!Input.GetKey(KeyCode.Mouse0)) {
            Touched = false;
        }

        if (MainCamera.Instance.Rotating) {
            // Rotating right reddens the left arrow and rotating left reddens the right one, and
            // the opposite arrow becomes invisible.
            if (MainCamera.Instance.RotatingRight) {
                ArrowLeft.color = ArrowColorRed;
                ArrowRight.color = Color.clear;
            } else if (MainCamera.Instance.RotatingLeft) {
                ArrowRight.color = ArrowColorRed;
                ArrowLeft.color = Color.clear;
            }
        } else if (Touched) {
            ArrowLeft.color = ArrowColorWhite;
            ArrowRight.color = ArrowColorWhite;
        } else {
            ArrowLeft.color = Color.clear;
            ArrowRight.color = Color.clear;
        }

        // The label is only highlighted for a press that is not accompanied by camera rotation.
        if (Touched && !MainCamera.Instance.Rotating) {
            Txt.color = TextColorMarked;
        } else {
            Txt.color = TextColor;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        Touched = true;
    }
}
