/*
 * Builds the personal level list once: on the first Show it reads every file in
 * SceneManager.levelFolder, newest first, and adds one button per file spread across the columns.
 * Each button gets the file name as its label and the thumbnail of the same name, also cached in
 * myLvlScreens. Later Shows only re-enable the canvas, since the name list is then already set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;


/// <summary>
/// Manager class for the prefabs that display the list of personal levels
/// </summary>
public class Th4_PLevelListManager : MonoBehaviour
{
    public GameObject buttonPrefab;
    public Canvas myCanvas;
    public RectTransform[] columnStartingAnchors;
    public RectTransform scrollingArea;
    
    [HideInInspector]
    public Dictionary<string, Texture2D> myLvlScreens;   

    private List<string> personalLevelNames;    
    /// <summary>
    /// Per column, the last placed button, or the starting anchor while the column is empty.
    /// </summary>
    private RectTransform[] columnAnchors;

    void Awake()
    {
        columnAnchors = columnStartingAnchors.Clone() as RectTransform[];
        myLvlScreens = new Dictionary<string, Texture2D>();
    }

    public void Show()
    {
        myCanvas.enabled = true;
        StartCoroutine(Populate());
    }

    public void Hide()
    {
        myCanvas.enabled = false;
    }

    IEnumerator Populate()
    {
        // The name list being set means the buttons already exist.
        if (personalLevelNames != null)
        {
            yield break;
        }

        // get dimension and position information from prefab
        RectTransform prefabRTrans = Th4_UIManager.Instance.pLevelPanel.buttonPrefab.transform as RectTransform;

        // get all personal files            
        personalLevelNames = Directory.GetFiles(SceneManager.levelFolder).ToList();
        // Compares y to x, giving descending last-write time so the newest file comes first.
        personalLevelNames.Sort((x, y) => File.GetLastWriteTime(y).CompareTo(File.GetLastWriteTime(x)));
        // Strips the folder and its separator: folder "Levels" with path "Levels/a" gives "a",
        // cutting 6 + 1 characters.
        personalLevelNames = personalLevelNames.Select(x => x.Substring(SceneManager.levelFolder.Length + 1)).ToList();

        for (int i = 0; i < personalLevelNames.Count; i++)
        {
            GameObject newButton = Instantiate(Th4_UIManager.Instance.pLevelPanel.buttonPrefab,
                columnAnchors[i % columnAnchors.Length].TransformPoint(prefabRTrans.position),
                Quaternion.identity) as GameObject;

            RectTransform newRTrans = newButton.transform as RectTransform;

            newButton.transform.parent = columnAnchors[i % columnAnchors.Length];
            newButton.transform.localScale = Vector3.one;
            newRTrans.offsetMin = prefabRTrans.offsetMin;
            newRTrans.offsetMax = prefabRTrans.offsetMax;
            // The next button in this column is placed relative to this one, chaining the column
            // downwards.
            columnAnchors[i % columnAnchors.Length] = newButton.transform as RectTransform;

            Th4_IGPLevelButtonBehave newBehave = newButton.GetComponent<Th4_IGPLevelButtonBehave>();
            newBehave.myText.text = personalLevelNames[i];
            
            Texture2D texture = LoadLevelThumbnail(personalLevelNames[i]);
            // Dictionary.Add throws on a repeated key; names from one directory listing do not
            // repeat.
            myLvlScreens.Add(personalLevelNames[i], texture);
            newBehave.myImage.sprite = Sprite.Create(texture, 
                                                     new Rect(0, 0, texture.width, texture.height), 
                                                     0.5f * Vector2.one);
            yield return 0;
        }

        // Content height is the larger of the viewport height and the drop from column 0's start
        // to its last button plus 1.1 button heights, in local units.
        scrollingArea.sizeDelta = Vector2.up * Mathf.Max(((RectTransform)scrollingArea.parent).rect.size.y, (columnStartingAnchors[0].position.y + 
            columnAnchors[0].rect.height * scrollingArea.lossyScale.y * 1.1f - columnAnchors[0].position.y ) / scrollingArea.lossyScale.y);
    }

    /// <summary>
    /// Never returns null: a missing file gives a blank 256x256 texture, so Sprite.Create always
    /// gets a texture.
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
            imgTexture = new Texture2D(256,256);
            imgTexture.LoadImage(file);
        }
        else
        {
            Debug.LogWarning("Couldn't find file " + path);           
            imgTexture = new Texture2D(256,256);
        }     

       return imgTexture;
    }
}
