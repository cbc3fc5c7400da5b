/// <summary>
/// Handler signature that receives the PickableData instance an event reports.
/// </summary>
public delegate void OnPickedHandler(PickableData data);
