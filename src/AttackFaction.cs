/// <summary>
/// The sides of a fight. Heroes are Allies: Player and Spikeys are other names of the same side
/// (SystemBatAI tests heroes as Player, SystemProjectile's hero-projectile rule says Spikeys), so
/// every caller agrees on who the heroes are.
/// </summary>
public enum AttackFaction
{
    Allies = 0,
    Player = Allies,
    Spikeys = Allies,
    Monsters = 1,
    Traps = 2,
    Bomb = 3,
    Destructable = 4,
}
