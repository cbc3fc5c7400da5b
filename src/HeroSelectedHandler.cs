/// <summary>
/// Raised by HeroSelectionControls when a hero button is pressed and the selection is allowed.
/// </summary>
public delegate void HeroSelectedHandler(HeroSelectionOption option);
