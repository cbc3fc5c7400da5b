/// <summary>
/// Extension that reports whether every bit of flag is set in e.
/// </summary>
public static class SceneSwitchOptionsExt
{
	public static bool HasFlag(this SceneSwitchOptions e, SceneSwitchOptions flag)
	{
		return (e & flag) == flag;
	}
}
