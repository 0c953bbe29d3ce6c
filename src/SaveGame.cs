/*
 * Keeps one save state per level prefab listed in Loader, and reads them from and writes them to
 * an XML file. Awake sets the singleton and picks the file path. Start builds a state for each
 * level in Loader order, loads any existing file, then saves at once so the file lists every
 * level. Saved entries refer to levels by their index in Loader's list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class SaveGame : MonoBehaviour {
    public static SaveGame Instance;

    public bool HasWonLevels {
        get {
            foreach (LevelSaveState state in States) {
                if (state.Done) {
                    return true;
                }
            }
            return false;
        }
    }

    private string SavegamePath;

    private List<LevelSaveState> States;

    void Awake() {
        Instance = this;
        States = new List<LevelSaveState>();
        // Desktop builds keep the file next to the game data; mobile builds keep it in the
        // persistent data folder.
        if (!Application.isMobilePlatform) {
            SavegamePath = Application.dataPath + Path.DirectorySeparatorChar + "savegame.xml";
        } else {
            SavegamePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "savegame.xml";
        }
    }

    void Start() {
        foreach(GameObject levelPrefab in Loader.Instance.Levels) {
            LevelSaveState levelState = new LevelSaveState();
            levelState.Level = levelPrefab.GetComponent<Level>();
            States.Add(levelState);
        }
        Load();
        Save();
    }

    public LevelSaveState GetState(Level level) {
        return States.Find(x => x.Level == level);
    }

    /// <summary>
    /// With no level given, returns the first level not yet done; otherwise returns the next one in
    /// Loader's list, or null after the last.
    /// </summary>
    public Level GetNextLevel(Level current=null) {
        GameObject levelPrefab = null;
        if (current == null) {
            levelPrefab = Loader.Instance.Levels.Find(x => !GetState(x.GetComponent<Level>()).Done);
        } else {
            int currentLevelIndex = Loader.Instance.Levels.IndexOf(current.gameObject);
            if (Loader.Instance.Levels.Count > currentLevelIndex+1) {
                levelPrefab = Loader.Instance.Levels[currentLevelIndex + 1];
            }
        }
        return levelPrefab==null?null:levelPrefab.GetComponent<Level>();
    }

    public void Load() {
        if (File.Exists(SavegamePath)) {
            XmlDocument document = new XmlDocument();
            // With no resolver, external resources named in the file are not fetched while it is
            // parsed.
            document.XmlResolver = null;
            document.Load(SavegamePath);
            foreach (XmlElement node in document.GetElementsByTagName("levelState")) {
                // The attribute is an index into Loader.Instance.Levels; text that is not an
                // integer makes int.Parse throw.
                int level = int.Parse(node.GetAttribute("level"));
                LevelSaveState matchingLevelState = States.Find(x => x.Level.gameObject == Loader.Instance.Levels[level]);
                matchingLevelState.Load(node);
            }
        }
    }

    public void Save() {
        XmlDocument document = new XmlDocument();
        XmlElement root = document.CreateElement("root");
        document.AppendChild(root);
        foreach (LevelSaveState state in States) {
            root.AppendChild(state.GetXml(document));
        }
        document.Save(SavegamePath);
    }
}
