using UnityEngine.UI;

public class PopupInfo : Popup
{
    /// <summary>
    /// Must be assigned before Show runs.
    /// </summary>
    public Text Txt;
    
    public PopupInfo()
    {
        
    }

    /// <summary>
    /// "new" hides Popup.Show, so calls through a Popup reference skip this text.
    /// </summary>
    public new void Show(string text)
    {
        Txt.text = text;
    }
}
