/// <summary>
/// Life of a projectile, driven by SystemProjectile.
/// </summary>
public enum ProjectileState
{
    Moving,
    Exploding,
    Destroyed,
}
