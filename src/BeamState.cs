/// <summary>
/// Four stages of a beam's ends: none, left, right, or both connected.
/// </summary>
public enum BeamState {
	New,
	LeftConnected,
	RightConnected,
	FullyConnected
}
