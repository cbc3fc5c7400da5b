/// <summary>
/// Handler signature that receives the MovementData instance an event reports.
/// </summary>
public delegate void MovementDataChangedHandler(MovementData data);
