/*
 * Shows how many parts remain in the match's parts container and lets the player page through them
 * with left and right buttons. Paging hides the selected part, activates its neighbour with
 * wrap-around, then refreshes the parts camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelParts : MonoBehaviour {
    public Button BtnLeft;
    public Button BtnRight;
    public Text TxtParts;

    private void Awake() {
        TxtParts.text = string.Empty;
    }

    private void Update() {
        int parts_left = 0;

        if (Match.Instance != null) {
            if (Match.Instance.GameTimer.IsRunning) {
                parts_left = Match.Instance.ContainerParts.transform.childCount;
            }
        }

        // Paging needs at least two parts and is hidden while the parts camera rotates.
        BtnLeft.gameObject.SetActive(parts_left > 1 && !PartsCamera.Instance.IsRotating);
        BtnRight.gameObject.SetActive(parts_left > 1 && !PartsCamera.Instance.IsRotating);
        if (parts_left > 0) {
            TxtParts.text = "Parts: " + parts_left;
        } else if (TxtParts.text.Length > 0) {
            TxtParts.text = string.Empty;
        }
    }

    public void BtnLeft_Click() {
        GameObject go_part = Match.Instance.SelectedPart;

        if (go_part != null) {
            go_part.SetActive(false);

            // Wraps from the first child to the last; for example, index 0 of 4 goes to 3.
            int sibling_index = go_part.transform.GetSiblingIndex() - 1;
            if (sibling_index < 0) {
                sibling_index = go_part.transform.parent.childCount - 1;
            }

            // The index comes from the part's own parent but is looked up in ContainerParts, so
            // the selected part must be a child of ContainerParts.
            Match.Instance.ContainerParts.transform.GetChild(sibling_index).gameObject.SetActive(true);

            PartsCamera.Instance.UpdateTransform();
        }
    }

    public void BtnRight_Click() {
        GameObject go_part = Match.Instance.SelectedPart;

        if (go_part != null) {
            go_part.SetActive(false);

            int sibling_index = go_part.transform.GetSiblingIndex() + 1;
            // Wraps from the last child to the first: index 3 of 4 becomes 4, which is reset to 0.
            if (sibling_index >= go_part.transform.parent.childCount) {
                sibling_index = 0;
            }

            Match.Instance.ContainerParts.transform.GetChild(sibling_index).gameObject.SetActive(true);

            PartsCamera.Instance.UpdateTransform();
        }
    }
}
