/*
 * Popup whose Show only writes the given message into a UI Text.
 */
using UnityEngine.UI;

public class PopupInfo : Popup
{
    public Text Txt;

    public void Show(string text)
    {
        Txt.text = text;
    }
}
