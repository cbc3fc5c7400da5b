/// <summary>
/// State of the PlayerIO connection made by MainEngine.InitOverTime.
/// </summary>
public enum PlayerIOServiceState
{
	Unavailable,
	Connecting,
	Connected
}
