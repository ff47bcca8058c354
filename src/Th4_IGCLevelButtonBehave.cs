/*
 * One button in the community level list, holding the level's server id, label, thumbnail and
 * rating stars. LoadMe starts a coroutine that posts the id to the server, polls each frame for
 * the reply, and reads the level from the response stream. It then stores it with its numeric id
 * and label in SceneManager, loads it into the scene in build mode, and closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
using System.Collections.Generic;

public class Th4_IGCLevelButtonBehave : MonoBehaviour
{
    public Text myText;
    public Image myImage;
    public string id;
    public Image[] stars;
    public Text ratingText;

    public void LoadMe()
    {
        StartCoroutine(GetLevelData());
    }

    System.Collections.IEnumerator GetLevelData()
    {
        aPopupNotification.DisplayMessage("Please wait while level content is being dowloaded from server.", false);

        // Level type and build mode are set before the download, so they hold while the popup is
        // showing.
        SceneManager.LevelType = LevelTypeValue.Comunity;
        SceneManager.BuildMode = true;

        // we need to send a POST request to the server to get the level data file
        Dictionary<string, object> postParameters = new Dictionary<string, object>();
        postParameters.Add("levelID", id);

        string postURL = "https://levels.example/mobile_contraption/get_level.php";
        string userAgent = "Someone";

        HttpWebRequest req = FormUpload.CreateMultipartFormDataPostRequest(postURL, userAgent, postParameters);

        while (!req.HaveResponse)
        {
            yield return 0;
        }

        HttpWebResponse webResponse = req.GetResponse() as HttpWebResponse;

        // the response needs to be deserialized again
        SceneManager.CLevel = webResponse.GetResponseStream().ReadComunityLevel();

        // Convert.ToInt32 throws FormatException if id is not a number.
        SceneManager.CurrentLevelID = Convert.ToInt32(id);
        SceneManager.Instance.cLevelName = myText.text;

        SceneManager.CLevel.LoadIntoScene();

        webResponse.Close();

        aPopupNotification.CloseNotification();

        // close menu
        SceneManager.CurrentMenu = GameMenus.None;
    }
}
