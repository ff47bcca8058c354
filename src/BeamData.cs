using UnityEngine;

// A beam read back by HingeBehaviour.Deserialize: its index in SceneManager.Cogs, and for each end
// the index of the cog it hangs on (255 for none) with the world point of that end.
public struct BeamData {
	public int myCogId;
	public ToolType type;
	public byte leftConnectedCogID;
	public Vector2 leftConnectedAnchor;
	public byte rightConnectedCogID;
	public Vector2 rightConnectedAnchor;
}
