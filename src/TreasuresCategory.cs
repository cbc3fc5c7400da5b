/// <summary>
/// The kind of container a treasure drop comes from: a chest, a breakable crate or a monster.
/// The names are read with Enum.Parse (case-sensitive) from the "name" key of the drops
/// configuration, which must spell them exactly so.
/// </summary>
public enum TreasuresCategory
{
    Chest = 0,
    Crate,
    Monster
}
