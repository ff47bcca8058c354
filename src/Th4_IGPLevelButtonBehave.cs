/*
 * Loads a personal level in build mode when its button is chosen, reading the file named by the
 * button label inside SceneManager.levelFolder. CurrentLevelID is set to -1 rather than a server
 * id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Th4_IGPLevelButtonBehave : MonoBehaviour {

    public Text myText;
    public Image myImage;

    public void LoadMe()
    {
        SceneManager.LevelType = LevelTypeValue.Personal;

        SceneManager.BuildMode = true;

        // feed button data to scene Manager
        SceneManager.Instance.cLevelName = myText.text;

        using (FileStream fileStream = File.Open(SceneManager.levelFolder + '/' + myText.text, FileMode.Open))
        {
            SceneManager.CLevel = fileStream.ReadComunityLevel();
        }
        SceneManager.CLevel.LoadIntoScene();
        SceneManager.CurrentLevelID = -1;

        // close menu
        SceneManager.CurrentMenu = GameMenus.None;
    }
}
