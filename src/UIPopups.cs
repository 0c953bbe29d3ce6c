/*
 * Manages a stack of popups held as children of this transform. Create clones the first prefab in
 * Popups matching the requested type, and only the topmost child stays active. Kill destroys a
 * popup and reactivates the one beneath it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPopups : MonoBehaviour {
    public static UIPopups Instance;
    public List<Popup> Popups;

    private void Awake() {
        Instance = this;
    }

    public void Kill(GameObject popup) {
        Destroy(popup);
        ManagePopups(true);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so right after Kill the dying popup is
    /// still the last child. justKilled therefore activates the second-to-last child instead.
    /// </summary>
    public void ManagePopups(bool justKilled = false) {
        foreach (Transform child in transform) {
            if (child.GetSiblingIndex() < transform.childCount - 1) {
                child.gameObject.SetActive(false);
            }
        }

        if (!justKilled) {
            if (transform.childCount > 0) {
                transform.GetChild(transform.childCount - 1).gameObject.SetActive(true);
            }
        } else if (justKilled) {
            if (transform.childCount > 1) {
                transform.GetChild(transform.childCount - 2).gameObject.SetActive(true);
            }
        }
    }

    public T Create<T>() {
        foreach (Popup popup in Popups) {
            if (popup is T) {
                GameObject clone = Instantiate(popup.gameObject, transform);
                ManagePopups();
                return clone.GetComponent<T>();
            }
        }
        // Returns default(T), which is null for reference types, when no prefab matches.
        return default(T);
    }

    public bool HasPopups() {
        // Counts every child, including a popup that has been killed this frame but not yet
        // removed.
        return transform.childCount > 0;
    }

    public void CloseAll() {
        foreach (Transform child in transform) {
            child.GetComponent<Popup>().Close();
        }
    }
}
