/// <summary>
/// Raised by ServiceTrap when the trap is powered, unpowered, armed or disarmed.
/// </summary>
public delegate void TrapActivationChanged(ServiceTrap trap);
