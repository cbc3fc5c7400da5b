/// <summary>
/// Handler signature that receives the SelectorData instance an event reports.
/// </summary>
public delegate void SelectorDataChanged(SelectorData data);
