using UnityEngine;

// A level prop kept by LevelContainer: its mesh and placement (rotation is the z angle in degrees).
[System.Serializable]
public class PropData {
	public Mesh mesh;
	public Vector3 position;
	public Vector3 scale;
	public float rotation;
}
