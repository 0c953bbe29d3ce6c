/*
 * Main menu popup that lets the player pick a level, see its best time and start a match. The
 * selection starts at the next level SaveGame reports, or the last level when none remains. The
 * plus, minus, first and last handlers move it through Loader.Levels, and plus is blocked until
 * the current level is done. Play goes through an ad attempt only once some level has been won.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupMainMenu : Popup {
    public Text TxtLevel;
    public Text TxtBestTime;
    public GameObject PanelChooseLvl;
    public GameObject BtnChooseLvl;

    private Level SelectedLevel;

    private void Start() {
        PanelChooseLvl.SetActive(false);
        // The level picker button only appears once at least one level has been won.
        BtnChooseLvl.SetActive(SaveGame.Instance.HasWonLevels);

        SelectedLevel = SaveGame.Instance.GetNextLevel(null);
        if (SelectedLevel == null) {
            SelectedLevel = Loader.Instance.Levels[Loader.Instance.Levels.Count - 1].GetComponent<Level>();
        }
        UpdateLevelTxt();
    }

    /// <summary>
    /// Replaces the base Update and keeps the popup's top edge below the ad banner each frame.
    /// </summary>
    public override void Update() {
        GetComponent<RectTransform>().offsetMax = new Vector3(0, -AdManager.Instance.CurrentBannerHeight);
    }

    public void Play_Click() {
        if (SelectedLevel != null) {
            if (SaveGame.Instance.HasWonLevels) {
                // The match is created inside the ad callback, so it starts only when AdManager
                // invokes that callback.
                AdManager.Instance.TryShowAd(() => {
                    Match.CreateMatch(SelectedLevel.gameObject);
                });
            } else {
                Match.CreateMatch(SelectedLevel.gameObject);
            }
        }
    }

    public void Games_Click() {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

    public void Exit_Click() {
        Application.Quit();
    }

    public void Choose_Click() {
        BtnChooseLvl.SetActive(false);
        PanelChooseLvl.SetActive(true);
    }

    public void ChooseClose_Click() {
        PanelChooseLvl.SetActive(false);
        BtnChooseLvl.SetActive(true);
    }

    public void LevelPlus() {
        int current_level = Loader.Instance.Levels.IndexOf(SelectedLevel.gameObject) + 1;
        // Advancing needs a following level and the current one marked done. For example, showing
        // level 3 (index 2) moves to index 3 only if it exists and level 3 is done.
        if (Loader.Instance.Levels.Count > current_level && SaveGame.Instance.GetState(SelectedLevel).Done) {
            SelectedLevel = Loader.Instance.Levels[current_level].GetComponent<Level>();
            UpdateLevelTxt();
        }
    }

    public void LevelMinus() {
        int current_level = Loader.Instance.Levels.IndexOf(SelectedLevel.gameObject) - 1;
        if (current_level >= 0) {
            SelectedLevel = Loader.Instance.Levels[current_level].GetComponent<Level>();
            UpdateLevelTxt();
        }
    }

    public void LevelLast() {
        SelectedLevel = SaveGame.Instance.GetNextLevel(null);
        if (SelectedLevel == null) {
            SelectedLevel = Loader.Instance.Levels[Loader.Instance.Levels.Count - 1].GetComponent<Level>();
        }
        UpdateLevelTxt();
    }

    public void LevelFirst() {
        SelectedLevel = Loader.Instance.Levels[0].GetComponent<Level>();
        UpdateLevelTxt();
    }

    private void UpdateLevelTxt() {
        if (SelectedLevel != null) {
            int level_index = Loader.Instance.Levels.IndexOf(SelectedLevel.gameObject);
            TxtLevel.text = (level_index + 1).ToString();

            LevelSaveState state = SaveGame.Instance.GetState(SelectedLevel);
            // A missing or zero best time shows the dash placeholder. Otherwise it shows mm:ss;
            // for example, 95 s shows 01:35.
            if (state.BestTime != null && state.BestTime.Value.TotalSeconds > 0) {
                TimeSpan time = state.BestTime.Value;
                TxtBestTime.text = "Best Time: " + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            } else {
                TxtBestTime.text = "Best Time: --/--";
            }
        }
    }
}
