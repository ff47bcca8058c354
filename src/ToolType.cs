// The order is fixed: the first seven values index SceneManager.ToolPrefabs, and every value is
// written to level and contraption streams as one byte.
public enum ToolType {
	Wheel1,
	Wheel2,
	Wheel3,
	WaterBeam,
	SolidBeam,
	ObjectiveWheel,
	ObjectiveRect,
	Move,
	Delete,
	CameraOps,
	None
}
