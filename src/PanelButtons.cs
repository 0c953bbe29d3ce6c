/*
 * Drives the in-match button bar. Each frame it shows or hides button groups based on match state,
 * open popups and a local quit-confirmation mode. Its click handlers forward to Match, AdManager
 * and Loader. Quit only switches into question mode; Yes tries an ad and leaves to the main menu,
 * and No returns to the normal buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelButtons : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static PanelButtons Instance;

    public Button BtnAdd;
    public Button BtnRemove;
    public Button BtnQuit;
    public Button BtnYes;
    public Button BtnNo;
    public Button BtnQuestion;
    /// <summary>
    /// While true, the Yes, No and question groups replace the Add, Remove and Quit groups.
    /// </summary>
    private bool QuestionMode;

    private void Awake() {
        Instance = this;
    }

    private void Update() {
        UpdateActiveButtons();
    }

    #region CLICK EVENTS
    public void Yes_Click() {
        QuestionMode = false;
        // Passing no callback means the menu load on the next line runs as soon as this call
        // returns, not when the ad finishes.
        AdManager.Instance.TryShowAd(null);
        Loader.Instance.GoToMainMenu();
    }

    public void No_Click() {
        QuestionMode = false;
    }

    public void Quit_Click() {
        QuestionMode = true;
    }

    public void Place_Click() {
        // Clicks are ignored while the parts camera is still rotating, and with nothing selected.
        if (Match.Instance.SelectedPart != null && !PartsCamera.Instance.IsRotating) {
            Match.Instance.SelectPart(Match.Instance.SelectedPart.GetComponent<PuzzleObject>(), true);
            Match.Instance.PutInGame(Match.Instance.SelectedPart, true);
        }
    }

    public void Remove_Click() {
        if (Match.Instance.SelectedPartInGame != null && !PartsCamera.Instance.IsRotating) {
            Match.Instance.TakeBack(Match.Instance.SelectedPartInGame.gameObject);
        }
    }
    #endregion

    public void DisableAllButtons() {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }
    }

    public void ActivateAllButtons() {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(true);
        }
    }

    public void UpdateActiveButtons() {
        if (Match.Instance != null) {
            bool popups = UIPopups.Instance.HasPopups();

            // Each line toggles the button's parent object, not the button. Add also needs parts
            // left in the container, Remove needs a part selected in game, and Quit needs a
            // running match.
            BtnAdd.transform.parent.gameObject.SetActive(!popups && !QuestionMode && Match.Instance.ContainerParts.transform.childCount > 0);
            BtnRemove.transform.parent.gameObject.SetActive(!popups && !QuestionMode && Match.Instance.SelectedPartInGame != null);
            BtnQuit.transform.parent.gameObject.SetActive(!popups && !QuestionMode && Match.Instance.State == MatchState.Running);
            BtnNo.transform.parent.gameObject.SetActive(!popups && QuestionMode);
            BtnQuestion.transform.parent.gameObject.SetActive(!popups && QuestionMode);
            BtnYes.transform.parent.gameObject.SetActive(!popups && QuestionMode);
        }
    }
}
