/// <summary>
/// A party member's state. Follow (the default) marks a follower; any other state is the leader's.
/// </summary>
public enum AdventurerState
{
    Follow = 0,
    Moving,
    Idle,
    Interactating,
}
