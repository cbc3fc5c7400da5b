/// <summary>
/// The summed gameplay amounts of a level (keys of LevelStatsData's float counters).
/// </summary>
public enum GameplayEventFloat
{
	AdventurerDamageTaken,
	MonsterDamageTaken
}
