/// <summary>
/// A callback that receives one bool, named cleared, and returns nothing.
/// </summary>
public delegate void RedoStackUpdated(bool cleared);
