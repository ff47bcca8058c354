/*
 * Captures a player-built level from the live scene, writes it to a byte stream and rebuilds it in
 * the scene. CreateFromScene fills the public fields from scene objects. WriteToStream writes
 * those fields in a fixed order: the two zones, then the counted props, then the counted cogs.
 * LoadIntoScene clears the existing props and cogs and rebuilds them from the same fields. The
 * three cog lists are parallel, so index i in each describes one cog, and they must stay the same
 * length.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class CommunityLevel
{
    public List<CommunityPropData> props;
    public Vector2 startZonePosition;
    public Vector2 startZoneScale;
    public Vector2 endZonePosition;
    public Vector2 endZoneScale;
    /// <summary>
    /// WriteToStream and LoadIntoScene both loop over the count of this list and index the position
    /// and scale lists with the same i.
    /// </summary>
    public List<ToolType> levelCogTypes;
    public List<Vector3> levelCogPositions;
    public List<Vector3> levelCogScales;


    /// <summary>
    /// BitConverter writes in the machine's byte order. The zones come first as eight floats, 32
    /// bytes in all. Each list is then preceded by an int32 count. A null list writes a count of 0,
    /// so the layout always keeps its count field.
    /// </summary>
    public void WriteToStream(Stream stream)
    {
        // start and end zone
        stream.Write(System.BitConverter.GetBytes(startZonePosition.x), 0, 4);
        stream.Write(System.BitConverter.GetBytes(startZonePosition.y), 0, 4);
        stream.Write(System.BitConverter.GetBytes(startZoneScale.x), 0, 4);
        stream.Write(System.BitConverter.GetBytes(startZoneScale.y), 0, 4);
        stream.Write(System.BitConverter.GetBytes(endZonePosition.x), 0, 4);
        stream.Write(System.BitConverter.GetBytes(endZonePosition.y), 0, 4);
        stream.Write(System.BitConverter.GetBytes(endZoneScale.x), 0, 4);
        stream.Write(System.BitConverter.GetBytes(endZoneScale.y), 0, 4);

        // props
        if (props == null)
        {
            stream.Write(System.BitConverter.GetBytes(0), 0, 4);
        }
        else
        {
            stream.Write(System.BitConverter.GetBytes(props.Count), 0, 4);
            foreach (CommunityPropData prop in props)
            {
                // The prop's polygon set writes itself first. Then come 20 bytes: the position's x
                // and y, the z rotation, and the scale's x and y.
                prop.pSet.WriteToStream(stream);
                stream.Write(System.BitConverter.GetBytes(prop.position.x), 0, 4);
                stream.Write(System.BitConverter.GetBytes(prop.position.y), 0, 4);
                stream.Write(System.BitConverter.GetBytes(prop.rotation), 0, 4);
                stream.Write(System.BitConverter.GetBytes(prop.scale.x), 0, 4);
                stream.Write(System.BitConverter.GetBytes(prop.scale.y), 0, 4);
            }
        }


        // cogs
        if (levelCogTypes == null)
        {
            stream.Write(System.BitConverter.GetBytes(0), 0, 4);
        }
        else
        {
            stream.Write(System.BitConverter.GetBytes(levelCogTypes.Count), 0, 4);
            for (int i = 0; i < levelCogTypes.Count; i++)
            {
                 // The cog type is cast to a single byte, so ToolType values must fit in 0 to 255.
                 // Only x and y of the position are written, so z is lost.
                 stream.WriteByte((byte)levelCogTypes[i]);
                stream.Write(System.BitConverter.GetBytes(levelCogPositions[i].x), 0, 4);
                stream.Write(System.BitConverter.GetBytes(levelCogPositions[i].y), 0, 4);
                // Only ObjectiveRect cogs carry a size. A rect cog takes 17 bytes: 1 for the type,
                // 8 for the position and 8 for the size. Any other cog takes 9.
                if (levelCogTypes[i] == ToolType.ObjectiveRect)
                {
                    stream.Write(System.BitConverter.GetBytes(levelCogScales[i].x), 0, 4);
                    stream.Write(System.BitConverter.GetBytes(levelCogScales[i].y), 0, 4);
                }
            }
        }
    }

    public static CommunityLevel CreateFromScene()
    {
        CommunityLevel newLevel = new CommunityLevel();

        // Props
        newLevel.props = new List<CommunityPropData>();
        foreach (PropBehaviour pb in GameObject.FindObjectsOfType<PropBehaviour>())
        {
            CommunityPropData newPropData = new CommunityPropData();

            // A fresh Mesh is built from the vertices, the uv and only submesh 0's triangles.
            // Triangles in any other submesh are not included in the polygon set.
            Mesh originalMesh = pb.GetComponent<MeshFilter>().sharedMesh;
            newPropData.pSet = PoligonBuilder.Mesh2PolySet(new Mesh
                                                                {
                                                                    vertices = originalMesh.vertices,
                                                                    triangles = originalMesh.GetTriangles(0),
                                                                    uv = originalMesh.uv
                                                                });
            newPropData.position = pb.transform.position;
            newPropData.scale = pb.transform.localScale;
            // Only the z angle is kept, because props rotate in the 2D plane.
            newPropData.rotation = pb.transform.eulerAngles.z;
         
            newLevel.props.Add(newPropData);
        }

        // Cogs
        ObjectiveCog[] cogBehaviours = GameObject.FindObjectsOfType<ObjectiveCog>();
        newLevel.levelCogTypes = new List<ToolType>();
        newLevel.levelCogPositions = new List<Vector3>();
        newLevel.levelCogScales = new List<Vector3>();
        foreach (ObjectiveCog cogBehaviour in cogBehaviours)
        {
            newLevel.levelCogTypes.Add(cogBehaviour.type);
            newLevel.levelCogPositions.Add(cogBehaviour.transform.position);
            newLevel.levelCogScales.Add(cogBehaviour.transform.localScale);
        }

        // Start zone
        StartZoneBehaviour szb = GameObject.FindObjectOfType<StartZoneBehaviour>();
        // If a zone is missing, the error is only logged. The level is still returned, and that
        // zone keeps zero vectors.
        if(szb != null)
        {
            newLevel.startZonePosition = szb.transform.position;
            newLevel.startZoneScale = SceneManager.Instance.startZone.transform.localScale;
        }
        else
        {
            Debug.LogError("Your level is missing a start zone");
        }

        // End Zone
        EndZoneBehaviour ezb = GameObject.FindObjectOfType<EndZoneBehaviour>();
        if (ezb != null)
        {
            newLevel.endZonePosition = ezb.transform.position;
            newLevel.endZoneScale = ezb.transform.localScale;
        }
        else
        {
            Debug.LogError("You level is missing the End Zone");
        }

        return newLevel;
    }

    public void LoadIntoScene()
    {
        // Old props and cogs are removed first, so the loaded level replaces the scene's contents
        // rather than being added to them.
        SceneManager.BuildMode = true;
        SceneManager.Instance.CameraMaxZoomOut();
        PropBehaviour.RecycleAllProps();
        SceneManager.Instance.ClearCogs();
        foreach (CommunityPropData prop in props)
        {
            Vector3 position = prop.position;
            // Every prop is placed at z = -1, whatever z it was saved with.
            position.z = -1.0f;
            GameObject newProp = GameObject.Instantiate(SceneManager.Theme.propPrefab, position, Quaternion.Euler(0, 0, prop.rotation)) as GameObject;
            newProp.transform.localScale = prop.scale;
            Mesh newMesh = PoligonBuilder.PolySetToMesh(prop.pSet);
            newProp.GetComponent<MeshFilter>().mesh = newMesh;
            // A contour of width 0.08 is added as an extra submesh on the same mesh. This happens
            // before MeshCollider2D is added.
            PoligonBuilder.AddPolySetAsSubmesh(newMesh, PoligonBuilder.GetContour(prop.pSet, 0.08f));
            newProp.AddComponent<MeshCollider2D>();
        }
        for (int i = 0; i < levelCogTypes.Count; i++)
        {
            // The cog's type value indexes ToolPrefabs, so the enum order must match the prefab
            // array order.
            GameObject newCog = GameObject.Instantiate(SceneManager.ToolPrefabs[(int)levelCogTypes[i]], levelCogPositions[i], Quaternion.identity) as GameObject;
            // Scales are applied only when the list has entries. Otherwise each cog keeps its
            // prefab's scale.
            if (levelCogScales != null && levelCogScales.Count > 0)
            {
                newCog.transform.localScale = levelCogScales[i];
            }
        }

        // The zones are not instantiated. The StartZoneBehaviour and EndZoneBehaviour objects
        // already in the scene are moved and resized.
        StartZoneBehaviour sb = GameObject.FindObjectOfType<StartZoneBehaviour>();
        sb.transform.position = startZonePosition;
        sb.transform.localScale = startZoneScale;

        EndZoneBehaviour eb = GameObject.FindObjectOfType<EndZoneBehaviour>();
        eb.transform.position = endZonePosition;
        eb.transform.localScale = endZoneScale;
        // InitCollider runs only after the end zone's position and scale have been set.
        eb.InitCollider();
    }
}
