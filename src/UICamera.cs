/*
 * Exposes this object's Camera through a static Instance, set in Awake; Background reads its
 * aspect.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static UICamera Instance;

    public Camera Cam;

    private void Awake()
    {
        Instance = this;
        Cam = GetComponent<Camera>();
    }
}
