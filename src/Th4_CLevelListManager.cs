/*
 * Shows the community level browser: it requests pages of level headers from a server, sorted by
 * the chosen column, and lays them out as rating-starred thumbnail buttons across several columns.
 * FetchComunityLevels sends a multipart form POST with orderBy, startAtPosition and limit, polls
 * for the reply each frame, and splits the MIME reply into a JSON list (part 0) and one image per
 * level (later parts). It appends these to levelList and shots and then starts
 * PopulateComunityLevels, which creates buttons only for rows that have none yet. Scrolling near
 * the bottom asks for the next page, and changing sortOrder clears everything so the next Show
 * starts again from row 0.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using anmar.SharpMimeTools;
using UnityEngine.UI;

public class Th4_CLevelListManager : MonoBehaviour
{
    /// <summary>
    /// Maps each sort choice to the column name sent to the server as orderBy.
    /// </summary>
    private static Dictionary<SortBy, string> sqlColumnNames = new Dictionary<SortBy, string>()
    {
        {SortBy.RecentLevels, "submisionTime"}, 
        {SortBy.BestRated, "rating"}, 
        {SortBy.MostRated, "timesRated"}
    };

    /// <summary>
    /// Header text shown in titleText for each sort choice.
    /// </summary>
    private static Dictionary<SortBy, string> pannelTitles = new Dictionary<SortBy, string>() {
        {SortBy.RecentLevels, "RECENT LEVELS"},
        {SortBy.BestRated, "LEVELS BY RATE"},
        {SortBy.MostRated, "LEVELS BY TIMES RATED"}
    };

    public GameObject buttonPrefab;
    public Canvas myCanvas;
    public RectTransform[] columnStartingAnchors;
    public RectTransform scrollingArea;
    public ScrollRect scrollRect;
    public Text titleText;

    private bool waiting = false;
    private byte[] replyBytes;
    private List<Texture2D> shots = new List<Texture2D>();
    private float fetchStart;

    private SortBy m_sortOrder = SortBy.RecentLevels;  
    /// <summary>
    /// Page size sent as limit; a button count that is a whole number of pages is taken to mean
    /// more rows may exist.
    /// </summary>
    public int batchSize = 50;
    private List<string> personalLevelNames;
    /// <summary>
    /// Per column, the last placed button, or the starting anchor while the column is empty; each
    /// new button is parented to and positioned from this entry.
    /// </summary>
    private RectTransform[] columnAnchors;
    private float fetchTimeout = 30f;
    private int numberOfRowsFetched;
    private JSONNode levelList;
    private bool fetchingNewRows;
    private List<Th4_IGCLevelButtonBehave> buttons;

    public SortBy sortOrder
    {
        get { return m_sortOrder; }
        // Only clears the list; no fetch starts here, but the next Show finds no buttons and
        // fetches page 0 in the new order.
        set
        {
            if (value != m_sortOrder)
            {
                titleText.text = pannelTitles[value];
                ResetContent();
                m_sortOrder = value;
            } 
        }
    }

    void Awake()
    {
        columnAnchors = columnStartingAnchors.Clone() as RectTransform[];
        buttons = new List<Th4_IGCLevelButtonBehave>();
        shots = new List<Texture2D>();
    }

    public void Show()
    {
        myCanvas.enabled = true;
        if (buttons.Count == 0)
        {
            StartCoroutine(FetchComunityLevels(sortOrder, 0));
        }
    }

    public void Hide()
    {
        myCanvas.enabled = false;
    }

    IEnumerator PopulateComunityLevels()
    {
        // Stops when some buttons exist but fewer than a full batch.
        if (buttons.Count > 0 && buttons.Count < batchSize)
        {
            yield break;
        }

        // get dimension and position information from prefab
        RectTransform prefabRTrans = Th4_UIManager.Instance.pLevelPanel.buttonPrefab.transform as RectTransform;

        // Starts at buttons.Count so an appended page only adds buttons for its new rows; shots[i]
        // must line up with levelList[i], which holds because each page appends its images in row
        // order.
        for (int i = buttons.Count; i < levelList.Count; i++)
        {
            GameObject newButton = Instantiate(Th4_UIManager.Instance.cLevelPanel.buttonPrefab,
                columnAnchors[i % columnAnchors.Length].TransformPoint(prefabRTrans.position),
                Quaternion.identity) as GameObject;

            RectTransform newRTrans = newButton.transform as RectTransform;

            // Buttons chain under the previous button of the same column: with 3 columns, row 4
            // goes under row 1, and row 7 under row 4.
            newButton.transform.parent = columnAnchors[i % columnAnchors.Length];
            newButton.transform.localScale = Vector3.one;
            newRTrans.offsetMin = prefabRTrans.offsetMin;
            newRTrans.offsetMax = prefabRTrans.offsetMax;
            columnAnchors[i % columnAnchors.Length] = newButton.transform as RectTransform;

            Th4_IGCLevelButtonBehave newBehave = newButton.GetComponent<Th4_IGCLevelButtonBehave>();

            newBehave.myText.text = levelList[i]["levelName"] + "\ncreated by " + levelList[i]["createdByPlayerName"];
            newBehave.id = levelList[i]["levelID"];
            newBehave.ratingText.text = levelList[i]["rating"];
            newBehave.myImage.sprite = Sprite.Create(shots[i], 
                                                     new Rect(0, 0, shots[i].width, shots[i].height), 
                                                     Vector2.one * 0.5f);
            buttons.Add(newBehave);

            // display rating star full or empty
            float rating = levelList[i]["rating"].AsFloat;
            // Worked case: rating 3.5 gives j = 0, 1, 2 themed (2 <= 2.5) and j = 3, 4 light grey.
            for (int j = 0; j < 5; j++)
            {
                if (j <= rating - 1)
                {
                    newBehave.stars[j].color = SceneManager.Theme.unselectedUIColor;
                }
                else
                {
                    newBehave.stars[j].color = new Color32(235, 235, 235, 255);
                }
            }

            // Yields once per button so building a large page is spread over frames.
            yield return 0;
        }

        // Content height is the larger of the viewport height and the world-space drop from column
        // 0's starting anchor to its last button plus 1.1 button heights, divided by the scale to
        // get local units.
        scrollingArea.sizeDelta = Vector2.up * Mathf.Max(((RectTransform)scrollingArea.parent).rect.size.y, (columnStartingAnchors[0].position.y +
            columnAnchors[0].rect.height * scrollingArea.lossyScale.y * 1.1f - columnAnchors[0].position.y) / scrollingArea.lossyScale.y);
    }

    private void ResetContent()
    {
        // Destroying only the first child removes a whole column, since every later button in it
        // sits under that first one.
        for (int i = 0; i < columnStartingAnchors.Length; i++)
        {
            if (columnStartingAnchors[i].childCount > 0)
            {
                DestroyImmediate(columnStartingAnchors[i].GetChild(0).gameObject);
            }
            columnAnchors[i] = columnStartingAnchors[i];
        }

        buttons.Clear();
        scrollRect.verticalScrollbar.value = 1;
        shots.Clear();
    }

    IEnumerator FetchComunityLevels(SortBy sortBy, int startAt)
    {
        // Skips requests for a start row that already has buttons.
        if (startAt < buttons.Count - 1)
        {
            yield break;
        }

        // Lets only one request run at a time; Show calls made while this is still true start
        // fetches that exit here at once.
        if (fetchingNewRows)
        {
            yield break;
        }
        fetchingNewRows = true;
        fetchStart = Time.time;
        // send POST request to server
        string orderBy = sqlColumnNames[sortBy];
        Dictionary<string, object> postParameters = new Dictionary<string, object>();
        postParameters.Add("orderBy", orderBy);
        postParameters.Add("startAtPosition", startAt);
        postParameters.Add("limit", batchSize);

        string postURL = "https://levels.example/mobile_contraption/fetch_level_headers.php";
        string userAgent = "Someone";

        // Only the first page hides the panel behind a waiting popup; later pages load silently
        // while the user scrolls.
        if (startAt == 0)
        {
            Hide();
            aPopupNotification.DisplayMessage("Waiting for server to provide the list of levels...", false);
        }
        HttpWebRequest webReq = FormUpload.CreateMultipartFormDataPostRequest(postURL, userAgent, postParameters);

        // Polls once per frame and gives up after fetchTimeout seconds measured from fetchStart.
        while (!webReq.HaveResponse)
        {
            if (Time.time - fetchStart > fetchTimeout)
            {
                // Show runs before fetchingNewRows is cleared, so the fetch Show would start with
                // no buttons present exits at the guard above.
                if (startAt == 0)
                {
                    Show();
                }
                fetchingNewRows = false;
                yield break;
            }
            yield return 0;
        }

        HttpWebResponse webResponse;
        MemoryStream mStream = new MemoryStream();
        try
        {
            webResponse = webReq.GetResponse() as HttpWebResponse;

            // turn response stream into multipart message parts
            Stream sourceStream = webResponse.GetResponseStream();
            // cold start the message by adding a content-type header to trick it into recognizing MIME
            string s = "Content-Type: " + webResponse.GetResponseHeader("Content-Type") + '\n' + '\n';
            foreach (char c in s.ToCharArray())
            {
                mStream.WriteByte((byte)c);
            }

            // The reply body follows the header line and blank line written above, so the MIME
            // parser finds a header block before the multipart content.
            sourceStream.CopyTo(mStream);
        }
        catch (Exception)   // an error status, or the network failing while the reply is read
        {
            if (startAt == 0)
            {
                Show();
                aPopupNotification.CloseNotification();
            }
            fetchingNewRows = false;
            yield break;
        }

        mStream.Seek(0, SeekOrigin.Begin);
        SharpMimeMessage msg = new SharpMimeMessage(mStream);
    
        // Part 0 is the JSON list, so images start at part 1.
        for (int i = 1; i < msg.PartsCount; i++)
        {
            MemoryStream partStream = new MemoryStream();
            msg.GetPart(i).DumpBody(partStream);
            byte[] partBytes = new byte[partStream.Length];
            // The starting size is a placeholder; LoadImage resizes the texture to the decoded
            // image.
            Texture2D partTexture = new Texture2D(256, 128);
            partStream.Seek(0, SeekOrigin.Begin);
            partStream.Read(partBytes, 0, (int)partStream.Length);
            partTexture.LoadImage(partBytes);
            shots.Add(partTexture);
        }

        if (startAt == 0)
        {
            // re-enable UI and continue;
            Show();
            aPopupNotification.CloseNotification();
        }
        webResponse.Close();

        JSONNode parsed = JSONNode.Parse(msg.GetPart(0).BodyDecoded);

        numberOfRowsFetched = parsed.AsArray.Count;
        if (startAt == 0)
        {
            levelList = parsed;
        }
        else
        {
            // Later pages are appended so row indices keep matching the buttons and shots already
            // built.
            foreach (JSONNode element in parsed.AsArray)
            {
                levelList.AsArray.Add(element);
            }
        }
        fetchingNewRows = false;
        // Starts after fetchingNewRows is cleared, so scrolling during button creation can request
        // the next page.
        StartCoroutine(PopulateComunityLevels());
    }

    /// <summary>
    /// Returns null with a warning when no thumbnail file exists for the name.
    /// </summary>
    private Texture2D LoadLevelThumbnail(string levelName)
    {
        byte[] file;
        string path = SceneManager.levelThumbnailFolder + '/' + levelName;
        Texture2D imgTexture = null;
        if (File.Exists(path))
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                file = new byte[fileStream.Length + 1];
                fileStream.Read(file, 0, (int)fileStream.Length);
            }
            imgTexture = new Texture2D(256, 256);
            imgTexture.LoadImage(file);
        }
        else
        {
            Debug.LogWarning("Couldn't find file " + path);
        }

        return imgTexture;
    }

    public void OnScrollbarValuechanged()
    {
        // Fires within the bottom fifth of the scroll range and only when the last page was full:
        // 50 buttons with batchSize 50 fetch from row 50, while 73 buttons fetch nothing.
        if (buttons != null && scrollRect.verticalScrollbar.value < 0.2f && buttons.Count % batchSize == 0)
        {
            StartCoroutine(FetchComunityLevels(sortOrder, buttons.Count));     
        }   
    }

    public enum SortBy { RecentLevels, BestRated, MostRated }
}
