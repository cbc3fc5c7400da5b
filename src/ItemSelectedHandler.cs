/// <summary>
/// Raised by ItemSelectionControls when an item button is pressed and the selection is allowed.
/// </summary>
public delegate void ItemSelectedHandler(ItemSelectionOption option);
