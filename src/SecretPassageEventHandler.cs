/// <summary>
/// Raised by SecretPassageData when the passage opens or its availability changes.
/// </summary>
public delegate void SecretPassageEventHandler(SecretPassageData data);
