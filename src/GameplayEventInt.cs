/// <summary>
/// The counted gameplay events of a level (keys of LevelStatsData's counters).
/// </summary>
public enum GameplayEventInt
{
	StartingAdventurerCount,
	AdventurerKilled,
	LeaderChanged,
	MonsterCreated,
	MonsterKilled,
	CoinsCollected,
	GemsCollected,
	ConsumableCollected,
	KeyCollected,
	KeyUsed,
	CrateBroken,
	TrapDisarmed,
	SecretsCreated,
	SecretsFound,
	RealMcGuffinDiscovered
}
