/*
 * Keeps the banner panel sized to the current ad banner height each frame. Activate and Deactivate
 * toggle every other child while leaving the banner panel as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatic : MonoBehaviour {
    public static UIStatic Instance;
    public RectTransform PanelBanner;

    private void Awake() {
        Instance = this;
    }

    private void Update() {
        PanelBanner.sizeDelta = new Vector2(0, AdManager.Instance.CurrentBannerHeight);
    }

    public void Activate() {
        foreach (Transform child in transform) {
            if (child != PanelBanner.transform) {
                child.gameObject.SetActive(true);
            }
        }
    }

    public void Deactivate() {
        foreach (Transform child in transform) {
            if (child != PanelBanner.transform) {
                child.gameObject.SetActive(false);
            }
        }
    }
}
