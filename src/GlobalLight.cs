/*
 * Exposes the scene's Light component through a static Instance, set in Awake.
 */
using UnityEngine;

public class GlobalLight : MonoBehaviour
{
    public static GlobalLight Instance;

    public Light Light;

    private void Awake()
    {
        Instance = this;
        Light = GetComponent<Light>();
    }
}
