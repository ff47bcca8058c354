/*
 * Snapshots a level layout from the live scene and rebuilds a scene from that snapshot.
 * LoadFromScene records props, objective cogs and the start and end zones into serializable
 * fields. LoadIntoScene destroys those objects in the scene, instantiates new ones from the fields
 * and then resets the camera and undo history. The start zone reference on SceneManager.Instance
 * is read and updated by both methods.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelContainer : MonoBehaviour
{
    public List<PropData> props;
    public Vector2 startZonePosition;
    public Vector2 startZoneScale;
    public Vector2 endZonePosition;
    public Vector2 endZoneScale;
    /// <summary>
    /// levelCogTypes, levelCogPositions and levelCogScales are parallel lists; entry i in each
    /// describes the same cog.
    /// </summary>
    public List<ToolType> levelCogTypes;
    public List<Vector3> levelCogPositions;
    public List<Vector3> levelCogScales;
    private Dictionary<string, Mesh> staticMeshes;

    public void LoadFromScene()
    {
        CreatePropMeshAssets();
        props = new List<PropData>();
        levelCogTypes = new List<ToolType>();
        levelCogPositions = new List<Vector3>();
        levelCogScales = new List<Vector3>();
        //Get Props
        PropData thisProp;
        MeshFilter meshFilter;
        foreach (var thisBehaviour in SceneManager.Props)
        {
            thisProp = new PropData();
            meshFilter = thisBehaviour.GetComponent<MeshFilter>();
            // A prop with no MeshFilter is stored with a null mesh instead of failing. Only the z
            // rotation is kept, since the rest of the layout is stored as 2D values.
            thisProp.mesh = (meshFilter == null) ? null : meshFilter.sharedMesh;
            thisProp.position = thisBehaviour.transform.position;
            thisProp.scale = thisBehaviour.transform.localScale;
            thisProp.rotation = thisBehaviour.transform.eulerAngles.z;
            props.Add(thisProp);
        }
        //Get cogs
        var cogs = FindObjectsOfType<ObjectiveCog>();
        foreach (var thisCog in cogs)
        {
            levelCogTypes.Add(thisCog.type);
            levelCogPositions.Add(thisCog.transform.position);
            levelCogScales.Add(thisCog.transform.localScale);
        }

        //Get StartZone
        if (SceneManager.Instance.startZone == null)
        {
            // The found start zone is cached on SceneManager so that later lookups can skip the
            // search.
            SceneManager.Instance.startZone = FindObjectOfType<StartZoneBehaviour>();
        }
        if (SceneManager.Instance.startZone != null)
        {
            //Assume your first start zone is the only one in the level
            startZonePosition = SceneManager.Instance.startZone.transform.position;
            startZoneScale = SceneManager.Instance.startZone.transform.localScale;
        }
        else
        {
            // If a zone is missing, its stored position and scale keep their old values, so a
            // later load still places a zone there.
            Debug.LogError("Your level is missing a start zone");
        }

        //Get EndZone
        var endZone = FindObjectOfType<EndZoneBehaviour>();
        if (endZone != null)
        {
            endZonePosition = endZone.transform.position;
            endZoneScale = endZone.transform.localScale;
        }
        else
        {
            Debug.LogError("You level is missing the End Zone");
        }

    }

    public void CreatePropMeshAssets()
    {
        if (staticMeshes == null)
        {
            staticMeshes = new Dictionary<string, Mesh>();
        }
    }

    public void LoadIntoScene()
    {
        //Clear existing props
        PropBehaviour[] oldProps;
        oldProps = FindObjectsOfType<PropBehaviour>();
        foreach (var oldProp in oldProps)
        {
            // DestroyImmediate removes the objects at once, so the FindObjectOfType searches below
            // see no old objects and the new ones added later are not confused with them.
            DestroyImmediate(oldProp.gameObject);
        }
        //Clear existing StartZone
        if (SceneManager.Instance.startZone == null)
        {
            SceneManager.Instance.startZone = FindObjectOfType<StartZoneBehaviour>();
        }
        if (SceneManager.Instance.startZone != null)
        {
            DestroyImmediate(SceneManager.Instance.startZone.gameObject);
        }
        //Clear existing EndZone
        var oldEndZone = FindObjectOfType<EndZoneBehaviour>();
        if (oldEndZone != null)
        {
            DestroyImmediate(oldEndZone.gameObject);
        }
        //Clear other existing objective cogs
        var oldCogs = FindObjectsOfType<ObjectiveCog>();
        foreach (var thisCog in oldCogs)
        {
            DestroyImmediate(thisCog.gameObject);
        }



        //Instantiate props
        Vector3 instantiatePosition;
        GameObject obj;
        foreach (var prop in props)
        {
            instantiatePosition = prop.position;
            //set to z to minus one so they don't get lost up in the land of infinity
            instantiatePosition.z = -1;
            obj = Instantiate(SceneManager.Theme.propPrefab, instantiatePosition, Quaternion.Euler(0, 0, prop.rotation)) as GameObject;
            obj.transform.localScale = prop.scale;
            obj.GetComponent<MeshFilter>().sharedMesh = prop.mesh;
            obj.AddComponent<MeshCollider2D>();
        }

        //Instantiate objective cogs
        for (int i = 0; i < levelCogTypes.Count; i++)
        {
            // The cog prefab is picked by the ToolType's integer value as an index into
            // SceneManager.ToolPrefabs.
            obj = Instantiate(SceneManager.ToolPrefabs[(int)levelCogTypes[i]], levelCogPositions[i], Quaternion.identity) as GameObject;
            // An empty or null scale list leaves each cog at its prefab scale.
            if (levelCogScales != null && levelCogScales.Count > 0)
            {
                obj.transform.localScale = levelCogScales[i];
            }
        }

        //Instantiate StartZone
        obj = Instantiate(SceneManager.Theme.startZonePrefab, startZonePosition, Quaternion.identity) as GameObject;
        obj.transform.localScale = startZoneScale;
        // Registers the new start zone, since the old reference pointed at the zone destroyed
        // above.
        SceneManager.Instance.startZone = obj.GetComponent<StartZoneBehaviour>();

        //Instantiate End Zone
        obj = Instantiate(SceneManager.Theme.endZonePrefab, endZonePosition, Quaternion.identity) as GameObject;
        obj.transform.localScale = endZoneScale;
        obj.GetComponent<EndZoneBehaviour>().InitCollider();

        //Reset Camera zoom
        SceneManager.Instance.CameraMaxZoomOut();

        //Clear all undo/redo
        if (SceneManager.Instance.undoStack != null)
        {
            SceneManager.Instance.undoStack.Clear();
            SceneManager.Instance.ClearRedo();
        }
    }
}
