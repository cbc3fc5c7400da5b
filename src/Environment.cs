/// <summary>
/// Level environment; SystemAudioManager appends its suffix (_CAV, _CAT, _TEM, _TOW) to the music cues.
/// </summary>
public enum Environment
{
	Caves,
	Catacombs,
	Temple,
	Tower
}
