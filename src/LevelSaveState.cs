/*
 * Stores one level's completion flag and optional best time, and converts them to and from a
 * "levelState" XML element. The level is saved as its index in Loader.Instance.Levels, so GetXml
 * and Load only agree while that list keeps the same order.
 */
using System;
using System.Xml;

public class LevelSaveState
{
    public Level Level;
    public bool Done;
    public TimeSpan? BestTime;

    public XmlElement GetXml(XmlDocument doc)
    {
        XmlElement element = doc.CreateElement("levelState");
        element.SetAttribute("level", Loader.Instance.Levels.IndexOf(Level.gameObject).ToString());
        element.SetAttribute("done", Done.ToString());
        if (BestTime != null)
        {
            element.SetAttribute("bestTime", BestTime.Value.ToString());
        }
        else
        {
            // A missing best time is written as an empty attribute, which Load reads back as null.
            element.SetAttribute("bestTime", string.Empty);
        }

        return element;
    }

    public void Load(XmlElement e)
    {
        // Parsing throws on a missing or non-numeric index, an index outside the list, or a done
        // value that is not a boolean string.
        Level = Loader.Instance.Levels[int.Parse(e.GetAttribute("level"))].GetComponent<Level>();
        Done = bool.Parse(e.GetAttribute("done"));
        if (e.GetAttribute("bestTime").Trim() != string.Empty)
        {
            BestTime = TimeSpan.Parse(e.GetAttribute("bestTime"));
        }
        else
        {
            BestTime = null;
        }
    }
}
