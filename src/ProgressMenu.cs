/*
 * Drives the end-of-level panel. It slides in when SceneManager switches to the Progress menu and
 * slides out when that menu is left. While the panel is active, OnGUI turns taps on its
 * interactive areas into menu changes, Everyplay calls or an action that depends on the level
 * type. Area 4 acts as Next Level for campaign levels, Publish for personal levels and Rate for
 * community levels, and HandleMenuChange sets its label before the panel slides in. On community
 * levels the five stars set the rate field, which SubmitLevelRating posts as a multipart form,
 * showing the JSON reply in a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SimpleJSON;

//Takes care of displaying the menu you see at the end of events
public class ProgressMenu : MonoBehaviour
{
    /// <summary>
    /// Parent of the star rating UI; LevelTypeChangeHandler activates it only for community levels.
    /// </summary>
    public GameObject ratingTab;
    /// <summary>
    /// Star buttons ordered from one star to five; LevelTypeRelatedUI reads indices 0 to 4, so at
    /// least five entries are required.
    /// </summary>
    public GameObject[] ratingStars;
    
    private aGUIPannel pannel;
    private aGUIInGameSlideMenu slideInBehaviour;
    /// <summary>
    /// Stars chosen by the player: 0 until a star is tapped, then 1 to 5. It is sent as the rating
    /// form field.
    /// </summary>
    private int rate;

    private bool needEveryPlayEnabled;

    private void Awake()
    {
        slideInBehaviour = GetComponent<aGUIInGameSlideMenu>();
        Everyplay.Initialize();
        //Subscribe to change events
        SceneManager.menuChangeProcessor += HandleMenuChange;
        SceneManager.levelTypeChangeHandlers += this.LevelTypeChangeHandler;
        rate = 0;
    }
    
    private void OnDestroy()
    {
        //Do not leave dangling callbacks
        SceneManager.menuChangeProcessor -= HandleMenuChange;
        SceneManager.levelTypeChangeHandlers -= this.LevelTypeChangeHandler;
    }

    private void Start()
    {
        // The slide-in component's panel supplies the GUI camera and the interactive areas that
        // every button below tests against.
        pannel = slideInBehaviour.pannel;
    }

    private void OnGUI()
    {
        // Buttons are processed only while the panel reports itself active, so taps do nothing
        // while it is hidden.
        if (pannel.pannelActive)
        {
            //Do not allow input while a global popup is active
            GUI.enabled = !aPopupNotification.Active;

            // Area 0 sets the menu to None, which makes HandleMenuChange slide this panel out.
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[0].renderer.bounds))
            {
                SceneManager.CurrentMenu = GameMenus.None;
            }

            // Areas 1 to 3 open the Everyplay sharing modal, open the Everyplay view and replay
            // the last recording. When recording is off in settings, each of them switches to the
            // Options menu instead.
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[1].renderer.bounds))
            {
                if (SceneManager.Settings.RecordingEnabled)
                    Everyplay.ShowSharingModal();
                else
                    SceneManager.CurrentMenu = GameMenus.Options;
            }
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[2].renderer.bounds))
            {
                if (SceneManager.Settings.RecordingEnabled)
                    Everyplay.Show();
                else
                    SceneManager.CurrentMenu = GameMenus.Options;
            }
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[3].renderer.bounds))
            {
                if (SceneManager.Settings.RecordingEnabled)
                    Everyplay.PlayLastRecording();
                else
                    SceneManager.CurrentMenu = GameMenus.Options;
            }
            LevelTypeRelatedUI();
        }
    }

    /// <summary>
    /// Handles area 4 and the rating stars, whose behaviour depends on SceneManager.LevelType.
    /// </summary>
    void LevelTypeRelatedUI()
    {
        //Do we even have a Next/Publish/rate Button
        if (SceneManager.LevelType != LevelTypeValue.Campaign || SceneManager.CurrentLevelID < SceneManager.MaxAvailableLevel)
        {
            // Area 4 is live for every non-campaign level, but for a campaign level only while a
            // later level is available. For example, CurrentLevelID 3 with MaxAvailableLevel 3
            // skips the button.
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[4].renderer.bounds))
            {
                switch (SceneManager.LevelType)
                {
                    case (LevelTypeValue.Campaign):
                        // Moves to the next campaign level ID and closes the panel.
                        SceneManager.CurrentLevelID++;
                        SceneManager.CurrentMenu = GameMenus.None;
                        break;
                    case (LevelTypeValue.Personal):
                        SceneManager.CurrentMenu = GameMenus.Publish;
                        break;
                    case (LevelTypeValue.Comunity):
                        // Runs as a coroutine, so waiting for the server spreads over frames
                        // instead of blocking OnGUI.
                        StartCoroutine(SubmitLevelRating());
                        break;
                }
            }
        }
        //Do we need to worry about rating
        if (SceneManager.LevelType == LevelTypeValue.Comunity)
        {
            // Tapping star i fills stars 0 to i and empties the rest. For example, tapping the
            // third star (i = 2) fills three, empties two and sets rate to 3.
            for (int i = 0; i < 5; i++)
            {
                if (aGUI.BoundsBasedButton(pannel.GUICam, ratingStars[i].renderer.bounds))
                {
                    for (int j = 0; j <= i; j++)
                    {
                        ratingStars[j].GetComponent<SpriteRenderer>().sprite = SceneManager.Theme.ratingStartFull;
                    }
                    for (int j = i + 1; j < 5; j++)
                    {
                        ratingStars[j].GetComponent<SpriteRenderer>().sprite = SceneManager.Theme.ratingStartEmpty;
                    }
                    rate = i + 1;
                }
            }
        }
    }

    /// <summary>
    /// Called by SceneManager on every menu change; only entering or leaving Progress matters here.
    /// </summary>
    void HandleMenuChange(GameMenus oldMenu, GameMenus newMenu)
    {
        if (newMenu == GameMenus.Progress)
        {
            switch (SceneManager.LevelType)
            {
                case (LevelTypeValue.Campaign):
                    // On the last available campaign level the label is left unchanged and child 0
                    // of area 4 is shown; every other case hides that child.
                    if (SceneManager.CurrentLevelID < SceneManager.MaxAvailableLevel)
                    {
                        // The label text lives on the parent of area 4, not on the area itself.
                        pannel.interactiveAreas[4].transform.parent.GetComponent<TextMesh>().text = "Next Level";
                        pannel.interactiveAreas[4].transform.GetChild(0).gameObject.SetActive(false);
                    } 
                    else
                    {
                        pannel.interactiveAreas[4].transform.GetChild(0).gameObject.SetActive(true);
                    }
                    
                    break;
                case (LevelTypeValue.Personal):
                    pannel.interactiveAreas[4].transform.parent.GetComponent<TextMesh>().text = "Publish";
                    pannel.interactiveAreas[4].transform.GetChild(0).gameObject.SetActive(false);
                    break;
                case (LevelTypeValue.Comunity):
                    pannel.interactiveAreas[4].transform.parent.GetComponent<TextMesh>().text = "Rate";
                    pannel.interactiveAreas[4].transform.GetChild(0).gameObject.SetActive(false);
                    break;
      
                }
            
            //Bring the menu into view
            slideInBehaviour.SlideIn();
        }
        else if (oldMenu == GameMenus.Progress)
        {
            //Bring the menu out of view
            slideInBehaviour.SlideOut();
        }
    }

    //Determines whether the rating star should be shown based on levelType
    public void LevelTypeChangeHandler(LevelTypeValue oldType, LevelTypeValue newType)
    {
        // Every type other than community, including campaign and personal, hides the rating tab.
        switch (newType)
        {
            case (LevelTypeValue.Comunity):
                ratingTab.SetActive(true);
                break;

            default:
                ratingTab.SetActive(false);
                break;
        }
    }

    //Submits the player's rating of the current level to the server
    IEnumerator SubmitLevelRating()
    {
        
        // Shows a waiting message before the form is built and sent.
        aPopupNotification.DisplayMessage("Waiting for Server to process rating...", false);
        // The form carries the level ID, the device identifier and the star count. A rate of 0 is
        // sent if no star was tapped.
        Dictionary<string, object> postParameters = new Dictionary<string, object>();
        postParameters.Add("levelID", SceneManager.CurrentLevelID);
        postParameters.Add("deviceName", SystemInfo.deviceUniqueIdentifier);
        postParameters.Add("rating", rate);

        string postURL = "https://levels.example/fantastic/rate_level.php";

        string userAgent = "Someone";

        HttpWebRequest webReq = FormUpload.CreateMultipartFormDataPostRequest(postURL, userAgent, postParameters);

        // Yields one frame at a time until the request reports a response, so the game keeps
        // running meanwhile.
        while (!webReq.HaveResponse)
        {
            yield return 0;
        }

        HttpWebResponse webResponse = webReq.GetResponse() as HttpWebResponse;
        Stream sourceStream = webResponse.GetResponseStream();
        // The reply is capped at 10000 bytes; any bytes past that are not read.
        byte[] data = new byte[10000];
        int totalRead = 0;
        // Reading stops when the buffer is full, when ContentLength bytes have arrived (a negative
        // ContentLength means the length is unknown), or when a read returns 0.
        while (totalRead < data.Length && (webResponse.ContentLength < 0 || totalRead < webResponse.ContentLength))
        {
            // Each asynchronous read is polled once per frame until it completes.
            System.IAsyncResult readResult = sourceStream.BeginRead(data, totalRead, data.Length - totalRead, null, SceneManager.Instance.cLevelName);
            while (!readResult.IsCompleted)
            {
                yield return 0;
            }
            int bytesRead = sourceStream.EndRead(readResult);
            if (bytesRead <= 0)
            {
                break;
            }
            totalRead += bytesRead;
        }
        string fullResponse = string.Empty;
        // Maps each byte to the char with the same value, so a multi-byte UTF-8 sequence becomes
        // several chars.
        for (int i = 0; i < totalRead; i++)
        {
            fullResponse += (char)data[i];
        }
        webResponse.Close();

        var content = JSONNode.Parse(fullResponse);
        // A reply with a Success key counts as recorded; otherwise the Fail value is shown as the
        // reason. Both popups get a callback that sets the menu to None, which closes this panel.
        if (content["Success"] != null)
        {
            aPopupNotification.DisplayMessage("Server succesfully recorded you rating for this level", true, delegate() { SceneManager.CurrentMenu = GameMenus.None; });
        }
        else
        {
            aPopupNotification.DisplayMessage("Server could not record you rating for the following reason:\n" + (string)content["Fail"], true, delegate() { SceneManager.CurrentMenu = GameMenus.None; });
        }
    }
}
