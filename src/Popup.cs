/*
 * Base for popups: Close fires the Closed callback, then has UIPopups remove the object, and
 * Update shifts it down by half the current banner height.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
    public delegate void DelegateClosed();
    public DelegateClosed Closed;

    public virtual void Close() {
        if (Closed!=null) {
            Closed();
        }
        UIPopups.Instance.Kill(gameObject);
    }

    public virtual void Update() {
        GetComponent<RectTransform>().localPosition = new Vector3(0, -AdManager.Instance.CurrentBannerHeight / 2,0);
    }
}
