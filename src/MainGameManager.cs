/*
 * Restores campaign progress and the saved contraption at start, saves them again on pause or
 * quit, and switches music when the menu changes. Start reads the PlayerPrefs keys "currentLevel"
 * and "maxAvailableLevel" and copies the contraption file's bytes into
 * SceneManager.Instance.stream before LoadContraption. SaveLastPlayedLevelToFile does the reverse
 * and writes that same stream back to the file. HandleMenuChange is added to the static
 * menuChangeProcessor in Awake and removed in OnDestroy, so a destroyed object is never called.
 */
using UnityEngine;
using System.IO;


public class MainGameManager : MonoBehaviour 
{

	// Use this for initialization
    void Awake()
    {
        SceneManager.menuChangeProcessor += HandleMenuChange;
	}

    void Start()
    {
        SceneManager.LevelType = LevelTypeValue.Campaign;
        if (PlayerPrefs.HasKey("currentLevel"))
        {
            // Mathf.Max turns a negative stored level into 0, so a stored -3 becomes level 0.
            SceneManager.CurrentLevelID = Mathf.Max(0, PlayerPrefs.GetInt("currentLevel"));
            // The contraption file is read only when a level key exists, so a file without a saved
            // level is ignored.
            if (File.Exists(Application.persistentDataPath + "/contraption.data"))
            {
                SceneManager.Instance.ClearCogs();
                using (FileStream fs = new FileStream(Application.persistentDataPath + "/contraption.data", FileMode.Open, FileAccess.Read))
                {
                    // The whole file is buffered, then copied into a new MemoryStream that
                    // LoadContraption reads after the using block has closed the file.
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    SceneManager.Instance.stream = new MemoryStream();
                    SceneManager.Instance.stream.Write(bytes, 0, (int)fs.Length);
                }
                SceneManager.Instance.LoadContraption();

            }

            if (PlayerPrefs.HasKey("maxAvailableLevel"))
            {
                SceneManager.MaxAvailableLevel = PlayerPrefs.GetInt("maxAvailableLevel");
            }
            else
            {
                // Without a stored maximum, the unlocked level falls back to the current one, so
                // current level 4 gives a maximum of 4.
                SceneManager.MaxAvailableLevel = SceneManager.CurrentLevelID;   
            }

        }
        else
        {
            // With no saved level the campaign starts at level 0, and MaxAvailableLevel is left as
            // it was.
            SceneManager.CurrentLevelID = 0;
        }
    }

    void OnDestroy()
    {
        SceneManager.menuChangeProcessor -= HandleMenuChange;
    }


	void HandleMenuChange (GameMenus oldMenu, GameMenus newMenu)
    {
        AudioSource aSource= SceneManager.Instance.GetComponent<AudioSource>();
        // None, Progress and OptionsSlide use game music, and every other menu uses menu music.
        switch (newMenu)
        {
            case GameMenus.None:
            case GameMenus.Progress:
            case GameMenus.OptionsSlide:
                // The clip is swapped and restarted only when it differs, so moving between two
                // game-music menus doesn't restart the track.
                if (aSource.clip != SceneManager.Theme.gameMusic)
                {
                    aSource.clip = SceneManager.Theme.gameMusic;
                    aSource.Play();
                }
                SceneManager.Instance.GetComponent<AudioSource>().clip = SceneManager.Theme.gameMusic;
                break;
            default:
                if ( aSource.clip != SceneManager.Theme.menuMusic)
                {
                    aSource.clip = SceneManager.Theme.menuMusic;
                    aSource.Play();
                }
                break;
        }
	}
    
    void OnApplicationPause(bool pausing)
    {

        // Only the pausing call saves, so resuming does nothing, and non-campaign levels are never
        // saved.
        if ((pausing) && SceneManager.LevelType == LevelTypeValue.Campaign)
        {
            SaveLastPlayedLevelToFile();
        }
    }

    void OnApplicationQuit()
    {
        if (SceneManager.LevelType == LevelTypeValue.Campaign)
        {
            SaveLastPlayedLevelToFile();
        }
    }

    public void SaveLastPlayedLevelToFile()
    {
        // Outside build mode the stream is written as it already stands, with no new
        // SaveContraption.
        if(SceneManager.BuildMode)
         SceneManager.Instance.SaveContraption();

        // FileMode.Create truncates any earlier file, so old bytes can't trail the new data.
        using (FileStream fs = new FileStream(Application.persistentDataPath + "/contraption.data", FileMode.Create, FileAccess.Write))
        {
            SceneManager.Instance.stream.WriteTo(fs);
        }
        // These are the keys Start reads back on the next launch.
        PlayerPrefs.SetInt("currentLevel", SceneManager.CurrentLevelID);
        PlayerPrefs.SetInt("maxAvailableLevel", SceneManager.MaxAvailableLevel);
    }

 
}
