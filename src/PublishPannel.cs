/*
 * Shows the publish panel for a personal level. When the menu becomes Publish, it fills the level
 * name from the current level and the owner name from PlayerPrefs, then slides in. When the menu
 * leaves Publish, it saves the owner name back and slides out. While the panel is open, OnGUI
 * draws two text fields and two buttons on its interactive areas: one button starts SubmitLevel
 * and the other closes the menu. SubmitLevel serializes the current level to bytes, posts it with
 * both names and the device identifier as a multipart form, and shows the JSON reply in a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SimpleJSON;

/***************************************************************************************************************
 * This behaviour is responsible for displaying the interface for submitting level data over the network.
 * It should be called from the pregress menu in a personal level.
 *
 * *************************************************************************************************************/

public class PublishPannel : MonoBehaviour {

    /// <summary>
    /// Text meshes showing the names; they are changed only through the LevelName and OwnerName
    /// setters.
    /// </summary>
    public TextMesh levelNameMesh;
    public TextMesh ownerNameMesh;

    private aGUIPannel pannel;
    private aGUIInGameSlideMenu slideMenu;

    private string levelName;
    private string ownerName;

    /// <summary>
    /// Names longer than these limits are cut to the limit.
    /// </summary>
    private const int MAX_LEVEL_NAME_LENGTH = 20;
    private const int MAX_OWNER_NAME_LENGTH = 20;
    /// <summary>
    /// Reply bytes past this 64 KiB limit are not read.
    /// </summary>
    private const int MAX_RESPONSE_BYTES = 65536;
    /// <summary>
    /// PlayerPrefs key under which the owner name persists between sessions.
    /// </summary>
    private const string STREING_PLAYER_NAME_KEY = "CommunityPlayerName";

    private bool m_touchScreenVisable;
    private string LevelName
    {
        get
        {
            return levelName;
        }
        set
        {
            // Compares the input after cutting it to the limit, so the field and mesh change only
            // when the first 20 characters differ. For example, a 25-character entry stores just
            // its first 20 characters.
            if (value.Substring(0, Mathf.Min(MAX_LEVEL_NAME_LENGTH, value.Length)) != levelName)
            {
                levelName = value;
                if (levelName.Length > MAX_LEVEL_NAME_LENGTH)
                    levelName = levelName.Remove(MAX_LEVEL_NAME_LENGTH);

                levelNameMesh.text = levelName;
            } 
        }
    }

    private bool TouchScreenVisible
    {
        get
        {
            return m_touchScreenVisable;
        }
        set
        {
            // Acts only on a change in visibility. When the on-screen keyboard closes, hotControl
            // is reset to 0 so no IMGUI control stays captured.
            if (m_touchScreenVisable != value)
            {
                if (!value)
                {
                    GUIUtility.hotControl = 0;
                }
                m_touchScreenVisable = value;
            }
        }
    }

    private string OwnerName
    {
        get
        {
            return ownerName;
        }
        set
        {
            // Same truncation rule as LevelName, using the owner name limit.
            if (value.Substring(0, Mathf.Min(MAX_OWNER_NAME_LENGTH, value.Length)) != ownerName)
            {
                ownerName = value;
                if (ownerName.Length > MAX_OWNER_NAME_LENGTH)
                    ownerName = ownerName.Remove(MAX_OWNER_NAME_LENGTH);
                ownerNameMesh.text = ownerName;
            }
        }
    }

    void Awake()
    {
        pannel = GetComponent<aGUIPannel>();
        slideMenu = GetComponent<aGUIInGameSlideMenu>();

        SceneManager.menuChangeProcessor += HandleMenuChange;
        // Assigns the backing fields directly, bypassing the setters, so the text meshes are not
        // touched here.
        levelName = "New Name";
        ownerName = "New Owner Name";
    }
    void OnDestroy()
    {
        SceneManager.menuChangeProcessor -= HandleMenuChange;
    }

    void OnGUI()
    {
        //Do not respond to input while a global popup is visible
        GUI.enabled = !aPopupNotification.Active;

        // Controls respond only while Publish is the current menu.
        if (SceneManager.CurrentMenu == GameMenus.Publish)
        {
            // Area 2 submits; each tap starts its own coroutine and request.
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[2].renderer.bounds))
            {
                StartCoroutine(SubmitLevel());
            }

            // Area 3 sets the menu to None, which makes HandleMenuChange save the owner name and
            // slide the panel out.
            if (aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[3].renderer.bounds))
            {
                SceneManager.CurrentMenu = GameMenus.None;
            }
            //Touch screen keyboard support
            TouchScreenVisible = TouchScreenKeyboard.visible;
            // Areas 0 and 1 edit the level and owner names. The fields show the stored strings and
            // write back through the properties, so edits are trimmed and the meshes follow.
            LevelName = aGUI.BoundsBasedTextField(levelName, pannel.GUICam, pannel.interactiveAreas[0].renderer.bounds);
            OwnerName = aGUI.BoundsBasedTextField(ownerName, pannel.GUICam, pannel.interactiveAreas[1].renderer.bounds);
        }
    }

    private void HandleMenuChange(GameMenus oldMenu, GameMenus newMenu)
    {
        if (newMenu == GameMenus.Publish)
        {

            //Get the playerName from the played prefs
            LevelName = SceneManager.Instance.cLevelName;
            // Without a stored name the owner defaults to "Player 1".
            if (PlayerPrefs.HasKey(STREING_PLAYER_NAME_KEY))
                OwnerName = PlayerPrefs.GetString(STREING_PLAYER_NAME_KEY);
            else
                OwnerName = "Player 1";
            
            //Bring the pannel into view
            slideMenu.SlideIn();
            
        }
        else if (oldMenu == GameMenus.Publish)
        {
            
            //Save the player name for later publishing
            PlayerPrefs.SetString(STREING_PLAYER_NAME_KEY, OwnerName);
            // Slides out only after the owner name has been written to PlayerPrefs.
            slideMenu.SlideOut();
            
        }
    }

    //Submits the serialized level data to the server
    IEnumerator SubmitLevel()
    {
        // Serializes the current level into memory and rewinds the stream so Read copies from byte
        // 0 into an array sized to the stream.
        MemoryStream stream = new MemoryStream();
        SceneManager.CLevel.WriteToStream(stream);
        stream.Seek(0, SeekOrigin.Begin);
        byte[] data = new byte[stream.Length];
        stream.Read(data, 0, (int)stream.Length);

        Dictionary<string, object> postParameters = new Dictionary<string, object>();
        postParameters.Add("deviceName", SystemInfo.deviceUniqueIdentifier);
        postParameters.Add("playerName", OwnerName);
        postParameters.Add("levelName", LevelName);
        // The level bytes are sent as a file part named levelData with a generic binary content
        // type.
        postParameters.Add("levelData", new FormUpload.FileParameter(data, "levelData", "application/octet-stream"));

        string postURL = "https://levels.example/fantastic/submit_level_timerless.php";

        string userAgent = "Someone";

        aPopupNotification.DisplayMessage("Waiting for server to process level data . . ", false);
        HttpWebRequest webReq = FormUpload.CreateMultipartFormDataPostRequest(postURL, userAgent, postParameters);
        
        //Make sure we have a valid response
        while (!webReq.HaveResponse)
        {
            yield return 0;
        }
        //convert it into a string and display it on the screen
        HttpWebResponse webResponse = webReq.GetResponse() as HttpWebResponse;
        Stream sourceStream = webResponse.GetResponseStream();
        // The reply is read with the same loop as the rating upload. It stops on a full buffer, at
        // ContentLength when that is known, or when a read returns 0.
        byte[] byteData = new byte[MAX_RESPONSE_BYTES];
        int totalRead = 0;
        while (totalRead < byteData.Length && (webResponse.ContentLength < 0 || totalRead < webResponse.ContentLength))
        {
            System.IAsyncResult readResult = sourceStream.BeginRead(byteData, totalRead, byteData.Length - totalRead, null, SceneManager.Instance.cLevelName);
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
        // Each byte becomes the char with the same value.
        for (int i = 0; i < totalRead; i++)
        {
            fullResponse += (char)byteData[i];
        }
        webResponse.Close();
        Debug.Log(fullResponse);
        var content = JSONNode.Parse(fullResponse);

        // A Success key means the level was accepted; otherwise the Fail text is shown. These
        // popups pass no callback, so the menu does not change.
        if (content["Success"] != null)
        {
            aPopupNotification.DisplayMessage("Server processed level succesfully");
        }
        else
        {
            aPopupNotification.DisplayMessage("Server rejected the level you submited for the following reason:\n" + (string)content["Fail"]);
        }
    }

}
