/// <summary>
/// Raised by UnitStatsData when its health changes, with the health before the change.
/// </summary>
public delegate void UnitHealthChanged(UnitStatsData stats, float previousHealth);
