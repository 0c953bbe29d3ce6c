/*
 * End-of-level popup that, on Awake, shows the elapsed time and the saved best time of the current
 * level, and hides the Next button's parent when no level follows. Both buttons run their own
 * callback and then Close, which fires Closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelEnd : Popup {
    public Button BtnNext;

    public Text TxtTime;
    public Text TxtBestTime;
    public Text TxtInfo;

    public delegate void DelegateBack();
    public DelegateBack BackClicked;

    public delegate void DelegateNext();
    public DelegateNext NextClicked;

    private void Awake() {
        if (Match.Instance != null) {
            TimeSpan elapsed = Match.Instance.GameTimer.Elapsed;
            // Only the Minutes and Seconds parts are shown, so a run of 1 h 2 min 5 s reads as
            // 02:05.
            TxtTime.text = "Your Time: " + elapsed.Minutes.ToString("00") + ":" + elapsed.Seconds.ToString("00");
            LevelSaveState state = SaveGame.Instance.GetState(Match.Instance.CurrentLevelPrefab);
            // A level that is not done, or has no recorded time, shows dashes instead.
            if (state.Done && state.BestTime != null) {
                TimeSpan bestTime = state.BestTime.Value;
                TxtBestTime.text = "Best Time: " + bestTime.Minutes.ToString("00") + ":" + bestTime.Seconds.ToString("00");
            } else {
                TxtBestTime.text = "Best Time: --/--";
            }
            TxtInfo.text = "You completed this level.";
            if (SaveGame.Instance.GetNextLevel(Match.Instance.CurrentLevelPrefab)==null) {
                BtnNext.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void Back_Click() {
        if(BackClicked!=null) {
            BackClicked();
        }
        // The callback runs before Close, so it runs while the popup still exists.
        Close();
    }

    public void Next_Click() {
        if (NextClicked != null) {
            NextClicked();
        }
        Close();
    }
}
