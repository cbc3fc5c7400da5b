/// <summary>
/// What a party member wants to do: nothing, walk to a point, or act on an interactable.
/// </summary>
public enum AdventurerIntent
{
    Idle = 0,
    Interact,
    Move,
}
