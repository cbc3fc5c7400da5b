/// <summary>
/// Life cycle of MainEngine: Init sets Initializing, InitOverTime sets Initialized once the
/// configuration and progress are loaded.
/// </summary>
public enum MainEngineState
{
	Uninitialized,
	Initializing,
	Initialized
}
