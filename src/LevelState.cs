/// <summary>
/// The states of a level. Exploring must stay 0: default(LevelState) is read as the playing state.
/// </summary>
public enum LevelState
{
	Exploring = 0,
	Escaping,
	LevelFailed,
	LevelCompleted,
	ExpeditionOver
}
