/*
 * On Start, records the current resolution, sets non-editor builds to a 720-pixel-wide window with
 * the same aspect, targets 60 fps, and shows the main menu. GoToMainMenu tears down any running
 * Match and Background, spawns a fresh background, hides the static UI and both game cameras, and
 * opens the main menu popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class Loader : MonoBehaviour
{
    public static Loader Instance;

    public GameObject PrefabMatch;
    public GameObject PrefabBackground;

    public List<GameObject> Levels;

    public Resolution StandardRes;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StandardRes = UnityEngine.Screen.currentResolution;
        if (!Application.isEditor)
        {
            // Example: a 1080×2340 screen has an aspect of about 0.4615, which gives 720×1560,
            // windowed, at 60 Hz.
            float aspect = (float)UnityEngine.Screen.currentResolution.width / UnityEngine.Screen.currentResolution.height;
            UnityEngine.Screen.SetResolution(720, (int)(720 / aspect), false, 60);
        }

        Application.targetFrameRate = 60;

	    GoToMainMenu();
	}

    public void GoToMainMenu()
    {
        if (Match.Instance != null)
        {
            // Unity defers Destroy to the end of the frame, so the new background is created while
            // the old one still exists. Background.Instance is then reassigned when the new one
            // wakes.
            Destroy(Match.Instance.gameObject);
        }
        if (Background.Instance != null)
        {
            Destroy(Background.Instance.gameObject);
        }

        Instantiate(PrefabBackground);
        UIStatic.Instance.Deactivate();
        PartsCamera.Instance.gameObject.SetActive(false);
        MainCamera.Instance.gameObject.SetActive(false);

        UIPopups.Instance.Create<PopupMainMenu>();
    }
}
