/// <summary>
/// A callback that receives one CogBehaviour.MovePhase value and returns nothing.
/// </summary>
public delegate void MovePhaseProcessor(CogBehaviour.MovePhase phase);
